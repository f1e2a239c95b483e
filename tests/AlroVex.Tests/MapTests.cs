/*
 * Tests for the network map model: saving and reopening a map file, closing a modified map,
 * deleting items, deriving an item's state from its testers, live monitoring and drawing,
 * registry-backed settings, and the parsing and saving helpers. Maps go to unique temp files,
 * written either through the real save dialog or as hand-made XML, and ProjectData reads them
 * back. Every dialog the code opens is answered through WhenShown, which must be called before the
 * call that opens the dialog, because that call blocks in a modal loop until the dialog closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlroVex.NetworkLibrary.Designer;
using AlroVex.NetworkLibrary.Designer.Common;
using AlroVex.NetworkLibrary.Designer.Processors;
using Xunit;
using static AlroVex.Tests.Helpers;

namespace AlroVex.Tests
{
    public class MapTests
    {
        /// <summary>
        /// With no XML only a fresh path is returned and no file is created, so the name can be
        /// given to a save dialog.
        /// </summary>
        static string TempMap(string xml = null)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cnnd");
            // Items are written as SaveToFile writes them: Name first, and an Ip, which may be empty.
            if (xml != null)
                File.WriteAllText(file, "<SelsaViaNetworkMap Version=\"1\">" + xml + "</SelsaViaNetworkMap>");
            return file;
        }

        /// <summary>
        /// The step types the full path into the save dialog's editable combo box and presses Save;
        /// SaveProjectAs must report success.
        /// </summary>
        static void SaveAs(ProjectData project, string file)
        {
            WhenShown(dialog =>
            {
                All(dialog).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                Click(dialog, "Save");
            });
            Assert.True(project.SaveProjectAs());
        }

        [Fact]
        public void MapComesBackAsItWasSaved()
        {
            // One item of each sort is built: a printer with no testers or processors, a host that
            // carries one of every tester and processor kind, and a plain host with a second
            // address.
            ProjectData project = new ProjectData();
            NetworkItem empty = new NetworkItem(ComponentKind.Printer) { Name = "no testers", Location = new Point(5, 6), Group = "office" };
            NetworkItem full = Host("everything");
            full.NetName = "localhost";
            // The tester instances are not kept; the test relies on each constructor registering
            // itself with full, in creation order, as the Testers types checked after reopening
            // require.
            new PingNetworkTester(full) { Interval = 12 };
            new PortNetworkTester(full) { Port = 8080, Enabled = false };
            new DatabaseNetworkTester(full) { ConnectionString = "Provider=Test" };
            new HttpNetworkTester(full) { Url = "http://127.0.0.1/" };
            full.MessageProcessors.Add(new SoundMessageProcessor { AliveAudioScheme = SoundMessageProcessor.AudioScheme.BuiltInScheme2, DeadFilename = "dead.wav", Name = "sound" });
            full.MessageProcessors.Add(new LogMessageProcessor { AliveMessage = "up", HookMessages = ProcessMessages.HostAppear });
            full.MessageProcessors.Add(new EmailMessageProcessor { ToEmail = "to@example.test", DeadMessageSubject = "down" });
            full.MessageProcessors.Add(new MsnMessageProcessor { MsnAccountTo = "to@example.test" });
            NetworkItem last = Host("last", "127.0.0.2");
            project.NetItems.AddRange(new[] { empty, full, last });
            project.NetLinks.Add(new NetworkLink(empty, full));
            project.NetLinks.Add(new NetworkLink(full, last));
            string file = TempMap();
            SaveAs(project, file);
            // Saving through the dialog must also set the project's file name to the chosen path.
            Assert.Equal(file, project.Filename);

            ProjectData opened = new ProjectData();
            Assert.True(opened.OpenProject(file));

            // Item order in the file is kept on load, so items can be picked by index below.
            Assert.Equal(new[] { "no testers", "everything", "last" }, opened.NetItems.Select(i => i.Name));
            NetworkItem loadedEmpty = opened.NetItems[0];
            // Boxed object arrays are compared element by element with Equals, so kind, point,
            // group and both counts are checked in one assertion.
            Assert.Equal(new object[] { ComponentKind.Printer, new Point(5, 6), "office", 0, 0 },
                new object[] { loadedEmpty.Kind, loadedEmpty.Location, loadedEmpty.Group, loadedEmpty.Testers.Count, loadedEmpty.MessageProcessors.Count });
            NetworkItem loaded = opened.NetItems[1];
            Assert.Equal(new object[] { "localhost", "127.0.0.1" }, new object[] { loaded.NetName, loaded.Ip });
            Assert.Equal(new[] { typeof(PingNetworkTester), typeof(PortNetworkTester), typeof(DatabaseNetworkTester), typeof(HttpNetworkTester) }, loaded.Testers.Select(t => t.GetType()));
            Assert.Equal(12, loaded.Testers[0].Interval);
            Assert.Equal(new object[] { 8080, false }, new object[] { ((PortNetworkTester)loaded.Testers[1]).Port, loaded.Testers[1].Enabled });
            Assert.Equal("Provider=Test", ((DatabaseNetworkTester)loaded.Testers[2]).ConnectionString);
            Assert.Equal("http://127.0.0.1/", ((HttpNetworkTester)loaded.Testers[3]).Url);
            // Each processor kind is compared by its enum name, in the order the processors were
            // added.
            Assert.Equal(new[] { "SoundProcessor", "WindowsLogWriter", "EmailSender", "MsnSender" },
                loaded.MessageProcessors.Select(p => p.GetMessageProcessorKind().ToString()));
            // Each loaded processor must point back to the very item that owns it, not to a copy.
            Assert.All(loaded.MessageProcessors, p => Assert.Same(loaded, p.NetworkItem));
            SoundMessageProcessor sound = (SoundMessageProcessor)loaded.MessageProcessors[0];
            Assert.Equal(new object[] { SoundMessageProcessor.AudioScheme.BuiltInScheme2, "dead.wav", "sound" }, new object[] { sound.AliveAudioScheme, sound.DeadFilename, sound.Name });
            Assert.Equal(new object[] { "up", ProcessMessages.HostAppear }, new object[] { ((LogMessageProcessor)loaded.MessageProcessors[1]).AliveMessage, loaded.MessageProcessors[1].HookMessages });
            Assert.Equal("down", ((EmailMessageProcessor)loaded.MessageProcessors[2]).DeadMessageSubject);
            Assert.Equal("to@example.test", ((MsnMessageProcessor)loaded.MessageProcessors[3]).MsnAccountTo);
            // Links come back as references to the loaded items, here checked by the names at both
            // ends.
            Assert.Equal(new[] { "no testers-everything", "everything-last" }, opened.NetLinks.Select(l => l.Item1.Name + "-" + l.Item2.Name));
        }

        [Fact]
        public void EmptyMapOpensAndLinksPastTheItemsAreSkipped()
        {
            ProjectData project = new ProjectData();
            SaveAs(project, TempMap());
            Assert.True(new ProjectData().OpenProject(project.Filename));

            ProjectData opened = new ProjectData();
            // The hand-written links refer to items by index: index 2 is past the two items and
            // "x" is not a number, so both of those links are dropped and only the 0-1 link is
            // kept.
            opened.OpenProject(TempMap("<NetworkItem Name=\"a\" Ip=\"\" /><NetworkItem Name=\"b\" Ip=\"\" />" +
                "<NetworkLink Item1=\"0\" Item2=\"1\" /><NetworkLink Item1=\"0\" Item2=\"2\" /><NetworkLink Item1=\"x\" Item2=\"1\" />"));
            Assert.Equal(2, opened.NetItems.Count);
            Assert.Equal("a-b", opened.NetLinks.Single().Item1.Name + "-" + opened.NetLinks.Single().Item2.Name);
        }

        [Fact]
        public void ClosingAModifiedMapAsksToSaveIt()
        {
            string file = TempMap("<NetworkItem Name=\"a\" Ip=\"\" />");
            ProjectData project = new ProjectData();
            project.OpenProject(file);
            project.NetItems.Add(Host("added"));
            project.Modified = true;

            WhenShown(box => Click(box, "Cancel"));
            Assert.Equal(DialogResult.Cancel, project.CloseProject());
            Assert.Equal(2, project.NetItems.Count);

            WhenShown(box => Click(box, "Yes"));
            Assert.Equal(DialogResult.Yes, project.CloseProject());
            Assert.Empty(project.NetItems);
            // After a close the project has no file name, an empty string rather than null.
            Assert.Equal("", project.Filename);
            project.OpenProject(file);
            Assert.Equal(new[] { "a", "added" }, project.NetItems.Select(i => i.Name));

            // A map with no name yet: Yes opens the save dialog, and cancelling it keeps the map.
            ProjectData unnamed = new ProjectData();
            unnamed.NetItems.Add(Host("unsaved"));
            unnamed.Modified = true;
            // Two steps are queued: the first answers the save question, the second cancels the
            // save dialog that Yes opens.
            WhenShown(box => Click(box, "Yes"), dialog => Click(dialog, "Cancel"));
            Assert.Equal(DialogResult.Cancel, unnamed.CloseProject());
            Assert.Equal("unsaved", unnamed.NetItems.Single().Name);
        }

        [Fact]
        public void DeletingAnItemTakesItsLinksAndAGroupsMembersWhenAsked()
        {
            foreach (string answer in new[] { "Yes", "No" })
            {
                ProjectData project = new ProjectData();
                NetworkItem group = new NetworkItem(ComponentKind.Group) { Name = "G" };
                NetworkItem member = new NetworkItem(ComponentKind.Computer) { Name = "m", Group = "G" };
                NetworkItem other = new NetworkItem(ComponentKind.Computer) { Name = "o" };
                project.NetItems.AddRange(new[] { group, member, other });
                project.NetLinks.Add(new NetworkLink(group, other));
                project.NetLinks.Add(new NetworkLink(other, member));

                WhenShown(box => Click(box, answer));
                NetItemHelper.DeleteNetItem(project, group);

                // With Yes the member goes with the group, and so do both links, since each
                // touches a deleted item.
                if (answer == "Yes")
                {
                    Assert.Equal(new[] { "o" }, project.NetItems.Select(i => i.Name));
                    Assert.Empty(project.NetLinks);
                }
                else
                {
                    Assert.Equal(new[] { "m", "o" }, project.NetItems.Select(i => i.Name));
                    Assert.Equal("o", project.NetLinks.Single().Item1.Name);
                }
            }
        }

        [Fact]
        public void ItemStateFollowsItsTesters()
        {
            ProjectData project = new ProjectData();
            // Testers are read with their saved State and StatusDesc; the numeric State values
            // follow the names asserted below: -1 UNCHECKED, 0 OK, 1 ERROR.
            project.OpenProject(TempMap(
                "<NetworkItem Name=\"mixed\" Ip=\"\"><NetworkTester Kind=\"0\" State=\"0\" StatusDesc=\"OK\" />" +
                "<NetworkTester Kind=\"1\" State=\"1\" StatusDesc=\"Port is closed\" /><NetworkTester Kind=\"3\" State=\"1\" StatusDesc=\"timeout\" /></NetworkItem>" +
                "<NetworkItem Name=\"ok\" Ip=\"\"><NetworkTester Kind=\"0\" State=\"-1\" /><NetworkTester Kind=\"0\" State=\"0\" /></NetworkItem>" +
                "<NetworkItem Name=\"unchecked\" Ip=\"\"><NetworkTester Kind=\"0\" State=\"-1\" /></NetworkItem>"));
            NetworkItem mixed = project.NetItems[0], ok = project.NetItems[1], unchecked_ = project.NetItems[2];

            // A single failing tester makes the item an error. The description joins only the
            // failing testers' texts, each followed by "; ", and the first error is the first
            // failing tester's text.
            Assert.Equal(new object[] { 1, "ERROR", "Port is closed; timeout; ", "Port is closed" },
                new object[] { mixed.State, mixed.GetStateName(), mixed.StateDescription, mixed.GetFirstErrorDescription() });
            // An unchecked tester beside an OK one still gives OK, and with no failure the
            // first-error text is a fixed message.
            Assert.Equal(new object[] { 0, "OK", "OK", "There is no error" },
                new object[] { ok.State, ok.GetStateName(), ok.StateDescription, ok.GetFirstErrorDescription() });
            Assert.Equal(new object[] { -1, "UNCHECKED" }, new object[] { unchecked_.State, unchecked_.GetStateName() });
        }

        [Fact]
        public void MonitoringAnItemTestsItAndDrawsItsState()
        {
            // NetName localhost must resolve to a loopback address, the same one the closed port
            // is taken on.
            NetworkItem item = new NetworkItem(ComponentKind.Computer) { Name = "monitored" };
            item.NetName = "localhost";
            Assert.True(System.Net.IPAddress.IsLoopback(item.GetIpAddress()));
            PortNetworkTester closed = new PortNetworkTester(item) { Port = ClosedPort(), Interval = 60 };
            int changes = 0;
            item.StateChanged += delegate { changes++; };

            item.StartMonitoring();
            // Starting monitoring must test at once, giving exactly one state change, to error,
            // because the port is closed.
            WaitFor(() => changes == 1);
            Assert.Equal(new object[] { 1, "Port is closed; " }, new object[] { item.State, item.StateDescription });
            // Restarting leaves the tester active, while stopping deactivates it.
            item.RestartMonitoring();
            Assert.True(closed.Active);
            item.StopMonitoring();
            Assert.False(closed.Active);

            // A listener on the very port the tester uses makes the next check succeed, which
            // gives the second state change and the OK state.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, closed.Port);
            listener.Start();
            item.CheckState();
            WaitFor(() => changes == 2);
            listener.Stop();
            Assert.Equal("OK", item.GetStateName());

            using (Bitmap canvas = new Bitmap(100, 100))
            using (Graphics g = Graphics.FromImage(canvas))
            {
                g.Clear(Color.White);
                item.Location = new Point(30, 10);
                item.Selected = true;
                // The offset (-10, 0) moves the item from (30, 10) to (20, 10) on the canvas, so
                // the probe points are given as 20 and 10 plus an offset inside the drawn item.
                item.Draw(g, SystemFonts.DefaultFont, new Point(-10, 0), true);
                // The selected item shows the system highlight colour at (52, 30) and red at (21,
                // 10).
                Assert.Equal(SystemColors.Highlight.ToArgb(), canvas.GetPixel(20 + 32, 10 + 20).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(20 + 1, 10).ToArgb());
            }
        }

        [Fact]
        public void SettingsRoundTripThroughTheRegistry()
        {
            MonitoringProperties.SmtpServer.SmtpHost = "127.0.0.1";
            MonitoringProperties.SmtpServer.SmtpPort = 2526;
            MonitoringProperties.SmtpServer.SmtpUsername = "user";
            MonitoringProperties.MsnServer.AccountName = "saved@example.test";
            MonitoringProperties.SaveToRegistry();
            // The values are overwritten before loading, so the assertion proves they came back
            // from the registry and not from memory.
            MonitoringProperties.SmtpServer.SmtpPort = 1;
            MonitoringProperties.MsnServer.AccountName = "";
            MonitoringProperties.LoadFromRegistry();
            // The SMTP client is built from the loaded settings, and its credentials carry the
            // user name.
            System.Net.Mail.SmtpClient client = MonitoringProperties.ApplyProgramProperties();
            Assert.Equal(new object[] { "127.0.0.1", 2526, "user", "saved@example.test" },
                new object[] { client.Host, client.Port, ((System.Net.NetworkCredential)client.Credentials).UserName, MonitoringProperties.MsnServer.AccountName });

            // Setting AutoCreatePingNone must be stored as the None mode, which a fresh instance
            // reads back.
            NetworkDesignerProperties saved = new NetworkDesignerProperties { AutoCreatePingNone = true, ShowNetworkMessages = true };
            saved.SaveProperties();
            NetworkDesignerProperties loaded = new NetworkDesignerProperties();
            loaded.LoadProperties();
            Assert.Equal(new object[] { NetworkDesignerProperties.AutoCreatePing.None, true }, new object[] { loaded.AutoCreatePingTester, loaded.ShowNetworkMessages });
        }

        [Fact]
        public void PingTesterIsCreatedByTheAutoCreateMode()
        {
            NetworkDesignerProperties properties = new NetworkDesignerProperties();
            // By default a printer gets a ping tester. In custom mode a web server still gets one
            // but a printer does not. Clearing AutoCreatePingAlways while in custom mode leaves
            // custom on, and None turns creation off even for a computer.
            Assert.True(properties.NeedToCreatePingTester(ComponentKind.Printer));
            properties.AutoCreatePingCustom = true;
            Assert.True(properties.NeedToCreatePingTester(ComponentKind.WebServer));
            Assert.False(properties.NeedToCreatePingTester(ComponentKind.Printer));
            properties.AutoCreatePingAlways = false;
            Assert.True(properties.AutoCreatePingCustom);
            properties.AutoCreatePingNone = true;
            Assert.False(properties.NeedToCreatePingTester(ComponentKind.Computer));
        }

        [Fact]
        public void RecentListDropsTheOldestWhenFull()
        {
            // A new section name keeps values from earlier runs out of the list.
            string section = "Test" + Guid.NewGuid().ToString("N");
            foreach (string value in new[] { "a", "b", "c", "d" })
                RegistryHelper.AddToList(section, value, 3);
            // With a limit of 3, adding four values drops the oldest, "a", and the list reads
            // oldest first.
            Assert.Equal(new[] { "b", "c", "d" }, RegistryHelper.GetValuesList(section));
            Assert.Empty(RegistryHelper.GetValuesList(section + "Empty"));
        }

        [Fact]
        public void HelpersParseWithDefaultsAndSaveTextByExtension()
        {
            // A non-number falls back to the default 7, surrounding spaces are allowed before
            // "true", "1" is not taken as true, 5000000000 is beyond Int32 yet parses as a long,
            // and null gives the default -1.
            Assert.Equal(new object[] { 42, 7, true, false, 5000000000L, -1L },
                new object[] { CommonHelper.StrToIntDef("42", 0), CommonHelper.StrToIntDef("x", 7), CommonHelper.StrToBoolDef(" true ", false),
                    CommonHelper.StrToBoolDef("1", false), CommonHelper.StrToLongDef("5000000000", 0), CommonHelper.StrToLongDef(null, -1) });

            RichTextBox text = new RichTextBox { Text = "saved text" };
            foreach (string extension in new[] { ".txt", ".RTF" })
            {
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
                WhenShown(dialog =>
                {
                    All(dialog).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                    Click(dialog, "Save");
                });
                CommonHelper.SaveRichTextToFile(text);
                string saved = File.ReadAllText(file);
                Assert.Contains("saved text", saved);
                // The format follows the extension regardless of case: ".RTF" writes RTF markup
                // starting with {\rtf, while ".txt" writes the text without it.
                Assert.Equal(extension == ".RTF", saved.StartsWith("{\\rtf"));
            }
        }
    }
}
