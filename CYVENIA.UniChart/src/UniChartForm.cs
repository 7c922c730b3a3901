/*
 * Chart window that adds a help button and, only for the Radiation value, three check boxes that
 * choose which of the Q, D and R series are drawn. Every change of a box redraws the range in the
 * pickers. Without the boxes, Draw falls back to the base single-value drawing.
 */
namespace CYVENIA.Chart
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Окно графика по 5 минутам: справка и, для радиации, три ряда Q, D и R.
    /// </summary>
    class UniChartForm : ChartForm
    {
        readonly CheckBox[] radiation;

        public UniChartForm(string folder, string valueName) : base(folder, valueName)
        {
            var help = new Button { Name = "help", Text = "Справка", AutoSize = true };
            help.Click += (s, e) => new HelpForm().Show();
            bar.Controls.Add(help);
            // An exact, case-sensitive match: any other value name leaves radiation null.
            if (valueName == "Radiation")
            {
                radiation = new[] { new CheckBox { Name = "Q", Text = "Q" }, new CheckBox { Name = "D", Text = "D" }, new CheckBox { Name = "R", Text = "R" } };
                foreach (CheckBox box in radiation)
                {
                    box.Checked = true;
                    box.AutoSize = true;
                    // Build reads the current pickers, so toggling a box redraws the same date
                    // range.
                    box.CheckedChanged += (s, e) => Build();
                    bar.Controls.Add(box);
                }
            }
        }

        protected override bool Draw(DateTime start, DateTime stop)
        {
            if (radiation == null)
                return base.Draw(start, stop);
            DateTime[] time;
            double[] q, d, r;
            parser.ReadData(start, stop, out time, out q, out d, out r);
            if (time.Length == 0)
            {
                chart.Reset();
                return false;
            }
            // The three flags follow the box order Q, D, R.
            chart.SetData(time, q, d, r, radiation[0].Checked, radiation[1].Checked, radiation[2].Checked);
            return true;
        }
    }
}
