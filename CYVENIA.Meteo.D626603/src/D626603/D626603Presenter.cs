/*
 * Presents one device connection: each received packet is read into an SFL03 object and recorded.
 * Its visibility, rounded value, phenomenon and Russian status are then pushed to the view. Storm
 * criteria are one static set shared by every presenter, built once with a day period starting at
 * 08:00 and a night period starting at 20:00.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D626603
{
    internal class D626603Presenter: DevicePresenter
    {
        private D626603Interface iView;
        private SFL03 instrument;

        /// <summary>
        /// Static, so assigning Criteria through any instance changes it for all of them.
        /// </summary>
        private static H24StormsCriteria criteria;
        protected override H24StormsCriteria Criteria { get { return criteria; } set { criteria = value; } }

        static D626603Presenter()
        {
            TimeOfDayCriteria day = new TimeOfDayCriteria(new TimeSpan(08, 0, 0), "2500; 2000");
            TimeOfDayCriteria night = new TimeOfDayCriteria(new TimeSpan(20, 0, 0), "500; 1000; 1500; 2000");
            criteria = new H24StormsCriteria(day, night);
        }

        public D626603Presenter(string name, D626603Interface iView, ILink iLink, XmlElement xmlElement)
            : base(name, iLink, new CYVENIA.Descriptor(iView.GetType()))
        {
            this.iView = iView;
            instrument = new SFL03();
            LoadFromElement(xmlElement);
        }

	    protected override void PacketReceived(object sender, ReceiveEventArgs e)
	    {
            try
            {
                // A ReceiveTimeoutException from this block clears the view's readings and shows
                // its message. Any other exception only replaces the status text, so the last
                // readings stay on screen.
                instrument.Readin(e.Packet.Data);

                recorder.Record(instrument);
                string state = instrument.GetStatusRu();

                // отображение
                iView.SetData(
                    (int)instrument.Measuring.MVR, 
                    instrument.Measuring.RoundingIAW824,
                    instrument.Phenomen,
                    state);
            }
            catch (ReceiveTimeoutException ex)
            {
                iView.SetData(null, null, null, ex.Message);
            }
            catch (Exception ex)
            {
                iView.Status = ex.Message;
            }
	    }

        public string GetState()
        {
            return instrument.GetStatus();
        }

        public string GetStateRu()
        {
            return instrument.GetStatusRu();
        }

        public void ShowPropertiesDialog()
        {
            // The dialog gets this presenter's own link and instrument objects and its caption,
            // and ShowDialog blocks until the dialog closes.
            D626603Properties properties = new D626603Properties(iLink, instrument) { Text = Text };
            properties.ShowDialog();
        }
    }
}
