// Stand-in for the BMS device on the CAN bus (stubs/can/CanBus.cs). It takes every frame put on the
// bus, keeps it in Received, offers it to the firmware-upgrade steps (OnUpgradeFrame, implemented in
// CanBms.Upgrade.cs), and otherwise reassembles 1363 requests from their CAN segments (header frame
// with the frame count, then numbered data frames of 7 bytes) and answers each complete request
// with a 1363 reply (same SOI, VER, ADR, CID1; RTN 00, or 02/03 on a bad CHKSUM/LCHKSUM), sent back
// in the same segment framing on id 0x10 CID2 SOI ADR.
// The reply INFO comes from the file named by the environment variable BMS_STANDIN_INFO, read for
// each request: lines "CID2=HEX" (CID2 in hex, e.g. "42=0A0B...") give the INFO for that CID2, a
// line holding only HEX gives it for every other CID2; no variable, no file or no line: empty INFO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BmsApplication.Util;

namespace BmsApplication.Stubs.Can
{
    public static partial class CanBms
    {
        private static readonly log4net.ILog logger = LogUtil.GetLogInstance(typeof(CanBms));

        public const string InfoFileVariable = "BMS_STANDIN_INFO";
        /// <summary>The BMS answers only while present on the bus.</summary>
        public static volatile bool Present = true;
        /// <summary>Every frame the BMS took from the bus (id, DLC data bytes), oldest first.</summary>
        public static readonly List<(uint id, byte[] data)> Received = new List<(uint id, byte[] data)>();

        private static readonly object Locker = new object();
        private static readonly List<byte> _request = new List<byte>();
        private static int _frameCount;
        private static int _nextSeq;

        /// <summary>
        /// Offered every frame first; sets handled when the frame was an upgrade step it answered.
        /// </summary>
        static partial void OnUpgradeFrame(uint id, byte[] data, ref bool handled);

        /// <summary>Puts a frame (extended id) on the bus towards the adapters' receive queues.</summary>
        public static void ToAdapter(uint id, byte[] data)
        {
            CanBus.Carry(null, new CanBusFrame { Id = id, Extended = true, Data = data });
        }

        internal static void FromBus(CanBusFrame frame)
        {
            lock (Locker)
            {
                lock (Received) Received.Add((frame.Id, frame.Data));
                bool handled = false;
                OnUpgradeFrame(frame.Id, frame.Data, ref handled);
                if (handled) return;
                if (frame.Id == 0x666)
                {
                    logger.Info("BMS stand-in: wake-up frame");
                    return;
                }
                // 1363 requests come on id 0x10 CID2 ADR SOI.
                if ((frame.Id >> 24) == 0x10 && frame.Data.Length > 0)
                {
                    _collect(frame);
                }
            }
        }

        private static void _collect(CanBusFrame frame)
        {
            byte seq = frame.Data[0];
            if (seq == 0)
            {
                _request.Clear();
                _frameCount = frame.Data.Length > 1 ? frame.Data[1] : 0;
                _nextSeq = 1;
                return;
            }
            if (seq != _nextSeq || _nextSeq >= _frameCount)
            {
                _request.Clear();
                _frameCount = 0;
                _nextSeq = 0;
                return;
            }
            _request.AddRange(frame.Data.Skip(1));
            _nextSeq++;
            if (_nextSeq == _frameCount)
            {
                var reply = Answer(_request.ToArray());
                _frameCount = 0;
                if (reply != null)
                {
                    uint replyId = (frame.Id & 0xFFFF0000) | ((frame.Id & 0xFF) << 8) | ((frame.Id >> 8) & 0xFF);
                    _send(replyId, reply);
                }
            }
        }

        /// <summary>The 1363 reply to one ASCII request frame, or null when it is no 1363 frame.</summary>
        private static byte[] Answer(byte[] ascii)
        {
            int cr = Array.IndexOf(ascii, (byte)0x0D);
            // SOI, VER ADR CID1 CID2 LENGTH (12 chars), CHKSUM (4), EOI
            if (cr < 17) return null;
            byte soi = ascii[0];
            byte[] hex = _fromAsciiHex(ascii, 1, cr - 1);
            if (hex == null || hex.Length < 8) return null;
            byte ver = hex[0], adr = hex[1], cid1 = hex[2], cid2 = hex[3];
            byte rtn = 0x00;
            int sum = 0;
            for (int i = 1; i < cr - 4; i++) sum += ascii[i];
            if (((hex[hex.Length - 2] << 8) | hex[hex.Length - 1]) != ((-sum) & 0xFFFF))
            {
                rtn = 0x02;
            }
            else if (((hex[4] >> 4) & 0xF) != _lchksum(((hex[4] & 0xF) << 8) | hex[5]))
            {
                rtn = 0x03;
            }
            byte[] info = rtn == 0 ? _info(cid2) : new byte[0];
            logger.Info(string.Format("BMS stand-in: request CID2 {0:X2} ADR {1:X2}, RTN {2:X2}, INFO {3} bytes", cid2, adr, rtn, info.Length));

            var body = new List<byte> { ver, adr, cid1, rtn };
            int lenId = info.Length * 2;
            body.Add((byte)((_lchksum(lenId) << 4) | ((lenId >> 8) & 0xF)));
            body.Add((byte)lenId);
            body.AddRange(info);
            byte[] bodyAscii = Encoding.ASCII.GetBytes(BitConverter.ToString(body.ToArray()).Replace("-", ""));
            int chk = (-bodyAscii.Sum(b => (int)b)) & 0xFFFF;
            var frame = new List<byte> { soi };
            frame.AddRange(bodyAscii);
            frame.AddRange(Encoding.ASCII.GetBytes(chk.ToString("X4")));
            frame.Add(0x0D);
            return frame.ToArray();
        }

        private static int _lchksum(int lenId)
        {
            return (-((lenId & 0xF) + ((lenId >> 4) & 0xF) + ((lenId >> 8) & 0xF))) & 0xF;
        }

        private static byte[] _fromAsciiHex(byte[] ascii, int start, int end)
        {
            try
            {
                string text = Encoding.ASCII.GetString(ascii, start, end - start + 1);
                if (text.Length % 2 != 0) return null;
                var bytes = new byte[text.Length / 2];
                for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
                return bytes;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>INFO for the CID2 from the BMS_STANDIN_INFO file, or empty.</summary>
        private static byte[] _info(byte cid2)
        {
            string path = Environment.GetEnvironmentVariable(InfoFileVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new byte[0];
            string any = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                string line = new string(raw.Where(c => !char.IsWhiteSpace(c)).ToArray());
                if (line.Length == 0) continue;
                int eq = line.IndexOf('=');
                if (eq < 0)
                {
                    any = any ?? line;
                }
                else if (Convert.ToByte(line.Substring(0, eq), 16) == cid2)
                {
                    return _hex(line.Substring(eq + 1));
                }
            }
            return any == null ? new byte[0] : _hex(any);
        }

        private static byte[] _hex(string text)
        {
            var bytes = _fromAsciiHex(Encoding.ASCII.GetBytes(text), 0, text.Length - 1);
            if (bytes == null) logger.Error("BMS stand-in: INFO is not hex: " + text);
            return bytes ?? new byte[0];
        }

        /// <summary>Sends bytes in the 1363 segment framing: header (0, frame count), then (i, 7 bytes).</summary>
        private static void _send(uint id, byte[] payload)
        {
            int frames = (payload.Length + 6) / 7 + 1;
            ToAdapter(id, new byte[] { 0, (byte)frames, 0, 0, 0, 0, 0, 0 });
            for (int i = 1; i < frames; i++)
            {
                var data = new List<byte> { (byte)i };
                data.AddRange(payload.Skip((i - 1) * 7).Take(7));
                ToAdapter(id, data.ToArray());
            }
        }
    }
}
