/*
 * One numbered channel of a Hub, with its own PacketReceived event and timeout timer inherited
 * from Link; ChannelList forwards packets tagged with this channel here, and Write sends data back
 * through the owning hub with the channel number.
 */
using System;
using System.Globalization;

namespace CYVENIA.Communication
{
	public sealed class Channel : Link, ILink
	{
		private readonly Hub connection;
		private readonly int channel;

		public Channel(Hub connection, int channel)
		{
			if (connection == null)
				throw new ArgumentNullException("Source");

			// Channels are numbered from 1 to ChannelList.NumberOfChannels (32), matching the
			// 1-based ChannelList indexer.
			if ((channel < 1) || (channel > ChannelList.NumberOfChannels))
				throw new ArgumentOutOfRangeException("Channel");

			this.connection = connection;
			this.channel = channel;
		}

		internal void OnChannelPacketReceived(Packet packet)
		{
			this.OnPacketReceived(packet);
		}

		public void Write(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException();

			connection.Write(data, this.channel);
		}

		public override string ToString()
		{
			return string.Format("{0}, Channel: {1}", connection, channel);
		}

		public override string Name
		{
			get
			{
				// Belarusian, Ukrainian and Russian cultures get a localized name.
				switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
				{
					case "be":
					case "uk":
					case "ru":
						return string.Format("Канал {0}", channel);
					default:
						return string.Format("Channel {0}", channel);
				}
			}
		}

		public int Index
		{
			get { return channel; }
		}
	}
}
