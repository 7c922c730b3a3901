/*
 * Window for the transmissometer. It shows visibility, rounded, instant and brightness values, a
 * message, and three mode indicators. The constructor builds the rows, creates the presenter with
 * this form as its view, and adds a Calibration command. SetData checks the storm threshold before
 * updating the values. SetIndicate turns each mode label on or off inside Display.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.D6307
{
    [Descriptor("Трансмиссометр АТ-21", "D6307")]
    public class D6307Form : DeviceForm, D6307Interface
    {
        readonly D6307Presenter presenter;
        readonly AntiAliasingLabel mvr, rounded, instant, brightness;
        readonly Label mdvMode, nephelometerMode, brightnessMode, message;

        public D6307Form(string name, ILink link, XmlElement parameters)
        {
            mvr = AddValue("МДВ, м:", "mvr", new AntiAliasingLabel());
            rounded = AddValue("МДВ округлённая, м:", "rounded", new AntiAliasingLabel());
            instant = AddValue("Мгновенное значение:", "instant", new AntiAliasingLabel());
            brightness = AddValue("Яркость:", "brightness", new AntiAliasingLabel());
            // The three mode labels are fixed texts; SetIndicate only toggles Enabled, and a
            // disabled label is drawn greyed.
            mdvMode = AddValue("Режим:", "mdvMode", new Label { Text = "МДВ" });
            // Empty captions make these two rows read as a continuation of the mode row above.
            nephelometerMode = AddValue("", "nephelometerMode", new Label { Text = "Нефелометр" });
            brightnessMode = AddValue("", "brightnessMode", new Label { Text = "Яркость" });
            // The message label is registered under the key "state", not "message".
            message = AddValue("Сообщение:", "state", new Label());
            Presenter = presenter = new D6307Presenter(name, this, link, parameters);
            // The Calibration command opens the presenter's ShowPropertiesDialog.
            AddCommand("Калибровка", presenter.ShowPropertiesDialog);
        }

        public void SetData(int? mvr, int? rounded, int? instant, int? brightness, string message)
        {
            // Only the visibility is checked; any non-null result highlights it.
            double? storm = mvr.HasValue ? presenter.CheckStorm(mvr.Value, false) : null;
            Display(() =>
            {
                this.mvr.SetValue(mvr);
                this.mvr.Storm = storm != null;
                this.rounded.SetValue(rounded);
                this.instant.SetValue(instant);
                this.brightness.SetValue(brightness);
                this.message.Text = message;
            });
        }

        public void SetIndicate(bool mdv, bool nephelometer, bool brightness)
        {
            Display(() =>
            {
                mdvMode.Enabled = mdv;
                nephelometerMode.Enabled = nephelometer;
                brightnessMode.Enabled = brightness;
            });
        }
    }
}
