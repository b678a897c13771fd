#!/usr/bin/env bash
# Stand-in for a serial adapter with a BMS attached: a socat pty pair. The program opens the
# host end, the device end is where a BMS (or a test) reads requests and writes replies.
# modemline_shim.so (built here with gcc when missing or older than its source) must be
# preloaded into the program so that Mono's SerialPort can open a pty (see modemline_shim.c).
#
#   bash stubs/serial/line.sh start   # build the shim, start the line, print the shim's path
#   bash stubs/serial/line.sh stop    # stop the line started by "start"
#   bash stubs/serial/line.sh shim    # build the shim only, print its path
set -euo pipefail

HOST_END=${BMS_SERIAL_HOST:-/tmp/ttyBMS-host}
DEV_END=${BMS_SERIAL_DEV:-/tmp/ttyBMS-dev}
HERE=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
OUT=${TMPDIR:-/tmp}/bms-serial
SHIM=$OUT/modemline_shim.so
PIDFILE=$OUT/socat.pid

build_shim() {
    mkdir -p "$OUT"
    if [ ! -f "$SHIM" ] || [ "$HERE/modemline_shim.c" -nt "$SHIM" ]; then
        gcc -shared -fPIC -O2 -Wall -o "$SHIM" "$HERE/modemline_shim.c" -ldl
    fi
}

running() {
    [ -f "$PIDFILE" ] && kill -0 "$(cat "$PIDFILE")" 2>/dev/null
}

case "${1:-}" in
    shim)
        build_shim
        echo "$SHIM"
        ;;
    start)
        build_shim
        if ! running; then
            rm -f "$HOST_END" "$DEV_END"
            socat pty,raw,echo=0,link="$HOST_END" pty,raw,echo=0,link="$DEV_END" \
                </dev/null >"$OUT/socat.log" 2>&1 &
            echo $! >"$PIDFILE"
            for _ in $(seq 50); do
                [ -e "$HOST_END" ] && [ -e "$DEV_END" ] && break
                sleep 0.1
            done
            [ -e "$HOST_END" ] && [ -e "$DEV_END" ] || { echo "serial line did not start" >&2; exit 1; }
        fi
        echo "$SHIM"
        ;;
    stop)
        if running; then
            kill "$(cat "$PIDFILE")"
        fi
        rm -f "$PIDFILE"
        ;;
    *)
        echo "usage: $0 start|stop|shim" >&2
        exit 2
        ;;
esac
