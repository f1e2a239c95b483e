/*
 * Exercises the message processors end to end. DownAndUp attaches a processor to a fresh host item
 * and runs a PortNetworkTester against a closed port and then a listening one, so the item sees
 * one down change followed by one up change. Each test then inspects what the processor produced:
 * event log files, an SMTP log, a messages file or a built-in sound stream. EditTexts drives each
 * processor's edit dialog through WhenShown, which handles the window once it opens, and checks
 * the values it loads and saves. The tests share static MonitoringProperties settings and
 * environment variables that are set outside the process.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using AlroVex.NetworkLibrary.Designer;
using AlroVex.NetworkLibrary.Designer.Common;
using AlroVex.NetworkLibrary.Designer.Processors;
using Xunit;
using static AlroVex.Tests.Helpers;

namespace AlroVex.Tests
{
    public class ProcessorTests
    {
        /// <summary>
        /// Takes a new host with the processor down and up again through a port tester, as the
        /// program joins them: each state change reaches NetworkItem.NetworkTesterStateChanged.
        /// </summary>
        static string DownAndUp(MessageProcessor processor, Action afterDown = null)
        {
            // The random suffix makes the host name unique, so the log and mail searches below
            // match only this run's entries even though files from earlier tests remain.
            string host = "host" + Guid.NewGuid().ToString("N");
            NetworkItem item = Host(host);
            processor.NetworkItem = item;
            item.MessageProcessors.Add(processor);
            // The item raises StateChanged once its processors have run.
            int changes = 0;
            item.StateChanged += delegate { changes++; };
            // The first Execute expects this port to be closed; the listener started below binds
            // the same port, so the second Execute finds it open.
            int port = ClosedPort();
            PortNetworkTester tester = new PortNetworkTester(item) { Port = port };
            tester.Execute();
            // The change count is awaited before State is checked, because the change arrives
            // through the StateChanged event rather than as Execute's result.
            WaitFor(() => changes == 1);
            Assert.Equal(NetworkTester.STATUS_ERROR, tester.State);
            // afterDown runs between the two changes, which lets a test read or alter shared
            // settings after the down alert and before the up alert.
            if (afterDown != null)
                afterDown();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            tester.Execute();
            WaitFor(() => changes == 2);
            Assert.Equal(NetworkTester.STATUS_OK, tester.State);
            listener.Stop();
            return host;
        }

        [Fact]
        public void LogProcessorWritesEachStateToTheEventLog()
        {
            // Mono keeps the event log as files in the folder that .ci/run names.
            string dir = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length);
            // The custom dead message uses the %COMPUTERNAME% and %COMPUTERADDRESS% placeholders,
            // and the assertions expect them replaced by the host name and 127.0.0.1. The alive
            // entry keeps the default "has got alive" text.
            string host = DownAndUp(new LogMessageProcessor { DeadMessage = "%COMPUTERNAME% (%COMPUTERADDRESS%) is down" });

            // Every log file under the folder is read, including entries left by other tests; the
            // unique host name picks out this run's two entries: the down one with entry type 1
            // and the alive one with entry type 8.
            string[] entries = Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText).ToArray();
            Assert.Contains(entries, e => e.Contains(host + " (127.0.0.1) is down") && e.Contains("EntryType: 1\n"));
            Assert.Contains(entries, e => e.Contains("The host " + host + " has got alive") && e.Contains("EntryType: 8\n"));
        }

        [Fact]
        public void AProcessorActsOnlyOnTheChangesItHooks()
        {
            string dir = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length);
            // With HookMessages limited to HostDisappear only the down change reaches the log, so
            // exactly one entry names this host, and it carries entry type 1.
            string host = DownAndUp(new LogMessageProcessor { HookMessages = ProcessMessages.HostDisappear });

            string[] entries = Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText).Where(e => e.Contains(host)).ToArray();
            Assert.Contains("EntryType: 1\n", Assert.Single(entries));
        }

        [Fact]
        public void EmailProcessorSendsThroughTheSmtpServer()
        {
            // The SmtpServer settings are static and shared, so they point every email processor
            // at the local server on port 2525, whose received mail the test reads from the file
            // named by SMTP_LOG.
            MonitoringProperties.SmtpServer.SmtpHost = "127.0.0.1";
            MonitoringProperties.SmtpServer.SmtpPort = 2525;
            EmailMessageProcessor processor = new EmailMessageProcessor { ToEmail = "admin@example.test", DeadMessageSubject = "%COMPUTERNAME% down" };
            string host = DownAndUp(processor);

            string log = Environment.GetEnvironmentVariable("SMTP_LOG");
            // The two state changes send from their own threads, so either mail may come first.
            WaitFor(() => File.ReadAllText(log).Contains("Subject: " + host + " down"));
            WaitFor(() => File.ReadAllText(log).Contains("The host " + host + " has got alive at "));
            string received = File.ReadAllText(log);
            // The down mail keeps the default body, which is expected to hold the host name and
            // today's long date; the expected sender address is not set here, so it comes from the
            // processor's defaults.
            Assert.Contains("The host " + host + " has got down at " + DateTime.Now.ToLongDateString(), received);
            Assert.Contains("CarefulObserver@sender.example", received);
        }

        [Fact]
        public void MsnProcessorAddsAnUnknownRecipientThenDeliversToIt()
        {
            string file = Path.GetTempFileName();
            // Delivered messages are expected in this file as "sender -> recipient: text", which
            // the assertions below read.
            Environment.SetEnvironmentVariable("MSNPSHARP_STANDIN_MESSAGES", file);
            MonitoringProperties.MsnServer.AccountName = "monitor@example.test";
            MonitoringProperties.MsnServer.Password = "secret";
            string recipient = Guid.NewGuid().ToString("N") + "@example.test";
            string deliveredWhenDown = null;

            // An account test first: its sign-in alone reports and disconnects.
            string said = null;
            // The handler records the text of the box that TestAccount opens and closes it, so
            // that TestAccount can return.
            WhenShown(box => { said = MessageText(box); box.Close(); });
            new MsnMessageProcessor().TestAccount("tester@example.test", "secret");
            Assert.Equal("Authentication passed.", said);

            // The messenger is a private static field, so every MsnMessageProcessor shares it;
            // reflection reaches it so the test can count the conversations it creates.
            MSNPSharp.Messenger messenger = (MSNPSharp.Messenger)typeof(MsnMessageProcessor).GetField("messenger", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            int conversations = 0;
            messenger.ConversationCreated += delegate { conversations++; };
            // The account changes after the host goes down, so the second alert signs in again.
            string host = DownAndUp(new MsnMessageProcessor { MsnAccountTo = recipient }, () =>
            {
                // The recipient is unknown to the account at the down change, so nothing addressed
                // to it may have been delivered yet; after the up change a message to it is
                // expected.
                deliveredWhenDown = File.ReadAllText(file);
                MonitoringProperties.MsnServer.AccountName = "other@example.test";
            });

            Assert.DoesNotContain(recipient, deliveredWhenDown);
            Assert.StartsWith("other@example.test -> " + recipient + ": The host " + host + " has got alive at ", File.ReadAllText(file));
            // One conversation is expected for each of the two alerts.
            Assert.Equal(2, conversations);
        }

        [Fact]
        public void SoundProcessorFindsEachBuiltInSound()
        {
            SoundMessageProcessor processor = new SoundMessageProcessor();
            DownAndUp(processor);

            // GetBuiltInSchemeStream is private, so it is called through reflection with a
            // MessageKind. Both schemes and both kinds are covered, four streams in all.
            MethodInfo stream = typeof(SoundMessageProcessor).GetMethod("GetBuiltInSchemeStream", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (SoundMessageProcessor.AudioScheme scheme in new[] { SoundMessageProcessor.AudioScheme.BuiltInScheme1, SoundMessageProcessor.AudioScheme.BuiltInScheme2 })
                foreach (MessageKind kind in new[] { MessageKind.Alive, MessageKind.Dead })
                {
                    // Setting both scheme properties makes the result independent of which
                    // property the kind selects.
                    processor.AliveAudioScheme = processor.DeadAudioScheme = scheme;
                    Stream sound = (Stream)stream.Invoke(processor, new object[] { kind });
                    byte[] header = new byte[4];
                    sound.Read(header, 0, 4);
                    // A RIFF resource begins with these four ASCII bytes; a null stream would fail
                    // at Read.
                    Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(header));
                }
        }

        /// <summary>
        /// Opens the processor's dialog, checks that it shows the processor's texts, types new
        /// ones into its text boxes, unhooks the dead message and saves with OK; its OK and Cancel
        /// buttons lie inside the window.
        /// </summary>
        static void EditTexts(MessageProcessor processor, string[] shownTexts)
        {
            // The name "before" is expected in the first text box, ahead of the texts listed in
            // shownTexts.
            processor.Name = "before";
            processor.HookMessages = ProcessMessages.All;
            string[] shown = null;
            int buttonsInside = 0;
            WhenShown(form =>
            {
                // Counts the OK and Cancel buttons whose bounds fit within the client area; a
                // count of 2 means neither is cut off by the window edge.
                buttonsInside = All(form).OfType<Button>().Count(b => (b.Text == "OK" || b.Text == "Cancel") && form.ClientRectangle.Contains(b.Bounds));
                TextBox[] boxes = All(form).OfType<TextBox>().ToArray();
                shown = boxes.Select(b => b.Text).ToArray();
                // Boxes are filled in control order, so "text 0" lands in the name box and "text
                // 1" onward land in the fields listed by shownTexts.
                for (int i = 0; i < boxes.Length; i++)
                    boxes[i].Text = "text " + i;
                // The only checkbox whose caption mentions "down" hooks the dead message;
                // unticking it should leave HookMessages as HostAppear alone.
                All(form).OfType<CheckBox>().Single(c => c.Text.Contains("down")).Checked = false;
                Click(form, "OK");
            });
            // ShowEditDialogBox is expected to return true when the dialog closes through OK.
            Assert.True(processor.ShowEditDialogBox());
            Assert.Equal(new[] { "before" }.Concat(shownTexts), shown);
            Assert.Equal(2, buttonsInside);
            Assert.Equal("text 0", processor.Name);
            Assert.Equal(ProcessMessages.HostAppear, processor.HookMessages);
        }

        [Fact]
        public void EachDialogLoadsAndSavesItsProcessor()
        {
            LogMessageProcessor log = new LogMessageProcessor();
            // shownTexts lists each processor's text fields in the order its dialog shows them
            // after the name.
            EditTexts(log, new[] { log.AliveMessage, log.DeadMessage });
            Assert.Equal(new[] { "text 1", "text 2" }, new[] { log.AliveMessage, log.DeadMessage });

            EmailMessageProcessor mail = new EmailMessageProcessor { ToEmail = "to@example.test" };
            EditTexts(mail, new[] { mail.AliveMessageSubject, mail.AliveMessage, mail.DeadMessageSubject, mail.DeadMessage, mail.FromEmail, mail.ToEmail });
            Assert.Equal(new[] { "text 1", "text 2", "text 3", "text 4", "text 5", "text 6" },
                new[] { mail.AliveMessageSubject, mail.AliveMessage, mail.DeadMessageSubject, mail.DeadMessage, mail.FromEmail, mail.ToEmail });

            MsnMessageProcessor msn = new MsnMessageProcessor { MsnAccountTo = "to@example.test" };
            EditTexts(msn, new[] { msn.AliveMessage, msn.DeadMessage, msn.MsnAccountTo });
            Assert.Equal(new[] { "text 1", "text 2", "text 3" }, new[] { msn.AliveMessage, msn.DeadMessage, msn.MsnAccountTo });

            SoundMessageProcessor sound = new SoundMessageProcessor { DeadAudioScheme = SoundMessageProcessor.AudioScheme.ExternalFile, DeadFilename = "dead.wav" };
            // The sound dialog shows the two filenames: the alive one is empty by default and the
            // dead one was set above. Typing filenames must leave both schemes as they were, with
            // alive at BuiltInScheme1 and dead at ExternalFile.
            EditTexts(sound, new[] { "", "dead.wav" });
            Assert.Equal(new[] { "text 1", "text 2" }, new[] { sound.AliveFilename, sound.DeadFilename });
            Assert.Equal(SoundMessageProcessor.AudioScheme.BuiltInScheme1, sound.AliveAudioScheme);
            Assert.Equal(SoundMessageProcessor.AudioScheme.ExternalFile, sound.DeadAudioScheme);
        }
    }
}
