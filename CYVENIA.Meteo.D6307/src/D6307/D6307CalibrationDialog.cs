/*
 * Calibration dialog tied to one instrument. The constructor registers it as the instrument's
 * CalibrationDialog, and closing the form clears that link. The Write button builds a packet from
 * the chosen mode and value and sends it over the link. The instrument reports back through
 * PaketOn and MessageAnswerSensorCalibrate. Both go through ShowAnswer, which moves the update
 * onto the UI thread when needed and ignores calls after disposal.
 */
using System;
using System.Windows.Forms;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D6307
{
    /// <summary>Калибровка АТ-21: режим и значение записываются в прибор, его ответ показывается здесь.</summary>
    public class D6307CalibrationDialog : Form, ICalibrationDialogD6307
    {
        /// <summary>
        /// Parallel to the combo texts added in the constructor: combo index i sends modes[i], so
        /// both lists must keep the same order.
        /// </summary>
        static readonly TransmissometerAt21.SelectedMode[] modes = { TransmissometerAt21.SelectedMode.RealVisibility, TransmissometerAt21.SelectedMode.WriteNefelometer, TransmissometerAt21.SelectedMode.Setting };
        readonly ILink link;
        readonly TransmissometerAt21 instrument;
        readonly ComboBox mode = new ComboBox { Name = "mode", DropDownStyle = ComboBoxStyle.DropDownList, Left = 120, Top = 10, Width = 200 };
        /// <summary>
        /// Whole numbers from 0 to 99999, so the cast to int in the Write handler is exact.
        /// </summary>
        readonly NumericUpDown value = new NumericUpDown { Name = "value", Maximum = 99999, Left = 120, Top = 40, Width = 100 };
        readonly Label answer = new Label { Name = "answer", Left = 12, Top = 104, Width = 330, Height = 40 };

        public D6307CalibrationDialog(ILink link, TransmissometerAt21 instrument)
        {
            this.link = link;
            this.instrument = instrument;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(350, 150);
            mode.Items.AddRange(new object[] { "Реальная видимость", "Запись нефелометра", "Настройка" });
            mode.SelectedIndex = 0;
            var write = new Button { Name = "write", Text = "Записать", Left = 120, Top = 70 };
            write.Click += (s, e) => link.Write(instrument.AssemblePackage(modes[mode.SelectedIndex], (int)value.Value));
            Controls.AddRange(new Control[] { new Label { Text = "Режим:", Left = 12, Top = 14, AutoSize = true }, mode,
                new Label { Text = "Значение:", Left = 12, Top = 44, AutoSize = true }, value, write, answer });
            // From here on the instrument can call back into this dialog.
            instrument.CalibrationDialog = this;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cleared before the base close handling, so the instrument stops calling back into a
            // closed dialog.
            instrument.CalibrationDialog = null;
            base.OnFormClosed(e);
        }

        void ShowAnswer(string text)
        {
            // Calls arriving after the form is disposed are dropped instead of touching dead
            // controls.
            if (IsDisposed)
                return;
            // BeginInvoke queues the update on the UI thread without waiting for it.
            if (InvokeRequired)
                BeginInvoke((Action)(() => answer.Text = text));
            else
                answer.Text = text;
        }

        public void PaketOn()
        {
            ShowAnswer("Записано");
        }

        public void MessageAnswerSensorCalibrate()
        {
            // Shows whatever answer text the instrument holds at the moment of the call.
            ShowAnswer(instrument.answerCalibrate);
        }
    }
}
