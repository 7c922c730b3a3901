/*
 * Timeout raised by Link's receive timer; Time records creation, and Message is picked from the
 * current culture each time it is read, with Russian and Belarusian texts and an English default.
 */
using System;
using System.Globalization;

namespace CYVENIA.Communication
{
	[Serializable()]
	public sealed class ReceiveTimeoutException : TimeoutException
	{
		private readonly DateTime dTime = System.DateTime.Now;

		public DateTime Time
		{
			get { return dTime; }
		}

		override public string Message
		{
			get
			{
				switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
				{
					case "ru":
						return "Превышен интервал ожидания пакета";
					case "be":
						return "Мінуў час чакання дадзеных";
					default:
						return "Packet Receive Timeout";
				}
			}
		}
	}
}
