// Stands in for the report viewer (the report designer's preview window, which no registry serves):
// it shows the report's data set, one tab a table, headed by the report's name and text fields.
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VELVATEC.ZENMEDOR.Core.Reports
{
    public class ReportEngineReportViewerForm : ZENMEDORBaseForm
    {
        private readonly ReportEngine _ReportEngine;

        public ReportEngineReportViewerForm(ReportEngine reportEngine)
        {
            _ReportEngine = reportEngine;

            Text = string.Format("{0} - {1}", reportEngine.ReportFilenameWithoutExtension, reportEngine.GetActualReportID());
            Size = new Size(900, 650);
            StartPosition = FormStartPosition.CenterParent;

            var tabs = new TabControl { Dock = DockStyle.Fill };
            if (reportEngine.ReportDataSet != null)
            {
                // Sections the engine hides are left out; a subreport's table keeps its own tab.
                foreach (DataTable table in reportEngine.ReportDataSet.Tables)
                {
                    var page = new TabPage(string.IsNullOrEmpty(table.TableName) ? "Table" + (tabs.TabPages.Count + 1) : table.TableName);
                    var grid = new DataGridView
                    {
                        Dock = DockStyle.Fill,
                        ReadOnly = true,
                        AllowUserToAddRows = false,
                        AllowUserToDeleteRows = false,
                        AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
                        DataSource = table
                    };
                    page.Controls.Add(grid);
                    tabs.TabPages.Add(page);
                }
            }
            Controls.Add(tabs);

            var header = string.Join("   ", reportEngine.ReportFieldTextValues.Select(kv => kv.Value));
            if (header.Length > 0)
            {
                Controls.Add(new Label { Text = header, Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft });
            }
        }

        public ReportEngine ReportEngine { get { return _ReportEngine; } }
    }
}
