/*
 * Fixed set of 32 channels created for one hub and addressed from 1; Hub passes each packet with a
 * positive channel number to OnPacketReceived, which hands it to the matching Channel.
 */
using System;
using System.Collections;

namespace CYVENIA.Communication
{
	public sealed class ChannelList : IEnumerable
	{
		private Channel[] Channels = new Channel[ChannelList.NumberOfChannels];

		public ChannelList(Hub source)
		{
			for (int i = 0; i < Channels.Length; i++)
				Channels[i] = new Channel(source, i + 1);
		}

		public ILink this[int channel]
		{
			get
			{
				if ((channel > 0) && (channel <= Channels.Length))
					return Channels[channel - 1];
				else
					throw new ArgumentOutOfRangeException("Channel");
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Channels.GetEnumerator();
		}

		public int Count
		{
			get { return Channels.Length; }
		}

		internal void OnPacketReceived(Packet packet)
		{
			// A packet on channel 5 goes to Channels[4]; Hub calls this only for channels above
			// zero.
			Channels[packet.Channel - 1].OnChannelPacketReceived(packet);
 		}

		internal static int NumberOfChannels
		{
			get { return 32; }
		}
	}
}
