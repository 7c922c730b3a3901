/*
 * Window for the D6446 pluviograph. The constructor lays out one caption-and-value row per reading
 * and then creates the presenter. SetData checks the intensity against the storm criteria on the
 * calling thread, then passes every label update to Display, which runs it on the window's thread.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.D6446 {
	[Descriptor("Осадкомер","D6446")]
	public class D6446Form:DeviceForm,D6446Interface {
		readonly D6446Presenter presenter;
		readonly AntiAliasingLabel rainfall,intensity,grams,start,duration,end,preEnd,t1;
		readonly Label state;

		public D6446Form(string name,ILink link,XmlElement parameters) {
			rainfall=AddValue("Осадки, мм:","rainfall",new AntiAliasingLabel());
			intensity=AddValue("Интенсивность, мм/мин:","intensity",new AntiAliasingLabel());
			grams=AddValue("Вес, г:","grams",new AntiAliasingLabel());
			start=AddValue("Начало:","start",new AntiAliasingLabel());
			duration=AddValue("Длительность:","duration",new AntiAliasingLabel());
			end=AddValue("Конец:","end",new AntiAliasingLabel());
			preEnd=AddValue("Последнее увеличение:","preEnd",new AntiAliasingLabel());
			t1=AddValue("T1, °С:","t1",new AntiAliasingLabel());
			state=AddValue("Состояние:","state",new Label());
			// Setting the base Presenter also sets the window title from the presenter's text. The
			// typed field keeps the same instance so SetData can call CheckStorm on it.
			Presenter=presenter=new D6446Presenter(name,this,link,parameters);
		}

		public void SetData(double? rainfall,double? intensity,double? grams,DateTime? start,TimeSpan? duration,DateTime? end,DateTime? preEnd,double? t1,string state) {
			// CheckStorm runs here on the caller's thread and raises the Storm event there. A null
			// intensity skips the check, so storm stays null and the mark below is cleared;
			// CheckStorm itself also returns null when no criteria are loaded.
			double? storm=intensity.HasValue?presenter.CheckStorm(intensity.Value,true):null;
			Display(() => {
				this.rainfall.SetValue(rainfall,"f2");
				this.intensity.SetValue(intensity,"f3");
				this.intensity.Storm=storm!=null;
				this.grams.SetValue(grams,"f1");
				this.start.Text=Format(start);
				this.duration.Text=Format(duration);
				this.end.Text=Format(end);
				this.preEnd.Text=Format(preEnd);
				this.t1.SetValue(t1,"f1");
				this.state.Text=state;
			});
		}
	}
}
