/*
 * Collects name–value pairs for one timestamp in insertion order, duplicates included, and formats
 * them into one YML line each time Line is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// One line of a day's YML file: 'HH:mm:ss': {Name: value, Name: value}.
	/// </summary>
	public class InstrimentInfo
	{
		private readonly DateTime time;
		private readonly List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();

		public InstrimentInfo() : this(DateTime.Now)
		{
		}

		public InstrimentInfo(DateTime time)
		{
			this.time = time;
		}

		public void AddValue(string name, object value)
		{
			values.Add(new KeyValuePair<string, object>(name, value));
		}

		public string Line
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, object> v in values)
				{
					if (sb.Length > 0)
						sb.Append(", ");
					sb.Append(v.Key).Append(": ");
					// Strings and enum values are single-quoted; everything else is written in
					// invariant culture, so 2.5 stays 2.5. Example: Temperature 2.5 and State
					// "Correct" at 14:05:00 give '14:05:00': {Temperature: 2.5, State: 'Correct'}.
					if (v.Value is string || v.Value is Enum)
						sb.Append('\'').Append(v.Value).Append('\'');
					else
						sb.Append(Convert.ToString(v.Value, CultureInfo.InvariantCulture));
				}
				// The doubled braces in the format become literal braces around the pair list.
				return string.Format("'{0}': {{{1}}}", time.ToString("HH:mm:ss"), sb);
			}
		}
	}
}
