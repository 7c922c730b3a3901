/*
 * Hub that connects to an IP address and port and reads framed packets: after an asynchronous
 * connect, each receive waits for a 5-byte header, the rest of the frame is read synchronously,
 * its CRC checked, and the packet raised through Hub routing by its channel byte. Bad frames and
 * socket errors reach subscribers as exceptions; a disposed socket ends the loop silently.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace CYVENIA.Communication
{
	public sealed class TCPClient : Hub, ILink
	{
		private Socket clientSocket;
		private IPAddress ipAddress;
		private int port;
		private IAsyncResult result;
		/// <summary>
		/// Holds one whole frame at a time, so a frame longer than 8192 bytes is rejected.
		/// </summary>
		private byte[] buffer = new byte[8192];

		public TCPClient()
		{
		}

		public TCPClient(IPAddress ipAddress, int port)
		{
			if (ipAddress == null)
				throw new ArgumentNullException("IP Address");
			if ((port < 1) || (port > 65535))
				throw new ArgumentOutOfRangeException("Port");

			this.port = port;
			this.ipAddress = ipAddress;
			clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		}

        protected override void DisposeManagedResources()
		{
			if (clientSocket == null)
				return;
			if (clientSocket.Connected)
				clientSocket.Shutdown(SocketShutdown.Both);
			clientSocket.Close();
		}

		public override void Open()
		{
			clientSocket.BeginConnect(ipAddress, this.port, new AsyncCallback(ConnectCallback), null);
		}

		public override void Close()
		{
			clientSocket.Shutdown(SocketShutdown.Both);
			clientSocket.Disconnect(true);
			StopTimer();
		}

		public void ConnectCallback(IAsyncResult rs)
		{
			try
			{
				clientSocket.EndConnect(rs);
				// Arms the receive timeout once connected.
				ResetTimer();
				result = clientSocket.BeginReceive(buffer, 0, 5, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
			}
			catch (SocketException ex)
			{
				this.OnPacketReceived(ex);
			}
			catch (ObjectDisposedException)
			{
				// Do nothing, just bail out
			}
		}

		private void ReceiveCallback(IAsyncResult rs)
		{
			try
			{
				int bytes = clientSocket.EndReceive(rs);
				// Zero bytes means the peer closed the connection, and no further receive is
				// started.
				if (bytes > 0)
				{
					// A frame that is cut short or damaged is reported, and the next one is read.
					try
					{
						// BeginReceive may deliver fewer than 5 bytes; this completes the header,
						// e.g. 2 received leaves 3 to read at offset 2.
						Receive(bytes, 5 - bytes);
						Packet packet = ReadPacket();
						this.OnPacketReceived(packet);
					}
					catch (InvalidOperationException ex) when (!(ex is ObjectDisposedException))
					{
						this.OnPacketReceived(ex);
					}
					if (clientSocket.Connected)
						result = clientSocket.BeginReceive(buffer, 0, 5, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
				}
			}
			catch (SocketException ex)
			{
				this.OnPacketReceived(ex);
			}
			catch (ObjectDisposedException)
			{
				// Do nothing, just bail out
			}
		}

		private Packet ReadPacket()
		{
			// verify start of packet 0xAA 0x55
			if ((buffer[0] == 0xAA) && (buffer[1] == 0x55))
			{
				// Frame layout: AA 55, 16-bit little-endian length, channel byte, payload, then a
				// big-endian CRC. Length 6 means 3 payload bytes and a 10-byte frame, so 5 more
				// bytes follow the header.
				int offset = buffer[2] + (buffer[3] << 8);
				// The length counts its own two bytes and the channel, and the frame must fit the buffer.
				if ((offset < 3) || (offset + 2 + 2 > buffer.Length))
					throw new InvalidOperationException("Wrong packet length");
				Receive(5, offset + 2 + 2 - 5);
				return ReadPacket(2);
			}
			else
				throw new InvalidOperationException("The start of packet character was not received");
		}

		// Reads exactly count bytes into the buffer at offset; a socket error or a closed peer throws.
		private void Receive(int offset, int count)
		{
			SocketError error;
			while (count > 0)
			{
				int bytes = clientSocket.Receive(buffer, offset, count, SocketFlags.None, out error);
				if (error != SocketError.Success)
					throw new SocketException((int)error);
				if (bytes == 0)
					throw new SocketException((int)SocketError.ConnectionReset);
				offset += bytes;
				count -= bytes;
			}
		}

		private Packet ReadPacket(int index)
		{
			// For length 6 at index 2, the CRC sits in bytes 8 and 9, Custom.CRC16 gets index 2
			// and size 6, and the payload is bytes 5 to 7.
			int size = buffer[index] + (buffer[index + 1] << 8);
			int crc = buffer[index + size] << 8 | buffer[index + size + 1];
			if (crc == Custom.CRC16(buffer, index, size))
			{
				int channel = buffer[index + 2]; // first payload byte
				byte[] data = new byte[size - 3];
				Array.Copy(buffer, index + 3, data, 0, data.Length);
				return new Packet(data, channel);
			}
			else
				throw new InvalidOperationException("CRC Error");
		}

		public override void Write(byte[] data)
		{
			throw new NotImplementedException();
		}

		public override void Write(byte[] data, int channel)
		{
			throw new NotImplementedException();
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", ipAddress, port);
		}

		public override string Name
		{
			get { return ipAddress.ToString(); }
		}
	}
}
