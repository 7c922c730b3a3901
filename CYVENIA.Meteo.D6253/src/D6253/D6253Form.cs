/*
 * Window for the luminance meter. The constructor adds a captioned row for each reading through
 * AddValue, then creates the presenter and passes it this form as its view. The fields are
 * assigned before the presenter exists. SetData applies nullable readings and a status text to the
 * rows inside Display.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.D6253
{
    [Descriptor("Яркомер", "D6253")]
    public class D6253Form : DeviceForm, D6253Interface
    {
        readonly AntiAliasingLabel luminance, average, time, temperature;
        readonly Label state;

        public D6253Form(string name, ILink link, XmlElement parameters)
        {
            luminance = AddValue("Яркость, кд/м²:", "luminance", new AntiAliasingLabel());
            average = AddValue("Средняя яркость:", "average", new AntiAliasingLabel());
            time = AddValue("Время:", "time", new AntiAliasingLabel());
            temperature = AddValue("Температура, °С:", "temperature", new AntiAliasingLabel());
            state = AddValue("Состояние:", "state", new Label());
            Presenter = new D6253Presenter(name, this, link, parameters);
        }

        public void SetData(double? luminance, double? average, DateTime? time, double? temperature, string status)
        {
            Display(() =>
            {
                this.luminance.SetValue(luminance);
                // Average luminance is shown with one decimal, while the other values use
                // SetValue's default format.
                this.average.SetValue(average, "f1");
                // Time goes through Format, not SetValue, because it is a DateTime.
                this.time.Text = Format(time);
                this.temperature.SetValue(temperature);
                state.Text = status;
            });
        }
    }
}
