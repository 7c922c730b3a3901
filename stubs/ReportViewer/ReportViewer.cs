// Stand-in for Microsoft.Reporting.WinForms (stubs/ReportViewer). No package serves that namespace,
// so this plain ReportViewer shows the rows of its first data source as a grid, with only the
// members that the report window calls: LocalReport.DataSources, ReportDataSource and
// RefreshReport.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        private readonly DataGridView grid = new DataGridView
        {
            Name = "grid",
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells
        };

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            Controls.Add(grid);
        }

        public LocalReport LocalReport { get; private set; }

        public void RefreshReport()
        {
            grid.DataSource = LocalReport.DataSources.Count > 0 ? LocalReport.DataSources[0].Value : null;
            // Mono's grid does not apply AllCells to bound data, so the columns are sized here.
            grid.AutoResizeColumns();
        }
    }

    public class LocalReport
    {
        public LocalReport()
        {
            DataSources = new Collection<ReportDataSource>();
        }

        public Collection<ReportDataSource> DataSources { get; private set; }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }
}
