namespace BmsApplication.Service.CAN.PCAN { public enum TPCANDevice : byte { } public enum TPCANMessageType : byte { } }
namespace BmsApplication.Service.Protocol.NMEA { }
