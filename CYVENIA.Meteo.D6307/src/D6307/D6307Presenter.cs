/*
 * Connects a D6307 view to a transmissometer over a link. Each packet is read into one instrument
 * object, recorded, and then shown in the view as visibility, instant value, brightness, mode
 * flags and a status message. A timeout clears the view, and any other error only sets its status
 * text. The storm time-of-day criteria are static, so all instances share them.
 */
using System;
using System.Xml;

using CYVENIA.Meteo.Service;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.D6307
{
    public class D6307Presenter : DevicePresenter
    {

        private String _name;
        private D6307Interface _iView;
        
        private ILink _iLink;
        private XmlElement _xmlElement;

        private TransmissometerAt21 _instrument;
        
 
        /// <summary>
        /// Static, so assigning Criteria through any instance changes it for every D6307Presenter.
        /// </summary>
        private static H24StormsCriteria criteria;
        protected override H24StormsCriteria Criteria
        {
            get { return criteria; }
            set { criteria = value; }
        }
        
        static D6307Presenter()
        {
            // Two time-of-day criteria, starting at 08:00 and 20:00, each with its value string as
            // given.
            TimeOfDayCriteria day = new TimeOfDayCriteria(new TimeSpan(8, 0, 0), "2500");

            TimeOfDayCriteria night = new TimeOfDayCriteria(new TimeSpan(20, 0, 0), "500; 1000; 1500;");

            criteria = new H24StormsCriteria(day, night);
        }
        
        
        public D6307Presenter(String name, D6307Interface iView, ILink iLink, XmlElement xmlElement) :
            base(name, iLink, new Descriptor(iView.GetType()))
        {

                this._name = name;
                this._iView = iView;
                this._iLink = iLink;
                this._xmlElement = xmlElement;

                // Configuration is loaded from the XML element before the instrument object
                // exists.
                LoadFromElement(xmlElement);
                this._instrument = new TransmissometerAt21();
        }
        
        protected override void PacketReceived(object sender, ReceiveEventArgs e)
        {

            try
            {
                 // Nothing is recorded or displayed unless Readin reports that it accepted the
                 // packet.
                 if (_instrument.Readin(e.Packet.Data))
                 {
                     // Recording comes before the Int32.Parse calls, so a packet with a
                     // non-numeric value is still recorded. The parse then throws into the general
                     // catch, and the view keeps its old data.
                     recorder.Record(_instrument);
                 
                    // A null status message is passed to the view as "".
                    String message = "";
                     if (_instrument.StatusMessage != null)
                     {
                         message = _instrument.StatusMessage;
                     }

                     _iView.SetData
                             (
                                 (Int32)_instrument.Averaged.MVR,
                                 _instrument.Averaged.RoundingIAW824,
                                 Int32.Parse(_instrument.InstantValue),
                                 Int32.Parse(_instrument.Brightness),
                                 message
                             );

                     _iView.SetIndicate( _instrument.IsMdvMode, _instrument.IsNephelometerMode, _instrument.IsBrightnessMode );

                     

                     if (_instrument.CalibrationDialog != null)
                     {
                         // Only an open calibration dialog bound to this instrument is notified of
                         // each accepted packet.
                         _instrument.CalibrationDialog.PaketOn();
                     }

                }
            }
            catch (ReceiveTimeoutException exception)
            {
                // All values are set to null so the view stops showing stale readings after a
                // timeout.
                _iView.SetData(null, null, null, null, null);
                _iView.Status = exception.Message;
            }
            catch (Exception exception)
            {
                _iView.Status = exception.Message;
            }
        
       }

       
        internal void ShowPropertiesDialog()
        {
            // The dialog gets the same instrument object that PacketReceived fills. ShowDialog
            // blocks until it is closed.
            D6307CalibrationDialog dlg = new D6307CalibrationDialog(iLink, _instrument);
            dlg.Text = this.Text;
            dlg.ShowDialog();
        }

    }
}
