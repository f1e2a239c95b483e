using System.Net;

namespace AlroVex.WebLibrary.Classes
{
    /// <summary>
    /// Creates the web requests that the testers send.
    /// </summary>
    public class SelsaviaWebRequest
    {
        /// <summary>
        /// A request for the URL, of the kind its scheme takes (HttpWebRequest for http and https);
        /// a URL without a scheme, such as a host name, is requested over http://, and an empty
        /// one throws UriFormatException.
        /// </summary>
        public static WebRequest CreateSelsaViaRequest(string url)
        {
            return WebRequest.Create(url.Contains("://") ? url : "http://" + url);
        }
    }
}
