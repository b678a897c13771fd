// Stand-in for the physical CAN bus that the PCAN and GCAN adapters and the BMS hang on.
// A frame one node puts on the bus reaches every other node that is online: the adapters' receive
// queues and the BMS stand-in (CanBms). A frame no other node takes is not acknowledged, which the
// sending adapter reports as an ACK error in its error state.
using System.Collections.Generic;

namespace BmsApplication.Stubs.Can
{
    /// <summary>One CAN frame as it travels on the bus: identifier, flags and DLC data bytes.</summary>
    public class CanBusFrame
    {
        public uint Id;
        public bool Extended;
        public bool Remote;
        public byte[] Data;
    }

    /// <summary>An adapter's connection to the bus: online once started, with its receive queue.</summary>
    public class CanBusPort
    {
        private readonly Queue<CanBusFrame> _rx = new Queue<CanBusFrame>();
        public volatile bool Online;
        /// <summary>Frames sent without acknowledgement since the error state was last read.</summary>
        public int AckErrors;

        public void Deliver(CanBusFrame frame)
        {
            lock (_rx) _rx.Enqueue(frame);
        }

        public bool TryTake(out CanBusFrame frame)
        {
            lock (_rx)
            {
                frame = _rx.Count > 0 ? _rx.Dequeue() : null;
                return frame != null;
            }
        }

        public int Pending
        {
            get { lock (_rx) return _rx.Count; }
        }

        public void Clear()
        {
            lock (_rx) _rx.Clear();
        }

        /// <summary>Puts a frame on the bus from this port.</summary>
        public void Send(CanBusFrame frame)
        {
            if (!CanBus.Carry(this, frame))
            {
                AckErrors++;
            }
        }
    }

    public static class CanBus
    {
        private static readonly List<CanBusPort> Ports = new List<CanBusPort>();

        public static CanBusPort Attach()
        {
            var port = new CanBusPort();
            lock (Ports) Ports.Add(port);
            return port;
        }

        /// <summary>
        /// Hands the frame to every online node but the sender (null: the BMS sends) and tells
        /// whether any node took it.
        /// </summary>
        public static bool Carry(CanBusPort from, CanBusFrame frame)
        {
            bool taken = false;
            List<CanBusPort> ports;
            lock (Ports) ports = new List<CanBusPort>(Ports);
            foreach (var port in ports)
            {
                if (port != from && port.Online)
                {
                    port.Deliver(frame);
                    taken = true;
                }
            }
            if (from != null && CanBms.Present)
            {
                CanBms.FromBus(frame);
                taken = true;
            }
            return taken;
        }
    }
}
