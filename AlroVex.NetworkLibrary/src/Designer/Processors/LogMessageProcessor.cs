using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace AlroVex.NetworkLibrary.Designer.Processors
{
    using Common;         

    /// <summary>
    /// Specific message processor which writes Windows log file
    /// </summary>
    public class LogMessageProcessor : MessageProcessor
    {
        #region Private members

        // The EventLog object
        private EventLog eventLog = new EventLog();
        #endregion

        #region MessageProcessor implementation

        /// <summary>
        /// Constructs the object of the logging message processor
        /// </summary>
        public LogMessageProcessor()
        {
            AliveMessage = "The host %COMPUTERNAME% has got alive";
            DeadMessage = "The host %COMPUTERNAME% has got down";
        }

        /// <summary>
        /// The agreed message to be sent on changing
        /// the network state to Alive
        /// </summary>
        public string AliveMessage { get; set; }

        /// <summary>
        /// The agreed message to be sent on changing
        /// the network state to Dead
        /// </summary>
        public string DeadMessage { get; set; }


        /// <summary>
        /// The core message processor implementation method
        /// </summary>
        public override bool ProcessMessage(MessageKind messageKind)
        {
            // Asserts write access to the local machine's event logs ("."), so callers further up
            // the stack need not hold it.
            EventLogPermission evp = new EventLogPermission(
                EventLogPermissionAccess.Write, ".");
            evp.Assert();
            EventLog evl = new EventLog("SelsaViaCarefulObserver");
            // Writing under a source that is not yet registered makes EventLog register it first,
            // which needs administrative rights.
            evl.Source = "SelsaVia Network Messages";
            // Prepare the message
            string sMsg; EventLogEntryType entryType;
            if (messageKind == MessageKind.Alive) {
                sMsg = AliveMessage;
                // Alive states are logged as SuccessAudit and Dead states as Error.
                entryType = EventLogEntryType.SuccessAudit;
            }
            else {
                sMsg = DeadMessage;
                entryType = EventLogEntryType.Error;
            }
            // Only the computer name and address placeholders are replaced here, and other
            // template text stays as written. A null message, as after loading a file without the
            // attribute, throws here.
            sMsg = sMsg.Replace(COMPUTER_NAME, NetworkItem.Name);
            sMsg = sMsg.Replace(COMPUTER_ADDRESS, NetworkItem.GetAddress());
            // Write the log entry
            evl.WriteEntry(sMsg, entryType);
            // Always true. Event log failures are not caught and reach the caller as exceptions.
            return true;
        }

        public override bool ShowEditDialogBox()
        {
            // Show the message processor configuration form
            LogMessageProcessorForm f =
                new LogMessageProcessorForm(this);
            if (f.ShowDialog() == DialogResult.OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the string which describes the type of message processor
        /// </summary>
        public override string GetProcessorKindName()
        {
            return "Windows log writer";
        }

        /// <summary>
        /// Returns the message processor type
        /// </summary>
        public override MessageProcessors GetMessageProcessorKind()
        {
            return MessageProcessors.WindowsLogWriter;
        }

        public override int GetMessageProcessorKindId()
        {
            return (int)MessageProcessors.WindowsLogWriter;
        }

        public override void SaveToFile(System.Xml.XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("MessageProcessor");

            // Names must match those read in LoadFromFile. Own attributes precede the base call,
            // since attributes must come before element content.
            xmlOut.WriteAttributeString("AliveMessage", AliveMessage);
            xmlOut.WriteAttributeString("DeadMessage", DeadMessage);

            base.SaveToFile(xmlOut);

            xmlOut.WriteEndElement();
        }

        public override void LoadFromFile(System.Xml.XmlTextReader xmlIn)
        {
            // Any exception ends loading silently, and a missing attribute leaves its message
            // null.
            try
            {
                AliveMessage = xmlIn.GetAttribute("AliveMessage");
                DeadMessage = xmlIn.GetAttribute("DeadMessage");

                base.LoadFromFile(xmlIn);
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
