/*
 * Adds a start time of day to the storm thresholds held by the base class. The start comes from a
 * TimeSpan, a string or the element's time attribute, and is written back to that attribute.
 */
using System;
using System.Xml;

namespace CYVENIA.Meteo.Service
{
    public class TimeOfDayCriteria : StormsCriteria
    {
        private readonly TimeSpan start;
        public TimeSpan Start { get { return start; } }

        public TimeOfDayCriteria(TimeSpan time, double[] thresholds) : base(thresholds) { start = time; }
        public TimeOfDayCriteria(TimeSpan time, string criteria) : base(criteria) { start = time; }
        public TimeOfDayCriteria(XmlElement xmlElement) : base(xmlElement)
        {
            if (xmlElement == null) { throw new ArgumentNullException("XmlElement"); }
            // If TimeSpan.TryParse cannot read the time attribute, ArgumentException is thrown.
            if (!TimeSpan.TryParse(xmlElement.GetAttribute("time"), out start))
            {
                throw new ArgumentException("XmlElement");
            }
        }
        public TimeOfDayCriteria(String time, string criteria) : base(criteria)
        {
            if (time == null) { throw new ArgumentNullException("time"); }
            if (!TimeSpan.TryParse(time, out start))
            {
                throw new ArgumentException("time");
            }
        }

        public override XmlElement FillXmlElement(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // Written with TimeSpan.ToString, e.g. 06:30:00, a form TryParse reads back, so a
                // saved element reloads with the same start.
                xmlElement.SetAttribute("time", start.ToString());
            }
            return base.FillXmlElement(xmlElement);
        }

        public override string ToString()
        {
            return String.Format("Start: '{0}', {1}", start, base.ToString());
        }
    }
}
