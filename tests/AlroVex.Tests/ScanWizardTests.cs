/*
 * Drives ScanNetworkWizardForm through its pages by finding its controls by name and clicking
 * them. Page 0 picks the scan type, page 1 shows progress while scanning, and page 2 lists the
 * found items. Each test gets a freshly shown wizard from the constructor, which Dispose closes
 * afterwards, and waits with WaitFor until the scan moves the wizard to page 2.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AlroVex.NetworkLibrary.Designer;
using heaparessential.Controls;
using Xunit;
using static AlroVex.Tests.Helpers;

namespace AlroVex.Tests
{
    public class ScanWizardTests : IDisposable
    {
        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        readonly ScanNetworkWizardForm wizard = new ScanNetworkWizardForm();
        readonly PageManager pages;

        /// <summary>
        /// The wizard is shown before any test clicks its buttons; Find looks up controls by their
        /// Name inside it.
        /// </summary>
        public ScanWizardTests()
        {
            wizard.Show();
            pages = Find<PageManager>(wizard, "pageManager");
        }

        public void Dispose()
        {
            wizard.Dispose();
        }

        void Next()
        {
            Find<Button>(wizard, "nextButton").PerformClick();
        }

        /// <summary>
        /// Picks the address-range scan, fills its start and finish boxes, and presses Next, which
        /// starts the scan.
        /// </summary>
        void ScanRange(string start, string finish)
        {
            Find<RadioButton>(wizard, "scanNetworkRadioButton").PerformClick();
            Find<TextBox>(wizard, "startAddressTextBox").Text = start;
            Find<TextBox>(wizard, "finishAddressTextBox").Text = finish;
            Next();
        }

        [Fact]
        public void RangeScanFindsTheHostsThatAnswer()
        {
            ScanRange("127.0.0.1", "127.0.0.3");
            // Right after Next the wizard sits on the searching page; it moves to page 2 on its
            // own once the scan ends.
            Assert.Equal(1, pages.SelectedPage);
            WaitFor(() => pages.SelectedPage == 2);

            Assert.True(Find<Page>(wizard, "finishPage").Visible);
            Assert.False(Find<Page>(wizard, "searchingPage").Visible);
            // Every address from start to finish is expected, three here, because each 127.x
            // loopback address answers.
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "127.0.0.3" }, wizard.FoundedItems.Select(i => i.Ip));
            Assert.All(wizard.FoundedItems, i => Assert.Equal(ComponentKind.Computer, i.Kind));
            // The list view is virtual, so its VirtualListSize has to track the count of
            // FoundedItems.
            Assert.Equal(3, Find<ListView>(wizard, "foundedListView").VirtualListSize);
            ProgressBar progress = Find<ProgressBar>(wizard, "progressBar");
            Assert.Equal(progress.Maximum, progress.Value);
            Next();
            Assert.Equal(DialogResult.OK, wizard.DialogResult);
        }

        [Fact]
        public void NeighbourhoodScanListsTheWorkgroupsComputers()
        {
            string hosts = Path.GetTempFileName();
            File.WriteAllLines(hosts, new[] { "alpha", "beta" });
            // The native stand-in reads the process's environment, which the managed one does not set.
            setenv("MPR_STANDIN_HOSTS", hosts, 1);
            // With the range option left unpicked, Next runs the neighbourhood scan, which is
            // expected to list the names written to the file above.
            Next();
            WaitFor(() => pages.SelectedPage == 2);

            Assert.Equal(new[] { "alpha", "beta" }, wizard.FoundedItems.Select(i => i.NetName));
            // currItemLabel keeps the last computer listed, in the \\name form.
            Assert.Equal(@"\\beta", Find<Label>(wizard, "currItemLabel").Text);
        }

        [Fact]
        public void DeleteAndClearEditTheFoundList()
        {
            ScanRange("127.0.0.1", "127.0.0.3");
            WaitFor(() => pages.SelectedPage == 2);
            ListView list = Find<ListView>(wizard, "foundedListView");

            string said = null;
            // With no row selected, Delete shows a message box instead of removing anything.
            WhenShown(box => { said = MessageText(box); box.Close(); });
            Find<Button>(wizard, "deleteItemButton").PerformClick();
            Assert.Equal("Select the address you want to delete", said);

            list.Items[1].Selected = true;
            Find<Button>(wizard, "deleteItemButton").PerformClick();
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.3" }, wizard.FoundedItems.Select(i => i.Ip));
            Assert.Equal(2, list.VirtualListSize);

            Find<Button>(wizard, "clearButton").PerformClick();
            Assert.Empty(wizard.FoundedItems);
            Assert.Equal(0, list.VirtualListSize);
        }

        [Fact]
        public void BadAddressIsRefusedAndBackAbortsARunningScan()
        {
            string said = null;
            WhenShown(box => { said = MessageText(box); box.Close(); });
            // An unparseable start address stops the wizard with a message box.
            ScanRange("not an address", "127.0.0.3");
            Assert.StartsWith("Start address cannot be understood", said);

            Find<Button>(wizard, "backButton").PerformClick();
            ScanRange("127.0.0.1", "127.0.3.255");
            Find<Button>(wizard, "backButton").PerformClick();
            Assert.Equal(0, pages.SelectedPage);
            // Events are processed for two seconds so that a scan still running could move the
            // wizard or add items; the page must stay 0 and the list empty.
            DateTime end = DateTime.Now.AddSeconds(2);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.Equal(0, pages.SelectedPage);
            Assert.Empty(wizard.FoundedItems);

            // A finish below the start scans nothing.
            ScanRange("127.0.0.3", "127.0.0.1");
            WaitFor(() => pages.SelectedPage == 2);
            Assert.Empty(wizard.FoundedItems);
        }
    }
}
