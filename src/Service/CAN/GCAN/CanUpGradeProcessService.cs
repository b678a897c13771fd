/*
 * Runs a CAN firmware upgrade to the BMS as a state machine driven by the BMS's replies.
 * CheckFrame takes each frame the BMS sends and routes it to one of four handlers (start, bin
 * size, bin data, over command). Each handler checks the frame through DeviceUpGradeService,
 * updates the status bitmask in UpGradeModel.Param.UpdateStatus, and sends the next request. A
 * good bin-size reply sends frame 1, each good data ack advances UpdateCount and sends the next
 * frame through _sentFrame, and a bad ack resends the same frame. After the last frame the over
 * command is sent, and progress is reported to a WebSocket through BmsUpGrade.
 */
using System;
using log4net;
using System.Threading;
using BmsApplication.Util;
using BmsApplication.Model.Config;
using BmsApplication.Model.UpGrade;
using BmsApplication.Service.Device;
using BmsApplication.Service.Protocol.Modbus;
using BmsApplication.Service.UpGrade;
using BmsApplication.Common;
using BmsApplication.Constant;


namespace BmsApplication.Service.CAN.GCAN
{
    /// <summary>
    /// Every member is static, so the object returned by GetInstance holds no state of its own; all
    /// upgrade progress lives in UpGradeModel.Param, UpGradeModel.BtnStatus and
    /// FileOpt.publicParams.
    /// </summary>
    public class CanUpGradeProcessService
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(CanUpGradeProcessService));

        private static readonly object Locker = new object();
        /// <summary>
        /// Volatile so that a thread passing the unlocked null check in GetInstance sees a fully
        /// constructed instance.
        /// </summary>
        private static volatile CanUpGradeProcessService _canUpGradeProcess;

        public delegate void SendBin();

        public delegate void SerialPortReDelegate();

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that both saw null from each creating one.
        /// </summary>
        public static CanUpGradeProcessService GetInstance()
        {
            if (_canUpGradeProcess == null)
            {
                lock (Locker)
                {
                    if (_canUpGradeProcess == null)
                    {
                        _canUpGradeProcess = new CanUpGradeProcessService();
                    }
                }
            }

            return _canUpGradeProcess;
        }


        /// <summary>
        /// Reports the current UpdateCount as a Next result, then sends frame UpdateCount + 1
        /// (frames are 1-based), so callers choose between resend and advance only by whether they
        /// incremented UpdateCount first.
        /// </summary>
        private static bool SendToServer()
        {
            BmsUpGrade.GetInstance()
                .Sent2WebSocketMsg(UpGradeModel.WsRecResult.Next, UpGradeModel.Param.UpdateCount, true);
            _sentFrame(UpGradeModel.Param.UpdateCount + 1);
            return true;
        }
        public static ulong status = 0;

        #region 数据内部状态机

        private static void _clearStatusAll()
        {
            UpGradeModel.Param.UpdateStatus = 0;
        }

        /// <summary>
        /// Clears only the given bits, e.g. 0b111 &amp; ~0b010 leaves 0b101.
        /// </summary>
        private static void _clearStatus(ulong status)
        {
            UpGradeModel.Param.UpdateStatus &= ~status;
        }

        /// <summary>
        /// Setting any bit also drops BMSDateOverOk, so the "frame sent, waiting" flag never
        /// survives a new state; setting BMSDateOverOk itself still leaves it on because the OR
        /// comes after the clear.
        /// </summary>
        private static void _setStatus(ulong status)
        {
            _clearStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            UpGradeModel.Param.UpdateStatus |= status;
        }

        /// <summary>
        /// Blank is matched by equality with the whole mask, while every other value counts as
        /// present if any of its bits are set.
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
            else
            {
                if ((UpGradeModel.Param.UpdateStatus & status) > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True only when the mask equals the given value exactly: with UpdateStatus = ShakeHand |
        /// 2, _isStatus(ShakeHand) is true but _checkStatus(ShakeHand) is false.
        /// </summary>
        private static bool _checkStatus(ulong status)
        {
            if (_isStatus(status)
                && UpGradeModel.Param.UpdateStatus == status)
            {
                return true;
            }

            return false;
        }

        private static void _setUpdating()
        {
            UpGradeModel.Param.UpdateStatus = 4ul;
        }

        #endregion

        #region 内部幀处理

        /// <summary>
        /// Accepted only when DeviceUpGradeService accepts the frame (a positive result rejects it)
        /// and the panel is in CanUpGrade mode. It then resets all counters and the mask to just
        /// ShakeHand, and replies by requesting the bin size.
        /// </summary>
        private static bool _BMSStartUpDate(byte[] data, int len)
        {
            if (DeviceUpGradeService.BmsStartUpDateFunc(data, len) > 0)
            {
                return false;
            }

            if (UpGradeModel.BtnStatus.CurStatus != UpGradeModel.DeviceUpGrade_Enum.CanUpGrade.Value)
            {
                return false;
            }

            UpGradeModel.Param.protocolId = 0;
            UpGradeModel.Param.UpdateCount = 0;
            UpGradeModel.Param.UpdateSubCount = 0;
            _clearStatusAll();
            _setStatus(UpGradeModel.UpDateStatus_Enum.ShakeHand.Value);
            Thread.Sleep(20);
            DeviceUpGradeService.PcSentBinSizeFunc();
            return true;
        }

        /// <summary>
        /// Runs only after a start frame has set ShakeHand. It moves the mask to ShakeHand | 2 with
        /// bit 256 cleared and zeroes both copies of UpdateCount, so SendToServer then sends frame
        /// 1.
        /// </summary>
        private static bool _BMSSentBinSize(byte[] data)
        {

            if (DeviceUpGradeService.BmsSentBinSizeFunc(data) != 0)
            {
                return false;
            }

            if (_isStatus(UpGradeModel.UpDateStatus_Enum.ShakeHand.Value))
            {
                _clearStatus(256ul);
                _setStatus(2ul);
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
        /// A rejected ack sets AckErr and leaves UpdateCount unchanged, so SendToServer resends the
        /// same frame.
        /// </summary>
        private static bool _BMSSentBinData(byte[] data)
        {
            if (DeviceUpGradeService.BmsSentBinDataFunc(data) > 0)
            {
                logger.Info("BMS return abnormal frame remain same");
                _setStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value);
                return SendToServer();
            }
            else
            {
                logger.Info("BMS return normal frame add 1");
            }
            // With TotalPack = 3, an ack while UpdateCount is 2 means frame 3 was the last, so the
            // over command is sent. An ack while UpdateCount is 0 or 1 increments it and sends
            // frame 2 or 3.
            if (FileOpt.publicParams.TotalPack == UpGradeModel.Param.UpdateCount + 1)
            {
                _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
                DeviceUpGradeService.PcSentOverCmdFunc();
            }
            else
            {
                UpGradeModel.Param.UpdateCount++;
                _clearStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
                _setStatus(UpGradeModel.UpDateStatus_Enum.FrameNo.Value);
                logger.Info("PackNo OK");
                return SendToServer();
            }
            return true;
        }

        /// <summary>
        /// BMSDateOverOk is set before the checks, so even a rejected reply leaves the waiting flag
        /// on. Replies arriving before the last frame was acknowledged are ignored.
        /// </summary>
        private static bool _BMSSentOverCmd(byte[] data)
        {
            _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            if (FileOpt.publicParams.TotalPack != UpGradeModel.Param.UpdateCount + 1)
            {
                return false;
            }

            // A rejected reply restarts the count, so success needs three accepted over-command
            // replies in a row.
            if (DeviceUpGradeService.BmsSentOverCmdFunc(data) > 0)
            {
                UpGradeModel.Param.EndRtnCnt = 0;
                return false;
            }

            logger.Info("FileOpt.publicParams.TotalPack " + FileOpt.publicParams.TotalPack);
            logger.Info("UpGradeModel.Param.UpdateCount " + UpGradeModel.Param.UpdateCount);
            UpGradeModel.Param.EndRtnCnt++;
            logger.Info("UpGradeModel.Param.EndRtnCnt " + UpGradeModel.Param.EndRtnCnt);
            // On the third reply, UpdateCount jumps to TotalPack, the panel state becomes
            // CheckSucceed and the mask is cleared. The final Next message then carries the full
            // pack count.
            if (UpGradeModel.Param.EndRtnCnt >= 3)
            {
                UpGradeModel.Param.EndRtnCnt = 0;
                UpGradeModel.Param.UpdateCount = FileOpt.publicParams.TotalPack;
                UpGradeModel.BtnStatus.CurStatus = UpGradeModel.DeviceUpGrade_Enum.CheckSucceed.Value;
                _clearStatusAll();
                BmsUpGrade.GetInstance()
                    .Sent2WebSocketMsg(UpGradeModel.WsRecResult.Next, UpGradeModel.Param.UpdateCount, true);
            }
            status = 0;
            return true;
        }

        #endregion

        #region 内部处理函数

        /// <summary>
        /// True means CheckFrame must drop upgrade frames: the panel already shows CheckSucceed or
        /// BlankBlock, or the status mask is Blank.
        /// </summary>
        public static bool IsUpdating()
        {
            if (UpGradeModel.BtnStatus.CurStatus == UpGradeModel.DeviceUpGrade_Enum.CheckSucceed.Value)
            {
                return true;
            }

            if (UpGradeModel.BtnStatus.CurStatus == UpGradeModel.DeviceUpGrade_Enum.BlankBlock.Value)
            {
                return true;
            }

            if (UpGradeModel.Param.UpdateStatus == UpGradeModel.UpDateStatus_Enum.Blank.Value)
            {
                logger.Warn("None-UpdateStatus");
                return true;
            }

            return false;
        }

        #endregion

        #region 接口对外函数

        /// <summary>
        /// True only for the four upgrade reply IDs; any other ID is logged and treated as ordinary
        /// CAN traffic.
        /// </summary>
        private static bool _checkUpdatingStatus(UpGradeModel.ID_BMS_Enum recCanId)
        {
            switch (recCanId)
            {
                case UpGradeModel.ID_BMS_Enum.BMSStartUpDate:
                case UpGradeModel.ID_BMS_Enum.BMSSentBinSize:
                case UpGradeModel.ID_BMS_Enum.BMSSentBinData:
                case UpGradeModel.ID_BMS_Enum.BMSSentOverCmd:
                    break;
                default:
                    logger.Info("Normal CAN mode!!!");
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Entry point for frames from the BMS. It returns true only when a handler accepted the
        /// frame, and returns false for non-upgrade IDs, for frames dropped by IsUpdating, and for
        /// any exception, which is logged.
        /// </summary>
        public static bool CheckFrame(UpGradeModel.ID_BMS_Enum Bms2Pc, byte[] data, int dataLen)
        {
            if (_checkUpdatingStatus(Bms2Pc))
            {
                if (IsUpdating())
                {
                    return false;
                }
                    // Clears the waiting flag before dispatch, since a reply has now arrived for
                    // whatever was sent.
                    _clearStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            }
            try
            {
                switch (Bms2Pc)
                {
                    case UpGradeModel.ID_BMS_Enum.BMSStartUpDate:
                        return _BMSStartUpDate(data, dataLen);
                    case UpGradeModel.ID_BMS_Enum.BMSSentBinSize:
                        return _BMSSentBinSize(data);
                    case UpGradeModel.ID_BMS_Enum.BMSSentBinData:
                        return _BMSSentBinData(data);
                    case UpGradeModel.ID_BMS_Enum.BMSSentOverCmd:
                        return _BMSSentOverCmd(data);
                    default:
                        logger.Info("There is not id matched!!!");
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return false;
        }

        #endregion
        
        #region 面板事件函数

        #region RESET单板

        /// <summary>
        /// Sends the start command to the board at address adr; the return value is always null.
        /// </summary>
        public static string Step1Reset(byte adr)
        {
            DeviceUpGradeService.PcStartUpDateFunc(adr);
            return null;
        }
        #endregion

        #endregion

        #region 升级流程控制

        /// <summary>
        /// Checks for a specific stage by exact mask: 2 needs exactly ShakeHand | 2, and 256 needs
        /// ShakeHand | 2 | 256. BMSDateOverOk and AckErr only need their own bit, and any other
        /// value returns false.
        /// </summary>
        private static bool _IsInputStatus(ulong InputStatus)
        {
            switch (InputStatus)
            {
                case UpGradeModel.UpDateStatus_Enum.ShakeHand.Value:
                    if (_checkStatus(UpGradeModel.UpDateStatus_Enum.ShakeHand.Value))
                    {
                        return true;
                    }
                    break;
                case 2ul:
                    if (_checkStatus(2ul | UpGradeModel.UpDateStatus_Enum.ShakeHand.Value))
                    {
                        // A successful match on stage 2 also clears bit 256.
                        _clearStatus(256ul);
                        return true;
                    }
                    break;
                case 256ul:
                    if (_checkStatus(256ul | 2ul | UpGradeModel.UpDateStatus_Enum.ShakeHand.Value))
                    {
                        return true;
                    }
                    break;
                case UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value:
                    if (_isStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value))
                    {
                        return true;
                    }
                    break;
                case UpGradeModel.UpDateStatus_Enum.AckErr.Value:
                    if (_isStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value))
                    {
                        // Matching AckErr also drops the waiting flag so the error can be handled.
                        _clearStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
                        return true;
                    }
                    break;
            }
            return false;
        }

        //发送幀头
        private static int _sentFrame(int frameNo)
        {
            // Sends frame frameNo (1-based into BinData) as a PackNo header carrying UpdateCount +
            // 1, then SubPack data packets, then a PackCrc packet. Each send is separated by
            // DelayEachFrame milliseconds. Nothing is sent once UpdateCount has reached TotalPack.
            if (FileOpt.publicParams.DelayEachFrame != 0)
            {
                Thread.Sleep(FileOpt.publicParams.DelayEachFrame);
            }

            logger.Info("Sending...       " + (UpGradeModel.Param.UpdateCount + 1) + " / " + FileOpt.publicParams.TotalPack);
            if (UpGradeModel.Param.UpdateCount >= FileOpt.publicParams.TotalPack)
            {
                return 0;
            }

            // Each packet is 8 bytes: byte 0 holds the sub-pack number from 1 to Param.SubPack,
            // and the data bytes follow.
            byte[] BmsSendBuf = new byte[8];
            UpGradeModel.Param.UpdateSubCount = 0;
            byte SubPack = (byte)(UpGradeModel.Param.UpdateSubCount + 1);
            BmsSendBuf[0] = SubPack;
            int offset = 0;
            DeviceUpGradeService.PcSentBinDataFunc(UpGradeModel.BinDataCmd_Enum.PackNo, UpGradeModel.Param.UpdateCount + 1, new byte[5], 8, null);
            for (; SubPack < UpGradeModel.Param.SubPack + 1; SubPack++)
            {
                BmsSendBuf[0] = SubPack;
                // Fills bytes 1 to EachSubFrameLength and pads with 0xff once EachFrameLength
                // bytes are used. With a length of 20, 7 bytes per sub-pack and 3 sub-packs,
                // packets 1 and 2 carry 14 bytes, and packet 3 carries 6 bytes plus one 0xff.
                for (int i = 1; i < (UpGradeModel.Param.EachSubFrameLength + 1); i++)
                {
                    if (offset < UpGradeModel.Param.EachFrameLength)
                    {
                        BmsSendBuf[i] = FileOpt.publicParams.BinData[frameNo - 1][offset++];
                    }
                    else
                    {
                        BmsSendBuf[i] = 0xff;
                    }
                }
                Thread.Sleep(FileOpt.publicParams.DelayEachFrame);
                DeviceUpGradeService.PcSentBinDataFunc(UpGradeModel.BinDataCmd_Enum.FrameNo, SubPack, BmsSendBuf, 8, null);
            }
            // The CRC8 covers only the first EachFrameLength bytes of the frame, so the 0xff
            // padding is excluded.
            var crc = ModbusService.ModbusCrc8Array(FileOpt.publicParams.BinData[frameNo - 1].ToArray(), UpGradeModel.Param.EachFrameLength);
            Thread.Sleep(FileOpt.publicParams.DelayEachFrame);
            // The CRC packet uses sub-pack number 0xff and reuses the buffer from the last data
            // packet.
            DeviceUpGradeService.PcSentBinDataFunc(UpGradeModel.BinDataCmd_Enum.PackCrc, 0xff, BmsSendBuf, 8, crc);
            // Marks the frame as sent and waiting for the BMS ack; CheckFrame clears this flag
            // when a reply comes.
            _setStatus(UpGradeModel.UpDateStatus_Enum.BMSDateOverOk.Value);
            return 0;
        }

        /// <summary>
        /// Polled step that reports or advances the mask. It returns EOK when Blank and EBUSY while
        /// a sent frame still waits for its ack. It turns a FrameNo ack into bit 256 and clears
        /// AckErr.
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

            if (_isStatus(UpGradeModel.UpDateStatus_Enum.FrameNo.Value))
            {
                _clearStatus(UpGradeModel.UpDateStatus_Enum.FrameNo.Value);
                logger.Info("PackNo OK");
                _setStatus(256ul);
            }

            if (_IsInputStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value))
            {
                logger.Error("UpGradeModel.Command.Error");
                _clearStatus(UpGradeModel.UpDateStatus_Enum.AckErr.Value);
                // After an error on the first frame, the offset and sub-count are reset too; on
                // later frames only the error bit is cleared, since the resend already happened in
                // _BMSSentBinData.
                if (UpGradeModel.Param.UpdateCount == 0)
                {
                    UpGradeModel.Param.UpdateCount = 0;
                    UpGradeModel.Param.offset = 0;
                    UpGradeModel.Param.UpdateSubCount = 0;
                    return 0;
                    
                }
                else
                {
                    return 0;
                }

                
            }
            return 0;
        }

        #endregion
    }
}
