/*
 * Presents readings from a D6253 device. Each packet that arrives over the link is parsed into an
 * SL02 instrument, recorded with its measuring time, and pushed to the view along with a
 * translated status. On a receive timeout, the current reading is blanked but the average is kept.
 * Other errors only update the status.
 */
using System;
using CYVENIA.Meteo.Service;
using System.Xml;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.D6253
{
    class D6253Presenter: DevicePresenter
    {
        private D6253Interface iView;

        public D6253Presenter(string name, D6253Interface iView, ILink iLink, XmlElement xmlElement)
            : base(name, iLink, new Descriptor(iView.GetType()))
        {
            this.iView = iView;
            LoadFromElement(xmlElement);
        }

        #region H24StormsCriteria
        /// <summary>
        /// Static, so every D6253Presenter shares one criteria object. Setting it through any
        /// instance replaces it for all of them.
        /// </summary>
        static H24StormsCriteria criteria;
        protected override H24StormsCriteria Criteria
        {
            get { return criteria; }
            set { criteria = value; }
        }
        #endregion
        
        /// <summary>
        /// A single SL02 per presenter keeps its state between packets. This is how the average and
        /// the device state are still there after a timeout.
        /// </summary>
        SL02 instrument = new SL02();

        protected override void PacketReceived(object sender, ReceiveEventArgs e)
        {
            try
            {
                instrument.Readin(e.Packet.Data);
                // If Readin throws, nothing is recorded and the general handler only sets the
                // status.
                recorder.Record(this.instrument, this.instrument.Measuring.Time); 

                string readedStatus = this.Translation(instrument.DeviceState);
                // A missing Simple or Average reading is passed as null, and the view can show it
                // as empty.
                this.iView.SetData(instrument.Simple == null ? null as double? : instrument.Simple.Luminance, instrument.Average == null ? null as double? : instrument.Average.Luminance, instrument.Measuring.Time, null, readedStatus);
               
              
            }
            catch (ReceiveTimeoutException ex)
            {
                // An overtemperature state is kept through a timeout so that it is not replaced by
                // the timeout state.
                if( instrument.DeviceState!=SL02.State.SensorIsOvertemp )
                    instrument.TimeOutState();
                this.iView.SetData(null, instrument.Average == null ? null as double? : instrument.Average.Luminance, null, null, ex.Message);
                this.iView.Status = ex.Message;            

            }
            catch (Exception ex)
            {
                // The values already on the view stay as they are. Only the status text changes.
                this.iView.Status = ex.Message;             
                
                
            }
        }
        string Translation( SL02.State State )
        {
            return this.instrument.GetStatusRu(State);
        }
    }
}
