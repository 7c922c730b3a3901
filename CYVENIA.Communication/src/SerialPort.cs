/*
 * Wraps a serial port as a packet link: the driver's DataReceived callback runs ReadPacketT in a
 * loop while bytes remain, and each decoded Packet or caught exception goes to OnPacketReceived.
 * Text frames on the wire are a space, the payload, a checksum and a carriage return, optionally
 * followed by one channel digit. The checksum is either two nibble bytes of an 8-bit CRC or four
 * hex digits of a 16-bit CRC, the 16-bit form also carrying a leading channel digit. Write picks
 * the 8-bit form at 1200 baud and the 16-bit form otherwise. Bytes read past a frame are carried
 * into the next read through the pending stack or the previous field.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;


namespace CYVENIA.Communication {
    public sealed class SerialPort : Hub, ILink {

//          Static:

        public static List<String> GetPortNames() {

            // The driver's names are copied into a list and sorted with Custom.ComparePortNames
            // before being returned.
            var list = new List<String>( System.IO.Ports.SerialPort.GetPortNames() );
            list.Sort( Custom.ComparePortNames );
            return list;

        }


//          Instance:
            

        private System.IO.Ports.SerialPort      serialPort;
        /// <summary>
        /// Raw bytes read since the last carriage return, newest on top. ReadPacketT pops them to
        /// rebuild a frame, and pushes back a byte read after a frame when it is not a channel
        /// digit.
        /// </summary>
        private System.Collections.Generic.Stack<byte> pending = new Stack<byte>();
        /// <summary>
        /// Scratch space for Read_0x20_0x0D_Packet; a frame body that fills all 0x4000 bytes
        /// without a carriage return ends that read with an exception.
        /// </summary>
        private byte[]                                                                                      buffer = new byte[0x4000];
        /// <summary>
        /// Holds one byte read after a packet when that byte was not a channel digit.
        /// ReadPacketFromStart takes it before reading the port again. Zero means nothing is held.
        /// </summary>
        private int previous;

        public SerialPort(String PortName, Int32 BaudRate) {

            // Baud rate must be a multiple of 1200 between 1200 and 921600, so 9600 and 115200
            // pass while 14000 fails the modulus check; the BaudRate setter keeps the same rule.
            if( PortName == null )                                                  throw new ArgumentNullException( "Port Name" );
            if( BaudRate < 1200 | BaudRate > 921600 )                               throw new ArgumentOutOfRangeException( "Baud Rate" );
            if( BaudRate % 1200 != 0 )                                              throw new ArgumentException( "Baud Rate" );

            serialPort = new System.IO.Ports.SerialPort( PortName, BaudRate );
            // Blocking reads and writes give up after 2000 ms; ReadPacketT lowers the read timeout
            // only around its optional channel byte.
            serialPort.ReadTimeout = 2000;
            serialPort.WriteTimeout = 2000;
            serialPort.ReadBufferSize = 0x4E20;
            serialPort.RtsEnable = true;
            serialPort.DtrEnable = true;
            serialPort.DataReceived += DataReceived;
        

        }

        public String PortName                    {
            get              { return serialPort.PortName;                          }
        }

        public Int32 PortNumber                 {
            // COM12 gives 12; a name that is not COM followed by digits makes Convert.ToInt32
            // throw.
            get              { return Convert.ToInt32( serialPort.PortName.Replace( "COM", "" ) ); }
        }

        public Int32 BaudRate                     {
            get              { return serialPort.BaudRate;                          }
            set              {
                if( value < 1200 | value > 921600 )                                 throw new ArgumentOutOfRangeException( "Baud Rate" );
                if( value % 1200 != 0 )                                             throw new ArgumentException( "Baud Rate" );
                serialPort.BaudRate = value;
            }
        }


        protected override void DisposeManagedResources() {

            serialPort.Dispose();

        }


        public override void Open() {

            // Opening an already open port is skipped, but the Hub timer is reset on every call.
            if( !serialPort.IsOpen )
                serialPort.Open();

            ResetTimer();

        }

        public override void Close() {

            serialPort.Close();
            StopTimer();

        }


        private void DataReceived( Object sender, System.IO.Ports.SerialDataReceivedEventArgs e ) {

            // Eof events carry no data to decode, so they are ignored.
            if( e.EventType == System.IO.Ports.SerialData.Eof )                     return;

            // Each pass decodes one frame; a failed read is raised as an exception event instead
            // of ending the loop, which stops once the driver buffer is empty or the port closes.
            while( serialPort.IsOpen && serialPort.BytesToRead > 0 )                {

                try                 {   this.OnPacketReceived( this.ReadPacketT() );    }
                catch( System.IO.IOException ioex ) {    this.OnPacketReceived( ioex );  }
                catch( Exception ex )               {    this.OnPacketReceived( ex );    }

            }

        }

        /// <summary>
        /// Reads byte by byte until a carriage return, then rebuilds the frame by popping pending
        /// back to the nearest space. Popping into a second stack reverses the order twice, so
        /// bfr.ToArray() yields wire order, from the byte after the space through the carriage
        /// return. For ' 12AB\r', pending holds 1,2,A,B with B on top; bfr ends as \r,B,A,2,1 with
        /// 1 on top, and ToArray gives '1','2','A','B','\r'.
        /// </summary>
        private Packet ReadPacketT() {

            var bfr = new Stack<byte>();    // буфер для временного хранения пакета (его не Rx разворачиваем)
            String tail = "";

            while( serialPort.IsOpen ) {

                Int32 b = serialPort.ReadByte();

                if( b == '\r' ) {                          // start of packet

                    // The carriage return sits at the bottom of bfr, so it comes last in the array
                    // and the checksum offsets count back from it.
                    bfr.Clear();
                    bfr.Push( (byte)b );

                    while( pending.Count > 0 ) {

                        byte b1 = pending.Pop();

                        if( b1 == ' ' )     {       // the end of packet

                            // Three bytes or fewer (the carriage return plus at most two) cannot
                            // hold even the 8-bit checksum; the rest of pending is dropped and
                            // reading resumes.
                            if( bfr.Count <= 3  )   break;

                            byte[] bfr_arr = bfr.ToArray();
                            var packet = Read_0x0D_0x20_PacketT( bfr_arr );

                            // A positive channel came from the 16-bit format inside the frame. The
                            // 8-bit format has no channel, so the next byte may hold it; -1 is the
                            // error packet of a frame that matched neither format.
                            if( packet.Channel > 0 ) {
                                return packet;
                            }
                            else {    // счытаем номер канала
                                // The channel byte, if any, follows right after the carriage
                                // return, so a short 200 ms wait is used; finally restores the
                                // saved timeout even when this read times out.
                                var timeout =  serialPort.ReadTimeout;
                                serialPort.ReadTimeout =  200;
                                try {
                                    var bb = serialPort.ReadByte();
                                    // Only '1' to '8' count as a channel, since the bounds are
                                    // strict. The byte & 0x0F gives 1 to 8. A frame that matched
                                    // neither format keeps channel -1.
                                    if( (bb <  '9') && ('0' < bb ) && packet.Channel == 0 ) {
                                        packet = new Packet(packet.Data, bb & 0x0F);
                                    }
                                    else {
                                        // Any other byte is kept in pending so the next call sees
                                        // it before fresh port data.
                                        pending.Push( (byte)bb );
                                    }
                                } catch ( Exception ) {
                                } finally {
                                    serialPort.ReadTimeout = timeout;
                                }
                                return packet;
                            }
                        }
                        else {                              // записываем
                            bfr.Push( b1 );
                        }
                    }
                    // Reached when pending ran out without a space or the frame was too short;
                    // those bytes cannot form a frame and are discarded.
                    pending.Clear();
                }
                else {
                    // Marks the error text to show that bytes were buffered but no frame closed
                    // before the port shut.
                    tail = " default: ";
                    pending.Push( (byte)b );
                }
            }
            // Only reached once the port is closed; the message carries the tail marker and the
            // count of buffered bytes.
            throw new InvalidOperationException( "КОНЦА пакета не поймали " + tail + pending.Count.ToString());
        }

        /// <summary>
        /// Reads until a frame start: a space hands over to Read_0x20_0x0D_Packet, and 0xAA
        /// followed by 0x55 hands over to Read_FLA_Packet. A byte held in previous is used first
        /// and then cleared. Any other byte, including the one after 0xAA when it is not 0x55, is
        /// dropped, and an emptied driver buffer ends the search with an exception.
        /// </summary>
        private Packet ReadPacketFromStart()
        {

            var stack = new Stack<Int32>();
            string dump = "";
            while( serialPort.BytesToRead > 0 )
            {
                int num = previous > 0 ? previous : serialPort.ReadByte();
                previous = 0;

                switch( num ) {

                    case ' ':       return Read_0x20_0x0D_Packet();

                    case 0xAA:      if( serialPort.ReadByte() == 0x55 )     return Read_FLA_Packet();
                                    break;

                }

            }
            while( stack.Count > 0 ) dump = dump + stack.Pop().ToString("X2") + ", ";

            throw new InvalidOperationException( "The start of packet was not received" + dump );

        }

        /// <summary>
        /// Same frame rebuild as ReadPacketT but with local stacks: bfr collects raw bytes and
        /// reserv the rebuilt frame. The channel byte is awaited by polling BytesToRead instead of
        /// a read timeout.
        /// </summary>
        private Packet ReadPacket() {

            var bfr = new Stack<byte>();    // буфер для хранения пакета (разворачиваем)
            var reserv = new Stack<byte>();    // буфер для временного хранения пакета (его не Rx разворачиваем)
            String tail = "";

            while( serialPort.IsOpen ) {

                Int32 b = serialPort.ReadByte();

                if( b == '\r' ) {                          // start of packet

                    reserv.Clear();
                    reserv.Push( (byte)b );


                    while( bfr.Count > 0 ) {

                        byte b1 = bfr.Pop();

                        if( b1 == ' ' )     {       // the end of packet

                            if( reserv.Count <= 3  )   break;

                            byte[] res = reserv.ToArray();
                            var packet = Read_0x0D_0x20_PacketT( res );

                            if( packet.Channel > 0 ) {
                                return packet;
                            }
                            else {    // счытаем номер канала
                                // Up to 50 polls about 1 ms apart; reading a byte sets timeout to
                                // 0 and ends the wait at once.
                                var timeout = 50 ;
                                do  {
                                    if( serialPort.BytesToRead > 0 ) {
                                        var bb = serialPort.ReadByte();
                                        if( bb <  '9' && '0' < bb && packet.Channel == 0 ) {
                                            packet = new Packet(packet.Data, bb & 0x0F);
                                        }
                                        else {
                                            bfr.Push( (byte)bb );
                                        }
                                        timeout = 0;
                                    }
                                    else {
                                        System.Threading.Thread.Sleep( 1 );
                                        timeout --;
                                    }

                                } while( timeout > 0 );

                                return packet;
                            }
                        }
                        else {                              // записываем
                            reserv.Push( b1 );
                        }
                    }
                    Console.WriteLine("Счытали: " + bfr.Count.ToString());
                    bfr.Clear();
                }
                else {
                    tail = " default: ";
                    bfr.Push( (byte)b );
                }
            }
            throw new InvalidOperationException( "КОНЦА пакета не поймали " + tail + bfr.Count.ToString());
        }

        /// <summary>
        /// Decodes a frame in wire order ending with the carriage return. The 8-bit form has two
        /// nibble bytes before '\r': 0x43 0x4A give (3&lt;&lt;4)+10 = 0x3A, compared with CRC08
        /// over the count - 3 data bytes, and the data returns with channel 0. Otherwise the 16-bit
        /// form is tried: four hex digits before '\r', CRC16 over everything before them, the first
        /// byte as channel digit and count - 6 data bytes after it. No match, too short an array or
        /// a non-hex digit gives a three-byte packet with channel -1.
        /// </summary>
        private Packet Read_0x0D_0x20_PacketT( byte[] _bf ) {

            try {

                int count = _bf.Length;
                int msg_8 = ((_bf[count-3] & 0x0F) << 4) + (_bf[count-2] & 0x0F);

                int crc_8 = Custom.CRC08( _bf , count - 3);
                if( msg_8 == crc_8 ) {
                    byte[] array = new byte[count - 3];
                    System.Array.Copy( _bf, array, count - 3 );
                    return  new Packet( array  ,  0 );
                }

                int msg_16 = (GetDigit( _bf[count-5]) << 12) + (GetDigit( _bf[count-4]) << 8) + (GetDigit( _bf[count-3]) << 4) + GetDigit( _bf[count-2]);
                int crc_16 = Custom.CRC16( _bf, count - 5);
                if( msg_16 == crc_16 ) {
                    int first = GetDigit( _bf[0] );
                    byte[] array = new byte[count - 6];
                    System.Array.Copy( _bf , 1, array , 0, count-6 );
                    return new Packet( array , first );
                }

                return new Packet(new byte[3] , -1);

            } catch ( Exception ) {
                return new Packet(new byte[3] , -1);
            }
        }
        /// <summary>
        /// Checks only the 8-bit form. The array is count - 2 long but count - 3 bytes are copied,
        /// so it ends with one zero byte; channel is 1 on a checksum match and -1 otherwise.
        /// </summary>
        private Packet               Read_0x0D_0x20_Packet( byte[] _bf)
        {
            Packet packet;
            try 
            {
                int count = _bf.Length;
                int msg_8 = ((_bf[count-3] & 0x0F) << 4) + (_bf[count-2] & 0x0F);

                int crc_8 = Custom.CRC08( _bf , count - 3);
                if( msg_8 == crc_8 ) {
                    byte[] array = new byte[count - 2];
                    System.Array.Copy( _bf, array, count - 3 );
                    packet = new Packet( array , 1 );
                    return packet;
                }
                else {
                    byte[] array = new byte[count - 2];
                    System.Array.Copy( _bf, array, count - 3 );
                    return new Packet( array , -1 );

                }

            }
            catch ( Exception )
            {
                return new Packet(new byte[3] , -1);
            }
        }

        /// <summary>
        /// Called after a space has been read; fills buffer until the carriage return, starting
        /// over at index 0 through recursion when another space arrives. At the carriage return,
        /// buffer[0..index-1] holds the frame. The 8-bit check accepts CRC08, or CRC08Wrong only
        /// when the first byte is '3' or '0', since &amp;&amp; binds tighter than ||. Failing that,
        /// and with index &gt; 4, the last four bytes are read as a 16-bit hex checksum over the
        /// bytes before them, with buffer[0] as the channel digit.
        /// </summary>
        private Packet Read_0x20_0x0D_Packet()
        {
            // At most 50 polls 10 ms apart, about half a second, for a channel byte after an 8-bit
            // frame.
            int retry = 50;
            for( int index = 0; index < buffer.Length; ++index )
            {
                var character = serialPort.ReadByte();
                if( character == '\r' )
                {
                    // A '\r' at index 0 or 1 makes these offsets negative and the array access
                    // throws.
                    int count8 = index - 2;
                    var msg_8 = ( ( buffer[ index - 2 ] & 0x0F ) << 4) + ( buffer[ index - 1 ] & 0x0F );
                    if( msg_8 == Custom.CRC08( buffer, count8 ) || msg_8 == Custom.CRC08Wrong( buffer, 0, count8 )  &&  ( buffer[0] == '3' || buffer[0] == '0') )
                    {
                        int channel = 0;
                        do {
                            if( serialPort.BytesToRead > 0 ) {
                                character = serialPort.ReadByte();
                                if( character <'9' && '0' < character ) {
                                    channel = character & 0x0F;
                                }
                                else {
                                    // A non-digit byte is stored in previous so
                                    // ReadPacketFromStart takes it first.
                                    previous = character;
                                }
                                retry = 0;
                            }
                            else 
                            {
                                System.Threading.Thread.Sleep(10);
                                retry --;
                            }
                        }
                        while( retry > 0 );

                        // Channel stays 0 when no digit arrived in time.
                        byte[] array = new byte[count8];
                        Array.Copy( buffer , array , count8);
                        return new Packet( array , channel );
                    }
                    else {
                        if( index > 4) {
                            var msg_16 = (GetDigit(buffer[ index - 4]) << 12) + (GetDigit(buffer[ index - 3]) << 8) + (GetDigit(buffer[ index - 2]) << 4) + GetDigit(buffer[ index - 1]);
                            Int32 count16;
                            if( msg_16 == Custom.CRC16(buffer, count16 = index - 4) )
                            {
                                int channel = GetDigit(buffer[0]);
                                // Drops the channel digit: count16 - 1 bytes copied from
                                // buffer[1].
                                byte[] array = new byte[count16 - 1];
                                System.Array.Copy( buffer, 1, array, 0, array.Length );
                                return new Packet(array, channel);
                            }
                        }
                    }
                    // Also reached when index is 4 or less and the 8-bit check failed; a non-hex
                    // checksum digit makes GetDigit throw ArithmeticException before this.
                    throw new InvalidOperationException( "CRC Error" );
                }
                else if(character == ' ') return Read_0x20_0x0D_Packet();
                    else buffer[ index ] = (byte)character; 
            }
            throw new InvalidOperationException( "The end of packet was not received" );
        }

        /// <summary>
        /// Maps '0'-'9' to 0-9 and both 'A'-'Z' and 'a'-'z' to 10-35, so 'F' (0x46 - 55) and 'f'
        /// (0x66 - 87) both give 15; any other byte throws.
        /// </summary>
        private static Int32 GetDigit(Byte character) {

            if( character >= 0x30 && character <= 0x39 )                            return character & 0x0F;           // 0x30 - 0x39
            if( character >= 0x41 && character <= 0x5A )                            return character - 55;          // 0x41 - 0x5A
            if( character >= 0x61 && character <= 0x7A )                            return character - 87;          // 0x61 - 0x7A

            throw new ArithmeticException( "There is no way to convert the character to a digit" );

        }

        /// <summary>
        /// Reads the binary frame after the 0xAA 0x55 sync: a length low byte, a byte used as
        /// length high byte and kept in the header, and a destination byte that becomes the packet
        /// channel. The length counts these three header bytes, so 0x10 and 0x00 give a 16-byte
        /// array and 13 more bytes to read. A big-endian 16-bit CRC follows and covers the whole
        /// array, header included.
        /// </summary>
        private Packet Read_FLA_Packet() {

            Byte b1 = (Byte)serialPort.ReadByte();
            Byte channel = (Byte)serialPort.ReadByte();
            Byte destination = (Byte)serialPort.ReadByte();

            // A length below 3 makes the header writes below go out of range.
            var array = new Byte[b1 + (channel << 8)];

            array[0] = b1;
            array[1] = channel;
            array[2] = destination;

            int offset = 3;
            // Read may return fewer bytes than asked, so it loops until the array is full; each
            // read blocks up to ReadTimeout.
            while( offset < array.Length ) {
                offset += serialPort.Read( array, offset, array.Length - offset );
            }

            int msb = serialPort.ReadByte() << 8;
            int lsb = serialPort.ReadByte();

            if( (msb | lsb) == Custom.CRC16( array ) ) {

                // On a match the array goes through Custom.Truncate with 3 before the packet is
                // built; a mismatch throws.
                Custom.Truncate( ref array, 3 );
                return new Packet( array, destination );

            }
            else
                throw new InvalidOperationException( "CRC Error" );

        }


        public override void Write(Byte[] data) {
            // Null is rejected here; the data is then sent without a channel.
            if(data == null)
                throw new ArgumentNullException();

            Write(data, 0);
        }

        /// <summary>
        /// Sends 'U', ' ', '?', the channel in hex, '0', two CRC08 nibble bytes and '\r'. For
        /// channel 5 the checksummed part is '?50'. Each nibble is ORed with 0x40, so a CRC of 0x3A
        /// goes out as 'C' 'J'.
        /// </summary>
        public void WriteActinometerV2Request(Int32 channel) {

            Byte[] msg = { (Byte)'0' };
            msg = Custom.Concat( Encoding.Default.GetBytes( channel.ToString( "X1" ) ), msg );
            msg = Custom.Concat( new Byte[] { (Byte)'?' }, msg );

            Int32 crc = Custom.CRC08( msg );
            Array.Resize( ref msg, msg.Length + 2 );
            msg[msg.Length - 2] = (Byte)((crc & 0xF0) >> 4 | 0x40);
            msg[msg.Length - 1] = (Byte)((crc & 0x0F) | 0x40);

            msg = Custom.Concat( new Byte[] { (Byte)'U', (Byte)' ' }, msg, new Byte[] { (Byte)'\r' } );

            // Two stop bits are set before each send, here and in Write.
            serialPort.StopBits = StopBits.Two;
            serialPort.Write(msg, 0, msg.Length);

        }

        /// <summary>
        /// Clones data so the caller's array is left unchanged. At 1200 baud it sends ' ', data,
        /// two CRC08 nibble bytes ORed with 0x40, '\r', then the channel as one ASCII digit after
        /// the carriage return, where the readers look for it. At other rates the channel is
        /// prepended in hex, CRC16 over that is appended as four uppercase hex digits, and the
        /// result is wrapped in ' ' and '\r'; channel 2 with CRC 0x1A2B gives '
        /// 2&lt;data&gt;1A2B\r'. A channel of 0 or less is left out in both forms.
        /// </summary>
        public override void Write(Byte[] data, Int32 channel) {
            
            if(data == null)
                throw new ArgumentNullException();

            Byte[] msg = (Byte[])data.Clone();
            if( serialPort.BaudRate == 1200 ) {

                int crc = Custom.CRC08( msg );
                Array.Resize( ref msg, msg.Length + 2 );
                msg[msg.Length - 2] = (Byte)((crc & 0xF0) >> 4 | 0x40);
                msg[msg.Length - 1] = (Byte)((crc & 0x0F) | 0x40);

                msg = Custom.Concat( new Byte[] { (Byte)' ' }, msg, new Byte[] { (Byte)'\r' } );

                if( channel > 0 )
                    msg = Custom.Concat( msg, new Byte[] { (Byte)(48 + channel) } );
                

            }
            else {

                if( channel > 0 )
                    msg = Custom.Concat( Encoding.Default.GetBytes( channel.ToString( "X1" ) ), msg );

                int crc = Custom.CRC16( msg );
                msg = Custom.Concat( msg, Encoding.Default.GetBytes( crc.ToString( "X4" ) ) );
                msg = Custom.Concat( new Byte[] { (Byte)' ' }, msg, new Byte[] { (Byte)'\r' } );

            }

            serialPort.StopBits = StopBits.Two;
            serialPort.Write(msg, 0, msg.Length);

        }


        public override String ToString() {
            // COM3 shows as 'Port: 3'.
            return String.Format("Port: {0}", serialPort.PortName.Replace("COM", ""));
        }

        public override String Name {
            get { return serialPort.PortName; }
        }


    }
}
