using System;
using System.Collections.Generic;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Base for a device that keeps its latest reading and, when enabled, a history queue of
	/// measurings. The queue is trimmed by count when countPeriod &gt; 0, or by age in minutes
	/// when period &gt; 0.
	/// </summary>
	public abstract class Instrument<T> : MarshalByRefObject, IInstrument where T: Measuring
	{
		protected T measuring;
		protected int period = 0;
		protected int countPeriod = 0;
		protected Queue<T> measurings = new Queue<T>();
	

		public Instrument()
		{
		}

		/// <summary>
		/// Copy constructor. It copies period, countPeriod and the queue contents, but not the
		/// current measuring, so Measuring is null until the next Readin.
		/// </summary>
		public Instrument(Instrument<T> instrument)
		{
			this.period = instrument.period;
			this.countPeriod = instrument.countPeriod;
			this.measurings = new Queue<T>(instrument.measurings);
		}

		private EventHandler packetReadin;
		private readonly object readin_event_lock = new object();

		public event EventHandler PacketReadin
		{
			add
			{
				lock (readin_event_lock)
				{
					packetReadin += value;
				}
			}
			remove
			{
				lock (readin_event_lock)
				{
					packetReadin -= value;
				}
			}
		}

		protected virtual void OnPacketReadin()
		{
			// Copying the delegate to a local first means a handler removed on another thread
			// cannot leave a null reference between the check and the call.
			EventHandler p_rd = packetReadin;
			if (p_rd != null)
				p_rd(this, null);
		}

		public T Measuring
		{
			get { return this.measuring; }
		}

		/// <summary>
		/// Stores the reading and then raises PacketReadin. A null reading throws before any state
		/// changes.
		/// </summary>
		public virtual void Readin(T measuring)
		{
			if (measuring != null)
			{
				Peek(measuring);
				OnPacketReadin();
			}
			else
			{
				throw new ArgumentNullException("Measuring");
			}
		}

		/// <summary>
		/// When both countPeriod and period are positive, the reading is queued once and the queue
		/// is trimmed by both.
		/// </summary>
		protected void Peek(T measuring)
		{
			this.measuring = measuring;
			if (countPeriod > 0)
			{
				measurings.Enqueue(measuring);
				while (measurings.Count > countPeriod)
				{
					measurings.Dequeue();
				}
			}
			if (period > 0)
			{
				if (countPeriod <= 0)
					measurings.Enqueue(measuring);
				// The queue is never empty here, because the current reading was just enqueued and
				// its own age is 0. Example: with period 60, a reading 61 minutes older than the
				// newest one is dropped.
				while ((measuring.Time - measurings.Peek().Time).TotalMinutes > period)
				{
					measurings.Dequeue();
				}
			}
		}
		public abstract void GetInstrumentData(InstrimentInfo info);
	}
}
