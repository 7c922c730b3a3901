/*
 * Chart window over a device's YML folder. The constructor builds one chart area with three line
 * series and a date bar, then opens a parser for the folder, restricted to one value name when one
 * is given. Build draws the chosen date range and shows "Нет данных" when Draw finds no points.
 * Draw is virtual so UniChartForm can read several series. If the parser cannot be opened, its
 * error stays in the message label and the button is disabled.
 */
namespace CYVENIA.Chart
{
    using System;
    using System.Windows.Forms;
    using System.Windows.Forms.DataVisualization.Charting;

    /// <summary>
    /// Окно графика: даты «С» и «По» и «Построить», данные из папки читает YmlParser.
    /// </summary>
    class ChartForm : Form
    {
        protected readonly myChart chart = new myChart { Name = "chart", Dock = DockStyle.Fill };
        protected readonly FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
        protected readonly YmlParser parser;
        readonly DateTimePicker from = new DateTimePicker { Name = "from", Format = DateTimePickerFormat.Short, Width = 110 };
        readonly DateTimePicker to = new DateTimePicker { Name = "to", Format = DateTimePickerFormat.Short, Width = 110 };
        readonly Label message = new Label { Name = "message", AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public ChartForm(string folder, string valueName)
        {
            Text = string.Format("График: {0} {1}", System.IO.Path.GetFileName(folder), valueName);
            ClientSize = new System.Drawing.Size(900, 500);
            chart.ChartAreas.Add(new ChartArea("main"));
            // Three series are created whatever the value; how many of them are filled is left to
            // chart.SetData.
            for (int i = 0; i < 3; i++)
                chart.Series.Add(new Series { Name = "series" + i, ChartArea = "main", ChartType = SeriesChartType.Line, XValueType = ChartValueType.DateTime });
            var build = new Button { Name = "build", Text = "Построить", AutoSize = true };
            build.Click += (s, e) => Build();
            bar.Controls.AddRange(new Control[] { new Label { Text = "С:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, from,
                new Label { Text = "По:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, to, build, message });
            Controls.Add(chart);
            Controls.Add(bar);
            try
            {
                // A null value name uses the parser's one-argument constructor.
                parser = valueName == null ? new YmlParser(folder) : new YmlParser(folder, valueName);
            }
            catch (Exception ex)
            {
                message.Text = ex.Message;
                build.Enabled = false;
            }
        }

        protected void Build()
        {
            // Only the dates of the pickers are used, and the message is cleared after a
            // successful draw.
            message.Text = Draw(from.Value.Date, to.Value.Date) ? "" : "Нет данных";
        }

        /// <summary>Рисует данные за даты; false, когда точек нет.</summary>
        protected virtual bool Draw(DateTime start, DateTime stop)
        {
            DateTime[] time;
            double[] values;
            // time and values come back as parallel arrays, one entry per point.
            parser.ReadData(start, stop, out time, out values);
            if (time.Length == 0)
            {
                // With no points, the chart is reset and false makes Build show the message.
                chart.Reset();
                return false;
            }
            chart.SetData(time, values);
            return true;
        }
    }
}
