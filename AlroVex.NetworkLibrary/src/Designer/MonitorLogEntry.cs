/*
 * Holds one timestamped status code and description; the host and tester fields stay null until a
 * caller assigns them, and StatusName turns the code into a label.
 */
using System;

[assembly:RustemSoft.Skater.Skater_NET_Obfuscator]
namespace AlroVex.NetworkLibrary.Designer
{
	public class MonitorLogEntry
	{
		public MonitorLogEntry(DateTime date, int statusCode, string statusDescription)
		{
			Date = date;
			StatusCode = statusCode;
			StatusDescription = statusDescription;
		}

		public DateTime Date;
		public int StatusCode;
		public string StatusDescription;

		public string HostName;
		public string HostAddress;
		public string TesterName;

		public string StatusName {
			get {
				// Any code other than the three NetworkTester constants yields "Unknown".
				switch (StatusCode)
				{
					case NetworkTester.STATUS_UNCHECKED: return "Not checked";
					case NetworkTester.STATUS_OK: return "OK";
					case NetworkTester.STATUS_ERROR: return "Error";
					default: return "Unknown";
				}
			}
		}
	}
}
