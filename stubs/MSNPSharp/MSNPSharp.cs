// Stand-in for the MSNPSharp library, the client of a messenger sign-in service that is gone. It
// has only the members MsnMessageProcessor uses and runs their path on this machine: Connect signs
// in any account and raises ConnectionEstablished and SignedIn, CreateConversation raises
// ConversationCreated, Invite raises ContactJoined, AddNewContact adds to the contact list, and
// SendTextMessage appends a line "sender -> recipient: text" to the file that the environment
// variable MSNPSHARP_STANDIN_MESSAGES names.
using System;
using System.Collections.Generic;
using System.IO;
using MSNPSharp.Core;

namespace MSNPSharp.Core
{
    public class SocketMessageProcessor
    {
        public event EventHandler<EventArgs> ConnectionEstablished;

        internal void OnConnectionEstablished()
        {
            if (ConnectionEstablished != null)
                ConnectionEstablished(this, EventArgs.Empty);
        }
    }
}

namespace MSNPSharp
{
    public enum PresenceStatus { Offline, Online }

    public class Credentials
    {
        public Credentials(string account, string password)
        {
            Account = account;
            Password = password;
        }

        public string Account { get; private set; }
        public string Password { get; private set; }
    }

    public class Contact
    {
        public Contact(string mail)
        {
            Mail = mail;
        }

        public string Mail { get; private set; }
        public PresenceStatus Status { get; set; }
    }

    public class ContactList
    {
        internal readonly List<Contact> Contacts = new List<Contact>();

        public IEnumerable<Contact> All { get { return Contacts; } }
    }

    public class ContactService
    {
        private readonly ContactList list;

        internal ContactService(ContactList list)
        {
            this.list = list;
        }

        public void AddNewContact(string account)
        {
            list.Contacts.Add(new Contact(account));
        }
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public class SignedOffEventArgs : EventArgs
    {
    }

    public class ContactEventArgs : EventArgs
    {
        public ContactEventArgs(Contact contact)
        {
            Contact = contact;
        }

        public Contact Contact { get; private set; }
    }

    public class ConversationCreatedEventArgs : EventArgs
    {
        public ConversationCreatedEventArgs(Conversation conversation, object initiator)
        {
            Conversation = conversation;
            Initiator = initiator;
        }

        public Conversation Conversation { get; private set; }
        public object Initiator { get; private set; }
    }

    public class TextMessage
    {
        public TextMessage(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public class Nameserver
    {
        internal Nameserver(ContactList list)
        {
            ContactService = new ContactService(list);
        }

        public event EventHandler<EventArgs> SignedIn;
        public event EventHandler<SignedOffEventArgs> SignedOff;
        // Raised by a service that refuses the credentials; this stand-in refuses none.
        public event EventHandler<ExceptionEventArgs> AuthenticationError;

        public bool AutoSynchronize { get; set; }
        public ContactService ContactService { get; private set; }

        internal void OnSignedIn()
        {
            if (SignedIn != null)
                SignedIn(this, EventArgs.Empty);
        }

        internal void OnSignedOff()
        {
            if (SignedOff != null)
                SignedOff(this, new SignedOffEventArgs());
        }
    }

    public class Conversation
    {
        private readonly Messenger messenger;
        private readonly List<Contact> joined = new List<Contact>();

        internal Conversation(Messenger messenger)
        {
            this.messenger = messenger;
        }

        public event EventHandler<ContactEventArgs> ContactJoined;

        public void Invite(Contact contact)
        {
            joined.Add(contact);
            if (ContactJoined != null)
                ContactJoined(this, new ContactEventArgs(contact));
        }

        public void SendTextMessage(TextMessage message)
        {
            string file = Environment.GetEnvironmentVariable("MSNPSHARP_STANDIN_MESSAGES");
            if (string.IsNullOrEmpty(file))
                return;
            lock (messenger)
                foreach (Contact contact in joined)
                    File.AppendAllText(file, messenger.Credentials.Account + " -> " + contact.Mail + ": " + message.Text + Environment.NewLine);
        }
    }

    public class Messenger
    {
        private readonly SocketMessageProcessor nameserverProcessor = new SocketMessageProcessor();

        public Messenger()
        {
            ContactList = new ContactList();
            Nameserver = new Nameserver(ContactList);
        }

        public event EventHandler<ConversationCreatedEventArgs> ConversationCreated;

        public bool Connected { get; private set; }
        public Credentials Credentials { get; set; }
        public Contact Owner { get; private set; }
        public ContactList ContactList { get; private set; }
        public Nameserver Nameserver { get; private set; }
        public SocketMessageProcessor NameserverProcessor { get { return nameserverProcessor; } }

        /// <summary>
        /// This stub raises both events synchronously before Connect returns, while MSNPSharp signs
        /// in over the network and raises them later.
        /// </summary>
        public void Connect()
        {
            Connected = true;
            Owner = new Contact(Credentials.Account);
            nameserverProcessor.OnConnectionEstablished();
            Nameserver.OnSignedIn();
        }

        public void Disconnect()
        {
            Connected = false;
            Nameserver.OnSignedOff();
        }

        public Conversation CreateConversation()
        {
            Conversation conversation = new Conversation(this);
            if (ConversationCreated != null)
                ConversationCreated(this, new ConversationCreatedEventArgs(conversation, this));
            return conversation;
        }
    }
}
