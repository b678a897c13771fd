/*
 * Runs a serial firmware upgrade with a BMS as a state machine. CheckFrame routes each reply to a
 * handler, which checks it through DeviceUpGradeService, updates counters and the shared flag word
 * UpGradeModel.Param.UpdateStatus, and sends the next request: bin size, the next data pack, or
 * the over command. Progress goes to the web socket through BmsUpGrade. Update and UpdateParallel
 * are polled to read those flags and return EBUSY while a reply is still awaited. All state is
 * static and lives in UpGradeModel and FileOpt.publicParams, so the instance from GetInstance
 * holds nothing. A session begins with Step1Reset, and the BMS replies must then come in order:
 * start, bin size, data packs, over.
 */
using System;
using System.Collections.Generic;
using BmsApplication.Constant;
using BmsApplication.Model.UpGrade;
using BmsApplication.Service.Device;
using BmsApplication.Service.UpGrade;
using BmsApplication.Util;

namespace BmsApplication.Service.Serial
{
    public class SerialUpGradeProcessService
    {
        public delegate void SerialPortReDelegate();

        public delegate void SendBin();

        /// <summary>
        /// Volatile, so the double-checked read in GetInstance sees a fully built instance.
        /// </summary>
        private static volatile SerialUpGradeProcessService _serialUpGradeProcess;

        private static readonly object Locker = new object();

        /// <summary>
        /// Public static value, reset to zero when an over-command reply is accepted.
        /// </summary>
        public static ulong status = 0UL;


        /// <summary>
        /// Named semaphore starting at 0 with a maximum of 1. A waiter blocks until one Release,
        /// and a second Release before any wait throws SemaphoreFullException.
        /// </summary>
        public static System.Threading.Semaphore semUpgradeRxDone = new System.Threading.Semaphore(0, 1, "semUpgradeRxDone");

        private static readonly log4net.ILog logger =
            BmsApplication.Util.LogUtil.GetLogInstance(typeof(SerialUpGradeProcessService));

        /// <summary>
        /// Double-checked locking: the lock is only taken while the instance is still null.
        /// </summary>
        public static SerialUpGradeProcessService GetInstance()
        {
            if (_serialUpGradeProcess == null)
            {
                lock (Locker)
                {
                    if (_serialUpGradeProcess == null)
                    {
                        _serialUpGradeProcess = new SerialUpGradeProcessService();
                    }
                }
            }

            return _serialUpGradeProcess;
        }

        /// <summary>
        /// Reports the current pack index to the web socket, then sends frame UpdateCount + 1,
        /// since frames are 1-based: UpdateCount 0 sends frame 1 from BinData[0]. The same call
        /// both sends a new pack and resends a rejected one. It always returns true.
        /// </summary>
        private static bool SendToServer()
        {
            BmsUpGrade.GetInstance()
                .Sent2WebSocketMsg((byte) ClientCmd.CurrentVersion, UpGradeModel.Param.UpdateCount, true);
            _sentFrame(UpGradeModel.Param.UpdateCount + 1);
            return true;
        }

        private static void _clearStatusAll()
        {
            UpGradeModel.Param.UpdateStatus = UpGradeModel.UpDateStatus_Enum.Blank.Value;
        }

        /// <summary>
        /// Clears only the given bits and leaves all other flags as they are.
        /// </summary>
        private static void _clearStatus(ulong status)
        {
            UpGradeModel.Param.UpdateStatus &= ~status;
        }

        /// <summary>
        /// Clearing BMSDateOverOk first means that setting any other flag also ends the wait for a
        /// reply. Passing BMSDateOverOk itself sets it again.
        /// </summary>
        private static void _setStatus(ulong status)
        {
            _clearStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            UpGradeModel.Param.UpdateStatus |= status;
        }

        /// <summary>
        /// Blank is tested by exact equality. Any other value is tested by a nonzero bitwise AND,
        /// so a multi-bit mask matches when any one of its bits is set.
        /// </summary>
        private static bool _isStatus(ulong status)
        {
            if (status == UpGradeModel.UpDateStatus_Enum.Blank.Value)
            {
                if (UpGradeModel.Param.UpdateStatus == status)
                {
                    return true;
                }

                return false;
            }

            if ((UpGradeModel.Param.UpdateStatus & status) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the whole status word equals status, so any extra set bit makes it false.
        /// </summary>
        private static bool _checkStatus(ulong status)
        {
            if (_isStatus(status))
            {
                if (UpGradeModel.Param.UpdateStatus == status)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Overwrites the whole word, dropping every other flag. Callers set the flags they need
        /// after this call.
        /// </summary>
        private static void _setUpdating()
        {
            UpGradeModel.Param.UpdateStatus = 4;
        }

        /// <summary>
        /// Rejects the reply if the device check returns a positive code or the button is not in
        /// Start. Otherwise it resets the protocol id and counters and leaves ShakeHand as the only
        /// flag, then asks for the bin size. The bin-size reply is checked against that ShakeHand
        /// flag.
        /// </summary>
        private static bool _BMSStartUpDate(byte[] data)
        {
            if (DeviceUpGradeService.BmsStartUpDateFunc(data) > 0)
            {
                return false;
            }

            if (UpGradeModel.BtnStatus.CurStatus != (ulong) BtnStatus.Start)
            {
                return false;
            }

            UpGradeModel.Param.protocolId = 0;
            UpGradeModel.Param.UpdateCount = 0;
            UpGradeModel.Param.UpdateSubCount = 0;
            _clearStatusAll();
            _setStatus(UpGradeModel.UpDateStatus_Enum.ShakeHand.Value);
            DeviceUpGradeService.PcSentBinSizeFunc();
            return true;
        }


        /// <summary>
        /// Accepted only while ShakeHand is set. It moves flag 256 to 2, zeroes offset and both
        /// counters in both models, then SendToServer sends pack 1.
        /// </summary>
        private static bool _BMSSentBinSize(byte[] data)
        {
            if (DeviceUpGradeService.BmsSentBinSizeFunc(data) != 0)
            {
                return false;
            }

            if (_isStatus(UpGradeModel.UpDateStatus_Enum.ShakeHand.Value))
            {
                _clearStatus(256);
                _setStatus(2);
                logger.Info("ShakeHandOk");
                UpGradeModel.Param.offset = 0;
                UpGradeModel.Param.UpdateSubCount = 0;
                UpGradeModel.Param.UpdateCount = 0;

                FileOpt.publicParams.UpdateCount = 0;
                SendToServer();

                return true;
            }

            return false;
        }


        /// <summary>
        /// When the device check returns nonzero, AckErr is set and UpdateCount is left unchanged,
        /// so SendToServer resends the same pack.
        /// </summary>
        private static bool _BMSSentBinData(byte[] data)
        {
            if (DeviceUpGradeService.BmsSentBinDataFunc(data) > 0)
            {
                logger.Info("BMS return abnormal frame remain same");
                _setStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value);
                return SendToServer();
            }

            logger.Info("BMS return normal frame add 1");
            // With TotalPack 10 and UpdateCount 9, the check gives 9 + 1 == 10, so the
            // acknowledged pack was the last one and the over command is sent instead of another
            // pack.
            if (FileOpt.publicParams.TotalPack == UpGradeModel.Param.UpdateCount + 1)
            {
                //send the "over" cmd
                _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
                DeviceUpGradeService.PcSentOverCmdFunc();
            }
            else
            {
                //send next pack bin
                UpGradeModel.Param.UpdateCount++;
                _clearStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
                _setStatus(UpGradeModel.UpDateStatus_Enum.FrameNo.Value);
                logger.Info("PackNo OK");
                return SendToServer();
            }

            return true;
        }


        /// <summary>
        /// BMSDateOverOk is set before the checks, so a rejected reply keeps Update reporting
        /// EBUSY. The reply is refused unless the last pack was reached. A device error resets
        /// EndRtnCnt. Once EndRtnCnt reaches 1, the session finishes: UpdateCount becomes
        /// TotalPack, the button becomes Finished, all flags clear and the final progress is sent.
        /// </summary>
        private static bool _BMSSentOverCmd(byte[] data)
        {
            logger.Info(DateTime.Now + ":" + DateTime.Now.Millisecond + "    ");
            _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            if (FileOpt.publicParams.TotalPack != UpGradeModel.Param.UpdateCount + 1)
            {
                return false;
            }

            if (DeviceUpGradeService.BmsSentOverCmdFunc(data) > 0)
            {
                UpGradeModel.Param.EndRtnCnt = 0;
                return false;
            }

            logger.Info("FileOpt.publicParams.TotalPack " + FileOpt.publicParams.TotalPack);
            logger.Info("UpGradeModel.Param.UpdateCount " + (UpGradeModel.Param.UpdateCount + 1));
            UpGradeModel.Param.EndRtnCnt++;
            logger.Info("UpGradeModel.Param.EndRtnCnt " + UpGradeModel.Param.EndRtnCnt);
            if (UpGradeModel.Param.EndRtnCnt >= 1)
            {
                UpGradeModel.Param.EndRtnCnt = 0;
                UpGradeModel.Param.UpdateCount = FileOpt.publicParams.TotalPack;
                UpGradeModel.BtnStatus.CurStatus = (ulong) BtnStatus.Finished;
                _clearStatusAll();

                BmsUpGrade.GetInstance().Sent2WebSocketMsg((byte) ClientCmd.CurrentVersion,
                    UpGradeModel.Param.UpdateCount, true);
            }

            status = 0;
            return true;
        }

        /// <summary>
        /// False when the button is Finished or NotConnect, or when no flag is set. True in every
        /// other case.
        /// </summary>
        public static bool IsUpdating()
        {
            if (UpGradeModel.BtnStatus.CurStatus == (ulong) BtnStatus.Finished)
            {
                return false;
            }

            if (UpGradeModel.BtnStatus.CurStatus == (ulong) BtnStatus.NotConnect)
            {
                return false;
            }

            if (UpGradeModel.Param.UpdateStatus == UpGradeModel.UpDateStatus_Enum.Blank.Value)
            {
                logger.Info("None-UpdateStatus");
                return false;
            }

            return true;
        }


        /// <summary>
        /// The data is ignored. It zeroes both counters and moves flag 256 to 2, after CheckFrame
        /// has already set 4.
        /// </summary>
        private static bool _BMSStartParallelUpDate(byte[] data)
        {
            UpGradeModel.Param.UpdateCount = 0;
            UpGradeModel.Param.TotalPack = 0;
            _clearStatus(256);
            _setStatus(2);
            return true;
        }

        /// <summary>
        /// Bytes 0–1 are combined into the current pack and bytes 2–3 into the total. An array
        /// shorter than four bytes throws, and CheckFrame catches this and returns false. Setting
        /// FrameNo is what UpdateParallel picks up as packNoOk.
        /// </summary>
        private static bool _BMSSentParallelHeart(byte[] data)
        {
            UpGradeModel.Param.UpdateCount = ConvertUtil.Hex8Combine(data[0], data[1]);
            UpGradeModel.Param.TotalPack = ConvertUtil.Hex8Combine(data[2], data[3]);
            _clearStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            _setStatus(UpGradeModel.UpDateStatus_Enum.FrameNo.Value);

            BmsUpGrade.GetInstance()
                .Sent2WebSocketMsg((byte) ClientCmd.CurrentVersion, UpGradeModel.Param.TotalPack + 1,
                    UpGradeModel.Param.UpdateCount, true);

            if (UpGradeModel.Param.TotalPack == UpGradeModel.Param.UpdateCount)
            {
                logger.Info("Upgrade done");
            }

            return true;
        }

        /// <summary>
        /// The pack-count check is skipped only for parallel heartbeats, and every other message
        /// needs FileOpt.publicParams. A thrown exception is logged and turns into false.
        /// </summary>
        public static bool CheckFrame(UpGradeModel.ID_BMS_Enum Bms2Pc, byte[] data)
        {
            var ret = false;

            if (Bms2Pc != UpGradeModel.ID_BMS_Enum.BMSSentParallelHeart) // 并机时候不输入该检测
            {
                if (FileOpt.publicParams == null)
                {
                    return false;
                }

                // For example, once _BMSSentOverCmd sets UpdateCount to TotalPack (say 10 of 10),
                // every later non-heartbeat message is treated as an over-command reply.
                if (UpGradeModel.Param.UpdateCount >= FileOpt.publicParams.TotalPack)
                {
                    Bms2Pc = UpGradeModel.ID_BMS_Enum.BMSSentOverCmd;
                }
            }

            // Any incoming frame ends the wait before dispatch, so pollers stop returning EBUSY
            // unless a handler sets it again.
            _clearStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            try
            {
                switch (Bms2Pc)
                {
                    case UpGradeModel.ID_BMS_Enum.BMSStartUpDate:
                        ret = _BMSStartUpDate(data);
                        break;
                    case UpGradeModel.ID_BMS_Enum.BMSSentBinSize:
                        ret = _BMSSentBinSize(data);
                        break;
                    case UpGradeModel.ID_BMS_Enum.BMSSentBinData:
                        ret = _BMSSentBinData(data);
                        break;
                    case UpGradeModel.ID_BMS_Enum.BMSSentOverCmd:
                        ret = _BMSSentOverCmd(data);
                        break;
                    case UpGradeModel.ID_BMS_Enum.BMSStartParallelUpDate:
                        // Flag 4 is set before the handler, so the handler's own flag changes come
                        // on top of it.
                        _setStatus(4);
                        ret = _BMSStartParallelUpDate(data);
                        break;
                    case UpGradeModel.ID_BMS_Enum.BMSSentParallelHeart:
                        _setStatus(4);
                        ret = _BMSSentParallelHeart(data);
                        break;
                    default:
                        logger.Info("There is not id matched!!!");
                        break;
                }

                return ret;
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return false;
        }


        /// <summary>
        /// Sends the start request and leaves BMSDateOverOk as the only flag, so Update returns
        /// EBUSY until the BMS answers.
        /// </summary>
        public static string Step1Reset(byte adr)
        {
            DeviceUpGradeService.PcStartUpDateFunc(adr);
            _clearStatusAll();
            _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            return null;
        }

        /// <summary>
        /// Only sends the start request and leaves the status word untouched, unlike the
        /// single-argument overload.
        /// </summary>
        public static string Step1Reset(byte adr, bool isParallel)
        {
            if (isParallel)
            {
                DeviceUpGradeService.PcStartParallelUpDateFunc(adr);
                return null;
            }

            DeviceUpGradeService.PcStartUpDateFunc(adr);
            return null;
        }

        /// <summary>
        /// FrameNo is cleared on every call, whatever the input and whether or not it matches.
        /// ShakeHand, 2 and 256 need the whole word to equal a given value (ShakeHand itself, 3,
        /// 259). BMSDateOverOk and AckErr need only their own bit. Any other input returns false.
        /// </summary>
        private static bool _IsInputStatus(ulong InputStatus)
        {
            _clearStatus(UpGradeModel.UpDateStatus_Enum.FrameNo.Value);

            switch (InputStatus)
            {
                case UpGradeModel.UpDateStatus_Enum.ShakeHand.Value:
                {
                    if (_checkStatus(UpGradeModel.UpDateStatus_Enum.ShakeHand.Value))
                    {
                        return true;
                    }

                    break;
                }
                case 2:
                {
                    if (_checkStatus(3))
                    {
                        _clearStatus(256);
                        return true;
                    }

                    break;
                }
                case 256:
                {
                    if (_checkStatus(259))
                    {
                        return true;
                    }

                    break;
                }
                // Any-bit test, so the wait is seen even when other flags are also set.
                case UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value:
                {
                    if (_isStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value))
                    {
                        return true;
                    }

                    break;
                }
                case UpGradeModel.UpDateStatus_Enum.AckErr.Value:
                {
                    if (_isStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value))
                    {
                        _clearStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
                        return true;
                    }

                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Sleeps DelayEachFrame milliseconds when that is nonzero, and sends nothing once
        /// UpdateCount reaches TotalPack. The frame is the 2-byte big-endian frameNo followed by
        /// BinData[frameNo - 1]: frameNo 300 gives 0x01, 0x2C. BMSDateOverOk is set afterwards to
        /// mark that a reply is awaited. It returns 0 in every case.
        /// </summary>
        private static int _sentFrame(int frameNo)
        {
            if (FileOpt.publicParams.DelayEachFrame != 0)
            {
                System.Threading.Thread.Sleep(FileOpt.publicParams.DelayEachFrame);
            }

            var sendframe = new List<byte>();
            logger.Info
                ("Sending...       " + (UpGradeModel.Param.UpdateCount + 1) + " / " + FileOpt.publicParams.TotalPack);
            if (UpGradeModel.Param.UpdateCount >= FileOpt.publicParams.TotalPack)
            {
                return 0;
            }

            sendframe.Add((byte) ((frameNo >> 8) & 0xff));
            sendframe.Add((byte) (frameNo & 0xff));
            foreach (var t in FileOpt.publicParams.BinData[frameNo - 1])
            {
                sendframe.Add(t);
            }

            DeviceUpGradeService.PcSentBinDataFunc(UpGradeModel.BinDataCmd_Enum.Serial, frameNo, sendframe.ToArray(),
                8, new byte[0]);
            _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            return 0;
        }

        /// <summary>
        /// Returns EOK when no flag is set and EBUSY while a reply is awaited. On AckErr it clears
        /// the flag and returns 0, leaving the resend to _BMSSentBinData.
        /// </summary>
        public static int Update()
        {
            if (_isStatus(UpGradeModel.UpDateStatus_Enum.Blank.Value))
            {
                return ErrorCode.EOK;
            }

            if (_IsInputStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value))
            {
                return ErrorCode.EBUSY;
            }

            if (_IsInputStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value))
            {
                logger.Info("UpGradeModel.Command.Error");
                _clearStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value);
                if (UpGradeModel.Param.UpdateCount == 0)
                {
                    UpGradeModel.Param.UpdateCount = 0;
                    UpGradeModel.Param.offset = 0;
                    UpGradeModel.Param.UpdateSubCount = 0;
                    return 0;
                }

                return 0;
            }

            return 0;
        }


        /// <summary>
        /// Polled in parallel mode. It reads FrameNo first, then checks in a fixed order, because
        /// each _IsInputStatus call and each _setUpdating call changes the word that the later
        /// checks read.
        /// </summary>
        public static int UpdateParallel()
        {
            // Every _IsInputStatus call below clears 4096, so it is read first.
            var packNoOk = _isStatus(UpGradeModel.UpDateStatus_Enum.FrameNo.Value);
            if (UpGradeModel.Param.UpdateStatus == UpGradeModel.UpDateStatus_Enum.Blank.Value)
            {
                return ErrorCode.EOK;
            }

            if (_isStatus(UpGradeModel.UpDateStatus_Enum.Blank.Value))
            {
                return ErrorCode.EOK;
            }

            if (_IsInputStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value))
            {
                return ErrorCode.EBUSY;
            }

            // If the word is exactly ShakeHand, the wait flag is set again, so the next poll
            // returns EBUSY.
            if (_IsInputStatus(UpGradeModel.UpDateStatus_Enum.ShakeHand.Value))
            {
                _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            }

            // 4096 as read before the checks above, which cleared it.
            if (packNoOk)
            {
                logger.Info("PackNo OK");
                // Resets the word to 4 and then sets 2, 256 and BMSDateOverOk on top.
                _setUpdating();
                _setStatus(2);
                _setStatus(256);
                _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            }

            // Matches only when the word is exactly 3. It then zeroes both counters and rebuilds
            // the same flags as the pack-OK branch.
            if (_IsInputStatus(2))
            {
                logger.Info("ShakeHandOk");
                UpGradeModel.Param.UpdateCount = 0;
                UpGradeModel.Param.TotalPack = 0;
                _setUpdating();
                _setStatus(2);
                _setStatus(256);
                _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            }

            // Clears AckErr and sets FrameNo again, so the next poll takes the pack-OK branch.
            if (_IsInputStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value))
            {
                logger.Info("UpGradeModel.Command.Error");
                _clearStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value);
                _setStatus(2);
                _setStatus(256);
                _setStatus(UpGradeModel.UpDateStatus_Enum.FrameNo.Value);
                if (UpGradeModel.Param.UpdateCount == 0)
                {
                    UpGradeModel.Param.UpdateCount = 0;
                    UpGradeModel.Param.offset = 0;
                    UpGradeModel.Param.UpdateSubCount = 0;
                    return 0;
                }

                return 0;
            }

            // Matches only when the word is exactly 259. It then sends TotalPack + 1 and
            // UpdateCount as progress.
            if (_IsInputStatus(256))
            {
                BmsUpGrade.GetInstance()
                    .Sent2WebSocketMsg((byte) ClientCmd.CurrentVersion, UpGradeModel.Param.TotalPack + 1,
                        UpGradeModel.Param.UpdateCount, true);
                return 0;
            }

            return 0;
        }
    }
}
