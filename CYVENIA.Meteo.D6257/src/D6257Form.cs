/*
 * Window for the sunshine recorder. The constructor adds a row for each reading through AddValue
 * and then creates the presenter with this form as its view. SetData gets the sunshine flag, the
 * start, duration and end of the current sunshine, the daily total and a status. All of them are
 * written to the rows inside Display, with nullable times and spans formatted by Format.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D6257
{
    [Descriptor("Гелиограф", "D6257")]
    public class D6257Form : DeviceForm, D6257Interface
    {
        readonly AntiAliasingLabel shining, start, duration, end, dayDuration;
        readonly Label state;

        public D6257Form(string name, ILink link, XmlElement parameters)
        {
            shining = AddValue("Солнце:", "shining", new AntiAliasingLabel());
            start = AddValue("Начало (ист. время):", "start", new AntiAliasingLabel());
            duration = AddValue("Длительность:", "duration", new AntiAliasingLabel());
            end = AddValue("Конец (ист. время):", "end", new AntiAliasingLabel());
            dayDuration = AddValue("За сутки:", "dayDuration", new AntiAliasingLabel());
            state = AddValue("Состояние:", "state", new Label());
            Presenter = new D6257Presenter(name, this, link, parameters);
        }

        public void SetData(Sunshining shining, DateTime? start, TimeSpan? duration, DateTime? end, TimeSpan? dayDuration, string status)
        {
            Display(() =>
            {
                // A missing reading shows "----"; otherwise Shines picks yes or no.
                this.shining.Text = shining == null ? "----" : shining.Shines ? "есть" : "нет";
                this.start.Text = Format(start);
                this.duration.Text = Format(duration);
                this.end.Text = Format(end);
                this.dayDuration.Text = Format(dayDuration);
                state.Text = status;
            });
        }
    }
}
