/*
 * Turns packets from the link into VK05 readings, passes each reading to the recorder and pushes
 * sunshine figures and a status line to the view. PacketReceived is the main path: parse the data,
 * record it at the reading's time, translate the state flags, then update the view. Timeouts and
 * other errors are caught there and shown as status text. Close finishes an open shining period
 * before the base class closes.
 */
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using System;
using System.Xml;
namespace CYVENIA.Meteo.D6257
{
    class D6257Presenter : DevicePresenter
    {
        D6257Interface iView;
        protected override H24StormsCriteria Criteria
        {
            get
            {
                return criteria;
            }
            set { criteria = value; }
        }
        H24StormsCriteria criteria;
        VK05 instrument = new VK05();

        public D6257Presenter(string name, D6257Interface iView, ILink iLink, XmlElement  xmlElement)
            : base(name, iLink, new Descriptor(iView.GetType()))
        {
            this.iView = iView;
            LoadFromElement(xmlElement);
        }
        public override void Close()
        {
            // Shining is read only after a packet has arrived; an open period is closed with a
            // false reading stamped at the last reading's time.
            if (instrument.LastPacket != null && instrument.Shining.Shines == true)
            {
                instrument.Shining = new Sunshining(false);
                recorder.Record(instrument, instrument.Shining.TrueTime);
            }
            base.Close();
        }
        protected override void PacketReceived(object sender, ReceiveEventArgs e)
        {
            try
            {
                instrument.Readin(e.Packet.Data);
                recorder.Record(instrument, instrument.Shining.TrueTime);
                string status = Translation(instrument.DeviceState);
                iView.SetData(instrument.Shining, instrument.StartShining, instrument.Duration, instrument.EndShining, instrument.DayDuration, status);
            }
            catch (ReceiveTimeoutException e1)
            {
                // The timeout record is skipped in state NM, or when there is no earlier packet
                // time to record it against. The view still gets a null reading with the previous
                // totals.
                if (instrument.DeviceState != VK05.State.NM)
                {
                    if (instrument.LastPacket != null)
                    {
                        instrument.TimeOutState();
                        recorder.Record(instrument, instrument.LastPacket.Value);
                    }
                }
                iView.SetData(null, instrument.StartShining, instrument.Duration, instrument.EndShining, instrument.DayDuration, e1.Message);
                iView.Status = e1.Message;
            }
            catch (Exception e1)
            {
                iView.Status = e1.Message;
            }
        }
        static private string Translation(VK05.State State)
        {
            string status = "";
            // Only the TempBoundless flag is tested, so other flags give the OK text. With
            // TempBoundless set, the result is the out-of-range message plus "."; with it clear,
            // the result is "Исправен.".
            if ((State & VK05.State.TempBoundless) != 0)
            {
                status = "Выход за пределы температуры (меньше 5°С и больше 50°С)";
            }
            if (status.Length == 0)
            {
                status= "Исправен";
            }
            status+= ".";
            return status;
        }
    }
}
