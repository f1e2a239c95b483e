using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AlroVex.NetworkLibrary.Win32;

namespace AlroVex.NetworkLibrary.ShareEngine
{
    public delegate void NetworkNeighborhoodItemDeligate(object sender, NetworkNeighborhoodEventArgs neighborhoodItem);

    public class NetworkNeighborhoodItem
    {
        public NetworkNeighborhoodItem(string localName, string remoteName)
        {
            LocalName = localName;
            RemoteName = remoteName;
        }

        public string LocalName { get; private set; }

        /// <summary>
        /// The computer's name without the leading backslashes of its network name, so that it
        /// resolves as a host name.
        /// </summary>
        public string RemoteName { get; private set; }
    }

    public class NetworkNeighborhoodEventArgs : EventArgs
    {
        public NetworkNeighborhoodEventArgs(NetworkNeighborhoodItem item)
        {
            Item = item;
        }

        public NetworkNeighborhoodItem Item { get; private set; }
    }

    /// <summary>
    /// Lists the computers of the network neighbourhood on a thread of its own, walking the
    /// network's containers down to the servers, and raises its events on the form's thread.
    /// </summary>
    public class NetworkNeighborhood
    {
        /// <summary>
        /// Bytes per buffer. WNetEnumResource puts as many entries as fit into it on each call.
        /// </summary>
        private const int BUFFER_SIZE = 16384;

        private Form form;
        private volatile bool aborted;
        private List<NetworkNeighborhoodItem> foundedList = new List<NetworkNeighborhoodItem>();

        public event NetworkNeighborhoodItemDeligate AddressFounded;
        public event EventHandler ScanningHasFinished;

        public NetworkNeighborhood(Form form)
        {
            this.form = form;
        }

        public List<NetworkNeighborhoodItem> FoundedList
        {
            get { return foundedList; }
        }

        public void UpdateNetworkItems()
        {
            Abort();
            aborted = false;
            foundedList.Clear();
            new Thread(Scan) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops a scan that is running; an aborted scan raises no ScanningHasFinished.
        /// </summary>
        public void Abort()
        {
            aborted = true;
        }

        private void Scan()
        {
            // A null container starts at the top of the network.
            Enumerate(null);
            RaiseOnForm(delegate
            {
                if (ScanningHasFinished != null)
                    ScanningHasFinished(this, EventArgs.Empty);
            });
        }

        private void Enumerate(winnetwk.NetResource container)
        {
            IntPtr handle;
            // A container that cannot be opened is skipped without notice.
            if (winnetwk.WNetOpenEnum(ResourceScope.RESOURCE_GLOBALNET, ResourceType.RESOURCETYPE_ANY,
                    ResourceUsage.RESOURCEUSAGE_ALL, container, out handle) != ErrorCodes.NO_ERROR)
                return;
            // Each level of recursion has its own buffer, because the nested call would otherwise
            // overwrite entries this level has not yet read.
            IntPtr buffer = Marshal.AllocHGlobal(BUFFER_SIZE);
            try
            {
                while (!aborted)
                {
                    // Reset on every pass, since the call overwrites both. The largest count asks
                    // for as many entries as fit.
                    uint count = uint.MaxValue;
                    uint size = BUFFER_SIZE;
                    // Any result other than NO_ERROR ends this container, the end of the list as
                    // well as a failure.
                    if (winnetwk.WNetEnumResource(handle, ref count, buffer, ref size) != ErrorCodes.NO_ERROR)
                        break;
                    for (int i = 0; i < count && !aborted; i++)
                    {
                        winnetwk.NetResource resource = new winnetwk.NetResource();
                        // Entries sit back to back at the start of the buffer. If SizeOf is 32,
                        // entry 2 starts at byte 64. PtrToStructure copies the strings, so the
                        // item outlives the buffer.
                        Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * Marshal.SizeOf(resource)), resource);
                        // Servers are leaves and are not opened further; containers such as
                        // domains are walked recursively.
                        if (resource.dwDisplayType == ResourceDisplayType.RESOURCEDISPLAYTYPE_SERVER)
                            AddServer(resource);
                        else if ((resource.dwUsage & ResourceUsage.RESOURCEUSAGE_CONTAINER) != 0)
                            Enumerate(resource);
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                // The handle is closed even when the scan is aborted or the loop breaks early.
                winnetwk.WNetCloseEnum(handle);
            }
        }

        private void AddServer(winnetwk.NetResource resource)
        {
            // Without a local name the remote name is shown. "\\PC1" gives the remote name "PC1".
            NetworkNeighborhoodItem item = new NetworkNeighborhoodItem(resource.lpLocalName ?? resource.lpRemoteName, resource.lpRemoteName.TrimStart('\\'));
            lock (foundedList)
                foundedList.Add(item);
            RaiseOnForm(delegate
            {
                if (AddressFounded != null)
                    AddressFounded(this, new NetworkNeighborhoodEventArgs(item));
            });
        }

        private void RaiseOnForm(MethodInvoker raise)
        {
            // Checked again on the form's thread, so nothing is raised once Abort has been called.
            if (!aborted)
                form.BeginInvoke((MethodInvoker)delegate { if (!aborted) raise(); });
        }
    }
}
