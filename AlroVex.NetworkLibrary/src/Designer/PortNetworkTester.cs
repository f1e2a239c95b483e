/*
 * Checks whether a TCP port on a network item's address accepts connections. Execute resolves the
 * address and starts a non-blocking connect. OnSocketCompleted then maps the result to an OK or
 * Error state and closes the socket. The port defaults to 7, is saved and loaded as an XML
 * attribute, and is copied to and from the edit dialog along with the base data.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Xml;
using AlroVex.NetworkLibrary.Designer.Common;

namespace AlroVex.NetworkLibrary.Designer
{
	public class PortNetworkTester : NetworkTester
	{
		//-----------------------------------------------------------------		
		public PortNetworkTester(NetworkItem item)
			: base(item)
		{
			// This default is kept until LoadAdditionalData or the edit dialog supplies another
			// value.
			Port = 7;
		}

		public int Port
		{
			get; set;
		} 

		//-----------------------------------------------------------------		
		public override void Execute()
		{
			base.Execute();

            IPAddress ip = this.networkItem.GetIpAddress();
            if (ip == null)
            {
                SetState(TesterState.Error, "Address not found");
            }
            else
            {
                // A new socket is made for each run and is closed once the outcome is known.
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                SocketAsyncEventArgs args = new SocketAsyncEventArgs();

                args.Completed += new EventHandler<SocketAsyncEventArgs>(OnSocketCompleted);

                args.RemoteEndPoint = new IPEndPoint(ip, Port);
                // The outcome is reported in OnSocketCompleted, which receives the socket as its
                // sender; a connect that completes at once raises no Completed, so it is called here.
                if (!socket.ConnectAsync(args))
                    OnSocketCompleted(socket, args);
            }
		}

		//-----------------------------------------------------------------		
        void OnSocketCompleted(object sender, SocketAsyncEventArgs e)
        {
            Socket socket = (Socket)sender;
            if (e.SocketError == SocketError.Success)
            {                
                SetState(TesterState.OK, "OK");
            }
            else
            {
                // Every unsuccessful SocketError, whether refused, unreachable or timed out, is
                // reported with this same text.
                SetState(TesterState.Error, "Port is closed");
            }
            if (socket != null)
            {
                socket.Close();
            }
        }

		//-----------------------------------------------------------------		
		public override NetworkTesterKind GetNetworkTesterKind()
		{
			return NetworkTesterKind.Port;
		}

		//-----------------------------------------------------------------		
		protected override void SaveAdditionalData(XmlTextWriter xmlOut)
		{
			// The port is written as a decimal string under the attribute name that
			// LoadAdditionalData reads back.
			xmlOut.WriteAttributeString("Port", Port.ToString());
		}

		//-----------------------------------------------------------------
		protected override void LoadAdditionalData(XmlTextReader xmlIn)
		{
			try
			{				
                // 7 is passed as the default value. If the call throws, the empty catch below
                // leaves Port at its current value.
                Port = CommonHelper.StrToIntDef(xmlIn.GetAttribute("Port"),7);
			}
			catch (Exception)
			{
			}
		}

		//-----------------------------------------------------------------
		protected override void SetEditDialogData(NetworkTesterForm form)
		{
			base.SetEditDialogData(form);
            form.TesterPort = this.Port;
		}

		//-----------------------------------------------------------------
		protected override void GetEditDialogData(NetworkTesterForm form)
		{
			base.GetEditDialogData(form);
            this.Port = form.TesterPort;
		}


		//-----------------------------------------------------------------
		public override string GetKindName()
		{
			return "Port Tester";
		}
	}
}
