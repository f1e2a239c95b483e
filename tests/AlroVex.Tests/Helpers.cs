/*
 * Helpers for tests that drive WinForms code which opens modal dialogs and waits on background
 * work. WaitFor polls a condition while pumping the message loop. WhenShown queues actions that a
 * WinForms timer runs against forms as they appear. The timer ticks only while some message loop
 * runs, so a queued step fires inside the modal loop of the dialog it answers, or inside a
 * WaitFor. The rest build inputs such as hosts and free ports, or reach into open forms to find
 * controls, click buttons and read message text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AlroVex.NetworkLibrary.Designer;

namespace AlroVex.Tests
{
    static class Helpers
    {
        /// <summary>
        /// DoEvents lets queued UI work, such as WhenShown's timer and BeginInvoke calls, run while
        /// the test thread waits. Past the deadline the condition is still checked once more before
        /// the TimeoutException is thrown.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                Assert(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new TimeoutException(message);
        }

        /// <summary>
        /// Port 0 lets the system pick a free loopback port; the listener is stopped at once, so
        /// right after the call nothing is accepting on that port.
        /// </summary>
        public static int ClosedPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static NetworkItem Host(string name, string ip = "127.0.0.1")
        {
            NetworkItem item = new NetworkItem(ComponentKind.Computer);
            item.Name = name;
            item.Ip = ip;
            return item;
        }

        public static List<DataRow> Rows(DataSet data)
        {
            return data.Tables[0].Rows.Cast<DataRow>().ToList();
        }

        /// <summary>
        /// Runs each step, on the UI thread, once a new form of the step's type is shown; the
        /// steps drive dialogs that a call in the test opens.
        /// </summary>
        public static void WhenShown(params Action<Form>[] steps)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
            // Forms already open at the call are marked seen, so only a form opened afterwards can
            // take a step.
            HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // The newest visible form not yet handled takes the next step; steps pair with new
                // forms strictly in queue order.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
                if (form == null)
                    return;
                seen.Add(form);
                Action<Form> step = queue.Dequeue();
                // After the last step is taken the timer is disposed, so later forms get no steps;
                // a further WhenShown call starts its own timer.
                if (queue.Count == 0)
                    timer.Dispose();
                // Run after the tick, so a step that opens another modal box lets the timer go on.
                form.BeginInvoke(step, form);
            };
            timer.Start();
        }

        /// <summary>
        /// The search covers all descendants, and Single throws unless exactly one control has that
        /// name.
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandchild in All(child))
                    yield return grandchild;
            }
        }

        /// <summary>
        /// Reads the non-public instance field msgbox_text of the message box form; on a form type
        /// without that field GetField gives null and the call throws.
        /// </summary>
        public static string MessageText(Form messageBox)
        {
            return (string)messageBox.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(messageBox);
        }

        /// <summary>
        /// Ampersands are stripped so that a label like "&amp;Yes" matches "Yes"; First throws if
        /// no button in the form's control tree matches.
        /// </summary>
        public static void Click(Form form, string text)
        {
            All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
        }
    }
}
