/*
 * Window for the wind meter. It shows current, average, maximum and gust winds, two direction
 * deviations, the averaging period and a state. It adds commands for the averaging period and for
 * resetting the maximum, both routed to the presenter. SetData turns each Wind into text, checks
 * the storm threshold on the average speed, and updates the rows inside Display.
 */
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D6440
{
    [Descriptor("Анеморумбометр", "D6440")]
    public class D6440Form : DeviceForm, D6440Interface
    {
        readonly D6440Presenter presenter;
        readonly AntiAliasingLabel current, average, maximum, gust, ccw, acw, minor;
        readonly Label state;

        public D6440Form(string name, ILink link, XmlElement parameters)
        {
            current = AddValue("Ветер, м/с / °:", "current", new AntiAliasingLabel());
            average = AddValue("Средний:", "average", new AntiAliasingLabel());
            maximum = AddValue("Максимум:", "maximum", new AntiAliasingLabel());
            gust = AddValue("Порыв:", "gust", new AntiAliasingLabel());
            ccw = AddValue("Отклонение против ч.с.:", "ccw", new AntiAliasingLabel());
            acw = AddValue("Отклонение по ч.с.:", "acw", new AntiAliasingLabel());
            minor = AddValue("Период осреднения, мин:", "minor", new AntiAliasingLabel());
            state = AddValue("Состояние:", "state", new Label());
            Presenter = presenter = new D6440Presenter(name, this, link, parameters);
            AddCommand("Период осреднения", presenter.SetPeriod);
            AddCommand("Сбросить максимум", presenter.ZeroizeMaximum);
        }

        static string WindText(Wind wind)
        {
            // Speed with one decimal and direction in whole degrees, unpadded and with a '.'
            // separator: 3.46 and 271.6 give "3.5 / 272". A missing wind shows "----".
            return wind == null ? "----" : Custom.GetString(wind.Speed, "f1", 0) + " / " + Custom.GetString(wind.Direction, "f0", 0);
        }

        public void SetData(Wind current, Wind average, Wind maximum, Wind gust, Wind ccw, Wind acw, string state, string minor)
        {
            // Only the average speed is checked. It is the only call here that passes true, while
            // the visibility windows pass false.
            double? storm = average == null ? null : presenter.CheckStorm(average.Speed, true);
            Display(() =>
            {
                this.current.Text = WindText(current);
                this.average.Text = WindText(average);
                this.average.Storm = storm != null;
                this.maximum.Text = WindText(maximum);
                this.gust.Text = WindText(gust);
                this.ccw.Text = WindText(ccw);
                this.acw.Text = WindText(acw);
                // The period arrives already as text and is shown as is.
                this.minor.Text = minor;
                this.state.Text = state;
            });
        }
    }
}
