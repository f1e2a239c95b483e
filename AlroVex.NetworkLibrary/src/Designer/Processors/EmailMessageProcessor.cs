using System;
using System.Xml;
using System.Windows.Forms;
using System.Net.Mail;

namespace AlroVex.NetworkLibrary.Designer.Processors
{
    using Common;

    /// <summary>
    /// Specific EmailMessageProcessor Message Processor which sends e-mail messages
    /// </summary>
    class EmailMessageProcessor : MessageProcessor
    {
        public EmailMessageProcessor()
        {
            AliveMessage = "The host %COMPUTERNAME% has got alive at %DOWN_TIME%";
            DeadMessage = "The host %COMPUTERNAME% has got down at %DOWN_TIME%";
            FromEmail = "CarefulObserver@sender.example";
            ToEmail = "";
            AliveMessageSubject = "SelsaVia Careful Observer informs you about Network Message";
            DeadMessageSubject = "SelsaVia Careful Observer informs you about Network Message";
        }

        /// <summary>
        /// The subject of e-mail message to be sent on changing the network state to Alive
        /// </summary>
        public string AliveMessageSubject { get; set; }

        /// <summary>
        /// The subject of e-mail message to be sent on changing the network state to Dead
        /// </summary>
        public string DeadMessageSubject { get; set; }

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
        /// The e-mail address which will be specified as the sender
        /// </summary>
        public string FromEmail { get; set; }

        /// <summary>
        /// The e-mail address to which the server will send
        /// </summary>
        public string ToEmail { get; set; }

        /// <summary>
        /// The core message processor implementation method
        /// </summary>
        public override bool ProcessMessage(MessageKind messageKind)
        {
            string sMsg, sMsgSubj;
            // Prepare the message
            if (messageKind == MessageKind.Alive) {
                // The subject goes through the same template expansion as the body, so
                // placeholders work in both.
                sMsg = ProcessTemplateString(AliveMessage);
                sMsgSubj = ProcessTemplateString(AliveMessageSubject);
            } else {
                sMsg = ProcessTemplateString(DeadMessage);
                sMsgSubj = ProcessTemplateString(DeadMessageSubject);
            }
            // Send the message
            try
            {
                // Build the message
                MailMessage mail = new MailMessage();
                mail.From = new MailAddress(FromEmail);
                // To.Add accepts a comma-separated list, so ToEmail may name several recipients.
                // With ToEmail left at its empty default this throws, and the method returns false
                // without sending.
                mail.To.Add(ToEmail);
                mail.Subject = sMsgSubj;
                mail.Body = sMsg;
                // Send the message
                SmtpClient client = new SmtpClient();
                // Server settings are read on every send, so changes to
                // MonitoringProperties.SmtpServer apply to the next message without rebuilding
                // this processor.
                client.Host = MonitoringProperties.SmtpServer.SmtpHost;
                client.Port = MonitoringProperties.SmtpServer.SmtpPort;
                client.Credentials = new System.Net.NetworkCredential(
                    MonitoringProperties.SmtpServer.SmtpUsername, 
                    MonitoringProperties.SmtpServer.SmtpPassword);
                client.Send(mail);
            }
            // Error handling
            catch (SmtpException eSMTP)
            {
                System.Windows.Forms.MessageBox.Show(eSMTP.Message);
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            // If processing is successful
            return true;
        }

        public override bool ShowEditDialogBox()
        {
            // Show the message processor configuration form
            EmailMessageProcessorForm f =
                new EmailMessageProcessorForm(this);
            // True only when the dialog is closed with OK.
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
            return "EMail sender";
        }

        /// <summary>
        /// Returns the message processor type
        /// </summary>
        public override MessageProcessors GetMessageProcessorKind()
        {
            return MessageProcessors.EmailSender;
        }

        public override int GetMessageProcessorKindId()
        {
            return (int)MessageProcessors.EmailSender;
        }

        public override void SaveToFile(System.Xml.XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("MessageProcessor");

            // Own attributes are written before the base call because XmlWriter accepts attributes
            // only before an element's content. Names must match those read in LoadFromFile.
            xmlOut.WriteAttributeString("AliveMessage", AliveMessage);
            xmlOut.WriteAttributeString("DeadMessage", DeadMessage);
            xmlOut.WriteAttributeString("AliveMessageSubject", AliveMessageSubject);
            xmlOut.WriteAttributeString("DeadMessageSubject", DeadMessageSubject);
            xmlOut.WriteAttributeString("FromEmail", FromEmail);
            xmlOut.WriteAttributeString("ToEmail", ToEmail);

            base.SaveToFile(xmlOut);

            xmlOut.WriteEndElement();
        }

        public override void LoadFromFile(System.Xml.XmlTextReader xmlIn)
        {
            // Any exception ends loading silently. Properties set before it keep their new values.
            try
            {
                // GetAttribute yields null for a missing attribute, which replaces the constructor
                // default with null.
                AliveMessage = xmlIn.GetAttribute("AliveMessage");
                DeadMessage = xmlIn.GetAttribute("DeadMessage");
                AliveMessageSubject = xmlIn.GetAttribute("AliveMessageSubject");
                DeadMessageSubject = xmlIn.GetAttribute("DeadMessageSubject");
                FromEmail = xmlIn.GetAttribute("FromEmail");
                ToEmail = xmlIn.GetAttribute("ToEmail");

                base.LoadFromFile(xmlIn);
            }
            catch (Exception)
            {
            }
        }
    }
}
