/*
 * Tests for the monitor log. A port tester aimed at a closed local port records a state change,
 * which is read back through MonitorLogDatabase's filtered, date-bounded and newest-first queries,
 * and through the MonitorLogViewer control and its export. The log is one shared database, so each
 * test tags its rows with a host name holding a new Guid and filters on that name. The query
 * helper opens a connection for each call and closes it in a finally block.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlroVex.NetworkLibrary.Designer;
using AlroVex.NetworkLibrary.Designer.Designer;
using Xunit;
using static AlroVex.Tests.Helpers;

namespace AlroVex.Tests
{
    public class MonitorLogTests
    {
        /// <summary>
        /// A port tester on a closed port of a new host, whose state change the tester logs.
        /// </summary>
        static PortNetworkTester LoggedError(string host)
        {
            NetworkItem item = Host(host);
            PortNetworkTester tester = new PortNetworkTester(item) { Port = ClosedPort(), Name = "Port " + host };
            // The tester runs once against the closed port, giving an error. The log row is polled
            // for rather than read at once, and exactly one row must match the unique host.
            tester.Execute();
            WaitFor(() => Select(MonitorLogDatabase.FilterKind.HostName, host).Count == 1);
            return tester;
        }

        static System.Collections.Generic.List<DataRow> Select(MonitorLogDatabase.FilterKind kind, string value)
        {
            MonitorLogDatabase database = new MonitorLogDatabase();
            try
            {
                // The window runs from one hour before now to one hour after, so any row just
                // written falls inside it.
                return Rows(database.SelectDimension(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), kind, value));
            }
            finally
            {
                database.CloseConnection();
            }
        }

        [Fact]
        public void StateChangeIsRecordedAndSelectedByEachFilter()
        {
            string host = "log-" + Guid.NewGuid().ToString("N");
            PortNetworkTester tester = LoggedError(host);

            DataRow row = Select(MonitorLogDatabase.FilterKind.HostName, host).Single();
            // Column 0 is the row id. Dates follow in 1, then the code, read back as a long, the
            // description, host name, host address and tester name in 2 to 6.
            Assert.Equal(new object[] { 1L, "Port is closed", host, "127.0.0.1", tester.Name },
                new[] { row[2], row[3], row[4], row[5], row[6] });
            Assert.InRange((DateTime)row[1], DateTime.Now.AddMinutes(-1), DateTime.Now.AddSeconds(1));

            // With FilterKind.None the value is ignored and every row in the window is returned.
            Assert.Contains(Select(MonitorLogDatabase.FilterKind.None, "ignored"), r => (string)r[4] == host);
            Assert.Contains(Select(MonitorLogDatabase.FilterKind.HostAddress, "127.0.0.1"), r => (string)r[4] == host);
            Assert.Contains(Select(MonitorLogDatabase.FilterKind.TesterName, tester.Name), r => (string)r[4] == host);
            // A status filter takes the code as text: "1" finds the error row, "0" does not.
            Assert.Contains(Select(MonitorLogDatabase.FilterKind.Status, "1"), r => (string)r[4] == host);
            Assert.DoesNotContain(Select(MonitorLogDatabase.FilterKind.Status, "0"), r => (string)r[4] == host);
            Assert.Empty(Select(MonitorLogDatabase.FilterKind.HostName, host + "-other"));
        }

        [Fact]
        public void DateBoundsAreInclusive()
        {
            string host = "dates-" + Guid.NewGuid().ToString("N");
            LoggedError(host);
            DateTime date = (DateTime)Select(MonitorLogDatabase.FilterKind.HostName, host).Single()[1];

            MonitorLogDatabase database = new MonitorLogDatabase();
            // Both bounds are inclusive: a range of the row's exact date finds it, and moving
            // either bound 1 ms past that date excludes it.
            Assert.Single(Rows(database.SelectDimension(date, date, MonitorLogDatabase.FilterKind.HostName, host)));
            Assert.Empty(Rows(database.SelectDimension(date.AddMilliseconds(1), date.AddHours(1), MonitorLogDatabase.FilterKind.HostName, host)));
            Assert.Empty(Rows(database.SelectDimension(date.AddHours(-1), date.AddMilliseconds(-1), MonitorLogDatabase.FilterKind.HostName, host)));
            database.CloseConnection();
        }

        [Fact]
        public void SelectLatestReturnsTheNewestRowsFirst()
        {
            string first = "latest1-" + Guid.NewGuid().ToString("N");
            string second = "latest2-" + Guid.NewGuid().ToString("N");
            LoggedError(first);
            LoggedError(second);

            MonitorLogDatabase database = new MonitorLogDatabase();
            // The two rows just logged are the newest, and the later host must come first.
            var rows = Rows(database.SelectLatest(2));
            database.CloseConnection();
            Assert.Equal(new[] { second, first }, rows.Select(r => (string)r[4]));
        }

        [Fact]
        public void ViewerShowsTheFilteredEntriesAndExportsThem()
        {
            string host = "viewer-" + Guid.NewGuid().ToString("N");
            LoggedError(host);
            MonitorLogViewer viewer = new MonitorLogViewer();
            Form window = new Form();
            window.Controls.Add(viewer);
            window.Show();

            // With nothing shown yet, Export says so.
            string said = null;
            // Export before any search must only report that nothing was found; the step records
            // the text and closes the box.
            WhenShown(box => { said = MessageText(box); box.Close(); });
            viewer.ExportData();
            Assert.Equal("Nothing found to export", said);

            // The combo box index is the FilterKind value itself.
            Find<ComboBox>(viewer, "filterKindComboBox").SelectedIndex = (int)MonitorLogDatabase.FilterKind.HostName;
            Find<TextBox>(viewer, "filterValueTextBox").Text = host;
            Find<Button>(viewer, "showButton").PerformClick();
            // The list view is virtual, so VirtualListSize gives the row count.
            Assert.Equal(1, viewer.DataListView.VirtualListSize);
            ListViewItem shown = viewer.DataListView.Items[0];
            // Skip(1) drops the first column; the view then lists code, host, address, tester and
            // description, an order that differs from the database's.
            Assert.Equal(new[] { "1", host, "127.0.0.1", "Port " + host, "Port is closed" },
                shown.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text));

            string file = Path.Combine(Path.GetTempPath(), host + ".txt");
            WhenShown(dialog =>
            {
                All(dialog).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                Click(dialog, "Save");
            });
            viewer.ExportData();
            string[] lines = File.ReadAllLines(file);
            // The export writes the database column names as its header line, separated by tabs.
            Assert.Equal("ld_id\tld_date\tld_code\tld_description\tld_hostname\tld_hostaddress\tld_testername", lines[0]);
            // Only the line's end is checked, because the id and date at its start vary between
            // runs.
            Assert.EndsWith("\t1\tPort is closed\t" + host + "\t127.0.0.1\tPort " + host, lines[1]);
            Assert.Equal(2, lines.Length);
            window.Close();
        }
    }
}
