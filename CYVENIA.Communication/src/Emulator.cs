/*
 * Hub that raises the same fixed byte array as a packet on a timer: Open fires it at once and then
 * every period milliseconds, and Close stops it along with the inherited receive-timeout timer.
 * Packets carry channel 0, so Hub delivers them through the emulator's own PacketReceived event
 * rather than to a channel, and each one resets the timeout.
 */
using System;
using System.Threading;
using System.Globalization;

namespace CYVENIA.Communication
{
	public sealed class Emulator : Hub, ILink
	{
		private Timer timer;
		private byte[] data;
		private int period = 1000;

		public Emulator(byte[] data, int period)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			if (period < 0)
				throw new ArgumentOutOfRangeException("period");

			this.data = data;
			this.period = period;
			// Created unarmed; nothing fires until Open.
			timer = new Timer(new TimerCallback(DataReceived));
		}

		private void DataReceived(Object state)
		{
			this.OnPacketReceived(new Packet(data, 0));
		}

		protected override void DisposeManagedResources()
		{
			timer.Dispose();
		}

		public override void Open()
		{
			this.timer.Change(0, this.period);
		}

		public override void Close()
		{
			timer.Change(Timeout.Infinite, this.period);
			StopTimer();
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
			// Data is shown as space-separated hex, e.g. bytes 0x01 0xAB give "Emulator:01 AB".
			return string.Format("{0}:{1}", "Emulator", BitConverter.ToString(data).Replace('-',' '));
		}

		public override string Name
		{
			get
			{
				switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
				{
					case "ru":
						return string.Format("{0} {1}", "Эмулятор", BitConverter.ToString(data).Replace('-',' '));
					default:
						return string.Format("{0} {1}", "Emulator", BitConverter.ToString(data).Replace('-',' '));
				}
			}
		}
	}
}
