/*
 * Window for the transmissometer. It shows visibility, the rounded value, near and long base
 * readings and a state. The constructor creates the presenter with this form as its view and adds
 * a Calibration command. SetData checks the storm threshold on the caller's thread and then
 * updates every row inside Display.
 */
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.D6435
{
    [Descriptor("Трансмиссометр", "D6435")]
    public class D6435Form : DeviceForm, D6435Interface
    {
        readonly D6435Presenter presenter;
        readonly AntiAliasingLabel mvr, rounded, nearBase, longBase;
        readonly Label state;

        public D6435Form(string name, ILink link, XmlElement parameters)
        {
            mvr = AddValue("МДВ, м:", "mvr", new AntiAliasingLabel());
            rounded = AddValue("МДВ округлённая, м:", "rounded", new AntiAliasingLabel());
            nearBase = AddValue("Ближняя база, м:", "nearBase", new AntiAliasingLabel());
            longBase = AddValue("Дальняя база, м:", "longBase", new AntiAliasingLabel());
            state = AddValue("Состояние:", "state", new Label());
            Presenter = presenter = new D6435Presenter(name, this, link, parameters);
            // The Calibration command opens the presenter's ShowPropertiesDialog.
            AddCommand("Калибровка", presenter.ShowPropertiesDialog);
        }

        public void SetData(int? mvr, int? rounded, int? nearBase, int? longBase, string status)
        {
            // Only the visibility value is checked; any non-null result highlights it.
            double? storm = mvr.HasValue ? presenter.CheckStorm(mvr.Value, false) : null;
            Display(() =>
            {
                this.mvr.SetValue(mvr);
                this.mvr.Storm = storm != null;
                this.rounded.SetValue(rounded);
                this.nearBase.SetValue(nearBase);
                this.longBase.SetValue(longBase);
                state.Text = status;
            });
        }
    }
}
