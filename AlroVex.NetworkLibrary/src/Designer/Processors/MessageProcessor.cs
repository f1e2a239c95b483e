/*
 * Defines the shared base for alert actions that run when a monitored host goes down or comes
 * back. Each subclass supplies its own action, edit dialog and kind id. The base reads and writes
 * the Kind, HookMessages and Name attributes on the XML element the subclass has opened.
 * CreateProcessorByID turns a stored kind id back into an empty processor that LoadFromFile then
 * fills. ProcessTemplateString fills the alert text from the NetworkItem the processor is attached
 * to.
 */
using System;
using System.Xml;
using AlroVex.NetworkLibrary.Designer.Common;

namespace AlroVex.NetworkLibrary.Designer.Processors
{
    public enum ProcessMessages
    {
        None,
        HostDisappear,
        HostAppear,
        All
    } 

	public abstract class MessageProcessor
	{
        protected const string COMPUTER_ADDRESS = "%COMPUTERADDRESS%";
        protected const string COMPUTER_NAME = "%COMPUTERNAME%";
        protected const string DOWN_TIME = "%DOWN_TIME%";
        public ProcessMessages HookMessages { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Must be set before ProcessTemplateString runs, because that method reads its Name and
        /// GetAddress.
        /// </summary>
        public NetworkItem NetworkItem { get; set; }
        public abstract bool ProcessMessage(MessageKind messageKind);
        public abstract bool ShowEditDialogBox();
        public abstract string GetProcessorKindName();
        public abstract MessageProcessors GetMessageProcessorKind();
        public abstract int GetMessageProcessorKindId();

		public MessageProcessor()
		{
            // New processors start hooked to every message kind until LoadFromFile or a caller
            // changes it.
            HookMessages = ProcessMessages.All;
		}

        public virtual void SaveToFile(XmlTextWriter xmlOut)
        {
            xmlOut.WriteAttributeString("Kind", GetMessageProcessorKindId().ToString());
            // Stored as the enum's integer, so All is written as "3" and HostAppear as "2".
            xmlOut.WriteAttributeString("HookMessages", ((int)HookMessages).ToString());
            xmlOut.WriteAttributeString("Name", Name);            
        }

        public virtual void LoadFromFile(XmlTextReader xmlIn)
        {
            // Any exception is swallowed, so properties set before the failure keep their new
            // values and the rest keep their old ones.
            try
            {
                // 0 is passed as the fallback, which casts to None.
                HookMessages = (ProcessMessages) CommonHelper.StrToIntDef(xmlIn.GetAttribute("HookMessages"), 0);
                Name = xmlIn.GetAttribute("Name");
            }
            catch (Exception)
            {
            }            
        }

        public static string[] MessageProcessorsNames =
				{
				"Play a sound when the message occurs",
				"Write the message text to the windows log",
				"Send email to the administrator",
                "MSN Messenger Account"
				};			

        //  Factory
        public static MessageProcessor CreateProcessorByID(int id)
        {
            // Unknown ids return null, so callers must check the result before loading into it.
            switch (id)
            {
                case (int)MessageProcessors.SoundProcessor : return new SoundMessageProcessor();
                case (int)MessageProcessors.WindowsLogWriter : return new LogMessageProcessor();
                case (int)MessageProcessors.EmailSender : return new EmailMessageProcessor();
                case (int)MessageProcessors.MsnSender: return new MsnMessageProcessor();
                default: return null;
            }
        }

        public string ProcessTemplateString(string str)
        {
            // For a host named "srv1", "The host %COMPUTERNAME% has got down at %DOWN_TIME%"
            // becomes "The host srv1 has got down at " followed by the current long date and long
            // time.
            str = str.Replace(COMPUTER_NAME, NetworkItem.Name);
            str = str.Replace(COMPUTER_ADDRESS, NetworkItem.GetAddress());
            str = str.Replace(DOWN_TIME, DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
            return str;
        }       
	}
}
