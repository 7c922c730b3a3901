/*
 * Fixed-size dialog with one text box prefilled with the current name. OK and Cancel set
 * DialogResult and are bound to Enter and Esc, and the edited text is read back through Value.
 */
using System.Windows.Forms;

namespace CYVENIA.Meteo.Container
{
    public class RenameDialogForm : Form
    {
        private readonly TextBox value = new TextBox { Name = "value", Left = 12, Top = 12, Width = 300 };

        public RenameDialogForm(string text, string name)
        {
            Text = "Переименовать: " + text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            value.Text = name;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 12, Top = 44 };
            Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Left = 100, Top = 44 };
            Controls.AddRange(new Control[] { value, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(326, 80);
        }

        public string Value
        {
            // Here value means the text box field, because a getter has no value parameter.
            get { return value.Text; }
            // The setter's implicit value parameter hides the field, so the text box is reached
            // through this.value.
            set { this.value.Text = value; }
        }
    }
}
