/*
 * Checks each NetworkTester kind against local endpoints: ping to loopback, an open or closed TCP
 * port, and HTTP status. It also checks periodic retesting and the shared NetworkTesterForm edit
 * dialog. Execute runs one test and sets State and StatusDesc, and ExecuteAndWait polls until
 * State leaves STATUS_UNCHECKED. Start and Stop switch repeated testing at the tester's Interval,
 * and the item raises AfterTest for each test.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AlroVex.NetworkLibrary.Designer;
using Xunit;
using static AlroVex.Tests.Helpers;

namespace AlroVex.Tests
{
    public class TesterTests
    {
        /// <summary>
        /// State leaving STATUS_UNCHECKED is taken as the end of the test.
        /// </summary>
        static void ExecuteAndWait(NetworkTester tester)
        {
            tester.Execute();
            WaitFor(() => tester.State != NetworkTester.STATUS_UNCHECKED);
        }

        [Fact]
        public void PingTesterReachesOkOnLoopbackAndErrorWithoutAddress()
        {
            PingNetworkTester live = new PingNetworkTester(Host("ping-live"));
            ExecuteAndWait(live);
            Assert.Equal(NetworkTester.STATUS_OK, live.State);

            // A host with an empty address gives the ping nothing to reach; the tester must end in
            // error with a non-empty description.
            PingNetworkTester dead = new PingNetworkTester(Host("ping-dead", ""));
            ExecuteAndWait(dead);
            Assert.Equal(NetworkTester.STATUS_ERROR, dead.State);
            Assert.NotEqual("", dead.StatusDesc);
        }

        [Fact]
        public void PortTesterTellsOpenFromClosedPorts()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            PortNetworkTester open = new PortNetworkTester(Host("port-open")) { Port = ((IPEndPoint)listener.LocalEndpoint).Port };
            ExecuteAndWait(open);
            // The listener stops only after the test has finished.
            listener.Stop();
            Assert.Equal("OK", open.StatusDesc);

            PortNetworkTester closed = new PortNetworkTester(Host("port-closed")) { Port = ClosedPort() };
            ExecuteAndWait(closed);
            Assert.Equal(NetworkTester.STATUS_ERROR, closed.State);
            Assert.Equal("Port is closed", closed.StatusDesc);
        }

        [Fact]
        public void AnErrorKeepsItsDescriptionOnTheNextTest()
        {
            PortNetworkTester tester = new PortNetworkTester(Host("port-again")) { Port = ClosedPort() };
            ExecuteAndWait(tester);
            // The second run against the item already in error must leave its first error
            // description as the port message, not cleared.
            tester.Execute();
            Thread.Sleep(500);
            Assert.Equal("Port is closed", tester.NetworkItem.GetFirstErrorDescription());
        }

        [Fact]
        public void HttpTesterWantsStatus200()
        {
            int port = ClosedPort();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            string method = null;
            new Thread(() =>
            {
                while (server.IsListening)
                {
                    HttpListenerContext context;
                    // Stop makes GetContext throw HttpListenerException, which ends the thread.
                    try { context = server.GetContext(); } catch (HttpListenerException) { return; }
                    method = context.Request.HttpMethod;
                    // Answers 404 for /missing and 200 for any other path, and records the method
                    // of each request.
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();

            HttpNetworkTester ok = new HttpNetworkTester(Host("http-ok")) { Url = "http://127.0.0.1:" + port + "/ok" };
            ok.Execute();
            HttpNetworkTester missing = new HttpNetworkTester(Host("http-missing")) { Url = "http://127.0.0.1:" + port + "/missing" };
            missing.Execute();
            // With no URL, the item's NetName is requested over http://.
            NetworkItem named = Host("http-netname");
            named.NetName = "127.0.0.1:" + port;
            HttpNetworkTester byName = new HttpNetworkTester(named);
            byName.Execute();
            server.Stop();

            // The tester is expected to send HEAD requests, which ask for the status without a
            // body.
            Assert.Equal("HEAD", method);
            Assert.Equal(NetworkTester.STATUS_OK, ok.State);
            Assert.Equal(NetworkTester.STATUS_ERROR, missing.State);
            Assert.Equal(NetworkTester.STATUS_OK, byName.State);
            // An error description carries the HTTP status code.
            Assert.Contains("404", missing.StatusDesc);
        }

        [Fact]
        public void StartRetestsEveryIntervalUntilStopped()
        {
            NetworkItem item = Host("periodic");
            // An interval of 1 lets two tests finish within the five-second wait.
            PingNetworkTester tester = new PingNetworkTester(item) { Interval = 1 };
            int tests = 0;
            item.AfterTest += delegate { Interlocked.Increment(ref tests); };

            tester.Start();
            Assert.True(tester.Active);
            WaitFor(() => tests >= 2, 5000);
            tester.Stop();
            // A test may still be running just after Stop, so the count is taken only after 1.5
            // seconds and must then stay fixed.
            Thread.Sleep(1500);
            int stopped = tests;
            Thread.Sleep(1500);
            Assert.Equal(stopped, tests);
            Assert.Equal(NetworkTester.STATUS_OK, tester.State);

            // Unticking Enabled in the edit dialog stops an active tester; ticking it starts it again.
            tester.Start();
            WhenShown(form => { ((NetworkTesterForm)form).TesterEnabled = false; Click(form, "OK"); });
            tester.ShowEditDialog();
            Thread.Sleep(1500);
            int disabled = tests;
            Thread.Sleep(1500);
            Assert.Equal(disabled, tests);
            // Setting Enabled back to true restarts the tester, which must then run at least twice
            // more.
            tester.Enabled = true;
            WaitFor(() => tests >= disabled + 2, 5000);
            tester.Stop();
        }

        [Fact]
        public void EditDialogShowsAndSavesEachKindsFields()
        {
            NetworkItem item = Host("dialog");
            // Each kind in NetworkTesterKind is created by its numeric id, and the dialog is
            // expected to open on the page with that index.
            foreach (NetworkTester.NetworkTesterKind kind in Enum.GetValues(typeof(NetworkTester.NetworkTesterKind)))
            {
                NetworkTester tester = NetworkTester.CreateNetworkTesterByID((int)kind, item);
                NetworkTesterForm shown = null;
                WhenShown(form =>
                {
                    shown = (NetworkTesterForm)form;
                    Assert.Equal((int)kind, shown.SelectedKindPage);
                    Assert.Equal(tester.GetKindName(), shown.TesterCaption);
                    // 30 is the interval expected on a newly created tester.
                    Assert.Equal(30, shown.TesterInterval);
                    Assert.Contains(NetworkTester.NetworkTesterKindDesc[(int)kind], All(form).Select(c => c.Text));
                    shown.TesterCaption = "edited " + kind;
                    shown.TesterInterval = 45;
                    shown.TesterEnabled = false;
                    // Every kind's fields are filled, but each tester should keep only its own:
                    // the port, the URL or the connection string.
                    shown.TesterPort = 8080;
                    shown.TesterUrl = "http://127.0.0.1/";
                    shown.ConnectionString = "Provider=Test";
                    Click(form, "OK");
                });
                tester.ShowEditDialog();

                // Name, Interval and Enabled are common to every kind and are saved for each one.
                Assert.Equal(new object[] { "edited " + kind, 45, false }, new object[] { tester.Name, tester.Interval, tester.Enabled });
                if (tester is PortNetworkTester) Assert.Equal(8080, ((PortNetworkTester)tester).Port);
                if (tester is HttpNetworkTester) Assert.Equal("http://127.0.0.1/", ((HttpNetworkTester)tester).Url);
                if (tester is DatabaseNetworkTester) Assert.Equal("Provider=Test", ((DatabaseNetworkTester)tester).ConnectionString);
            }
        }

        [Fact]
        public void MalformedUrlKeepsTheDialogOpen()
        {
            HttpNetworkTester tester = new HttpNetworkTester(Host("dialog-url")) { Url = "http://127.0.0.1/" };
            string error = null;
            bool stillOpen = false;
            // The first handler submits an invalid URL. The second receives the resulting message
            // box, confirms the dialog is still visible and cancels it.
            WhenShown(
                form => { ((NetworkTesterForm)form).TesterUrl = "not a url"; Click(form, "OK"); },
                box =>
                {
                    error = MessageText(box);
                    box.Close();
                    Form dialog = Application.OpenForms.OfType<NetworkTesterForm>().Single();
                    stillOpen = dialog.Visible;
                    Click(dialog, "Cancel");
                });
            tester.ShowEditDialog();

            Assert.Equal("URL is incorrect", error);
            Assert.True(stillOpen);
            // Cancel must leave the original Url in place.
            Assert.Equal("http://127.0.0.1/", tester.Url);
        }
    }
}
