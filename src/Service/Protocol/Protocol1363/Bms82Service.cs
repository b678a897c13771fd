/*
 * Builds calibration frames, hands them to ProtocolTxRx and stores the send result on the shared
 * Protocol82Model instance. One DataCalibration overload serializes every value in a CommandInfo,
 * scaling the eight fixed fields by 100 through _setValue. The other fills every slot with the
 * Protocol82Model.NotAdjust marker except the one slot picked by type and loc. Both write each
 * value as two bytes from ConvertUtil.Int16ToHex8. Callers read the outcome from the model after a
 * call.
 */
using BmsApplication.Model;
using BmsApplication.Util;
using System.Collections.Generic;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms82Service //数据校准
    {
        private static volatile Bms82Service _bms82Service;

        private Bms82Service()
        {
        }

        public static Bms82Service GetInstance()
        {
            if (_bms82Service == null)
            {
                lock (Locker)
                {
                    if (_bms82Service == null)
                    {
                        _bms82Service = new Bms82Service();
                    }
                }
            }
            return _bms82Service;
        }

        //发送响应
        public static byte[] SU_sent_82_Service(byte type, int basicTotal, int volTotal
            , int tempTotal, int loc, byte[] adjustData)
        {
            return null;
        }

        //把数字16进制转换为16进制 保存
        private static List<byte> _addData(List<byte> data, int input)
        {
            // Adds exactly two bytes to the passed list and returns that same list, so reassigning
            // its result keeps the same list.
            byte[] inputB = ConvertUtil.Int16ToHex8(input);
            data.Add(inputB[0]);
            data.Add(inputB[1]);
            return data;
        }

        //计算扩大倍数
        private static int _setValue(double input, double scale)
        {
            // 32767 is passed through unscaled; every other value is multiplied by scale and
            // truncated toward zero, e.g. 1.237 with scale 100 gives 123. The product is taken in
            // decimal, so 1.15 gives 115 rather than the double's 114.99999999999999.
            if (input != 32767)
                return (int)((decimal)input * (decimal)scale);
            else
                return (int)input;
        }

        #region 软件模式下 控制柜操作
        //数据校准 管理软件 console 1364
        public static string DataCalibration(string protocol, byte ver, byte adr, byte cid1, byte cid2
            , Model.Protocol82Model.CommandInfo commandInfo)
        {
            // The frame length is 1 + 2 × (11 + num_of_cells + num_of_TEMPs): kind byte, eight
            // scaled fields, cycle count, cell count, cells, temperature count, temperatures. For
            // example, 16 cells and 4 temperatures give 63 bytes.
            List<byte> sendData = new List<byte>();
            //DataKind 1个字节
            sendData.Add(0x01);

            //保存操作指令
            sendData = _addData(sendData, _setValue(commandInfo.zero_C, 100));
            sendData = _addData(sendData, _setValue(commandInfo.CHG_C_1_less_5A, 100));
            sendData = _addData(sendData, _setValue(commandInfo.CHG_C_2_greater_5A, 100));
            sendData = _addData(sendData, _setValue(commandInfo.DISCH_C_1_less_5A, 100));
            sendData = _addData(sendData, _setValue(commandInfo.DISCH_C_2_greater_5A, 100));
            sendData = _addData(sendData, _setValue(commandInfo.Design_capacity, 100));
            sendData = _addData(sendData, _setValue(commandInfo.Full_CHG_capacity, 100));
            sendData = _addData(sendData, _setValue(commandInfo.Remaining_capacity, 100));
            sendData = _addData(sendData, commandInfo.num_of_CHG_and_DISCH_cycles);
            sendData = _addData(sendData, commandInfo.num_of_cells);
            //各节电池电压
            for (int i = 0; i < commandInfo.num_of_cells; i++)
            {
                // cell_V_list, and TEMP_list below, must hold at least as many entries as their
                // counts, or indexing past the end throws.
                sendData = _addData(sendData, commandInfo.cell_V_list[i]);
            }
            sendData = _addData(sendData, commandInfo.num_of_TEMPs);
            //各温度
            for (int i = 0; i < commandInfo.num_of_TEMPs; i++)
            {
                sendData = _addData(sendData, commandInfo.TEMP_list[i]);
            }

            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, sendData.ToArray());
            Model.Protocol82Model.GetInstance().Result = result;
            Model.Protocol82Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            // loc, type and isCalibrate are only stored on the model; they do not affect the frame
            // that is sent.
            Model.Protocol82Model.GetInstance().loc = commandInfo.loc;
            Model.Protocol82Model.GetInstance().type = commandInfo.type;
            Model.Protocol82Model.GetInstance().isCalibrate = commandInfo.isCalibrate;
            if (result)
                return "success";
            return null;
        }
        #endregion

        #region 软件模式下 管理软件操作
        //数据校准 管理软件 console 1363
        public static string DataCalibration(string protocol, byte ver, byte adr, byte cid1, byte cid2
                    , byte type, int basicTotal, int volTotal, int tempTotal
                    , int loc, int[] adjustData)
        {
            // loc arrives 1-based within its section; from here it is a 0-based slot index, with
            // each slot two bytes wide and starting at byte 1.
            loc -= 1;
            //数据，dataKinds共1+2*basicTotal+2*volTotal+2+2*tempTotal+2个字节
            basicTotal *= 2;
            volTotal *= 2;
            tempTotal *= 2;
            byte[] commandData = new byte[1 + basicTotal + volTotal + 2 + tempTotal + 2];//1+基本信息长度+电压信息长度+电压数量两个字节+温度信息长度+温度数量两个字节

            //DataKind 1个字节
            commandData[0] = 0x01;

            // Each pass writes two bytes and every section length is even, so target lands exactly
            // on each boundary.
            int target = 1;
            /* 基本信息1*/
            for (; target < (1 + basicTotal);)
            {
                //基本数据默认不校准
                commandData[target++] = Model.Protocol82Model.NotAdjust[0];
                commandData[target++] = Model.Protocol82Model.NotAdjust[1];
            }

            /* 电压2*/
            //电压数量 2个字节
            byte[] volTotalB = ConvertUtil.Int16ToHex8(volTotal / 2);
            // The count field holds the original count, so the doubled byte length is halved back.
            commandData[target++] = volTotalB[0];
            commandData[target++] = volTotalB[1];
            for (; target < (1 + basicTotal + volTotal + 2);)
            {
                //电压数据默认不校准
                commandData[target++] = Model.Protocol82Model.NotAdjust[0];
                commandData[target++] = Model.Protocol82Model.NotAdjust[1];
            }


            /*温度3*/
            //温度数量 2个字节
            byte[] tempTotalB = ConvertUtil.Int16ToHex8(tempTotal / 2);
            commandData[target++] = tempTotalB[0];
            commandData[target++] = tempTotalB[1];
            //温度数据默认不校准
            for (; target < (1 + basicTotal + volTotal + 2 + tempTotal + 2);)
            {
                commandData[target++] = Model.Protocol82Model.NotAdjust[0];
                commandData[target++] = Model.Protocol82Model.NotAdjust[1];
            }

            // Shifts loc past earlier sections and their count fields, measured in slots. With 8
            // basic, 16 voltage and 4 temperature values (61 bytes), type 2 and loc 3 become 2 +
            // (16+2)/2 = 11, which is byte 23, the third voltage after the count at bytes 17–18.
            // Type 3 and loc 1 become 0 + (16+2+32+2)/2 = 26, byte 53.
            switch (type)
            {
                case 1://基本数据
                    break;
                case 2://电压
                    loc += (basicTotal + 2) / 2;
                    break;
                case 3://温度
                    loc += (basicTotal + 2 + volTotal + 2) / 2;
                    break;
                default:
                    // Any other type returns null before anything is sent, and the model is left
                    // untouched.
                    return null;
            }

            //计算数组下标
            byte[] tranData = ConvertUtil.Int16ToHex8(adjustData[0]);
            // Only adjustData[0] is used; it replaces the NotAdjust marker in the chosen slot. loc
            // must lie between 1 and that section's count for the write to land in that section.
            commandData[1 + (loc * 2)] = tranData[0];
            commandData[1 + (loc * 2) + 1] = tranData[1];

            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, commandData);
            // Only Result and Cid2 are updated here, so loc, type and isCalibrate keep whatever an
            // earlier call stored.
            Model.Protocol82Model.GetInstance().Result = result;
            Model.Protocol82Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (result)
                return "success";
            return null;
        }
        #endregion

        //接收命令
        public Model.Protocol82Model SM_Response_82_Service(byte[] rep)
        {
            return Model.Protocol82Model.GetInstance();
        }
        private static readonly object Locker = new object();
    }
}
