/*
 * A view receives its SerialService through SetService and handles serial close and receive
 * events.
 */
using BmsApplication.Model;
using BmsApplication.Service;

namespace BmsApplication.Interface
{
    public interface ISerialView
    {
        void SetService(SerialService service);
        void CloseComEvent(object sender, SerialPortEventArgs e);
        void ComReceiveDataEvent(object sender, SerialPortEventArgs e);
    }
}
