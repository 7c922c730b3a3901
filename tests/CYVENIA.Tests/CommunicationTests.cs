/*
 * Tests the link layer over loopback sockets and the emulator: framing and CRC over TCP, a refused
 * connection, periodic sending, receive timeouts, the connections XML round trip, ASCII number
 * fields and type lookup by name. Events arrive on other threads, so handlers add them to a
 * BlockingCollection and Wait takes one with a 5 second bound. Errors do not throw in the handler;
 * they surface when the test reads the Packet property of the event.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CYVENIA.Communication;
using Xunit;

namespace CYVENIA.Tests
{
	public class CommunicationTests
	{
		private static ReceiveEventArgs Wait(BlockingCollection<ReceiveEventArgs> events)
		{
			ReceiveEventArgs e;
			Assert.True(events.TryTake(out e, 5000), "no event arrived");
			return e;
		}

		[Fact]
		public void TcpClientReceivesAFrameOnItsChannel()
		{
			// Port 0 lets the system pick a free port, read back from LocalEndpoint.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			using (var client = new TCPClient(IPAddress.Loopback, port))
			{
				var onChannel = new BlockingCollection<ReceiveEventArgs>();
				var onPort = new BlockingCollection<ReceiveEventArgs>();
				client.Channels[4].PacketReceived += (s, e) => onChannel.Add(e);
				client.PacketReceived += (s, e) => onPort.Add(e);
				client.Open();
				using (Socket peer = listener.AcceptSocket())
				{
					byte[] payload = Encoding.ASCII.GetBytes("2012345");
					// The size byte counts its two header bytes, the channel byte and the payload:
					// 2 + 1 + 7 = 10.
					int size = 2 + 1 + payload.Length;
					byte[] body = Custom.Concat(new byte[] { (byte)size, 0, 4 }, payload);
					int crc = Custom.CRC16(body);
					// The frame is AA 55, the body, then CRC16 of the body with the high byte
					// first.
					byte[] frame = Custom.Concat(new byte[] { 0xAA, 0x55 }, body, new byte[] { (byte)(crc >> 8), (byte)crc });
					peer.Send(frame);
					Packet packet = Wait(onChannel).Packet;
					Assert.Equal(4, packet.Channel);
					Assert.Equal("2012345", Encoding.ASCII.GetString(packet.Data));

					// A frame in pieces, a damaged one and one longer than the buffer: the errors are reported and reading goes on.
					foreach (int[] piece in new[] { new[] { 0, 3 }, new[] { 3, 4 }, new[] { 7, frame.Length - 7 } })
					{
						peer.Send(frame, piece[0], piece[1], SocketFlags.None);
						Thread.Sleep(100);
					}
					Assert.Equal("2012345", Encoding.ASCII.GetString(Wait(onChannel).Packet.Data));
					// Byte 5 is the first payload byte; flipping one bit spoils the CRC, reported
					// on the port-level event.
					frame[5] ^= 1;
					peer.Send(frame);
					Assert.Equal("CRC Error", Assert.Throws<InvalidOperationException>(() => Wait(onPort).Packet).Message);
					// A size of FF FF is longer than the buffer and is reported as an error as
					// well.
					peer.Send(new byte[] { 0xAA, 0x55, 0xFF, 0xFF, 4 });
					Assert.Throws<InvalidOperationException>(() => Wait(onPort).Packet);
					frame[5] ^= 1;
					// After both errors the restored frame still arrives on channel 4, so reading
					// has gone on.
					peer.Send(frame);
					Assert.Equal(4, Wait(onChannel).Packet.Channel);
				}
			}
			listener.Stop();
		}

		[Fact]
		public void TcpClientReportsARefusedConnection()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			// Stopping the listener leaves a port that refuses, so the event's Packet throws
			// SocketException.
			listener.Stop();
			using (var client = new TCPClient(IPAddress.Loopback, port))
			{
				var events = new BlockingCollection<ReceiveEventArgs>();
				client.PacketReceived += (s, e) => events.Add(e);
				client.Open();
				ReceiveEventArgs args = Wait(events);
				Assert.Throws<SocketException>(() => args.Packet);
			}
		}

		[Fact]
		public void EmulatorSendsEveryPeriodUntilClosed()
		{
			using (var emulator = new Emulator(new byte[] { 0x31, 0x32 }, 50))
			{
				var events = new BlockingCollection<ReceiveEventArgs>();
				emulator.PacketReceived += (s, e) => events.Add(e);
				// The 150 ms timeout is longer than the 50 ms period, so only data events come.
				emulator.SetTimeoutInterval(150);
				emulator.Open();
				Assert.Equal(new byte[] { 0x31, 0x32 }, Wait(events).Packet.Data);
				Wait(events);
				emulator.Close();
				Thread.Sleep(100);
				// Events raised before Close took effect are drained; then 300 ms must pass with
				// none.
				while (events.TryTake(out _)) { }
				Thread.Sleep(300);
				Assert.Empty(events);
			}
		}

		[Fact]
		public void SilentLinkRaisesReceiveTimeout()
		{
			using (var emulator = new Emulator(new byte[] { 0x31 }, 1000))
			{
				var events = new BlockingCollection<ReceiveEventArgs>();
				emulator.PacketReceived += (s, e) => events.Add(e);
				emulator.SetTimeoutInterval(100);
				// Without Open nothing is sent, so after 100 ms the event's Packet throws
				// ReceiveTimeoutException.
				Assert.Throws<ReceiveTimeoutException>(() => Wait(events).Packet);
			}
		}

		[Fact]
		public void ConnectionManagerReadsWhatItSaves()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "connections.xml");
			// One serial port and one TCP client with channels 3 and 12, where channel 12 has two
			// devices.
			File.WriteAllText(file,
				"<connections>" +
				"<connection type='Serial Port' name='/dev/ttyS5' rate='9600' title='Port five'/>" +
				"<connection type='TCP Client' ip='127.0.0.1' port='4001'>" +
				"<channel index='3'><device title='Wind' instrument='SF03'/></channel>" +
				"<channel index='12'><device title='Rain' instrument='SF11'/><device title='Rain 2' instrument='SF04'/></channel>" +
				"</connection></connections>");
			var manager = new ConnectionManager();
			manager.Init(file);
			Check(manager);

			string saved = Path.Combine(folder, "saved.xml");
			manager.Save(saved);
			var again = new ConnectionManager();
			again.Init(saved);
			Check(again);
			// Saving keeps the second device of a channel too.
			Assert.Contains("instrument=\"SF04\"", File.ReadAllText(saved));
		}

		private static void Check(ConnectionManager manager)
		{
			var serial = Assert.IsType<SerialPort>(manager[0]);
			Assert.Equal("/dev/ttyS5", serial.PortName);
			Assert.Equal(9600, serial.BaudRate);
			// A title finds its connection or, for a device, its channel; either device title on
			// channel 12 gives that channel.
			Assert.Same(serial, manager["Port five"]);
			Assert.Equal("127.0.0.1:4001", manager[1].ToString());
			Assert.Same(manager[1].Channels[3], manager["Wind"]);
			Assert.Same(manager[1].Channels[12], manager["Rain 2"]);
			// Only the two connections are enumerated, not their channels.
			Assert.Equal(2, manager.Count());
		}

		[Fact]
		public void NumbersAreReadFromAsciiFields()
		{
			byte[] packet = Encoding.ASCII.GetBytes("x123+0235102351.5 -42");
			// The last argument is the count of decimals: "123" gives 12.3, "+0235" gives 23.5 and
			// "10235" with 4 gives 1.0235.
			Assert.Equal(12.3, Custom.GetDouble(packet, 1, 3, 1), 6);
			Assert.Equal(23.5, Custom.GetDouble(packet, 4, 5, 1), 6);
			Assert.Equal(1.0235, Custom.GetDouble(packet, 9, 5, 4), 6);
			// "1.5" already has a point and is read as 1.5, not divided again.
			Assert.Equal(1.5, Custom.GetDouble(packet, 14, 3, 1), 6);
			// " -42" is read with its leading space and sign.
			Assert.Equal(-42, Custom.GetInteger(packet, 17, 4));
			Assert.Equal(123, Custom.GetInteger(packet, 1, 3));
		}

		[Fact]
		public void TypesAreFoundByName()
		{
			Assert.Equal(typeof(Emulator), Custom.GetType("Emulator"));
			Assert.Equal(typeof(Emulator), Custom.GetType("CYVENIA.Communication.Emulator"));
			// A short or a full name finds the type; an unknown name gives null.
			Assert.Null(Custom.GetType("NoSuchDevice"));
		}
	}
}
