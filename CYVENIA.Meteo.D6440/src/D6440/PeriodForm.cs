/*
 * Dialog for the averaging period, which limits input to whole minutes from 1 to 10. OK and Cancel
 * set DialogResult and are bound to Enter and Esc, and the value is read and written through
 * Period.
 */
using System.Windows.Forms;

namespace CYVENIA.Meteo.D6440
{
    /// <summary>Период осреднения: целые минуты от 1 до 10.</summary>
    public class PeriodForm : Form
    {
        readonly NumericUpDown period = new NumericUpDown { Minimum = 1, Maximum = 10, Left = 12, Top = 32, Width = 80 };

        public PeriodForm()
        {
            Text = "Период осреднения";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(260, 100);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 12, Top = 66 };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Left = 100, Top = 66 };
            Controls.AddRange(new Control[] { new Label { Text = "Период, мин:", Left = 12, Top = 10, AutoSize = true }, period, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public int Period
        {
            get { return (int)period.Value; }
            // Setting a value outside 1..10 throws ArgumentOutOfRangeException from NumericUpDown.
            set { period.Value = value; }
        }
    }
}
