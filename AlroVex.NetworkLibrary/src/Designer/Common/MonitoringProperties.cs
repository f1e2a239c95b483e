/*
 * Holds process-wide SMTP and MSN settings in two static objects, which a static constructor fills
 * from the current user's registry before the class is first used. ApplyProgramProperties turns
 * the current SMTP settings into a ready SmtpClient. SaveToRegistry writes both objects back under
 * the same Smtp key that LoadFromRegistry reads.
 */
using System.Net.Mail;
using Microsoft.Win32;

namespace AlroVex.NetworkLibrary.Designer.Common
{
    public class MonitoringProperties
    {
        static private SMTPServerProperties smtpServer;
        static private MsnProperties msnServer;

        /// <summary>
        /// Both objects must exist before LoadFromRegistry runs, because it assigns their
        /// properties directly.
        /// </summary>
        static MonitoringProperties()
        {
            smtpServer = new SMTPServerProperties();
            msnServer = new MsnProperties();
            LoadFromRegistry();
        }

        /// <summary>
        /// Replacing either object changes what SaveToRegistry and ApplyProgramProperties use next;
        /// the registry is untouched until SaveToRegistry is called.
        /// </summary>
        static public SMTPServerProperties SmtpServer
        {
            get { return smtpServer; }
            set { smtpServer = value; }
        }

        static public MsnProperties MsnServer
        {
            get { return msnServer; }
            set { msnServer = value; }
        }

        static public SmtpClient ApplyProgramProperties()
        {
            SmtpClient mail = new SmtpClient();
            mail.Host = smtpServer.SmtpHost;
            mail.Port = smtpServer.SmtpPort;
            mail.DeliveryMethod = SmtpDeliveryMethod.Network;
            // Stored credentials are attached only when the host is non-empty; with an empty host
            // the client uses default credentials. The load default for the host is non-empty
            // placeholder text, so this branch is taken unless an empty host was saved.
            if (smtpServer.SmtpHost != "")
            {
                mail.UseDefaultCredentials = false;
                mail.Credentials = new System.Net.NetworkCredential(smtpServer.SmtpUsername, smtpServer.SmtpPassword);
            }
            else
                mail.UseDefaultCredentials = true;
            return mail;
        }

        static public void LoadFromRegistry()
        {
            // CreateSubKey opens each level or creates it if it is missing, so loading on a fresh
            // profile succeeds and yields the defaults below.
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software")
                                                    .CreateSubKey("SelsaVia Software Labs")
                                                    .CreateSubKey("CarefulObserver")
                                                    .CreateSubKey("Smtp");
            smtpServer.SmtpHost = (string)key.GetValue("SmtpHost", "Your SMTP Server Address");
            // The int cast needs a DWORD value, which is what SaveToRegistry writes when it passes
            // the port as an int.
            smtpServer.SmtpPort = (int)key.GetValue("SmtpPort", 25);
            smtpServer.SmtpUsername = (string)key.GetValue("SmtpUsername", "");
            smtpServer.SmtpPassword = (string)key.GetValue("SmtpPassword", "");
            msnServer.AccountName = (string)key.GetValue("MsnAccount", "Your MSN account");
            msnServer.Password = (string)key.GetValue("MsnPassword", "");
        }
        static public void SaveToRegistry()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software")
                                        .CreateSubKey("SelsaVia Software Labs")
                                        .CreateSubKey("CarefulObserver")
                                        .CreateSubKey("Smtp");
            key.SetValue("SmtpHost", smtpServer.SmtpHost);
            key.SetValue("SmtpPort", smtpServer.SmtpPort);
            key.SetValue("SmtpUsername", smtpServer.SmtpUsername);
            key.SetValue("SmtpPassword", smtpServer.SmtpPassword);
            key.SetValue("MsnAccount", msnServer.AccountName);
            key.SetValue("MsnPassword", msnServer.Password);

        }
    }

    public class MsnProperties
    {
        public string AccountName
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }
    }
}
