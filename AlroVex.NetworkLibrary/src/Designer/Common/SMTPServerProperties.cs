/*
 * Holds the host, port, user name and password for an SMTP server as plain settable properties,
 * with no checks on their values.
 */
namespace AlroVex.NetworkLibrary.Designer.Common
{
    public class SMTPServerProperties
    {
        public string SmtpHost
        {
            get;
            set;
        }

        public int SmtpPort
        {
            get;
            set;
        }

        public string SmtpUsername
        {
            get;
            set;
        }

        public string SmtpPassword
        {
            get;
            set;
        }
    }
}
