/*
 * Report window over a device's YML folder. The reader opened in the constructor supplies the
 * value names and the day items. ShowReport copies the chosen date range into a DataTable named
 * Items and hands it to the local report as the Items data source. If the folder cannot be read,
 * the error text replaces the report and the button is disabled, so ShowReport is not reached
 * without a reader.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

namespace CYVENIA.Report
{
    /// <summary>
    /// Окно отчёта: даты «С» и «По» и «Показать»; строки дней читает YmlReader.
    /// </summary>
    internal class ReportForm : Form
    {
        private readonly YmlReader reader;
        private readonly ReportViewer viewer = new ReportViewer { Name = "viewer", Dock = DockStyle.Fill };
        private readonly DateTimePicker from = new DateTimePicker { Name = "from", Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly DateTimePicker to = new DateTimePicker { Name = "to", Format = DateTimePickerFormat.Short, Width = 110 };
        private readonly Label message = new Label { Name = "message", AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public ReportForm(string folder)
        {
            Text = "Отчёт";
            ClientSize = new System.Drawing.Size(800, 500);
            var show = new Button { Name = "show", Text = "Показать", AutoSize = true };
            show.Click += (s, e) => ShowReport();
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            bar.Controls.AddRange(new Control[] { new Label { Text = "С:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, from,
                new Label { Text = "По:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, to, show, message });
            Controls.Add(viewer);
            Controls.Add(bar);
            try
            {
                // If this throws, reader stays null and the form stays open with only the message
                // shown.
                reader = new YmlReader(folder);
                Text = "Отчёт: " + reader.DeviceName;
            }
            catch (Exception ex)
            {
                message.Text = ex.Message;
                show.Enabled = false;
                viewer.Visible = false;
            }
        }

        private void ShowReport()
        {
            var table = new DataTable("Items");
            table.Columns.Add("Time", typeof(DateTime));
            // A column is added only for a value name that is not null, so the table holds Time,
            // up to three value columns and Status.
            foreach (string name in new[] { reader.MajorValueName, reader.Minor1ValueName, reader.Minor2ValueName })
                if (name != null)
                    table.Columns.Add(name);
            table.Columns.Add("Status");
            // Only the dates of the pickers are used; their time of day is dropped.
            foreach (DataItem item in reader.ReadData(from.Value.Date, to.Value.Date))
            {
                DataRow row = table.NewRow();
                row[0] = item.Time;
                object[] values = { item.Major, item.Minor1, item.Minor2 };
                // Values fill the columns between Time and Status in order, as many as there are
                // such columns. A null value becomes an empty string; any other value becomes its
                // trimmed text.
                for (int i = 1; i < table.Columns.Count - 1; i++)
                    row[i] = values[i - 1] == null ? "" : values[i - 1].ToString().Trim();
                row["Status"] = item.Status;
                table.Rows.Add(row);
            }
            // Clearing first means each press replaces the report's data instead of adding a
            // second source.
            viewer.LocalReport.DataSources.Clear();
            viewer.LocalReport.DataSources.Add(new ReportDataSource("Items", table));
            viewer.RefreshReport();
        }
    }
}
