/*
 * Picks a day or a night set of storm thresholds by the local clock and applies the chosen set to
 * a value. Both sets come either from the constructor or from Day and Night child elements, and
 * FillXmlElement writes them back the same way.
 */
using System;
using System.Xml;
namespace CYVENIA.Meteo.Service
{
	public class H24StormsCriteria
	{
        public H24StormsCriteria(TimeOfDayCriteria day, TimeOfDayCriteria night)
        {
            this.day = day;
            this.night = night;
        }
        /// <summary>
        /// Both Day and Night children must exist, otherwise ArgumentException is thrown.
        /// </summary>
        public H24StormsCriteria(XmlElement xmlElement)
        {
            var xmlDay = (XmlElement)xmlElement.SelectSingleNode("Day");
            var xmlNight = (XmlElement)xmlElement.SelectSingleNode("Night");
            if (xmlDay != null && xmlNight != null)
            {
                day = new TimeOfDayCriteria(xmlDay);
                night = new TimeOfDayCriteria(xmlNight);
            }
            else { throw new ArgumentException("XmlElement"); }
        }
        private TimeOfDayCriteria day, night;
        public TimeOfDayCriteria Day { get { return day; } }
        public TimeOfDayCriteria Night { get { return night; } }
  
        public double? Apply(double value, bool up)
        {
            return GetCriteria(DateTime.Now).Apply(value, up);
        }
        private IStormsCriteria GetCriteria(DateTime time)
        {
            var now = time.TimeOfDay;
            // When day starts before night, the day window is [day.Start, night.Start), so
            // 06:00/20:00 gives day at 12:00 and night at 22:00. Otherwise the window wraps
            // midnight, so 20:00/06:00 gives day at 03:00. Equal starts always pick day.
            if (day.Start < night.Start)
            {
                return now >= day.Start && now < night.Start ? day : night;
            }
            return now >= day.Start || now < night.Start ? day : night;
        }

        public XmlElement FillXmlElement(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                xmlElement.AppendChild(day.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Day")));
                xmlElement.AppendChild(night.FillXmlElement(xmlElement.OwnerDocument.CreateElement("Night")));
            }
            return xmlElement;
        }

        public override string ToString()
        {
            return String.Format("Day: {0}, Night: {1}", day.Start, night.Start);
        }
    }
}
