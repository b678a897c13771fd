/*
 * Drives a firmware upgrade of a BMS over a serial port or CAN bus: a loaded binary is split into
 * fixed-size packs and sent with a per-frame CRC, and progress is pushed to a WebSocket as JSON. A
 * start request picks the bus and protocol, resets the device and launches a background sender
 * thread. Over serial, device replies go through CheckFrame, which sets bits in the static
 * UpDateParam.UpdataStatus mask, and UpDataProcessing reads that mask to choose the next
 * transmission. The order is reset reply, handshake, pack count, then data frames. All state lives
 * in static fields shared by these methods and the sender threads.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Threading.Tasks;

using log4net;

using BmsApplication.Util;
using BmsApplication.Constant;
using BmsApplication.Service.Serial;
using BmsApplication.Service.Protocol.Protocol1363;
using BmsApplication.Model.UpGrade;
using BmsApplication.Service.CAN.GCAN;
using BmsApplication.Service.CAN;
using BmsApplication.EnumBus;

namespace BmsApplication.Service.UpGrade
{
    /// <summary>
    /// 更新程序
    /// </summary>
    public class BmsUpGrade
    {
        /// <summary>
        /// One logger shared by every static and instance member of this class.
        /// </summary>
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(BmsUpGrade));

        /// <summary>
        /// 是否准备更新文件中
        /// </summary>
        public Thread SendReadFile;

        /// <summary>
        /// 当前状态
        /// </summary>
        public static ulong status = command.Run;
        /// <summary>
        /// The serial singleton is fetched once when the type initialises, and every send and
        /// baud-rate change in this class goes through it.
        /// </summary>
        private static readonly SerialService SerialService = SerialService.GetInstance();
        /// <summary>
        /// 私有变量
        /// </summary>
        private static volatile BmsUpGrade _bmsUpDate = null;

        private static readonly object Locker = new object();

        /// <summary>
        /// Set to UPDATA_CMD after a data frame goes out. CheckFrame sets it back to OK on any
        /// non-empty reply.
        /// </summary>
        private static ulong CMD_TO_SEND = command.OK;

        public delegate void SendBin();

        public delegate void SerialPortReDelegate();


        /// <summary>
        /// 获取当前实例
        /// </summary>
        /// <returns>当前类实例</returns>
        public static BmsUpGrade GetInstance()
        {
            //双重锁定
            if (_bmsUpDate == null)
            {
                // Double-checked locking: the outer null test skips the lock once an instance
                // exists, and the inner test stops two threads that both passed the outer test
                // from each creating an instance.
                lock (Locker)
                {
                    if (_bmsUpDate == null)
                    {
                        _bmsUpDate = new BmsUpGrade();
                    }
                }
            }
            // Every caller gets the same instance, so SendReadFile is shared by all callers.
            return _bmsUpDate;
        }
       

        /// <summary>
        /// 发送消息到WebSocket
        /// </summary>
        /// <param name="cid2">CID2命令</param>
        /// <param name="currentPack">当前Pack</param>
        /// <returns>返回消息</returns>
        public void Sent2WebSocketMsg(byte cid2, int currentPack, bool result)
        {
            // Writes into the shared UpGradeModel singleton and then serialises that whole object,
            // so fields set by earlier calls and not touched here are sent as well. Here the pack
            // total comes from the loaded file's TotalPack.
            UpGradeModel.GetInstance().Result = result;
            UpGradeModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            UpGradeModel.GetInstance().FilePath = FileOpt.publicParams.FilePath;
            UpGradeModel.GetInstance().TotalFrame = FileOpt.publicParams.FileLength;
            UpGradeModel.GetInstance().TotalPack = FileOpt.publicParams.TotalPack;
            UpGradeModel.GetInstance().CurrentPack = currentPack;
            WebService.GetInstance().SentWebSocketMsg(JSONUtil.Convert2Json(UpGradeModel.GetInstance()));
        }

        /// <summary>
        /// 发送消息到WebSocket
        /// </summary>
        /// <param name="cid2">CID2命令</param>
        /// <param name="currentPack">当前Pack</param>
        /// <param name="totalPack">指定总包数</param>
        /// <returns>返回消息</returns>
        public void Sent2WebSocketMsg(byte cid2, int totalPack, int currentPack, bool result)
        {
			// Same as the overload above, except that the caller supplies the total pack count
			// instead of it being read from the loaded file.
			UpGradeModel.GetInstance().Result = result;
            UpGradeModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            UpGradeModel.GetInstance().FilePath = FileOpt.publicParams.FilePath;
			UpGradeModel.GetInstance().TotalFrame = FileOpt.publicParams.FileLength;
            UpGradeModel.GetInstance().TotalPack = totalPack;
            UpGradeModel.GetInstance().CurrentPack = currentPack;
			WebService.GetInstance().SentWebSocketMsg(JSONUtil.Convert2Json(UpGradeModel.GetInstance()));
        }

        /// <summary>
        /// Busy-waits on the calling thread while pumping Windows messages with DoEvents, so the UI
        /// keeps handling events during the pause but the CPU stays busy.
        /// </summary>
        public static void Delay(int milliSecond)
        {
            int start = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - start) < milliSecond)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Table-driven Modbus CRC-16 over the first usLen bytes, with both bytes starting at 0xFF.
        /// The lookup tables come from CommonConstant.
        /// </summary>
        private static UInt16 ModbusCrc16(byte[] pucFrame, int usLen)
        {
            byte ucCRCHi = 0xFF;                                             // high CRC byte initialization
            byte ucCRCLo = 0xFF;

            byte uIndex;                                                     // will index into CRC lookup table
            int i = 0;
            // The post-decrement runs exactly usLen iterations. A usLen of zero or less leaves the
            // initial 0xFFFF.
            while (usLen-- > 0)                                              // pass through message buffer
            {
                uIndex = (byte)(ucCRCLo ^ pucFrame[i++]);                    // calculate the CRC
                ucCRCLo = (byte)(ucCRCHi ^ CommonConstant.aucCRCHi[uIndex]);
                ucCRCHi = CommonConstant.aucCRCLo[uIndex];
            }

            // ucCRCLo is placed in the high byte, so callers that send the high byte first put
            // ucCRCLo on the wire before ucCRCHi.
            return (UInt16)(ucCRCHi | ucCRCLo << 8);
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        public string OpenFile()
        {
            // Only raises the program-wide open-file flag; it always returns null.
            Program.openFileFlag = 1;
            return null;
        }


        /// <summary>
        /// 读取文件
        /// </summary>
        /// <returns>返回成功或者失败</returns>
        public void ReadFile(OpenFileDialog openFileDialog)
        {
            FileOpt.GetInstance();
            // The path is stored before the read is attempted and set back to null if reading
            // fails. _checkImportFile uses that null to stop an upgrade.
            FileOpt.publicParams.FilePath = openFileDialog.FileName;
            bool result = false;
            try
            {
                using (FileStream UpFileStream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                using (BinaryReader UpFileBinReader = new BinaryReader(UpFileStream))
                {
                    // The whole file is loaded into BinChar in one read. Later frame slicing
                    // indexes this array directly.
                    FileOpt.publicParams.FileLength = (int)UpFileStream.Length;
                    FileOpt.publicParams.BinChar = UpFileBinReader.ReadBytes((int)UpFileStream.Length);
                    FileOpt.publicParams.FileInfo = openFileDialog.SafeFileName;
                    // With a file named a.bin of 2500 bytes, FileInfo becomes "a.bin  2500Bytes"
                    // followed by two CRLFs.
                    FileOpt.publicParams.FileInfo += "  " + UpFileStream.Length.ToString() + "Bytes\r\n\r\n";
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
                FileOpt.publicParams.FilePath = null;
                logger.Error(ex);
            }

            // Rounds up so a partial last pack counts. With 1024-byte frames and a 2500-byte file,
            // 2500/1024 = 2.44 gives 3 packs. This runs even when the read failed.
            FileOpt.publicParams.TotalPack = (int)Math.Ceiling((double)FileOpt.publicParams.FileLength / (double)UpGradeModel.Param.EachFrameLength);
            // Reports the load result with CID2 0 and current pack 0.
            Sent2WebSocketMsg(0, 0, result);
        }

        /// <summary>
        /// Classifies one serial reply by looking for known reply bytes anywhere in the buffer and
        /// updates the status bits that UpDataProcessing reads. It returns true when the reply was
        /// recognised and acted on. It returns false for a closed port, an empty buffer, unknown
        /// data, or an end reply that arrives before the last pack.
        /// </summary>
        public bool CheckFrame(byte[] ReceiveData)
        {
            if (SerialService.IsOpen())
            {
                if (ReceiveData.Length == 0)
                {
                    return false;
                }
                // Any non-empty reply clears the pending-data-command marker set after a frame is
                // sent.
                if ((CMD_TO_SEND & command.UPDATA_CMD) > 0)
                {
                    CMD_TO_SEND = command.OK;
                }

                // The reset reply is tested for both protocol columns before anything else, and
                // the matching column sets protocolId. All later reply bytes are looked up in that
                // column. A reset reply also starts a fresh session: the status becomes UpDating
                // plus ResetOk and the counter goes to zero.
                if (ReceiveData.Contains(UpDateParam.ResetOk[0]))
                {
                    UpDateParam.protocolId = 0;
                    UpDateParam.UpdataStatus = command.UpDating;
                    UpDateParam.UpdataStatus |= command.ResetOk;
                    UpDateParam.UpdateCount = 0;
                    return true;
                }
                else if (ReceiveData.Contains(UpDateParam.ResetOk[1]))
                {
                    UpDateParam.protocolId = 1;
                    UpDateParam.UpdataStatus = command.UpDating;
                    UpDateParam.UpdataStatus |= command.ResetOk;
                    UpDateParam.UpdateCount = 0;
                    return true;
                }
                else if (ReceiveData.Contains(UpDateParam.ShakeHandOk[UpDateParam.protocolId]))
                {
                    // A handshake reply only counts after a reset reply. Clearing RecOk keeps the
                    // state at exactly ResetOk|ShakeHandOk, which is what UpDataProcessing needs
                    // to send the pack count.
                    if ((UpDateParam.UpdataStatus & command.ResetOk) > 0)
                    {
                        UpDateParam.UpdataStatus &= (~command.RecOk);
                        UpDateParam.UpdataStatus |= command.ShakeHandOk;
                    }
                    return true;
                }
                else if (ReceiveData.Contains(UpDateParam.CRCError[UpDateParam.protocolId]))
                {
                    // The CRC flag stays set until the next accepted RecOk reply. While it is set,
                    // UpDataProcessing does not advance the frame counter.
                    UpDateParam.UpdataStatus |= command.CRCError;
                    return true;
                }
                else if (ReceiveData.Contains(UpDateParam.RecOk[UpDateParam.protocolId]))
                {
                    // A data ACK only counts after the handshake, and it clears any earlier CRC
                    // error.
                    if ((UpDateParam.UpdataStatus & command.ShakeHandOk) > 0)
                    {
                        UpDateParam.UpdataStatus &= (~command.CRCError);
                        UpDateParam.UpdataStatus |= command.RecOk;
                    }
                    return true;
                }
                else if (ReceiveData.Contains(UpDateParam.UpdataOK[UpDateParam.protocolId]))
                {
                    // The end reply counts as success only when the counter sits on the last pack
                    // index. For example, with 3 packs that means UpdateCount == 2.
                    if ((FileOpt.publicParams.TotalPack - 1) == UpDateParam.UpdateCount)
                    {
                        UpDateParam.UpdataStatus |= command.UpdataOK;
                        status |= command.UpdataOK;
                        return true;
                    }
                    else
                    {
                        // Otherwise progress is reported with current pack -1, the global status
                        // is cleared to 0, and the method falls through to return false.
                        Sent2WebSocketMsg(UpGradeModel.WsRecResult.Next, -1, true);
                        status = 0;
                    }
                }
            }
            return false;
        }

        

        /// <summary>
        /// Treats a null FilePath as "no file loaded". ReadFile leaves it null after a failed read.
        /// </summary>
        private static bool _checkImportFile()
        {
            //检验是否导入文件
            try
            {
                if (FileOpt.publicParams.FilePath == null)
                {
                    logger.Info("Does not import the file!");
                    return false;
                }
            }
            catch (Exception)
            {
                logger.Error("Does not import the file!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Serial sender thread for the default protocol. It resets the device at the normal baud
        /// rate, switches to the upgrade rate, and then only waits while replies drive the
        /// transfer.
        /// </summary>
        private void SendBinFileThread(object length)
        {
            SerialService.BaudRateChange(WebService.websitBps);
            // The reset goes out three times, 300 ms apart, at WebService.websitBps, before the
            // port changes speed.
            for (int i = 0; i < 3; i++)
            {
                SerialUpGradeProcessService.Step1Reset(UpGradeModel.Param.UpdateAddr);
                Thread.Sleep(300);
            }

            Thread.Sleep(500);

            // The port moves to the upgrade baud rate chosen in startUpLoad_btn_Click after a
            // further 500 ms pause.
            SerialService.BaudRateChange(BmsBps.upGradeBaudRate);

            // The file check comes after the reset and baud change, so those happen even when no
            // file is loaded.
            if (!_checkImportFile())
            {
                return;  //检验是否导入文件
            }

            UpGradeModel.Param.UpdateCount = 0;
            // This thread only waits; the reply handlers advance UpdateCount, and set it to
            // TotalPack when the BMS confirms the end.
            while (UpGradeModel.Param.UpdateCount < FileOpt.publicParams.TotalPack)
            {
                Thread.Sleep(500); // 延时500ms
            }
            // This clears FileOpt's counter, not the UpGradeModel.Param counter the loop waited
            // on.
            FileOpt.publicParams.UpdateCount = 0;
        }

        /// <summary>
        /// CAN counterpart of SendBinFileThread. It sends one reset to address 0, then calls
        /// CanUpGradeProcessService.Update every 100 ms until UpGradeModel.Param.UpdateCount
        /// reaches TotalPack.
        /// </summary>
        private void CanSendBinFileThread(object length)
        {
            CanUpGradeProcessService.Step1Reset(0);

            if (!_checkImportFile())
            {
                return;  //检验是否导入文件
            }

            UpGradeModel.Param.UpdateCount = 0;
            while (UpGradeModel.Param.UpdateCount < FileOpt.publicParams.TotalPack)
            {
                CanUpGradeProcessService.Update();// can传输
                Thread.Sleep(100);
            }
            FileOpt.publicParams.UpdateCount = 0;
        }

        /// <summary>
        /// Parallel-mode sender: one reset at the normal baud rate, then UpdateParallel every 100
        /// ms with no exit condition. The thread ends only when aborted by a later start or when
        /// the background process exits.
        /// </summary>
        private void SendBinFileParallelThread(object length)
        {
            SerialService.BaudRateChange(WebService.websitBps);
            // This loop runs exactly once, and the true argument is passed to the reset.
            for (int i = 0; i < 1; i++)
            {
                SerialUpGradeProcessService.Step1Reset(UpGradeModel.Param.UpdateAddr, true);
                Thread.Sleep(300);
            }

            while (true)
            {
                SerialUpGradeProcessService.UpdateParallel();// 并机 传输
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 开始更新按钮
        /// </summary>
        public string startUpLoad_btn_Click(UpgradeProtocolIDEnum protocolId, int adr, UpGradeModel.CommandInfo commandInfo)
        {
            // Checks the bus chosen in the command. It returns null when that bus is not open and
            // "Fail" for an unknown bus type, before any upgrade state is touched.
            switch (commandInfo.usbType)
            {
                case (int)BusDeviceTypeEnum.SERIAL:
                    // serialBaudRate is an index into the model's baud-rate array, and the result
                    // is used later by SendBinFileThread.
                    BmsBps.upGradeBaudRate = UpGradeModel.serialBaudRateArray[commandInfo.serialBaudRate];
                    if (!SerialService.IsOpen())
                    {
                        return null;
                    }
                    break;
                case (int)BusDeviceTypeEnum.CAN:
                    if (!CanService.IsOpen())
                    {
                        return null;
                    }
                    break;
                default:
                    return "Fail";
            }

            string ret = "success";
            // Clears the counters and status before the mode-specific start, so no state from an
            // earlier run carries over.
            UpGradeModel.Param.UpdateCount = 0;
            UpGradeModel.Param.UpdateSubCount = 0;
            UpGradeModel.Param.UpdateStatus = 0;
            UpGradeModel.Param.UpdateAddr = (byte)adr;
            Thread.Sleep(200);
            // Status moves from 0 to WAIT after a 200 ms pause.
            UpGradeModel.Param.UpdateStatus = command.WAIT;
            UpGradeModel.BtnStatus.CurStatus = UpGradeModel.BtnStatus.StartUpgrade;

            BmsBps.sentDelay = commandInfo.sentDelay;

            // Protocol values other than the three cases start nothing but still return "success".
            switch (protocolId)
            {
                case UpgradeProtocolIDEnum.DefaultId: // 普通BMS
                    // Any running sender thread is aborted first, so only one sender runs. An
                    // exception from Abort is logged and the new thread still starts.
                    if (SendReadFile != null)
                    {
                        try
                        {
                            SendReadFile.Abort();
                            Thread.Sleep(200);
                        }
                        catch
                        (Exception ex)
                        {
                            logger.Error(ex);
                        }
                    }
                    // The sender thread is chosen by the device type from DeviceTypeService, not
                    // by commandInfo.usbType. If the type is neither serial nor CAN, no thread
                    // starts.
                    int deviceType = DeviceTypeService.GetDeviceType();
                    if (deviceType == (int)DeviceTypeModel.DeviceTypeEnum.SerialEnum)
                    {
                        SendReadFile = new Thread(SendBinFileThread);         //初始化线程
                        SendReadFile.IsBackground = true;
                        SendReadFile.Start();
                    }
                    else if (deviceType == (int)DeviceTypeModel.DeviceTypeEnum.CanEnum)
                    {
                        SendReadFile = new Thread(CanSendBinFileThread);         //初始化线程
                        SendReadFile.IsBackground = true;
                        SendReadFile.Start();
                    }
                    break;
                case UpgradeProtocolIDEnum.Drgk01:
                    byte[] realData = { (byte)adr, 0x0d };
                    // Builds a 1363-protocol request with CID2 0x22 for this address and sends it
                    // on the serial port whatever bus was selected. The reply-driven flow then
                    // runs through CheckFrame and UpDataProcessing.
                    byte[] reqFrame = BmsSc1363.requestSM(0x22, (byte)adr, (byte)'J', (byte)'E', realData);
                    SerialService.SendDataToCom(reqFrame);
                    UpDateParam.UpdateCount = 0;
                    status |= command.UpDating;
                    // Pauses one second while the UI keeps pumping messages; this runs on the
                    // caller's thread.
                    Delay(1000);
                    break;
                case UpgradeProtocolIDEnum.Parallel:
                    if (SendReadFile != null)
                    {
                        try
                        {
                            SendReadFile.Abort();
                            Thread.Sleep(200);
                        }
                        catch
                        (Exception ex)
                        {
                            logger.Error(ex);
                        }
                    }
                    // Replaces any earlier sender with the endless parallel-mode loop.
                    SendReadFile = new Thread(SendBinFileParallelThread);         //初始化线程
                    SendReadFile.IsBackground = true;
                    SendReadFile.Start();
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 判断输入情况的状态是否相同
        /// </summary>
        /// <param name="InputStatus">对应的状态</param>
        /// <returns>状态相同返回true</returns>
        private bool _IsInputStatus(ulong InputStatus)
        {
            // Only the ResetOk, ShakeHandOk and RecOk bits are compared. WAIT, UpDating and
            // CRCError do not affect the result.
            ulong InputFilter = command.ResetOk | command.ShakeHandOk | command.RecOk;

            // Each case needs an exact masked pattern: ResetOk alone, ResetOk|ShakeHandOk, or all
            // three. So for a given status at most one case returns true. Any other input returns
            // false.
            switch (InputStatus)
            {
                case (command.ResetOk):
                    if ((UpDateParam.UpdataStatus & InputFilter) == InputStatus)
                    {
                        UpDateParam.UpdataStatus &= (~command.ShakeHandOk);
                        UpDateParam.UpdataStatus &= (~command.RecOk);
                        return true;
                    }
                    break;
                case (command.ShakeHandOk):
                    // Handshake stage: ResetOk and ShakeHandOk are set but RecOk is not.
                    if ((UpDateParam.UpdataStatus & InputFilter) == (command.ResetOk | InputStatus))
                    {
                        UpDateParam.UpdataStatus &= (~command.RecOk);
                        return true;
                    }
                    break;
                case (command.RecOk):
                    // Data stage: all three bits are set. This case clears nothing, so frames keep
                    // going out until CheckFrame or the completion step changes the status.
                    if ((UpDateParam.UpdataStatus & InputFilter) == (command.ResetOk | command.ShakeHandOk | InputStatus))
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 升级相关的数据
        /// </summary>
        public void UpDataProcessing()
        {
            // Sends whatever the current status calls for: the handshake bytes after a reset
            // reply, the pack count after a handshake reply, or the next data frame after a data
            // ACK. The three _IsInputStatus checks are mutually exclusive, so one call sends at
            // most one of these.
            int j = 0;
            int i = 0;
            // The two extra bytes hold the CRC appended after the frame data.
            byte[] UpLoadData = new byte[UpDateParam.EachFrameLength + 2];
            int framNum;
            // The handshake is the three bytes from the selected protocol row of ShakeHand.
            if (_IsInputStatus(command.ResetOk) && SerialService.IsOpen())
            {
                byte[] sendData = {UpDateParam.ShakeHand[UpDateParam.protocolId, 0],
                                   UpDateParam.ShakeHand[UpDateParam.protocolId, 1],
                                   UpDateParam.ShakeHand[UpDateParam.protocolId, 2]};
                SerialService.SendDataToCom(sendData, 0, sendData.Length);
            }

            if (_IsInputStatus(command.ShakeHandOk))
            {
                logger.Info("ShakeHandOk");
                //握手成功发送码数命令
                if (FileOpt.publicParams.TotalPack + 100 < 0xFF)
                {
                    // The pack count is sent as TotalPack + 100, in one byte if that is below
                    // 0xFF. For example, 3 packs give 103.
                    byte[] sendData = { (byte)(FileOpt.publicParams.TotalPack + 100) };
                    if (SerialService.IsOpen())
                    {
                        SerialService.SendDataToCom(sendData, 0, 1); //发送给对应串口
                    }
                }
                else
                {
                    // Otherwise the value goes as two bytes, high byte first. For example, 200
                    // packs give 300, sent as 0x01 0x2C.
                    int sendNum = FileOpt.publicParams.TotalPack + 100;
                    byte[] sendData = { (byte)((sendNum >> 8) & 0xff), (byte)(sendNum & 0xff) };
                    if (SerialService.IsOpen())
                    {
                        SerialService.SendDataToCom(sendData, 0, 2); //发送给对应串口
                    }
                }
            }

            // The frame to send is read from the counter before any increment below.
            framNum = UpDateParam.UpdateCount;

            if (_IsInputStatus(command.RecOk))
            {
                logger.Info("RecOk");
                //更新文件帧数据
                if (framNum < FileOpt.publicParams.TotalPack - 1)
                {

                    // For a frame before the last one, the full frame length is copied from
                    // BinChar. With 1024-byte frames, frame 1 takes bytes 1024 to 2047.
                    for (i = 0; i < UpDateParam.EachFrameLength; i++)
                    {
                        UpLoadData[j++] = FileOpt.publicParams.BinChar[framNum * UpDateParam.EachFrameLength + i];
                    }

                    Sent2WebSocketMsg(UpGradeModel.WsRecResult.Next, framNum, true);

                    // The counter advances only while RecOk is set and no CRC error is flagged.
                    // Under a CRC error the same index goes out again on the next call until a
                    // RecOk reply clears the flag.
                    if ((UpDateParam.UpdataStatus & command.RecOk) != 0)
                    {
                        if ((UpDateParam.UpdataStatus & command.CRCError) == 0)
                        {
                            UpDateParam.UpdateCount++;
                        }
                    }
                }
                if (framNum == (FileOpt.publicParams.TotalPack - 1))
                {
                    logger.Info("已经更新到最后一帧");
                    int k;
                    // The last frame copies the remaining file bytes. In the 2500-byte example
                    // that is bytes 2048 to 2499, 452 bytes in all.
                    for (k = framNum * UpDateParam.EachFrameLength; k < FileOpt.publicParams.FileLength; k++)
                    {
                        UpLoadData[j++] = FileOpt.publicParams.BinChar[k];
                    }
                    // The rest of the frame is padded with 0xFF up to TotalPack full frames, so
                    // every frame has the same length. In the example, indexes 2500 to 3071 give
                    // 572 padding bytes and j ends at 1024.
                    for (int l = UpDateParam.EachFrameLength * FileOpt.publicParams.TotalPack; k < l; k++)
                    {
                        UpLoadData[j++] = 0XFF;
                    }
                    // This sets the counter to the last pack's index, 2 in the 2500-byte example
                    // (also for a file of whole packs). The increment below then makes it 3, which
                    // equals TotalPack, so the completion branch further down runs.
                    UpDateParam.UpdateCount = framNum;
                    if ((UpDateParam.UpdataStatus & command.RecOk) != 0)
                    {

                        if ((UpDateParam.UpdataStatus & command.CRCError) == 0)
                        {
                            UpDateParam.UpdateCount++;
                        }

                    }
                }
                // The CRC covers only the j data bytes and is appended after them, making a frame
                // of EachFrameLength + 2 bytes.
                ushort crc16 = ModbusCrc16(UpLoadData, j);
                UpLoadData[j++] = (byte)((crc16 >> 8) & 0xff);
                UpLoadData[j++] = (byte)(crc16 & 0xff);
                if (SerialService.IsOpen())
                {
                    SerialService.SendDataToCom(UpLoadData, 0, j); //发送给对应串口
                }
                // Marks a data frame as outstanding until CheckFrame sees the next reply.
                CMD_TO_SEND = command.UPDATA_CMD;

                logger.Info(FileOpt.publicParams.TotalPack.ToString() + "/" + UpDateParam.UpdateCount.ToString());
                // Completion: when the counter reaches TotalPack, the last pack index is reported
                // and both status words go back to Run. This clears every bit, so no further
                // handshake or frame is sent.
                if (UpDateParam.UpdateCount == FileOpt.publicParams.TotalPack)
                {
                    Sent2WebSocketMsg(UpGradeModel.WsRecResult.Next, UpDateParam.UpdateCount - 1, true);
                    UpDateParam.UpdataStatus = command.Run;
                    status = command.Run;
                }

            }

            // WAIT is set on every call. It is outside the _IsInputStatus mask, so it does not
            // change which stage runs next.
            UpDateParam.UpdataStatus |= command.WAIT;
        }

        /// <summary>
        /// 升级参数
        /// </summary>
        public class UpDateParam
        {
            /// <summary>
            /// 构造器
            /// </summary>
            public UpDateParam() { }

            /// <summary>
            /// 协议类型Id
            /// </summary>
            public static int protocolId = 0;

            /// <summary>
            /// 每帧长度
            /// </summary>
            public static int EachFrameLength = 1024;

            /// <summary>
            /// 复位应答命令
            /// </summary>
            public static Byte[] ResetOk = { 0x3c, 0x5a };//默认BMS的/协议1的

            /// <summary>
            /// 握手命令
            /// </summary>
            public static Byte[,] ShakeHand = { { 0x78, 0x79, 0x7A }, { 0x89, 0x69, 0x83 } }; //默认BMS的/协议1的

            /// <summary>
            /// 握手应答命令
            /// </summary>
            public static Byte[] ShakeHandOk = { 0x41, 0x84 };//默认BMS的/协议1的

            /// <summary>
            /// 数据下载ACK命令
            /// </summary>
            public static Byte[] RecOk = { 0x30, 0x82 };//默认BMS的/协议1的

            /// <summary>
            /// 数据下载结束命令
            /// </summary>
            public static Byte[] UpdataOK = { 0x32, 0x79 };//默认BMS的/协议1的

            /// <summary>
            /// CRC命令
            /// </summary>
            public static Byte[] CRCError = { 0x43, 0x70 };//默认BMS的/协议1的

            /// <summary>
            /// 更新状态
            /// </summary>
            public static UInt64 UpdataStatus = command.Run;

            /// <summary>
            /// 文件长度
            /// </summary>
            public static int FileLength = 0;

            /// <summary>
            /// 升级数目
            /// </summary>
            public static int UpdateCount = 0;

            /// <summary>
            /// 进度打开
            /// </summary>
            public static int ProgressOpened = 0;

            /// <summary>
            /// 进度刷新
            /// </summary>
            public static int ProgressRefresh = 0;

            /// <summary>
            /// 总包数
            /// </summary>
            public static int totalPack = 0;

            /// <summary>
            /// 更新文件
            /// </summary>
            public static Byte[] Binchar = new Byte[0];
        }

        /// <summary>
        /// 获得参数command
        /// </summary>
        public class command
        {
            /// <summary>
            /// 进入更新属性
            /// </summary>
            public const UInt64 ResetOk = 0x0001;

            /// <summary>
            /// 握手成功属性
            /// </summary>
            public const UInt64 ShakeHandOk = 0x0002;

            /// <summary>
            /// 更新中属性
            /// </summary>
            public const UInt64 UpDating = 0x0004;

            /// <summary>
            /// 更新成功属性
            /// </summary>
            public const UInt64 UpdataOK = 0x0008;

            /// <summary>
            /// 运行属性
            /// </summary>
            public const UInt64 Run = 0x0010;

            /// <summary>
            /// 更新失败属性
            /// </summary>
            public const UInt64 FAILED = 0x0020;

            /// <summary>
            /// 更新指令
            /// </summary>
            public const UInt64 UPDATA_CMD = 0x0040;

            /// <summary>
            /// OK
            /// </summary>
            public const UInt64 OK = 0x0080;

            /// <summary>
            /// 接收数据确认
            /// </summary>
            public const UInt64 RecOk = 0x0100;

            /// <summary>
            /// CRC确认
            /// </summary>
            public const UInt64 CRCError = 0x0200;

            /// <summary>
            /// 进入等待动作
            /// </summary>
            public const UInt64 WAIT = 0x0400;
        }

        /// <summary>
        /// Static speed and timing settings shared by the start handler and the sender threads.
        /// </summary>
        public static class BmsBps
        {
            /// <summary>
            /// Replaced from the model's baud-rate array on each serial start, and applied by
            /// SendBinFileThread after the reset.
            /// </summary>
            public static string upGradeBaudRate = "9600";
            public static int canBps = 0;
            /// <summary>
            /// Copied from the start command on each start; no member shown here reads it.
            /// </summary>
            public static int sentDelay = 0;
        }
    }
}
