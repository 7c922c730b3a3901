/*
 * Connects one device's link to its view through an SF01 instrument object. The base setting is
 * read from XML and written back. Each received packet is parsed into the instrument and recorded.
 * A status line is then built from the device state, the two coefficients and the temperature.
 * Finally the readings and that status are pushed to the view. The instrument is rebuilt on every
 * LoadFromElement, so the calls that use it depend on the constructor having loaded first.
 */
using System;
using System.Globalization;
using System.Xml;

using CYVENIA;
using CYVENIA.Communication;
using CYVENIA.Meteo;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D6435
{
    class D6435Presenter : DevicePresenter
    {
        D6435Interface iView;
        SF01 instrument;
        /// <summary>
        /// Static, so every presenter of this class shares one set of criteria, and setting
        /// Criteria on one instance changes it for all.
        /// </summary>
        static H24StormsCriteria criteria;
        protected override H24StormsCriteria Criteria { get { return criteria; } set { criteria = value; } }

        static D6435Presenter()
        {
            // Day criteria start at 08:00 and night criteria at 20:00, each with its own
            // semicolon-separated list of values.
            TimeOfDayCriteria day = new TimeOfDayCriteria(new TimeSpan(8, 0, 0), "2500; 2000");
            TimeOfDayCriteria night = new TimeOfDayCriteria(new TimeSpan(20, 0, 0), "500; 1000; 1500; 2000");
            criteria = new H24StormsCriteria(day, night);
        }
        public D6435Presenter(string name, D6435Interface iView, ILink iLink, XmlElement xmlElement)
            :base(name, iLink, new Descriptor(iView.GetType()))
        {
            this.iView = iView;
            // Must run after iView is stored; it creates the instrument that FillXmlElement,
            // PacketReceived and ShowPropertiesDialog read.
            LoadFromElement(xmlElement);
        }
        public override XmlElement FillXmlElement(XmlElement xmlElement)
        {
            // Writes the enum name, which is the form LoadFromElement parses back.
            xmlElement.SetAttribute("base", instrument.BaseValue.ToString());
            return base.FillXmlElement(xmlElement);
        }
        public override void LoadFromElement(XmlElement xmlElement)
        {
            // Falls back to the L100 base when there is no element or the "base" attribute is
            // empty; an unknown name makes Enum.Parse throw.
            SF01.Base @base = SF01.Base.L100;
            if (xmlElement != null)
            {
                string attribute = xmlElement.GetAttribute("base");
                if (attribute.Length > 0) { @base = (SF01.Base)Enum.Parse(typeof(SF01.Base), attribute); }
            }
            // The instrument is created before the base load runs, replacing any earlier instance.
            instrument = new SF01(@base);
            base.LoadFromElement(xmlElement);
        }
        protected override void PacketReceived(object sender, ReceiveEventArgs e)
        {
            try
            {
                instrument.Readin(e.Packet.Data);
                recorder.Record(instrument);
                string status = "";
                if (instrument.DeviceState.HasValue) { status = Translation(instrument.DeviceState.Value); }
                // The coefficient and temperature part is added only when both coefficients are
                // present, joined to any state text with a comma.
                if (instrument.NBCoefficient.HasValue && instrument.LBCoefficient.HasValue)
                {
                    if (status.Length > 0) { status += ", "; }
                    status += string.Format(CultureInfo.InvariantCulture,
                        "Кп Ближняя: {0:F4}, Кп Дальняя: {1:F4}, Температура: {2:f1}",
                        instrument.NBCoefficient,
                        instrument.LBCoefficient,
                        instrument.Temperature);
                }

                // An exception here or in Readin is caught below. Only a receive timeout blanks
                // the view; any other error just replaces the status text and leaves the last
                // values shown.
                iView.SetData((int)instrument.Averaged.MVR, instrument.Averaged.RoundingIAW824, instrument.NearBase.Value, instrument.LongBase.Value, status);
            }
            catch (ReceiveTimeoutException ex)
            {
                iView.SetData(null, null, null, null, null);
                iView.Status = ex.Message;
            }
            catch (Exception ex)
            {
                iView.Status = ex.Message;
            }
        }

        static string Translation(SF01.State State)
        {
            // Checked first, because Correct is returned as its own word rather than going through
            // the string replacements.
            if (State == SF01.State.Correct) { return "Исправен"; }
            // Works on the enum's string form, so a combined state such as "Unsealed,
            // FaultyLamp" has each part translated.
            return State.ToString()
                .Replace(SF01.State.FaultyLamp.ToString(), "Неисправна лампа")
                .Replace(SF01.State.FaultyPowerSupplyLamp.ToString(), "Неисправен блок питания лампы")
                .Replace(SF01.State.NecessaryAdjustment.ToString(), "Необходима юстировка")
                .Replace(SF01.State.Unsealed.ToString(), "Вскрыта крышка")
                ;
        }

        public void ShowPropertiesDialog()
        {
            // The dialog works on the same link and the live instrument, and takes the presenter's
            // Text as its title.
            D6435CalibrationDialog dialog = new D6435CalibrationDialog(iLink, instrument) { Text = Text };
            dialog.ShowDialog();
        }

    }
}
