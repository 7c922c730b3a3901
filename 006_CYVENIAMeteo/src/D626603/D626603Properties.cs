using System.Globalization;
using System.Windows.Forms;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D626603
{
    /// <summary>Свойства измерителя: связь, режим, температура и состояние последнего пакета.</summary>
    public class D626603Properties : Form
    {
        public D626603Properties(ILink link, SFL03 instrument)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(360, 120);
            Controls.Add(new Label
            {
                Name = "properties",
                Dock = DockStyle.Fill,
                Padding = new Padding(8),
                Text = string.Format(CultureInfo.InvariantCulture, "Связь: {0}\nРежим: {1}\nТемпература, °С: {2}\nСостояние: {3}",
                    link.Name, instrument.Mode, instrument.Temperature, instrument.GetStatusRu())
            });
        }
    }
}
