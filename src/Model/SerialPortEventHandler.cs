/*
 * Its signature matches ISerialView's CloseComEvent and ComReceiveDataEvent, so those methods can
 * subscribe.
 */
namespace BmsApplication.Model
{
    public delegate void SerialPortEventHandler(object sender, SerialPortEventArgs e);
}
