/*
 * Turns each received packet into a rain reading. The SF04 instrument parses the bytes, the
 * recorder stores the reading at its measuring time, and the view gets rainfall, intensity, rain
 * times and a Russian status text. The criteria field is static, so every presenter of this type
 * shares it.
 */
using System;
using CYVENIA.Meteo.Service;
using System.Xml;
using CYVENIA.Communication;
namespace CYVENIA.Meteo.D6446 {
	class D6446Presenter:DevicePresenter {
		D6446Interface iView;
		static H24StormsCriteria criteria;
		protected override H24StormsCriteria Criteria
		{
			get { return D6446Presenter.criteria; }
			set { D6446Presenter.criteria=value; }
		}
		readonly SF04 instrument=new SF04();
		public D6446Presenter(string name,D6446Interface iView,ILink iLink,XmlElement xmlElement)
			:base(name,iLink,new Descriptor(iView.GetType())) {
			this.iView=iView;
			LoadFromElement(xmlElement);
		}
		protected override void PacketReceived(object sender,ReceiveEventArgs e) {
			try {
				instrument.Readin(e.Packet.Data);
				recorder.Record(instrument,instrument.Measuring.Time);
				string Translate=Translation(instrument.DeviceState);
				// While EndRain is null, the view gets the start, duration and pre-end times. Once
				// EndRain is set, those are passed as null and only the end time is shown.
				iView.SetData(instrument.Rainfall==null?null:(double?)instrument.Rainfall.Millimetres,
					instrument.Intensity==null?null:(double?)instrument.Intensity.Millimetres,
					instrument.Measuring.Grams,
					instrument.EndRain==null?instrument.StartRain:(DateTime?)null,
					instrument.EndRain==null?instrument.Duration:(TimeSpan?)null,
					instrument.EndRain,
					instrument.EndRain==null?instrument.PreEndRain:(DateTime?)null,instrument.T1,Translate);
			} catch(ReceiveTimeoutException ex) {
				// A timeout puts the instrument into its timeout state and records it, except
				// during DamThawing. The view still gets the last rainfall and rain times.
				if(instrument.DeviceState!=SF04.State.DamThawing) {
					instrument.TimeOutState();
					recorder.Record(instrument,instrument.Measuring.Time);
				}
				iView.SetData(instrument.Rainfall==null?null:(double?)instrument.Rainfall.Millimetres,null,null,instrument.StartRain,
					instrument.EndRain==null?null:instrument.Duration,instrument.EndRain,instrument.PreEndRain,null,ex.Message);
				iView.Status=ex.Message;
			} catch(Exception ex) {
				iView.Status=ex.Message;
			}
		}
		static string Translation(SF04.State State) {
			return SF04.GetStatusRu(State);
		}
	}
}
