/*
 * Checks the framing of the CYVENIA SerialPort over a pseudo-terminal pair: what it writes at 1200
 * and 9600 baud, how received frames reach the port event or a numbered channel, and the ordering
 * of the port name list.
 */
using System.Collections.Generic;
using System.Text;
using CYVENIA.Communication;
using Xunit;

namespace CYVENIA.Tests
{
	public class SerialPortTests
	{
		private static string Ascii(byte[] data)
		{
			return Encoding.ASCII.GetString(data);
		}

		/// <summary>
		/// Writes CRC8 as two characters, the high nibble and then the low one, each ORed with
		/// 0x40; for example 0xA1 becomes "JA".
		/// </summary>
		private static string Crc8Nibbles(byte[] data)
		{
			int crc = Custom.CRC08(data);
			return new string(new[] { (char)(crc >> 4 | 0x40), (char)(crc & 0x0F | 0x40) });
		}

		[Fact]
		public void WritesFramesAtBothRatesAndTheActinometerRequest()
		{
			using (var pair = new SerialPair())
			using (var port = new SerialPort(pair.Near, 1200))
			{
				port.Open();
				byte[] data = Encoding.ASCII.GetBytes("2012");
				port.Write(data, 3);
				// At 1200 baud a frame is a space, the data, two CRC characters, a carriage return
				// and the channel digit, so four data bytes give 1 + 4 + 2 + 1 + 1 = 9 characters.
				Assert.Equal(" 2012" + Crc8Nibbles(data) + "\r3", Ascii(pair.Receive(9)));

				port.WriteActinometerV2Request(10);
				// The request is U followed by a frame of ?A0 with no channel digit: 8 characters.
				Assert.Equal("U ?A0" + Crc8Nibbles(Encoding.ASCII.GetBytes("?A0")) + "\r", Ascii(pair.Receive(8)));

				port.BaudRate = 9600;
				// At 9600 baud the channel is placed before the data and covered by a
				// four-hex-digit CRC16, giving 1 + 5 + 4 + 1 = 11 characters.
				port.Write(data, 5);
				string crc16 = Custom.CRC16(Encoding.ASCII.GetBytes("52012")).ToString("X4");
				Assert.Equal(" 52012" + crc16 + "\r", Ascii(pair.Receive(11)));
			}
		}

		[Fact]
		public void FramesReachThePortOrTheirChannel()
		{
			using (var pair = new SerialPair())
			using (var port = new SerialPort(pair.Near, 1200))
			{
				var onPort = new List<Packet>();
				var onChannel2 = new List<Packet>();
				var onChannel7 = new List<Packet>();
				port.PacketReceived += (s, e) => onPort.Add(e.Packet);
				port.Channels[2].PacketReceived += (s, e) => onChannel2.Add(e.Packet);
				port.Channels[7].PacketReceived += (s, e) => onChannel7.Add(e.Packet);
				port.Open();

				byte[] data = Encoding.ASCII.GetBytes("4012345");
				// A trailing 2 sends the packet only to channel 2; without a trailing digit it
				// reaches the port event as channel 0.
				pair.Send(Encoding.ASCII.GetBytes(" 4012345" + Crc8Nibbles(data) + "\r2"));
				SerialPair.Deliver(port);
				Assert.Equal("4012345", Ascii(Assert.Single(onChannel2).Data));
				Assert.Equal(2, onChannel2[0].Channel);

				pair.Send(Encoding.ASCII.GetBytes(" 4012345" + Crc8Nibbles(data) + "\r"));
				SerialPair.Deliver(port);
				Assert.Equal("4012345", Ascii(Assert.Single(onPort).Data));
				Assert.Equal(0, onPort[0].Channel);

				string crc16 = Custom.CRC16(Encoding.ASCII.GetBytes("7c01")).ToString("X4");
				// In a CRC16 frame the first character is the channel, 7 here, and it is stripped
				// from the packet data.
				pair.Send(Encoding.ASCII.GetBytes(" 7c01" + crc16 + "\r"));
				SerialPair.Deliver(port);
				Assert.Equal("c01", Ascii(Assert.Single(onChannel7).Data));

				// A frame whose CRC characters do not match bypasses channel 2 and reaches the
				// port event as channel -1 with three zero bytes.
				pair.Send(Encoding.ASCII.GetBytes(" 4012345AA\r2"));
				SerialPair.Deliver(port);
				Assert.Single(onChannel2);
				Assert.Equal(2, onPort.Count);
				Assert.Equal(-1, onPort[1].Channel);
				Assert.Equal(new byte[3], onPort[1].Data);
			}
		}

		[Fact]
		public void PortListHoldsATerminalMadeAsUsbInNumberOrder()
		{
			// The near link made as /dev/ttyUSB57 shows up in GetPortNames, which already comes
			// back in ComparePortNames order. That order compares trailing numbers as numbers, so
			// ttyS2 comes before ttyS10 and COM10 after COM2.
			using (var pair = new SerialPair("/dev/ttyUSB57"))
			{
				List<string> names = SerialPort.GetPortNames();
				Assert.Contains("/dev/ttyUSB57", names);
				var sorted = new List<string>(names);
				sorted.Sort(Custom.ComparePortNames);
				Assert.Equal(sorted, names);
				Assert.True(Custom.ComparePortNames("/dev/ttyS2", "/dev/ttyS10") < 0);
				Assert.True(Custom.ComparePortNames("COM10", "COM2") > 0);
			}
		}
	}
}
