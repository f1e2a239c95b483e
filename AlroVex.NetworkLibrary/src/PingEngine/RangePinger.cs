/*
 * Pings each IPv4 address from StartAddress through FinishAddress, one at a time, on a background
 * thread. Addresses that answer are collected, and progress is reported on the given form's
 * thread. StartScanning sets and then clears the shared volatile aborted flag, empties the
 * results, and starts the thread. Scan turns both ends into 32-bit numbers and, for each address,
 * queues TestingAddress through BeginInvoke before pinging. A successful reply adds the address
 * under a lock on the list. After the loop it queues ScanningHasFinished, and Abort suppresses
 * both events and ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;

namespace AlroVex.NetworkLibrary.PingEngine
{
    public delegate void TestingAdressDeligate(object sender, AddressPingEventArgs eventArgs);

    /// <summary>
    /// Carries the address that is about to be pinged.
    /// </summary>
    public class AddressPingEventArgs : EventArgs
    {
        public AddressPingEventArgs(IPAddress address)
        {
            Address = address;
        }

        public IPAddress Address { get; private set; }
    }

    /// <summary>
    /// Pings every IPv4 address from StartAddress to FinishAddress on a thread of its own and
    /// raises its events on the form's thread.
    /// </summary>
    public class RangePinger
    {
        /// <summary>
        /// Timeout in milliseconds for each ping, so every address that does not answer can hold
        /// the loop for up to about a second.
        /// </summary>
        private const int PING_TIMEOUT = 1000;

        private Form form;
        private volatile bool aborted;
        private List<IPAddress> foundedAddresses = new List<IPAddress>();

        public event TestingAdressDeligate TestingAddress;
        public event EventHandler ScanningHasFinished;

        public RangePinger(Form form)
        {
            this.form = form;
        }

        public IPAddress StartAddress { get; set; }
        public IPAddress FinishAddress { get; set; }

        /// <summary>
        /// The addresses that answered, in address order.
        /// </summary>
        public List<IPAddress> FoundedAddresses
        {
            get { return foundedAddresses; }
        }

        public void StartScanning()
        {
            Abort();
            aborted = false;
            foundedAddresses.Clear();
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
            uint start = ToNumber(StartAddress);
            uint finish = ToNumber(FinishAddress);
            using (Ping ping = new Ping())
            {
                for (ulong number = start; number <= finish && !aborted; number++)
                {
                    // The cast back fits because number never exceeds finish, which is itself a
                    // uint.
                    IPAddress address = FromNumber((uint)number);
                    // The address is declared inside the loop, so each queued delegate captures
                    // its own address rather than a shared variable.
                    RaiseOnForm(delegate
                    {
                        if (TestingAddress != null)
                            TestingAddress(this, new AddressPingEventArgs(address));
                    });
                    try
                    {
                        // A PingException is swallowed, so that address is simply left out of the
                        // results.
                        if (ping.Send(address, PING_TIMEOUT).Status == IPStatus.Success)
                            lock (foundedAddresses)
                                foundedAddresses.Add(address);
                    }
                    catch (PingException)
                    {
                    }
                }
            }
            RaiseOnForm(delegate
            {
                if (ScanningHasFinished != null)
                    ScanningHasFinished(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// BeginInvoke queues the call and returns without waiting, so the scan is never held up by
        /// the UI thread. It needs the form's window handle to exist.
        /// </summary>
        private void RaiseOnForm(MethodInvoker raise)
        {
            // Checked again on the form's thread, so nothing is raised once Abort has been called.
            if (!aborted)
                form.BeginInvoke((MethodInvoker)delegate { if (!aborted) raise(); });
        }

        private static uint ToNumber(IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }

        private static IPAddress FromNumber(uint number)
        {
            // This is the inverse of ToNumber: each shift followed by a byte cast keeps 8 bits, so
            // 3232235786 gives back 192.168.1.10.
            return new IPAddress(new byte[] { (byte)(number >> 24), (byte)(number >> 16), (byte)(number >> 8), (byte)number });
        }
    }
}
