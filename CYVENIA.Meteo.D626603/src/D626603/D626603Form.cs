/*
 * Window for the visibility and weather meter. It shows visibility, the rounded value, a weather
 * phenomenon and a state, and adds a Properties command. SetData checks the storm threshold on the
 * caller's thread and updates the rows inside Display. The phenomenon code is turned into text by
 * SFL03.GetPhenomenRu.
 */
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D626603
{
    [Descriptor("Измеритель видимости и погоды", "D626603")]
    public class D626603Form : DeviceForm, D626603Interface
    {
        readonly D626603Presenter presenter;
        readonly AntiAliasingLabel mvr, rounded;
        readonly Label phenomen, state;

        public D626603Form(string name, ILink link, XmlElement parameters)
        {
            mvr = AddValue("МДВ, м:", "mvr", new AntiAliasingLabel());
            rounded = AddValue("МДВ округлённая, м:", "rounded", new AntiAliasingLabel());
            phenomen = AddValue("Явление:", "phenomen", new Label());
            state = AddValue("Состояние:", "state", new Label());
            Presenter = presenter = new D626603Presenter(name, this, link, parameters);
            AddCommand("Свойства", presenter.ShowPropertiesDialog);
        }

        public void SetData(int? mvr, int? rounded, ushort? phenomen, string state)
        {
            // Any non-null storm result highlights the visibility value, and a missing reading
            // never does.
            double? storm = mvr.HasValue ? presenter.CheckStorm(mvr.Value, false) : null;
            Display(() =>
            {
                this.mvr.SetValue(mvr);
                this.mvr.Storm = storm != null;
                this.rounded.SetValue(rounded);
                // The numeric phenomenon code is shown as text, or as "----" when it is missing.
                this.phenomen.Text = phenomen.HasValue ? SFL03.GetPhenomenRu(phenomen) : "----";
                this.state.Text = state;
            });
        }
    }
}
