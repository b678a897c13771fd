/*
 * Builds and sends single-setting write commands to a battery management device, then reports the
 * outcome as JSON. Each setter turns its value into data bytes and builds a four-byte payload of
 * commandGroup, a command type and two data bytes. It hands that payload, with the framing fields
 * protocol, ver, adr, cid1 and cid2, to Tx on the ProtocolTxRx singleton. Values wider than 16
 * bits, and address strings, are split over two or four Tx calls, each with its own fixed command
 * type. After sending, each setter writes Result and Cid2 into the shared Protocol8A8BModel
 * singleton and returns that model as JSON on success, or null on failure. Because the model is
 * one shared object, the returned JSON holds whatever the most recent setter stored.
 */
using BmsApplication.Util;
using System;
using System.Text;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    /// <summary>
    /// The setters are static, so callers can use them without GetInstance; the lazily created
    /// instance is needed only to reach the instance method SM_Response_8B_Service.
    /// </summary>
    public class Bms8BService
    {
        /// <summary>
        /// Marked volatile so a thread that reads a non-null reference outside the lock also sees a
        /// fully constructed object, which double-checked locking depends on.
        /// </summary>
        private static volatile Bms8BService _bms8BService;
        /// <summary>
        /// A private lock object means no outside code can lock on it and stall GetInstance.
        /// </summary>
        private static readonly object Locker = new object();


        /// <summary>
        /// Double-checked creation: the outer null check skips the lock once the instance exists,
        /// and the inner check stops two threads that both saw null from each building an instance.
        /// </summary>
        public static Bms8BService GetInstance()
        {
            // Fast path: once created, later calls return without taking the lock.
            if (_bms8BService == null)
            {
                lock (Locker)
                {
                    // A second thread may have created the instance while this one waited for the
                    // lock, so the check is repeated here.
                    if (_bms8BService == null)
                    {
                        _bms8BService = new Bms8BService();
                    }
                }
            }

            return _bms8BService;
        }

        /// <summary>
        /// Private so that instances can only come from GetInstance.
        /// </summary>
        private Bms8BService()
        {
        }

        public static byte[] SU_sent_8B_Service()
        {
            return null;
        }

        /// <summary>
        /// Sends one frame carrying commandDataF with no scaling, so the caller must already supply
        /// the value in the device's integer units. Result and Cid2 are written to the model before
        /// the success check, so a failed send still leaves Result false for anyone reading the
        /// model afterwards.
        /// </summary>
        public static String Start_C_limit(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            // Int16ToHex8 supplies the two data bytes; data[0] and data[1] are placed in that
            // index order after the group and type bytes.
            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            // The boolean from Tx is the only success signal used here; no reply payload is read
            // or checked in this method.
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            // Cid2 is stored as the hex-string form of the byte, which is what appears in the
            // JSON, rather than as the raw byte.
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            // A null return, not an error object, tells the caller the send failed, so callers
            // must test for null before parsing the JSON.
            if (!result)
            {
                return null;
            }
            // The JSON is built from the shared model, so it also carries any commandType that an
            // earlier setter left there.
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Same single-frame path as Start_C_limit. The value is sent as given, with no scaling or
        /// range check here, so whatever Int16ToHex8 does with values beyond 16 bits decides what
        /// reaches the device.
        /// </summary>
        public static String Short_circuit_gear(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Scales the rate to hundreds before encoding: 9600 is sent as 96 and 115200 as 1152.
        /// Integer division truncates toward zero, so 9650 is also sent as 96 and any remainder
        /// below 100 is dropped.
        /// </summary>
        public static String Baud_rate(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            // Overwriting the parameter means the encoding step and everything after it see only
            // the scaled value, never the original rate.
            commandDataF = commandDataF / 100;
            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Sends the temperature value unscaled in one frame. Any offset or sign handling must be
        /// done by the caller, because this method adds none before Int16ToHex8.
        /// </summary>
        public static String Heating_start_TEMP(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Written as its own frame, separate from Heating_start_TEMP. Nothing here compares the
        /// two thresholds, so the device receives each value exactly as passed in.
        /// </summary>
        public static String Heating_release_TEMP(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Encodes the voltage as a plain integer with no multiplier, unlike
        /// Battery_full_charge_cut_off_V, which multiplies by 100. The caller must therefore pass
        /// the value already in device counts.
        /// </summary>
        public static String Heating_start_V(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame. The caller chooses commandType, and it is sent as given, so a
        /// wrong type writes this value into a different setting.
        /// </summary>
        public static String Heating_release_V(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// The only change applied to commandDataF is the two-byte encoding. The frame layout and
        /// the model update match the other int setters.
        /// </summary>
        public static String NTC_TEMP_DIF_alarm(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame. Because Result and Cid2 are shared, a caller that reads the model
        /// after another setter runs sees that setter's outcome, not this one's.
        /// </summary>
        public static String Parallel_pack_V_DIF(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Writes two addresses in four frames, using fixed command types from CommandTypeMask
        /// rather than a caller-supplied one. For each address, Ip2Hex16Bytes output indexes 0 and
        /// 1 go into the first frame and 2 and 3 into the second, so that helper must return at
        /// least four bytes or the indexing throws IndexOutOfRangeException.
        /// </summary>
        public static String SNMP_trap_addr(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, String trapAddr1, String trapAddr2)
        {

            byte[] data = Util.ConvertUtil.Ip2Hex16Bytes(trapAddr1);
            byte[] data2 = Util.ConvertUtil.Ip2Hex16Bytes(trapAddr2);
            // All four sends are separate statements that run before their results are combined,
            // so a failure on one frame does not stop the rest from being sent. The device can end
            // up with only part of an address updated while the method returns null.
            bool trap1FirstSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.SnmpTrapAddr11, data[0], data[1] });
            bool trap1SecondSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.SnmpTrapAddr12, data[2], data[3] });
            bool trap2FirstSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.SnmpTrapAddr21, data2[0], data2[1] });
            bool trap2SecondSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.SnmpTrapAddr22, data2[2], data2[3] });
            // The non-short-circuit & works on flags that are already computed, so result is true
            // only when all four Tx calls reported success.
            bool result = trap1FirstSent & trap1SecondSent & trap2FirstSent & trap2SecondSent;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Sends the address as two frames with the fixed RemoteServerIpAddr1 and
        /// RemoteServerIpAddr2 types. The commandType argument goes into no frame; it is only
        /// copied into the model for the JSON reply.
        /// </summary>
        public static String Remote_server_IP_addr(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, String serverIp)
        {

            // Bytes 0 and 1 of the converted address go in the first frame and bytes 2 and 3 in
            // the second, so the conversion must yield at least four bytes.
            byte[] data = Util.ConvertUtil.Ip2Hex16Bytes(serverIp);
            bool firstSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.RemoteServerIpAddr1, data[0], data[1] });
            bool secondSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.RemoteServerIpAddr2, data[2], data[3] });
            bool result = firstSent & secondSent;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            // Storing commandType lets the JSON identify which setting the reply belongs to.
            // Setters that do not assign it leave the value from an earlier call in the shared
            // model.
            BmsApplication.Model.Protocol8A8BModel.GetInstance().commandType = commandType;
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// The port takes the same two-byte path as the other 16-bit settings. The caller's
        /// commandType is both sent in the frame and copied into the model, unlike most setters,
        /// which only send it.
        /// </summary>
        public static String Remote_service_port_Num(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int port)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(port);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            BmsApplication.Model.Protocol8A8BModel.GetInstance().commandType = commandType;
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Encodes a 32-bit value with Int32ToHex8 and splits it across the GpsLongitudeValueH and
        /// GpsLongitudeValueL types. Bytes 0 and 1 go in the H frame and bytes 2 and 3 in the L
        /// frame. Both frames are sent before the results are combined, and any fixed-point scaling
        /// of the coordinate is left to the caller.
        /// </summary>
        public static String GPS_longitude_value(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int32ToHex8(commandDataF);
            bool firstSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.GpsLongitudeValueH, data[0], data[1] });
            bool secondSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.GpsLongitudeValueL, data[2], data[3] });
            bool result = firstSent & secondSent;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Uses the same two-frame split as GPS_longitude_value, with the fixed GpsLatitudeValueH
        /// and GpsLatitudeValueL types placed in the frames. The result is true only when both
        /// sends succeed.
        /// </summary>
        public static String GPS_latitude_value(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int32ToHex8(commandDataF);
            bool firstSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.GpsLatitudeValueH, data[0], data[1] });
            bool secondSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.GpsLatitudeValueL, data[2], data[3] });
            bool result = firstSent & secondSent;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single frame with the value sent unscaled. Like the other single-frame setters, the
        /// model's commandType is not updated here.
        /// </summary>
        public static String Gyro_Install_settings(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Writes the X-axis setting as one unscaled frame; the Y and Z setters below follow the
        /// identical path with their own caller-supplied command types.
        /// </summary>
        public static String Gyro_X_axis_restoration_position(String protocol, byte ver, byte adr, byte cid1, byte
                cid2, byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Same as the X-axis setter. The axis is chosen only by the commandType the caller passes,
        /// since the method body does not differ.
        /// </summary>
        public static String Gyro_Y_axis_restoration_position(String protocol, byte ver, byte adr, byte cid1, byte
                cid2, byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Same as the other axis setters. If the wrong commandType is passed, the value is written
        /// to whichever setting that type selects.
        /// </summary>
        public static String Gyro_Z_axis_restoration_position(String protocol, byte ver, byte adr, byte cid1, byte
                cid2, byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Rounds the double to an unsigned 32-bit count and sends it in two frames: the upper 16
        /// bits under TotalMileageH and the lower 16 bits under TotalMileageL. The result is true
        /// only when both frames were accepted.
        /// </summary>
        public static String TOT_mileage(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, Double commandDataF)
        {

            // Convert.ToUInt32 rounds to the nearest integer, ties to even, and throws
            // OverflowException for values that round below zero or above uint.MaxValue.
            // BitConverter.GetBytes uses host byte order; on a little-endian host, 100000
            // (0x000186A0) gives A0 86 01 00, so the frames carry 00 01 and then 86 A0.
            byte[] data = BitConverter.GetBytes(Convert.ToUInt32(commandDataF));
            bool firstSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.TotalMileageH, data[3], data[2] });
            bool secondSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.TotalMileageL, data[1], data[0] });
            bool result = firstSent & secondSent;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            // The H type stands in for this two-frame setting in the model, so the JSON reports
            // TotalMileageH even though two types were sent.
            BmsApplication.Model.Protocol8A8BModel.GetInstance().commandType = (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.TotalMileageH;
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Same split as TOT_mileage with the TotalChargeCapH and TotalChargeCapL types. For
        /// example, 1234.6 rounds to 1235 (0x000004D3); on a little-endian host the H frame carries
        /// 00 00 and the L frame 04 D3.
        /// </summary>
        public static String TOT_charge_CAP(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, Double commandDataF)
        {

            // Rounding happens before the split, so a fractional part never reaches the device;
            // negative input throws before any frame is sent.
            byte[] data = BitConverter.GetBytes(Convert.ToUInt32(commandDataF));
            bool firstSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.TotalChargeCapH, data[3], data[2] });
            bool secondSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.TotalChargeCapL, data[1], data[0] });
            bool result = firstSent & secondSent;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            BmsApplication.Model.Protocol8A8BModel.GetInstance().commandType = (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.TotalChargeCapH;
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Same split with the discharge H and L types. On a little-endian host, 65536 (0x00010000)
        /// sends 00 01 in the H frame and 00 00 in the L frame, which shows the carry moving into
        /// the high word.
        /// </summary>
        public static String TOT_DISCH_CAP(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, Double commandDataF)
        {

            byte[] data = BitConverter.GetBytes(Convert.ToUInt32(commandDataF));
            bool firstSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.TotalDischargeCapH, data[3], data[2] });
            bool secondSent = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.TotalDischargeCapL, data[1], data[0] });
            bool result = firstSent & secondSent;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            BmsApplication.Model.Protocol8A8BModel.GetInstance().commandType = (byte)BmsApplication.Model.Protocol8A8BModel.CommandTypeMask.TotalDischargeCapH;
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame. Reporting intervals for the moving, stationary and storage states
        /// are separate settings, each chosen by its own commandType.
        /// </summary>
        public static String Report_frequency_when_moving(String protocol, byte ver, byte adr, byte cid1, byte cid2,
                byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Same path as Report_frequency_when_moving; the value is sent exactly as given, with no
        /// unit conversion.
        /// </summary>
        public static String Report_frequency_when_stationary(String protocol, byte ver, byte adr, byte cid1, byte cid2,
                byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());
        }

        /// <summary>
        /// Same path as the other reporting-interval setters, and it likewise leaves the model's
        /// commandType untouched.
        /// </summary>
        public static String Report_frequency_during_storage(String protocol, byte ver, byte adr, byte cid1, byte cid2,
                byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame; any unit conversion of the time value is left to the caller.
        /// </summary>
        public static String Estimated_DISCH_time(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Sends the current threshold unscaled in one frame, unlike C_limit_starting_C, which
        /// multiplies by 10 before encoding.
        /// </summary>
        public static String Charge_OC_PROT_2_C_value(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame for the delay that pairs with Charge_OC_PROT_2_C_value. The two
        /// values are written by independent calls with separate results.
        /// </summary>
        public static String Charge_OC_PROT_2_delay_time(String protocol, byte ver, byte adr, byte cid1, byte cid2,
                byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Multiplies volts by 100 before encoding, so 3.65 is sent as 365. Convert.ToInt16 rounds
        /// to the nearest integer, which absorbs floating-point error when 3.65*100 lands just off
        /// 365. A scaled value outside the short range, such as 327.68 becoming 32768, throws
        /// OverflowException before anything is sent.
        /// </summary>
        public static String Battery_full_charge_cut_off_V(String protocol, byte ver, byte adr, byte cid1, byte cid2,
                byte commandGroup, byte commandType, Double commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(Convert.ToInt16(commandDataF * 100));
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// No scaling: the double is only rounded to the nearest integer, with ties going to the
        /// even neighbour, so 2.5 is sent as 2 and 3.5 as 4.
        /// </summary>
        public static String Battery_full_charge_cut_off_C(String protocol, byte ver, byte adr, byte cid1, byte cid2,
                byte commandGroup, byte commandType, Double commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(Convert.ToInt16(commandDataF));
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame; the delay value passes straight to Int16ToHex8.
        /// </summary>
        public static String Enter_normal_sleep_delay_time(String protocol, byte ver, byte adr, byte cid1, byte cid2,
                byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame; it follows the same send, record and return order as the other
        /// int setters.
        /// </summary>
        public static String Regular_wake_up_time_during_normal_sleep(String protocol, byte ver, byte adr, byte cid1,
                byte cid2, byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame. The result only reflects whether Tx succeeded; the device's
        /// stored value is not read back.
        /// </summary>
        public static String DISCH_wakeup_turn_on_DISCH_MOS_delay(String protocol, byte ver, byte adr, byte cid1,
                byte cid2, byte commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Sends the value as given in one frame. Any value fits the same two-byte encoding,
        /// because nothing here limits it to particular values.
        /// </summary>
        public static String Communication_CHG_enable(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame for the lower cell threshold. Nothing here checks it against
        /// Cell_fail_H_V.
        /// </summary>
        public static String Cell_fail_L_V(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame for the upper cell threshold, written independently of
        /// Cell_fail_L_V.
        /// </summary>
        public static String Cell_fail_H_V(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame; the delay is passed straight to Int16ToHex8.
        /// </summary>
        public static String Deep_sleep_delay(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());
        }

        /// <summary>
        /// Single unscaled frame; temperature offsets, if the device uses any, must be applied by
        /// the caller.
        /// </summary>
        public static String Battery_H_TEMP_2_PROT(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());
        }

        /// <summary>
        /// Single unscaled frame, so the caller passes the state-of-charge value in the device's
        /// integer units.
        /// </summary>
        public static String SOC_L_PROT(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup,
                byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Multiplies by 10 and rounds to the nearest integer with ties to even. For example, 0.5
        /// is sent as 5, and 0.25 gives exactly 2.5, which becomes 2. A scaled value outside the
        /// short range throws OverflowException before sending.
        /// </summary>
        public static String C_limit_starting_C(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, Double commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(Convert.ToInt16(commandDataF * 10));
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Single unscaled frame, so a fractional coefficient must already be converted to an
        /// integer by the caller.
        /// </summary>
        public static String C_coefficient(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte
                commandGroup, byte commandType, int commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(commandDataF);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Takes a double but only rounds it, with no scaling, so 4.4 is sent as 4. Values outside
        /// the short range throw OverflowException.
        /// </summary>
        public static String Num_of_TEMPs(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup,
                byte commandType, Double commandDataF)
        {

            byte[] data = Util.ConvertUtil.Int16ToHex8(Convert.ToInt16(commandDataF));
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandGroup, commandType, data[0], data[1] });
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Result = result;
            BmsApplication.Model.Protocol8A8BModel.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (!result)
            {
                return null;
            }
            return JSONUtil.Convert2Json(BmsApplication.Model.Protocol8A8BModel.GetInstance());

        }

        /// <summary>
        /// Returns the shared model singleton, whose contents are the Result, Cid2 and commandType
        /// last written by any setter in this class.
        /// </summary>
        public BmsApplication.Model.Protocol8A8BModel SM_Response_8B_Service(byte[] rep)
        {
            return BmsApplication.Model.Protocol8A8BModel.GetInstance();
        }
    }
}
