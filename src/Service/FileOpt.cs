using System;
using System.Collections.Generic;
using BmsApplication.Model.UpGrade;
using BmsApplication.Service.UpGrade;
using BmsApplication.Util;
using log4net;

namespace BmsApplication.Service
{
    /// <summary>
    /// Holds the firmware file the page loaded and the transfer settings shared by the serial and
    /// CAN upgrade services.
    /// </summary>
    public class FileOpt
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(FileOpt));

        private static readonly object Locker = new object();
        private static volatile FileOpt _fileOpt;

        /// <summary>
        /// The loaded file and its transfer state, one set shared by every caller.
        /// </summary>
        public static PublicParams publicParams = new PublicParams();

        public class PublicParams
        {
            public string FilePath { get; set; }
            public int FileLength { get; set; }
            public byte[] BinChar { get; set; } = new byte[0];
            public string FileInfo { get; set; }
            /// <summary>
            /// Packs of UpGradeModel.Param.EachFrameLength bytes, the last one padded with 0xFF.
            /// </summary>
            public int TotalPack { get; set; }
            public List<List<byte>> BinData { get; set; } = new List<List<byte>>();
            public int UpdateCount { get; set; }
            /// <summary>
            /// Milliseconds to wait before each frame sent.
            /// </summary>
            public int DelayEachFrame { get; set; }
            public int ProgressOpened { get; set; }
        }

        public static FileOpt GetInstance()
        {
            if (_fileOpt == null)
            {
                lock (Locker)
                {
                    if (_fileOpt == null)
                    {
                        _fileOpt = new FileOpt();
                    }
                }
            }

            return _fileOpt;
        }

        public void SetDelay(int delay)
        {
            publicParams.DelayEachFrame = delay;
        }

        /// <summary>
        /// Takes the file the page sent and cuts it into packs: 2500 bytes give 3 packs, the third
        /// holding 452 bytes and 572 bytes of 0xFF. The page is answered as ReadFile does.
        /// </summary>
        public void FileInfo(string fileName, byte[] content)
        {
            bool result = content != null;
            if (content == null)
            {
                logger.Error("No file content");
                content = new byte[0];
            }

            int frameLength = UpGradeModel.Param.EachFrameLength;
            publicParams.FilePath = result ? fileName : null;
            publicParams.FileLength = content.Length;
            publicParams.BinChar = content;
            publicParams.FileInfo = fileName + "  " + content.Length + "Bytes\r\n\r\n";
            publicParams.TotalPack = (int)Math.Ceiling((double)content.Length / frameLength);
            publicParams.BinData = new List<List<byte>>();
            for (int pack = 0; pack < publicParams.TotalPack; pack++)
            {
                var data = new List<byte>(frameLength);
                for (int i = pack * frameLength; i < (pack + 1) * frameLength; i++)
                {
                    data.Add(i < content.Length ? content[i] : (byte)0xFF);
                }
                publicParams.BinData.Add(data);
            }
            publicParams.UpdateCount = 0;
            logger.Info(publicParams.FileInfo + publicParams.TotalPack + " packs");

            BmsUpGrade.GetInstance().Sent2WebSocketMsg(0, 0, result);
        }
    }
}
