/*
 * Adjustment dialog for the transmissometer. The Adjust button sends a recalibration packet built
 * from the entered true visibility, and Reset sends one built from 0. Both go through Write, which
 * reports success or the exception message in the dialog.
 */
using System;
using System.Windows.Forms;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D6435
{
    /// <summary>Юстировка по истинной видимости; отказ прибора показывается в окне.</summary>
    public class D6435CalibrationDialog : Form
    {
        readonly NumericUpDown visibility = new NumericUpDown { Name = "visibility", Maximum = 99999, Left = 160, Top = 10, Width = 100 };
        readonly Label message = new Label { Name = "message", Left = 12, Top = 74, Width = 330, Height = 40 };

        public D6435CalibrationDialog(ILink link, SF01 instrument)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(350, 120);
            var adjust = new Button { Name = "adjust", Text = "Юстировать", Left = 12, Top = 40, Width = 110 };
            var reset = new Button { Name = "reset", Text = "Сбросить", Left = 130, Top = 40, Width = 110 };
            adjust.Click += (s, e) => Write(() => link.Write(instrument.GetRecalibrationPacket((int)visibility.Value)));
            // Reset is the same packet with a visibility of 0.
            reset.Click += (s, e) => Write(() => link.Write(instrument.GetRecalibrationPacket(0)));
            Controls.AddRange(new Control[] { new Label { Text = "Истинная видимость, м:", Left = 12, Top = 14, AutoSize = true }, visibility, adjust, reset, message });
        }

        /// <summary>
        /// Any exception from building or writing the packet is caught and its message shown, so a
        /// failed write does not escape the button click.
        /// </summary>
        void Write(Action write)
        {
            try
            {
                write();
                message.Text = "Записано";
            }
            catch (Exception ex)
            {
                message.Text = ex.Message;
            }
        }
    }
}
