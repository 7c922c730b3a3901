/*
 * Base for a connection that owns 32 channels; incoming packets with a positive channel number go
 * to that Channel, the rest to the hub's own subscribers.
 */
using System;

namespace CYVENIA.Communication
{
	public abstract class Hub : Link, ILink, IDisposable
	{
		private ChannelList channels;
		public abstract void Open();
		public abstract void Close();
		public abstract void Write(byte[] data);
		public abstract void Write(byte[] data, int channel);

		bool disposed;

		public ChannelList Channels
		{
			get { return channels; }
		}

		public Hub()
		{
			channels = new ChannelList(this);
		}

		protected override void OnPacketReceived(Packet packet)
		{
			// Routed packets reset only the channel's timeout timer, not the hub's.
			if (packet.Channel > 0)
				channels.OnPacketReceived(packet);
			else
				base.OnPacketReceived(packet);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				// Only an explicit Dispose releases subclass resources and the timers; the
				// finalizer path just marks the hub disposed.
				if (disposing)
				{
					DisposeManagedResources();
					DisposeTimer();
					foreach (Channel channel in channels)
						channel.DisposeTimer();
				}
			}
			disposed = true;
		}

		protected abstract void DisposeManagedResources();

		~Hub()
		{
			Dispose(false);
		}
	}
}
