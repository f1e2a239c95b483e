/*
 * Opens the network map named on the command line, starts monitoring on each of its items, and
 * shows a window holding a monitoring log viewer until the user closes it. Closing the window
 * stops monitoring on each item, and Main returns 0 after Application.Run returns.
 */
using System;
using System.Windows.Forms;
using AlroVex.NetworkLibrary.Designer;
using AlroVex.NetworkLibrary.Designer.Common;
using AlroVex.NetworkLibrary.Designer.Designer;

namespace NetworkMonitorExample
{
    /// <summary>
    /// Monitors the items of a network map: NetworkMonitorExample MAP.cnnd. The window shows the
    /// monitoring log; closing it stops monitoring.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            ProjectData project = new ProjectData();
            // A missing argument and an OpenProject that returns false lead to the same usage
            // message and exit code 2.
            if (args.Length < 1 || !project.OpenProject(args[0]))
            {
                Console.Error.WriteLine("usage: NetworkMonitorExample.exe MAP.cnnd");
                return 2;
            }
            foreach (NetworkItem item in project.NetItems)
                item.StartMonitoring();

            Form window = new Form();
            window.Text = "Network monitor - " + project.Filename;
            window.ClientSize = new System.Drawing.Size(640, 360);
            window.Controls.Add(new MonitorLogViewer { Dock = DockStyle.Fill });
            // The handler runs as the window closes, before Application.Run returns and Main ends.
            window.FormClosed += delegate
            {
                foreach (NetworkItem item in project.NetItems)
                    item.StopMonitoring();
            };
            Application.Run(window);
            return 0;
        }
    }
}
