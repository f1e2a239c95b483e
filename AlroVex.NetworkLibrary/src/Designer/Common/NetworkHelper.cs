/*
 * Exposes one static SmtpClient, created at type initialization, that any caller can share.
 */
using System.Net.NetworkInformation;
using System.Net.Mail;

namespace AlroVex.NetworkLibrary.Designer.Common
{
	public class NetworkHelper
	{
		public NetworkHelper()
		{
		}

		public static SmtpClient DefaultSmtpClient = new SmtpClient();
	}
}
