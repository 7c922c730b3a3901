/*
 * Carries either a packet or the error raised in its place; reading Packet rethrows the stored
 * exception, so handlers must catch it to see errors. Time is when these args were made.
 */
using System;

namespace CYVENIA.Communication
{
	[Serializable()]
	public sealed class ReceiveEventArgs : EventArgs
	{
		private readonly Packet packet;
		private readonly Exception ReceiveException;
		private readonly DateTime dTime = DateTime.Now;

		public DateTime Time
		{
			get { return dTime; }
		}

		public Packet Packet
		{
			get
			{
				if (ReceiveException != null)
					throw ReceiveException;
				else
					return packet;
			}
		}

		internal ReceiveEventArgs(Packet packet)
		{
			this.packet = packet;
		}

		internal ReceiveEventArgs(Exception ex)
		{
			this.ReceiveException = ex;
		}
	}
}
