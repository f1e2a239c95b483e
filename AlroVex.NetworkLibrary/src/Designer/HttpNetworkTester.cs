/*
 * Checks a web address by sending an HTTP HEAD request and marks the tester OK only on status 200;
 * any other status or a WebException is recorded as an error with its text. The address is saved
 * and loaded as an XML attribute, copied to and from the edit form, and must parse as an absolute
 * URI when the form is validated.
 */
using System;
using System.Net;
using System.Xml;
using AlroVex.WebLibrary.Classes;

namespace AlroVex.NetworkLibrary.Designer
{
    public class HttpNetworkTester : NetworkTester
    {
        public HttpNetworkTester(NetworkItem item) : base(item)
        {
            
        }

        public string Url { get; set; }


        public override void Execute()
        {
            base.Execute();

            try
            {
                // With no address set, the network item's name is used and written back into Url,
                // so later runs and saves keep it.
                if (Url == null || Url == "")
                    Url = networkItem.NetName;

                // Creating the request
                WebRequest request = SelsaviaWebRequest.CreateSelsaViaRequest(Url);

                request.Method = "HEAD";
                // Allows half the interval in milliseconds, treating Interval as seconds: an
                // Interval of 10 gives a timeout of 5000.
                request.Timeout = (this.Interval * 1000 / 2);


                HttpWebResponse response = (HttpWebResponse) request.GetResponse();
                // Error statuses such as 404 normally arrive as a WebException instead, so this
                // branch records statuses that do return a response, such as 204.
                if(response.StatusCode == HttpStatusCode.OK)
                    SetState(TesterState.OK, "OK");
                else
                    SetState(TesterState.Error, response.StatusCode.ToString() + " " + response.StatusDescription);


                response.Close();
            }
            catch (WebException ex)
            {
                // An error status still comes with a response, which holds its connection until closed.
                if (ex.Response != null)
                    ex.Response.Close();
                SetState(TesterState.Error, ex.Message);
            }
        }

        public override NetworkTesterKind GetNetworkTesterKind()
        {
            return NetworkTesterKind.Http;
        }



        protected override void SaveAdditionalData(XmlTextWriter xmlOut)
        {
            xmlOut.WriteAttributeString("Url", Url ?? "");
        }

        protected override void LoadAdditionalData(XmlTextReader xmlIn)
        {
            try
            {
                Url = xmlIn.GetAttribute("Url");
            }
            catch (Exception) { }
        }



        protected override void SetEditDialogData(NetworkTesterForm form)
        {
            base.SetEditDialogData(form);

            form.TesterUrl = Url;
        }

        protected override void GetEditDialogData(NetworkTesterForm form)
        {
            base.GetEditDialogData(form);
            Url = form.TesterUrl;

        }

        public override bool ValidateEditDialogData(NetworkTesterForm form, ref string error)
        {

            try
            {
                // The Uri constructor throws for null, empty or relative text, so "example.com"
                // without a scheme is rejected; the created object is discarded.
                new Uri(form.TesterUrl);
            }
            catch 
            {
                error = "URL is incorrect";
                return false;
            } 

            return true;

        }

        public override string GetKindName()
        {
            return "Http Tester";
        }

    }
}
