/*
 * Received payload with its channel number and the local time it was created; ToString shows the
 * data either as ASCII text or as hex bytes.
 */
using System;
using System.Text;

namespace CYVENIA.Communication
{
	// immutable
	[Serializable()]
	public sealed class Packet
	{
		private readonly byte[] data;
		private readonly int channel;
		private readonly DateTime time = System.DateTime.Now;

		public Packet(byte[] packet, int channel)
		{
			// Accepts channels -2 through 32; Hub treats 0 and below as addressed to the hub
			// itself.
			if (channel < -2 || channel > ChannelList.NumberOfChannels)
				throw new ArgumentOutOfRangeException("channel");

			this.data = packet;
			this.channel = channel;
		}

		public DateTime Time
		{
			get { return time; }
		}

		public byte[] Data
		{
			get { return data; }
		}

		public int Channel
		{
			get { return channel; }
		}

		public string ToString(bool ascii)
		{
			string str = ascii ? Encoding.ASCII.GetString(data) : BitConverter.ToString(data).Replace('-',' ');
			// Time appears as HH:mm:ss.fff, for example "14:03:07.045".
			string dTime = string.Format("{0}.{1}", time.ToString("HH:mm:ss"), time.Millisecond.ToString("D3"));

			return string.Format("Time: '{0}', Data: '{1}'", dTime, str);
		}

		public override string ToString()
		{
			return this.ToString(false);
		}
	}
}
