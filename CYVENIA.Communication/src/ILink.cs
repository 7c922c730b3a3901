/*
 * Contract for a named link that writes raw bytes, raises an event per received packet and accepts
 * a timeout interval.
 */
using System;

namespace CYVENIA.Communication {

    public interface ILink {

        String Name { get; }

        event EventHandler<ReceiveEventArgs> PacketReceived;        // на SerialPort это:  событие DataReceived -> OnPacketReceived

        void Write(Byte[] data);
        void SetTimeoutInterval( Int32 _value );

    }
}
