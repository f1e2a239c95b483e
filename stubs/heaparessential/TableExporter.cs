// Stand-in for heaparessential.DbEssential.TableExporter, a third-party export dialog: it asks for
// a file name and writes the data set's first table there, a header line of column names, then a
// line a row, the values separated by tabs.
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace heaparessential.DbEssential
{
    public class TableExporter
    {
        public void ShowExportDialog(DataSet data)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = "txt";
            dialog.Filter = "Text files (.txt)|*.txt|All files|*.*";
            if (dialog.ShowDialog() != DialogResult.OK)
                return;

            DataTable table = data.Tables[0];
            using (StreamWriter writer = new StreamWriter(dialog.FileName))
            {
                writer.WriteLine(string.Join("\t", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow row in table.Rows)
                    writer.WriteLine(string.Join("\t", row.ItemArray));
            }
        }
    }
}
