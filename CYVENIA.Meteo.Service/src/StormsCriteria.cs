/*
 * Holds an ascending set of storm-alert thresholds. The set can be built from an array, from a
 * string split on semicolons or spaces, or from Threshold elements inside an XML element. Apply
 * finds the threshold a value has reached when rising, or the next one above it when falling. Text
 * and FillXmlElement write the set back in the invariant culture. Each constructor sorts the set,
 * and Apply's scans depend on that order.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Класс, представляющий критерий штормового оповещения.
	/// </summary>
	public class StormsCriteria : IStormsCriteria
	{
		private readonly double[] thresholds;

		/// <summary>
		/// Returns the internal sorted array itself, not a copy.
		/// </summary>
		public double[] Thresholds
		{
			get { return this.thresholds; }
		}

		/// <param name="thresholds"></param>
		public StormsCriteria(double[] thresholds)
		{
			// Cloned so that sorting does not reorder the caller's array, and later changes to it
			// do not affect this set.
			this.thresholds = (double[])thresholds.Clone();
			// sort
			Array.Sort(this.thresholds);
		}

		/// <summary>
		/// Conctructor
		/// </summary>
		/// <param name="criteria"></param>
		public StormsCriteria(string criteria)
		{
			if (criteria == null)
			{
				throw new ArgumentNullException("criteria");
			}
			// "4.5;7;8.21;12.18".
			string[] items = criteria.Split(new char[2] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);

			// Parsing uses the invariant culture, so the decimal separator is a point. Example:
			// "4.5;7 8.21" gives [4.5, 7, 8.21]. An empty or all-separator string gives an empty
			// set, and Apply then returns null.
			thresholds = new double[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				// Any item that is not a number rejects the whole string.
				if (!Double.TryParse(items[i], NumberStyles.Float, CultureInfo.InvariantCulture, out thresholds[i]))
				{
					throw new ArgumentException("criteria");
				}
			}
			// sort
			Array.Sort(thresholds);
		}

		public StormsCriteria(XmlElement xmlElement)
		{
			if (xmlElement == null)
			{
				throw new ArgumentNullException("XmlElement");
			}
			// GetElementsByTagName matches Threshold elements at any depth, not only direct
			// children.
			XmlNodeList thrList = xmlElement.GetElementsByTagName("Threshold");
			this.thresholds = new double[thrList.Count];
			for (int i = 0; i < thrList.Count; i++)
			{
				if (!Double.TryParse(thrList[i].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out thresholds[i]))
				{
					throw new ArgumentException("criteria");
				}
			}
			// sort
			Array.Sort(thresholds);
		}

		/// <summary>
		/// Устанавливает пороговое значение критерия.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public double? Apply(double value, bool up)
		{
			// Rising: the highest threshold not above value. Example: with [4.5, 7, 12], value 8
			// gives 7. Falling: the lowest threshold above value, so 8 gives 12.
			if (up)
			{
				for (int i = this.thresholds.Length - 1; i >= 0; i--)
				{
					if (value >= thresholds[i])
						return thresholds[i];
				}
			}
			else
			{
				for (int i = 0; i < this.thresholds.Length; i++)
				{
					if (value < thresholds[i])
						return thresholds[i];
				}
			}
			// Null when a rising value is below every threshold, when a falling value is at or
			// above all of them, or when the set is empty.
			return null;
		}

		/// <summary>
		/// Критерии в строковом представлении.
		/// </summary>
		public string Text
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (double e in this.thresholds)
				{
					// The separator goes before every item except the first, giving for example
					// "4.5; 7; 12".
					string str = (sb.Length == 0) ? "{0}" : "; {0}";
					sb.Append(String.Format(CultureInfo.InvariantCulture, str, e));
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Критерии. Содержимое элемента "ShtStormCriteria".
		/// </summary>
		public virtual XmlElement FillXmlElement(XmlElement xmlElement)
		{
			// A null element is returned as null. Existing children are kept, so filling the same
			// element twice repeats the thresholds.
			if (xmlElement != null)
			{
				foreach (double e in this.thresholds)
				{
					XmlElement thrElement = xmlElement.OwnerDocument.CreateElement("Threshold");
					thrElement.InnerText = e.ToString(CultureInfo.InvariantCulture);
					xmlElement.AppendChild(thrElement);
				}
			}
			return xmlElement;
		}

		/// <returns></returns>
		public override string ToString()
		{
			// Shows the same list with commas, for example "Thresholds: [4.5, 7, 12]".
			return String.Format("Thresholds: [{0}]", this.Text.Replace(';', ','));
		}
	}
}
