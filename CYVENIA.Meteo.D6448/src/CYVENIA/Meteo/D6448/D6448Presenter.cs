/*
 * Presents one rain-gauge device: each packet from the link is parsed into instrument, logged
 * through recorder, and shown through iView.SetData. When DataElement.Country is "RU", packets are
 * also grouped into five-minute slots. Each slot keeps summed rainfall increments, the last
 * temperature and state, and per-state packet counts in summ_state. A slot is written through
 * recorder.RecordTemp at its mark once a later packet or timeout arrives. A receive timeout takes
 * its own path that marks the instrument as timed out. Failures are appended to a protocol file,
 * tagged with the step marker held in former.
 */
using System;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;
using System.Xml;

namespace CYVENIA.Meteo.D6448
{
	/// <summary>
	/// Summary description for D6448Presenter.
	/// </summary>
	internal class D6448Presenter : DevicePresenter
	{
		D6448Interface iView;

		/// <summary>
		/// Static, so every D6448Presenter reads and writes the same criteria through Criteria.
		/// </summary>
		private static H24StormsCriteria criteria;
		protected override H24StormsCriteria Criteria
		{
			get{ return D6448Presenter.criteria; }
			set{ D6448Presenter.criteria = value; }
		}


		
		/// <summary>
		/// instrument parses live packets, while fiveMinuteInstrument only carries finished slot
		/// values to RecordTemp.
		/// </summary>
		SF11 instrument = new SF11();

		/// <summary>
		/// MinValue means no slot mark yet; the first RU packet or timeout sets it.
		/// </summary>
		DateTime nextFiveMinutes = DateTime.MinValue;
		/// <summary>
		/// Previous Millimetres reading, used to compute the rise per packet; null stops the next
		/// rise from being summed.
		/// </summary>
		double? lastMillimetres = 0;
		double five_minute_temperature;
		double five_minute_sum;
		SF11.State five_minute_state;
		/// <summary>
		/// Maps each SF11.State to the number of packets seen in it during the current slot, stored
		/// as double.
		/// </summary>
		System.Collections.Hashtable summ_state = new System.Collections.Hashtable();
		SF11 fiveMinuteInstrument = new SF11();
		

		public D6448Presenter(string name, D6448Interface iView, CYVENIA.Communication.ILink iLink, System.Xml.XmlElement xmlElement)
			: base(name, iLink, new Descriptor(iView.GetType()))
		{
			this.iView = iView;

			this.LoadFromElement(xmlElement);
		}

		/// <summary>
		/// Uses descriptor.Label when name is null or empty, builds "DATA\&lt;link&gt; -
		/// &lt;descriptive name&gt;" with every colon removed, then creates the recorder or
		/// repoints its temp path.
		/// </summary>
		protected void SetTempName(string name)
		{
			if (name == null || name.Length <= 0)
			{
				name = descriptor.Label;
			}

			string descriptive_name = descriptor.ToString(name);
			string temp_dir = string.Format("{0} - {1}"
				, this.iLink, descriptive_name).Replace(":", "");
			temp_dir = System.IO.Path.Combine("DATA", temp_dir);

			if (this.recorder == null)
				this.recorder = new DataRecorder(temp_dir);
			else
				this.recorder.SetTempPath(temp_dir);

			this.text = descriptive_name;
		}

		/// <summary>
		/// Builds the same folder as SetTempName without touching the recorder, so RecordTemp
		/// writes where the viewers later look.
		/// </summary>
		protected string GetTempPath(string name)
		{
			if (name == null || name.Length <= 0)
			{
				name = descriptor.Label;
			}
			string descriptive_name = descriptor.ToString(name);
			string pathtemp = string.Format("{0} - {1}", this.iLink, descriptive_name).Replace(":","");
			pathtemp = System.IO.Path.Combine("DATA", pathtemp);
			return pathtemp;
		}

		/// <summary>
		/// A null country throws at country.Length; an empty one sets the temp path to "". The path
		/// built for a non-empty country equals temp_dir. An existing recorder is repointed only in
		/// that branch.
		/// </summary>
		protected void SetTempName(string name, string country)
		{
			if (name == null || name.Length <= 0)
			{
				name = descriptor.Label;
			}

			string descriptive_name = descriptor.ToString(name);
			string temp_dir = string.Format("{0} - {1}"
				, this.iLink, descriptive_name).Replace(":", "");
			temp_dir = System.IO.Path.Combine("DATA", temp_dir);

			if (this.recorder == null)
				this.recorder = new DataRecorder(temp_dir);

			if (country.Length >0)
			{
				string descriptive_name_modifed = descriptor.ToString(name);
				string temp_dir_iLinkmodified = string.Format("{0} - {1}"
					, this.iLink, descriptive_name_modifed).Replace(":", "");
				temp_dir_iLinkmodified = System.IO.Path.Combine("DATA", temp_dir_iLinkmodified);
				this.recorder.SetTempPath(temp_dir_iLinkmodified);
			}
			else
				this.recorder.SetTempPath("");
			
			this.text = descriptive_name;
		}


		protected override void PacketReceived(object sender, ReceiveEventArgs e)
		{
			// former records the last step reached, so a logged error shows where the handler
			// stopped.
			string former = " A00. ";
			string buf_test;
			buf_test = DateTime.Now.ToString();
			
			try
			{
				//---Начало  для тестирования связи----
				buf_test = buf_test + " " + e.Packet.ToString();
				//Конец  для тестирования связи-------

				this.instrument.Readin(e.Packet.Data);

				former = " A01. ";
				recorder.Record(this.instrument, this.instrument.Measuring.Time);

				former = " A02. ";
				if(DataElement.Country =="RU")
				{
					former = " A11. ";
					if (this.nextFiveMinutes == DateTime.MinValue)
					{
						// Midnight of the packet's day plus minutes rounded up to the next
						// multiple of five. At 10:07:30, 607.5/5+1 = 122.5, cast to 122, times 5
						// is 610, giving 10:10. At exactly 10:05, 121+1 = 122 also gives 10:10.
						this.nextFiveMinutes = e.Packet.Time.Subtract(e.Packet.Time.TimeOfDay);
						this.nextFiveMinutes = this.nextFiveMinutes.AddMinutes(
							(int)(e.Packet.Time.TimeOfDay.TotalMinutes / 5 + 1) * 5);//округление в большую сторону
						
						this.lastMillimetres = instrument.Measuring.Millimetres;
						//--------по 5 минут---------
						this.five_minute_sum = 0;
						summ_state.Clear();
						this.five_minute_state = this.instrument.DeviceState;
						summ_state[five_minute_state] = 1.0;
						//--------по 5 минут---------
					}

					// Closes a slot only once a packet is later than its mark. After a long gap,
					// only one slot is written, for the old mark, and nextFiveMinutes moves on by a
					// single step.
					if (e.Packet.Time > this.nextFiveMinutes)
					{
						// Each slot close appends the receive time and packet text to the protocol
						// file.
						former = " A21. ";
						//--------начало по 5 мин-----
						FileWrite("TelnerenMeteo D6448.protocol.txt", buf_test);
						// A slot whose last state is TimeOut is written
						// unchanged.
						if (this.five_minute_state != SF11.State.TimeOut)
						{
							// dSum is the total packet count of the slot.
							double dSum = 0;
							foreach(double d in summ_state.Values)
								dSum += d;
						
							// When Correct makes up less than 60% of the packets, the slot's state
							// becomes the OR of every state seen, with the TimeOut bit
							// cleared. For example, 2 Correct packets out of 5 is 0.4, so the states
							// are merged.
							if ((summ_state.ContainsKey(SF11.State.Correct) ? (double)summ_state[SF11.State.Correct]:0) / dSum < 0.6)//если "всё  отлично" реже 60%
							{
								foreach(SF11.State state in summ_state.Keys)//дискриминируем показания соленоида
									this.five_minute_state |= state;
								// Setting the bit and then XOR-ing it clears TimeOut, whether
								// or not it was set before.
								this.five_minute_state |= SF11.State.TimeOut;//выставляем бит дискриминации
								this.five_minute_state = this.five_minute_state ^ SF11.State.TimeOut;//снимаем этот бит
							}
						}

						former = " A22. ";
						// Temperature and state come from the packet before this one, because they
						// are updated further down. The current packet's rise goes into the next
						// slot.
						this.fiveMinuteInstrument.SetTempData(five_minute_sum, five_minute_temperature, five_minute_state);
						former = " A23. ";
						// The slot is stamped with its mark time, not the packet time.
						this.recorder.RecordTemp(this.fiveMinuteInstrument, this.nextFiveMinutes, GetTempPath(this.Name + DataElement.Country));

						// Only the sum and counts reset; temperature, state and lastMillimetres
						// carry over into the next slot.
						this.five_minute_sum = 0;
						summ_state.Clear();
						
						//обновляем константы
						this.nextFiveMinutes = this.nextFiveMinutes.AddMinutes(5);//переходим на следующую 5-минутку 
						//--------конец по 5 мин--------
					}
			
					former = " A12. ";
					// Only a rise is summed, so a drop adds nothing. Each rise is rounded to 0.1
					// first: 12.34 to 12.50 adds Math.Round(0.16, 1) = 0.2.
					if (this.lastMillimetres != null && instrument.Measuring.Millimetres > this.lastMillimetres)
					{
						this.five_minute_sum += Math.Round(instrument.Measuring.Millimetres - (double)this.lastMillimetres, 1);
					}

					this.lastMillimetres = instrument.Measuring.Millimetres;
					this.five_minute_temperature = instrument.T1;
					this.five_minute_state = instrument.DeviceState;
					// five_minute_state was just set to DeviceState, so both keys name the same
					// state.
					if (summ_state.ContainsKey(five_minute_state))
						summ_state[five_minute_state] = ((double)summ_state[this.instrument.DeviceState] + 1);
					else
						summ_state[instrument.DeviceState] = 1.0;
				}

					
				former = " A03. ";
				// Turns the state into the status text shown in the view.
				string sState = Translation(instrument.DeviceState);

				former = " A04. ";
				// Start, duration and pre-end times are shown only while EndRain is null; once
				// rain has ended, only the end time is passed.
				iView.SetData(
					instrument.Rainfall == null?(double?)null:instrument.Rainfall.Millimetres,
					instrument.Intensity == null?(double?)null:instrument.Intensity.Millimetres,
					instrument.Measuring.Grams,

					instrument.EndRain == null?(DateTime?)instrument.StartRain:null,
					instrument.EndRain == null?(TimeSpan?)instrument.Duration:null,

					instrument.EndRain,
					instrument.EndRain == null?(DateTime?)instrument.PreEndRain:null,

					instrument.T1,
					instrument.T2,
					sState);
			}
			catch(ReceiveTimeoutException timeout)
			{
				//----------------Начало FileWrite------------------------------
				FileWrite("TelnerenMeteo D6448.protocol.txt", buf_test + former + timeout.Message);
				//---------------Конец FileWrite--------------------------------
				former = " P1. ";
				try
				{
					// The instrument is switched to TimeOut only once per run of timeouts, and the
					// entry is logged at the timeout's time.
					if (this.instrument.DeviceState != SF11.State.TimeOut)
						this.instrument.TimeOutState();

					recorder.Record(this.instrument, timeout.Time);
					former = " P2. ";
					if(DataElement.Country=="RU")//временно устраивает
					{
						if (this.nextFiveMinutes == DateTime.MinValue)
						{
							// Same round-up as the packet path, but taken from the event time.
							this.nextFiveMinutes = e.Time.Subtract(e.Time.TimeOfDay);
							this.nextFiveMinutes = this.nextFiveMinutes.AddMinutes(
								(int)(e.Time.TimeOfDay.TotalMinutes / 5 + 1) * 5);//округление в большую сторону
						
							// null makes the first packet after this skip its rise and only store
							// its reading.
							this.lastMillimetres = null;
							//--------по 5 минут---------
							this.five_minute_sum = 0;
							summ_state.Clear();
							this.five_minute_state = this.instrument.DeviceState;
							summ_state[five_minute_state] = 1.0;
							//--------по 5 минут---------
						}

						former = " P3. ";
						// A slot that ends during a timeout is written with the TimeOut state,
						// whatever states it saw.
						if (e.Time > this.nextFiveMinutes)
						{
							//--------начало по 5 мин-----
							five_minute_state = SF11.State.TimeOut; //-"TimeOutState"
							// During timeouts, summ_state and the sum are not updated, so the slot
							// holds what earlier packets gathered.
							this.fiveMinuteInstrument.SetTempData(five_minute_sum, five_minute_temperature, five_minute_state);
							this.recorder.RecordTemp(this.fiveMinuteInstrument, this.nextFiveMinutes, GetTempPath(this.Name + DataElement.Country));
							
							this.five_minute_sum = 0;
							summ_state.Clear();

							//обновляем константы
							this.nextFiveMinutes = this.nextFiveMinutes.AddMinutes(5);//переходим на следующую 5-минутку 
							//--------конец по 5 мин--------
						}
				
					}
					former = " P4. ";
					// Live readings are passed as null and the timeout message takes the status
					// slot; start and pre-end times are passed whatever EndRain is.
					iView.SetData(
						instrument.Rainfall == null ? (double?)null : instrument.Rainfall.Millimetres,
						null,
						null,

						instrument.StartRain,
						instrument.EndRain != null ? (TimeSpan?)instrument.Duration : null,
					
						instrument.EndRain,
			
						instrument.PreEndRain,
						null,//T1
						null,//T2
						timeout.Message);
					
					former = " P5. ";
					iView.Status = timeout.Message;
					former = " P6. ";
				}
				catch (Exception exc)
				{
					// A failure inside timeout handling is shown and logged with the P marker
					// reached.
					iView.Status = exc.Message;
					//----------------Начало FileWrite------------------------------
					FileWrite("TelnerenMeteo D6448.protocol.txt",
								buf_test + former + exc.Message);
					//---------------Конец FileWrite--------------------------------
				}
			}
			catch (Exception exc)
			{
				// Any other failure is shown in the status and logged with the A marker reached;
				// for example " A01. " means Record failed after parsing.
				iView.Status = exc.Message;
				//----------------Начало FileWrite------------------------------
				FileWrite("TelnerenMeteo D6448.protocol.txt", buf_test + former + exc.Message);
				//---------------Конец FileWrite--------------------------------
			}

		}
		//---Начало
		private void FileWrite(string fileNamePath, string data)
		{
			// Opens the file in append mode, creating it if absent, relative to the working
			// directory, for each call.
			System.IO.StreamWriter sw = new System.IO.StreamWriter(fileNamePath, true);
			sw.WriteLine(data);
			sw.Close();
		}
		//---Конец
		private void ShowMessage(Object input) 
		{
			// The argument must be a string, or the cast throws; the dialog is modal.
			MyMessage dlg = new MyMessage((string)input);
			dlg.ShowDialog();
		}

		public void RunChartViewer(string parameter)
		{
			// Passes the quoted recorder path followed by parameter.
			string str = string.Format("\"{0}\" {1}", this.recorder.Path, parameter);
			System.Diagnostics.Process.Start("CYVENIA.Chart.exe", str );
		}

		public void RunUniChartViewer(string parameter)
		{
			// SetTempName uses the same Name + Country string as RecordTemp, so TempPath names the
			// folder that slots are written to.
			SetTempName(this.Name + DataElement.Country);
			string str = string.Format("\"{0}\" {1}"
				, this.recorder.TempPath, parameter);
			System.Diagnostics.Process.Start("CYVENIA.UniChart.exe", str );
		}

		public void RunReportViewer()
		{
			SetTempName(this.Name + DataElement.Country);
			string str = string.Format("\"{0}\"", this.recorder.TempPath);
			System.Diagnostics.Process.Start("CYVENIA.Report.exe", str );
		}

		public void SuperReportViewer()
		{
			SetTempName(this.Name + DataElement.Country);
			// The country code follows the quoted path as a second argument.
			string str =  string.Format("\"{0}\"", this.recorder.TempPath)
				+ " " + DataElement.Country;
			System.Diagnostics.Process.Start("UniReport.exe", str);
		}

		private static string Translation(SF11.State State)
		{
			return SF11.GetStatusRu(State);
		}
	}
}
