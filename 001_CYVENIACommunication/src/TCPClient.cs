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
				int bytes = clientSocket.EndReceive(result);
				if (bytes > 0)
				{
					Packet packet = ReadPacket();
					this.OnPacketReceived(packet);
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
				SocketError error;
				int offset = buffer[2] + (buffer[3] << 8);
				clientSocket.Receive(buffer, 5, offset + 2 + 2 - 5, SocketFlags.None, out error);
				return ReadPacket(2);
			}
			else
				throw new InvalidOperationException("The start of packet character was not received");
		}

		private Packet ReadPacket(int index)
		{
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
