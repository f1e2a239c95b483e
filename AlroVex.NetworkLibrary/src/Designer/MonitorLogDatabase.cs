/*
 * Keeps a local SQL Server Compact log of tester results in the user's roaming application data
 * folder and reads it back as DataSets. The constructor copies a template database from the
 * application folder on first use, tries a format upgrade, and opens one connection that every
 * later method uses until CloseConnection. Writes and queries use parameterised commands, and
 * query readers are turned into a single DataTable by FillListFromDataReader.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using System.Data.OleDb;
using System.IO;

namespace AlroVex.NetworkLibrary.Designer
{
    public class MonitorLogDatabase
    {
        private SqlCeConnection connection = null;

        public MonitorLogDatabase()
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The template is copied only when no log exists yet, so existing entries are never
            // replaced by it.
            if (!File.Exists(appDataPath + "\\SelsaVia Software Labs\\MonitoringLog.sdf"))
            {
                // CreateDirectory does nothing when the folder already exists, and File.Copy needs
                // it to be present.
                Directory.CreateDirectory(appDataPath + "\\SelsaVia Software Labs");
                File.Copy(AppDomain.CurrentDomain.BaseDirectory + "\\MonitoringLog.sdf", appDataPath + "\\SelsaVia Software Labs\\MonitoringLog.sdf");
            }

            try
            {
                string connectionString = String.Format(
                "Data Source={0}\\SelsaVia Software Labs\\MonitoringLog.sdf;Persist Security Info=False;",
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

                // Upgrades the file format if needed
                try
                {
                    SqlCeEngine ce = new SqlCeEngine(connectionString);
                    // Any failure here is ignored so the open below is still attempted.
                    ce.Upgrade(connectionString);
                }
                catch (Exception) { }

                connection = new SqlCeConnection("Data Source=" +
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                    "\\SelsaVia Software Labs\\MonitoringLog.sdf;" + "Persist Security Info=False;");
                connection.Open();
            }
            catch (Exception ex)
            {
                // On failure the object is still created; the message only informs the user, and
                // the connection is left unopened, or null if its construction threw.
                MessageBox.Show("Can't connect to database. " +  ex.Message + "\n Check is you install correct version of SelsaVia Careful Observer. You have to use x64 version with 64 bit OS");
            }
        }

        public void RecordTesterState(NetworkTester tester)
        {
            // The timestamp comes from the database engine's GetDate(), not from the tester, so
            // every row carries the time of insertion.
            SqlCeCommand command = new SqlCeCommand("INSERT INTO logdata (ld_date, ld_code, ld_description, ld_hostname, ld_hostaddress, ld_testername) " +
                    "VALUES (GetDate(), @code, @desc, @hostname, @hostaddress, @testname)", connection);

            command.Parameters.Add("@code", tester.State);
            command.Parameters.Add("@desc", tester.StatusDesc);
            command.Parameters.Add("@hostname", tester.NetworkItem.Name);
            command.Parameters.Add("@hostaddress", tester.NetworkItem.GetAddress());
            command.Parameters.Add("@testname", tester.Name);

            command.ExecuteNonQuery();
        }

        public enum FilterKind { None, HostName, HostAddress, Status, TesterName };

        /// <summary>
        /// Both date bounds are inclusive, and at most one filter clause is added, chosen by
        /// filterIndex. The LIKE filters use filterValue as given, so the caller supplies any %
        /// wildcard: HostName with "srv%" matches "srv01", while "srv" matches only "srv". Status
        /// compares ld_code for equality.
        /// </summary>
        public DataSet SelectDimension(DateTime startDate, DateTime endDate, FilterKind filterIndex, string filterValue)
        {
            string filterValueString = "";
            if (filterIndex == FilterKind.HostName)
                filterValueString = "and ld_hostname like @filterValue ";
            if (filterIndex == FilterKind.HostAddress)
                filterValueString = "and ld_hostaddress like @filterValue ";
            if (filterIndex == FilterKind.Status)
                filterValueString = "and ld_code = @filterValue ";
            if (filterIndex == FilterKind.TesterName)
                filterValueString = "and ld_testername like @filterValue ";

            SqlCeCommand command = new SqlCeCommand("SELECT * FROM logdata WHERE ld_date >= @startDate AND ld_date <= @endDate " + 
                filterValueString + " ORDER BY ld_id", connection);

            command.Parameters.Add("@startDate", startDate);
            command.Parameters.Add("@endDate", endDate);
            // With FilterKind.None no clause refers to @filterValue, so the parameter is left out;
            // a null value becomes an empty string.
            if (filterValueString != "")
                command.Parameters.Add("@filterValue", filterValue ?? "");

            SqlCeDataReader reader = command.ExecuteReader();

            return FillListFromDataReader(reader);
        }

        public DataSet SelectLatest(int number)
        {
            // Sorting by ld_id descending returns the newest rows first.
            SqlCeCommand command = new SqlCeCommand("SELECT TOP @num * FROM logdata ORDER BY ld_id DESC", connection);

            command.Parameters.Add("@num", number);

            SqlCeDataReader reader = command.ExecuteReader();

            return FillListFromDataReader(reader);
        }

        public void CloseConnection()
        {
            connection.Close();
        }

        private DataSet FillListFromDataReader(SqlCeDataReader reader)
        {
            DataSet output = new DataSet();
            DataTable outputTable = new DataTable();

            // A null schema means the reader returned no result columns, and the caller then gets
            // a DataSet with no tables at all.
            DataTable schemaTable = reader.GetSchemaTable();
            if (schemaTable == null)
            {
                ///empty table
                return output;
            }

            for (int i = 0; i < schemaTable.Rows.Count; i++)
            {
                DataColumn column = new DataColumn();
                column.ColumnName = (string)schemaTable.Rows[i]["ColumnName"];
                column.DataType = (Type)schemaTable.Rows[i]["DataType"];
                // Only string columns get a length limit, and only when the provider reports a
                // positive size.
                if ((int)schemaTable.Rows[i]["ColumnSize"] > 0 && column.DataType == Type.GetType("System.String"))
                    column.MaxLength = (int)schemaTable.Rows[i]["ColumnSize"];


                outputTable.Columns.Add(column);
            }

            while (reader.Read())
            {
                DataRow dataRow = outputTable.NewRow();
                // Values are copied by ordinal, which relies on the columns above having been
                // added in the reader's order.
                for (int i = 0; i < reader.FieldCount; i++)
                    dataRow[i] = reader.GetValue(i);
                outputTable.Rows.Add(dataRow);
            }

            output.Tables.Add(outputTable);
            return output;

        }


    }
}
