/*
 * Base for objects raising PacketReceived: packets and errors share the one event, and a timer
 * raises ReceiveTimeoutException after interval milliseconds (60000 by default) without a packet,
 * repeating until stopped or a packet arrives.
 */
using System;
using System.Threading;

namespace CYVENIA.Communication
{
	public abstract class Link : MarshalByRefObject
	{
		private int interval = 60000;
		private Timer timer;
		private readonly object event_lock = new object();
		private EventHandler<ReceiveEventArgs> packetReceived;

		protected Link()
		{
			// The timer starts disarmed; ResetTimer or SetTimeoutInterval arms it.
			timer = new Timer(new TimerCallback(TimerCallback));
		}

		private void TimerCallback(object state)
		{
			this.OnPacketReceived(new ReceiveTimeoutException());
		}

		protected void ResetTimer()
		{
			timer.Change(interval, interval);
		}

		protected void StopTimer()
		{
			timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
		}

		internal void DisposeTimer()
		{
			timer.Dispose();
		}

		public void SetTimeoutInterval(int _value)
		{
			interval = _value;
			ResetTimer();
		}

		public event EventHandler<ReceiveEventArgs> PacketReceived
		{
			add
			{
				// The update runs in a finally block so a thread abort cannot cut it off halfway;
				// the lock serializes concurrent subscribers.
				try{} finally
				{
					lock(event_lock){
						packetReceived += value;
					}
				}
			}
			remove
			{
				try{} finally
				{
					lock(event_lock){
						packetReceived -= value;
					}
				}
			}
		}

		protected virtual void OnPacketReceived(Exception ex)
		{
			// Copying the delegate first keeps a concurrent unsubscribe from making it null
			// between the check and the call.
			EventHandler<ReceiveEventArgs> handler = packetReceived;
			if (handler != null)
				handler(this, new ReceiveEventArgs(ex));
		}

		protected virtual void OnPacketReceived(Packet packet)
		{
			ResetTimer();
			EventHandler<ReceiveEventArgs> handler = packetReceived;
			if (handler != null)
				handler(this, new ReceiveEventArgs(packet));
		}

        public abstract string Name { get; }
	}
}
