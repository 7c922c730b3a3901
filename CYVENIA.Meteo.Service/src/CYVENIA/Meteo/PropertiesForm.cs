using System.Windows.Forms;

namespace CYVENIA.Meteo
{
    /// <summary>Окно свойств датчика только для чтения: строки текста о связи и приборе.</summary>
    public class PropertiesForm : Form
    {
        public PropertiesForm(string text)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(360, 120);
            Controls.Add(new Label { Name = "properties", Dock = DockStyle.Fill, Padding = new Padding(8), Text = text });
        }
    }
}
