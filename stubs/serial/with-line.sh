#!/usr/bin/env bash
# Runs a command with the serial line stand-in up (see line.sh): the shim preloaded and
# MONO_IOMAP=all set, then stops the line if this script started it. Exits with the command's code.
#
#   bash stubs/serial/with-line.sh dotnet test tests/BmsApplication.Tests
#   bash stubs/serial/with-line.sh mono src/bin/Debug/net48/BmsApplication.exe 8899
set -uo pipefail

HERE=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
PIDFILE=${TMPDIR:-/tmp}/bms-serial/socat.pid
started=0
if ! { [ -f "$PIDFILE" ] && kill -0 "$(cat "$PIDFILE")" 2>/dev/null; }; then
    started=1
fi
SHIM=$(bash "$HERE/line.sh" start) || exit 1
[ $started = 1 ] && trap 'bash "$HERE/line.sh" stop' EXIT

export LD_PRELOAD="$SHIM${LD_PRELOAD:+:$LD_PRELOAD}"
export MONO_IOMAP=all
"$@"
