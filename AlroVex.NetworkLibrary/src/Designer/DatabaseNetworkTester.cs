/*
 * Checks that a database can be reached through OLE DB by opening and then closing a connection
 * built from a stored connection string, and reports the outcome through the base tester state.
 * The connection string is saved and loaded as an XML attribute and copied to and from the edit
 * form, and each override that has a base version calls it first.
 */
using System;
using System.Data.OleDb;
using System.Xml;

namespace AlroVex.NetworkLibrary.Designer
{
    public class DatabaseNetworkTester : NetworkTester
    {
        public DatabaseNetworkTester(NetworkItem item) 
            : base(item)
        {
            // Starts empty so the property is not null before a load or an edit.
            ConnectionString = "";
        }

        public string ConnectionString{ get; set; }

        public override void Execute()
        {
            base.Execute();

            OleDbConnection connection = new OleDbConnection(ConnectionString);
            try
            {
                connection.Open();
                // A successful open is the whole test.
                SetState(TesterState.OK, "OK");
                connection.Close();
            }
            catch (Exception ex)
            {
                // Any failure, including an empty or malformed connection string, is recorded as
                // an error with the exception text.
                SetState(TesterState.Error, ex.Message);
            }
        }

        public override NetworkTesterKind GetNetworkTesterKind()
        {
            return NetworkTesterKind.Database;
        }

        protected override void SaveAdditionalData(XmlTextWriter xmlOut)
        {
            xmlOut.WriteAttributeString("ConnectionString", ConnectionString);
        }

        protected override void LoadAdditionalData(XmlTextReader xmlIn)
        {
            try
            {
                // GetAttribute returns null when the element has no such attribute, so a saved
                // tester without one leaves the string null rather than empty.
                ConnectionString = xmlIn.GetAttribute("ConnectionString");
            }
            catch (Exception) { }
        }

        protected override void SetEditDialogData(NetworkTesterForm form)
        {
            base.SetEditDialogData(form);

            form.ConnectionString = ConnectionString;
        }

        protected override void GetEditDialogData(NetworkTesterForm form)
        {
            base.GetEditDialogData(form);

            ConnectionString = form.ConnectionString;
        }

        public override string GetKindName()
        {
            return "Database Tester";
        }
    }
}
