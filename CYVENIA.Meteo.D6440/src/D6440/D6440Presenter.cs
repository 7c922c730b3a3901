/*
 * Shows readings from an SF03 instrument on a D6440Interface view and stores the instrument's
 * Minor value in the device's XML settings. The constructor loads the base settings first, then
 * reads Minor. FillXmlElement writes Minor back before the base adds its own content. Each
 * received packet is read into the instrument, recorded and pushed to the view. A receive timeout
 * clears the view and sets sLock to false. Man reads a timestamped string from the shared memory
 * map "MemoryFile". When that timestamp changes while sLock is false, it sleeps until that time
 * and sets sLock back to true.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.MemoryMappedFiles;


using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using System.Xml;
using System.Threading;




namespace CYVENIA.Meteo.D6440
{
    class D6440Presenter: DevicePresenter
    {
        D6440Interface iView;
        public SF03 instrument;

        /// <summary>
        /// Static, so every D6440Presenter shares one criteria object, and setting Criteria on any
        /// instance changes it for all of them.
        /// </summary>
        static H24StormsCriteria criteria;

        protected override H24StormsCriteria Criteria { get { return criteria; } set { criteria = value; } }

        static D6440Presenter() 
        {
          // The day criteria starts at 08:00 and the night criteria at 20:00.
          TimeOfDayCriteria day   = new TimeOfDayCriteria(new TimeSpan(08,00,00), "700");
          TimeOfDayCriteria night = new TimeOfDayCriteria(new TimeSpan(20,00,00), "400");
          criteria = new H24StormsCriteria(day, night);
        }

        public string Minor { get { return instrument.Minor.ToString(); } }

        private DateTime LastTime = DateTime.MinValue;
        public D6440Presenter(string name, D6440Interface iView, ILink iLink, XmlElement xmlElement) : base(name, iLink, new CYVENIA.Descriptor(iView.GetType())) 
        {
            this.iView = iView;
            instrument = new SF03();
            LoadFromElement(xmlElement);
            instrument.Minor = D6440Minor(xmlElement);
        }

        /// <summary>
        /// Returns 2 when there is no element or no Minor child. If the text does not parse,
        /// TryParse sets period to 0, so "abc" yields 0, not 2.
        /// </summary>
        int D6440Minor(XmlElement xmlElement)
        {
          int period = 2;
          if (xmlElement != null)
          {
            XmlElement elmMinor = (XmlElement)xmlElement.SelectSingleNode("Minor");
            if (elmMinor != null)
              int.TryParse(elmMinor.InnerText, out period);
          }
          return period;
        }


        public void SetPeriod()
        {
          PeriodForm dialog = new PeriodForm();
          dialog.Period = instrument.Minor;
          // Minor changes only when the dialog is confirmed with OK.
          if (dialog.ShowDialog() == DialogResult.OK)
          {
            instrument.Minor = dialog.Period;
          }


        }

        public override XmlElement FillXmlElement(XmlElement xmlElement)
        {
          // Minor is appended before the base call, so it comes before whatever the base adds.
          XmlElement elmMinor = xmlElement.OwnerDocument.CreateElement("Minor");
            elmMinor.InnerText = instrument.Minor.ToString();
            xmlElement.AppendChild(elmMinor);
            return base.FillXmlElement(xmlElement);
        }
        /// <summary>
        /// Starts true. A receive timeout clears it, and Man sets it again.
        /// </summary>
        private bool sLock = true;
        protected override void PacketReceived(object sender, ReceiveEventArgs e)
        {
          try 
          {

            // A packet on channel -1 with exactly 3 data bytes is reported as a CRC error. The
            // instrument is not updated and nothing is recorded.
            if (e.Packet.Channel == -1 && e.Packet.Data.Length == 3)
						{
							iView.Status = "Ошибка CRC";
							return;
                    
						}
                instrument.Readin(e.Packet.Data);
                recorder.Record(instrument);
                string state = Translation(instrument.DeviceState);
                iView.SetData
				(
					instrument.Measuring, 
					instrument.Average, 
					instrument.Maximum, 
					instrument.Gust, 
					instrument.CCWDeviation,
					instrument.ACWDeviation,
					state, instrument.Minor.ToString()
				);
          }
          catch (ReceiveTimeoutException ex) 
          {
              // The six measurement fields are passed as null, and the timeout message is shown in
              // the state field.
              iView.SetData(null, null, null, null, null, null, ex.Message, instrument.Minor.ToString());
              sLock = false;
          }
          catch (Exception error)
          {
            // Any other failure only updates the status text.
            iView.Status = error.Message;
          }
        }

        /// <summary>
        /// A null state gives an empty string, Incorrect gives the error text, and any other state
        /// gives the normal-status text.
        /// </summary>
        private string  Translation(SF03.State? State)
        {
          if (State != null)
          {
            switch (State)
            {
              case SF03.State.Incorrect: { return "Ошибки в измерении "; }
              default:
			  {
                return "Исправен";
			  }
            }

          }
          return "";

        }


        public void ZeroizeMaximum()
        {
          instrument.ZeroizeMaximum();
        }
        public void Man()
        {
            char[] carray;
            int NumberChars;

            
            DateTime Time = DateTime.MinValue;
            try
            {
                // The map holds an Int32 character count N at offset 0, followed by N UTF-16
                // characters starting at offset 4. For N = 20, that is bytes 4 to 43.
                using (MemoryMappedFile mm = MemoryMappedFile.OpenExisting("MemoryFile", MemoryMappedFileRights.Read))
                {
                using (var accessor = mm.CreateViewAccessor(0, 4, MemoryMappedFileAccess.Read))
                    NumberChars = accessor.ReadInt32(0);

                using (MemoryMappedViewAccessor accessor = mm.CreateViewAccessor(4, NumberChars * 2, MemoryMappedFileAccess.Read))
                {
                    carray = new Char[NumberChars];
                    accessor.ReadArray(0, carray, 0, NumberChars);
                    string strtime = DateTime.Now.ToString() + " ---> " + new String(carray);
                }
                }

                // The first space-separated token is parsed as the time and the second as an
                // integer.
                string[] temp = new string(carray).Split(' ');

                Time = DateTime.Parse(temp[0]);
                int ccw = int.Parse(temp[1]) % 256;
                if (Time != LastTime)
                {
                    LastTime = Time;
                    
                    if (!sLock)
                    {
                        sLock = true;
                        // Sleeps for the milliseconds left until Time. A time 1.5 s ahead gives
                        // 1500 ms, and a past time clamps to 0.
                        Thread.Sleep((int)Math.Max(0, Time.Subtract(DateTime.Now).TotalMilliseconds));
                    }
                }
            }
            catch (Exception )
            {
            }
            // All errors above are swallowed, and each call ends with a 10 ms pause.
            Thread.Sleep(10);
        }
    }
}
