/*
 * Sends alert text to one messenger contact through a single static messenger that every instance
 * shares. ProcessMessage fills the alive or dead template, makes sure the messenger is signed in
 * with the account from MonitoringProperties, and then asks for a conversation. If it must sign in
 * first, the request is made later from the SignedIn handler. When the conversation exists, the
 * handler invites the contact whose address matches MsnAccountTo, and the text is sent once that
 * contact joins. TestAccount signs in with the given credentials, reports the outcome in a message
 * box and disconnects. SaveToFile and LoadFromFile keep the three texts together with the base
 * attributes on one XML element.
 */
using System;
using AlroVex.NetworkLibrary.Designer.Common;
using System.Windows.Forms;
using System.Xml;
using AlroVex.NetworkLibrary.Designer;
using MSNPSharp.Core;
using MSNPSharp;


namespace AlroVex.NetworkLibrary.Designer.Processors
{
    public class MsnMessageProcessor : MessageProcessor
    {
        public string AliveMessage { get; set; }
        public string DeadMessage { get; set; }
        public string MsnAccountTo { get; set; }
        /// <summary>
        /// Static, so every processor shares one connection, and switching accounts in one instance
        /// disconnects the others.
        /// </summary>
        static MSNPSharp.Messenger messenger = new MSNPSharp.Messenger();

        /// <summary>
        /// Set by ProcessMessage and cleared by the first conversation handled afterwards, so one
        /// alert leads to at most one invitation.
        /// </summary>
        bool needProcess = false;
        string currentMessage = "";

        public MsnMessageProcessor()
        {
            AliveMessage = "The host %COMPUTERNAME% has got alive at %DOWN_TIME%";
            DeadMessage = "The host %COMPUTERNAME% has got down at %DOWN_TIME%";            
        }

        //  test account
        public void TestAccount(string name, string password)
        {
            // Drops any connection first, including one an alert was using.
            if (messenger.Connected)
                messenger.Disconnect();

            // Nothing connects without both, so no handler is attached that a later alert's
            // sign-in would run.
            if (name == "" || password == "") return;
            // Each handler is taken off before it is attached, so this processor holds at most
            // one of each on the shared messenger.
            ((SocketMessageProcessor)messenger.NameserverProcessor).ConnectionEstablished -= new EventHandler<EventArgs>(NameserverProcessor_ConnectionEstablished);
            ((SocketMessageProcessor)messenger.NameserverProcessor).ConnectionEstablished += new EventHandler<EventArgs>(NameserverProcessor_ConnectionEstablished);
            messenger.Nameserver.SignedIn -= new EventHandler<EventArgs>(Nameserver_TestSignedIn);
            messenger.Nameserver.SignedIn += new EventHandler<EventArgs>(Nameserver_TestSignedIn);
            messenger.Nameserver.SignedOff -= new EventHandler<SignedOffEventArgs>(Nameserver_SignedOff);
            messenger.Nameserver.SignedOff += new EventHandler<SignedOffEventArgs>(Nameserver_SignedOff);
            messenger.ConversationCreated -= new EventHandler<ConversationCreatedEventArgs>(messenger_ConversationCreated);
            messenger.ConversationCreated += new EventHandler<ConversationCreatedEventArgs>(messenger_ConversationCreated);
            messenger.Nameserver.AuthenticationError -= new EventHandler<ExceptionEventArgs>(Nameserver_AuthenticationError);
            messenger.Nameserver.AuthenticationError += new EventHandler<ExceptionEventArgs>(Nameserver_AuthenticationError);

            // Connect returns before sign-in finishes, so the outcome is reported by the event
            // handlers rather than by this method.
            messenger.Credentials = new MSNPSharp.Credentials(name, password);
            messenger.Connect();
        }

        /// <summary>
        /// Only TestAccount attaches this handler, but it stays attached on the shared messenger,
        /// so a later failed alert sign-in can also show this box.
        /// </summary>
        void Nameserver_AuthenticationError(object sender, ExceptionEventArgs e)
        {
            MessageBox.Show("Authentication failed, check your account or password.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public override bool ProcessMessage(MessageKind messageKind)
        {
            // Set before connecting, because the conversation handler only acts while this flag is
            // true.
            needProcess = true;

            // Any kind other than Alive uses DeadMessage.
            if (messageKind == MessageKind.Alive)
                currentMessage = ProcessTemplateString(AliveMessage);
            else
                currentMessage = ProcessTemplateString(DeadMessage);

            try
            {
                // If the messenger is signed in under a different account, it is disconnected
                // here, so the branch below signs in again with the configured one.
                CheckCurrentConnection(MonitoringProperties.MsnServer.AccountName, MonitoringProperties.MsnServer.Password);
                // When not connected, the message is sent later from Nameserver_SignedIn, so true
                // here means the send was started, not delivered.
                if (!messenger.Connected)
                {
                    // As in TestAccount, each handler is attached once however often this signs in.
                    ((SocketMessageProcessor)messenger.NameserverProcessor).ConnectionEstablished -= new EventHandler<EventArgs>(NameserverProcessor_ConnectionEstablished);
                    ((SocketMessageProcessor)messenger.NameserverProcessor).ConnectionEstablished += new EventHandler<EventArgs>(NameserverProcessor_ConnectionEstablished);
                    messenger.Nameserver.SignedIn -= new EventHandler<EventArgs>(Nameserver_SignedIn);
                    messenger.Nameserver.SignedIn += new EventHandler<EventArgs>(Nameserver_SignedIn);
                    messenger.Nameserver.SignedOff -= new EventHandler<SignedOffEventArgs>(Nameserver_SignedOff);
                    messenger.Nameserver.SignedOff += new EventHandler<SignedOffEventArgs>(Nameserver_SignedOff);
                    messenger.ConversationCreated -= new EventHandler<ConversationCreatedEventArgs>(messenger_ConversationCreated);
                    messenger.ConversationCreated += new EventHandler<ConversationCreatedEventArgs>(messenger_ConversationCreated);
                    messenger.Credentials = new MSNPSharp.Credentials(MonitoringProperties.MsnServer.AccountName, MonitoringProperties.MsnServer.Password);
                    messenger.Connect();
                }
                else
                {
                    MessengerSendMessage();
                }
            }
            catch (Exception)
            {
                // Only exceptions thrown synchronously here are caught; failures during the later
                // sign-in or sending do not change this result.
                return false;
            }

            return true;            
        }

        //  check current MSN connection                
        void CheckCurrentConnection(string name, string password)
        {            
            if (!messenger.Connected) return;
            // Compares only the account name, so a changed password with the same account keeps
            // the existing connection.
            if (messenger.Credentials.Account != name)
                messenger.Disconnect();         
        }

        #region Event Handlers

        void NameserverProcessor_ConnectionEstablished(object sender, EventArgs e)
        {            
            messenger.Nameserver.AutoSynchronize = true; 
        }

        void Nameserver_SignedIn(object sender, EventArgs e)
        {            
            // The owner's status is set to Online before the conversation is requested.
            messenger.Owner.Status = PresenceStatus.Online;

            MessengerSendMessage();
        }

        void Nameserver_TestSignedIn(object sender, EventArgs e)
        {  
            // Taken off first, so only the test's own sign-in reports and disconnects.
            messenger.Nameserver.SignedIn -= new EventHandler<EventArgs>(Nameserver_TestSignedIn);
            MessageBox.Show("Authentication passed.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            messenger.Disconnect();
        }

        void Nameserver_SignedOff(object sender, SignedOffEventArgs e)
        {            
        }


        /// <summary>
        /// The contact is found by an exact string match of its Mail against MsnAccountTo.
        /// </summary>
        void messenger_ConversationCreated(object sender, ConversationCreatedEventArgs e)
        {            
            if (e.Initiator != null && needProcess)
            {                
                foreach (Contact c in messenger.ContactList.All)
                {
                    if (c.Mail == MsnAccountTo)
                    {
                        // The handler is attached to this one conversation, so the text goes out
                        // when the invited contact joins it.
                        e.Conversation.ContactJoined += new EventHandler<ContactEventArgs>(Switchboard_ContactJoined);

                        e.Conversation.Invite(c);

                        needProcess = false;

                        return;
                    }
                }

                // When no contact matches, the address is only added to the contact list and this
                // alert's text is not sent.
                messenger.Nameserver.ContactService.AddNewContact(MsnAccountTo);
            }

            // Cleared on every path, so a later conversation is ignored until ProcessMessage runs
            // again.
            needProcess = false;
            
        }

        void Switchboard_ContactJoined(object sender, ContactEventArgs e)
        {
            // This uses currentMessage at join time, so a later ProcessMessage call may already
            // have replaced it.
            TextMessage message = new TextMessage(currentMessage);
            (sender as Conversation).SendTextMessage(message);
        }

        #endregion

        /// <summary>
        /// The invitation and the send continue in messenger_ConversationCreated and
        /// Switchboard_ContactJoined.
        /// </summary>
        private void MessengerSendMessage()
        {
            messenger.CreateConversation();
        }

        public override bool ShowEditDialogBox()
        {
            MsnMessageProcessorForm dialog = new MsnMessageProcessorForm(this);
            // Returns true only when the dialog closes with OK.
            if (dialog.ShowDialog() == DialogResult.OK)
                return true;
            return false;
        }

        public override string GetProcessorKindName()
        {
            return "Msn sender";
        }

        public override MessageProcessors GetMessageProcessorKind()
        {
            return MessageProcessors.MsnSender;
        }

        public override int GetMessageProcessorKindId()
        {
            return (int)MessageProcessors.MsnSender;
        }

        public override void SaveToFile(XmlTextWriter xmlOut)
        {
            // Opens the element that base.SaveToFile adds Kind, HookMessages and Name to, so the
            // base call must come before WriteEndElement.
            xmlOut.WriteStartElement("MessageProcessor");

            xmlOut.WriteAttributeString("AliveMessage", AliveMessage);
            xmlOut.WriteAttributeString("DeadMessage", DeadMessage);
            xmlOut.WriteAttributeString("MsnAccountTo", MsnAccountTo);

            base.SaveToFile(xmlOut);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// The reader must be positioned on the MessageProcessor element, because the attributes
        /// are read from its current node.
        /// </summary>
        public override void LoadFromFile(XmlTextReader xmlIn)
        {
            try
            {
                // A missing attribute gives null, which replaces the default text set by the
                // constructor.
                AliveMessage = xmlIn.GetAttribute("AliveMessage");
                DeadMessage = xmlIn.GetAttribute("DeadMessage");
                MsnAccountTo = xmlIn.GetAttribute("MsnAccountTo");

                base.LoadFromFile(xmlIn);
            }
            catch (Exception)
            {
            }            
        }
    }
}
