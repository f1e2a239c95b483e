/*
 * Checks whether a network item's host answers ICMP echo. Execute records the test time and starts
 * an asynchronous ping, and PingCallback later turns the reply into an OK or Error state. The
 * tester stores no extra settings.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Xml;
using AlroVex.NetworkLibrary.Designer.Common;

namespace AlroVex.NetworkLibrary.Designer
{
	public class PingNetworkTester : NetworkTester
	{
		/// <summary>
		/// Created on the first Execute and then reused, so PingCallback is subscribed only once.
		/// </summary>
		private Ping ping = null;

		//-----------------------------------------------------------------		
		public PingNetworkTester(NetworkItem item)
			: base(item)
		{ 

		}

		//-----------------------------------------------------------------		
		public override void Execute()
		{
			base.Execute();

			LastTestDate = DateTime.Now;

            if (ping == null)
            {
	            ping = new Ping();
                ping.PingCompleted += new PingCompletedEventHandler(PingCallback);
            }

            try
            {                
                // The timeout is 2000 milliseconds. No result comes back here; it arrives later in
                // PingCallback.
                ping.SendAsync(this.networkItem.GetIpAddress(), 2000, null);
            }
            catch (Exception ex)
            {                
                // Failures raised at send time land here, for example a null address, and the
                // exception message becomes the state text.
                SetState(TesterState.Error, ex.Message);
            }
        }

		//-----------------------------------------------------------------		
		private void PingCallback(object sender, PingCompletedEventArgs e)
		{
			// A null reply is reported as host not found. Any status other than success, such as a
			// timeout, is reported by its enum name.
			if (e.Reply == null)
			{
				SetState(TesterState.Error, "Host not found");
			}			
			else if (e.Reply.Status == IPStatus.Success)
			{
                SetState(TesterState.OK, "OK");
			}
			else
			{
                SetState(TesterState.Error, e.Reply.Status.ToString());
			}
		}		

		//-----------------------------------------------------------------		
		public override NetworkTesterKind GetNetworkTesterKind()
		{
			return NetworkTesterKind.Ping;
		}


		//-----------------------------------------------------------------		
		protected override void SaveAdditionalData(XmlTextWriter xmlOut)
		{
		}

		//-----------------------------------------------------------------
		protected override void LoadAdditionalData(XmlTextReader xmlIn)
		{
		}

		//-----------------------------------------------------------------
		public override string GetKindName()
		{
			return "Ping Tester";
		}
	}
}
