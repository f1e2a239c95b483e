/*
 * Runs SqlStress against a local server process started by the SqlServerStandIn fixture, which
 * xUnit creates once for the class and disposes after its last test. Each test builds a SqlStress
 * with a query and counts of threads and iterations, starts it, and waits in RunToEnd until
 * TotalCount settles before checking reports and statistics. Failures in the workers appear as
 * message boxes, which WhenShown handles.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using AlroVex.DBTools;
using Mono.Data.Sqlite;
using Xunit;
using static AlroVex.Tests.Helpers;

namespace AlroVex.Tests
{
    /// <summary>
    /// The SQL Server stand-in over a database with a small and a large table.
    /// </summary>
    public class SqlServerStandIn : IDisposable
    {
        /// <summary>
        /// The port is chosen once per fixture and reaches both the server's command line and
        /// ConnectionString.
        /// </summary>
        public readonly int Port = Helpers.ClosedPort();
        readonly Process server;
        readonly string database = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N") + ".db");

        public SqlServerStandIn()
        {
            // The SQLite file is filled before the server starts. The recursive query puts 20,000
            // rows into large, and small copies the first ten names, so queries on the two tables
            // read very different amounts of data.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + database))
            {
                connection.Open();
                new SqliteCommand("CREATE TABLE small(id INTEGER PRIMARY KEY, name TEXT);" +
                    "CREATE TABLE large(id INTEGER PRIMARY KEY, name TEXT);" +
                    "WITH RECURSIVE n(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM n WHERE x < 20000) " +
                    "INSERT INTO large(name) SELECT 'customer number ' || x FROM n;" +
                    "INSERT INTO small(name) SELECT name FROM large WHERE id <= 10;", connection).ExecuteNonQuery();
            }
            // The server executable runs under mono from the test output folder, with the port and
            // the database path as arguments; the paths are quoted in case they contain spaces.
            server = Process.Start(new ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStandIn.exe") + "\" " + Port + " \"" + database + "\"")
                { UseShellExecute = false });
            // Waits until a TCP connect succeeds, so no test meets a refused connection while the
            // server is still starting.
            Helpers.WaitFor(() => { try { new TcpClient("127.0.0.1", Port).Close(); return true; } catch (SocketException) { return false; } });
        }

        /// <summary>
        /// The "Data Source=host,port" form gives the TCP port after the comma.
        /// </summary>
        public string ConnectionString { get { return "Data Source=127.0.0.1," + Port + ";User ID=sa;Password=any;"; } }

        public void Dispose()
        {
            // The process is killed first, so the database file is no longer held open when it is
            // deleted.
            server.Kill();
            File.Delete(database);
        }
    }

    public class SqlStressTests : IClassFixture<SqlServerStandIn>
    {
        readonly SqlServerStandIn standIn;

        public SqlStressTests(SqlServerStandIn standIn)
        {
            this.standIn = standIn;
        }

        SqlStress Stress(string query, int threads, int iterations)
        {
            return new SqlStress { ConnectionString = standIn.ConnectionString, SqlQuery = query, Threads = threads, Iterations = iterations };
        }

        /// <summary>
        /// Waits as a caller does: until TotalCount has reached Threads * Iterations and stays put.
        /// </summary>
        static void RunToEnd(SqlStress stress)
        {
            stress.StartTest(null);
            // The first wait allows up to 60 seconds. The count must then hold for half a second,
            // so messages still arriving from workers are counted before reports are read.
            Helpers.WaitFor(() => stress.TotalCount >= stress.Threads * stress.Iterations, 60000);
            int last;
            do
            {
                last = stress.TotalCount;
                Thread.Sleep(500);
            } while (stress.TotalCount != last);
        }

        [Fact]
        public void TestConnectionTellsWhetherTheServerAnswers()
        {
            Assert.True(Stress("SELECT 1", 1, 1).TestConnection());
            SqlStress closed = Stress("SELECT 1", 1, 1);
            // Connect Timeout=2 keeps the failing attempt short.
            closed.ConnectionString = "Data Source=127.0.0.1," + Helpers.ClosedPort() + ";User ID=sa;Password=any;Connect Timeout=2";
            Assert.False(closed.TestConnection());
        }

        [Fact]
        public void ReportsFollowTheDataThatTheQueryReads()
        {
            SqlStress small = Stress("SELECT * FROM small", 2, 3);
            // LIKE '%9%' makes the query read all 20,000 rows against ten in small, so even the
            // lightest large query should read more than the heaviest small one.
            SqlStress large = Stress("SELECT * FROM large WHERE name LIKE '%9%'", 2, 3);
            RunToEnd(small);
            RunToEnd(large);

            QueryInfo smallMax = small.GetReport(SqlStress.ReportKind.Maximum);
            QueryInfo largeMin = large.GetReport(SqlStress.ReportKind.Minimum);
            QueryInfo largeAverage = large.GetReport(SqlStress.ReportKind.Average);
            Assert.Equal(1, smallMax.ScanCount);
            Assert.Equal(1, largeMin.ScanCount);
            Assert.True(largeMin.LogicalReads > smallMax.LogicalReads, largeMin.LogicalReads + " <= " + smallMax.LogicalReads);
            Assert.True(largeAverage.ElapsedTime >= largeMin.ElapsedTime && largeAverage.ElapsedTime > 0);
            // Time samples are kept in QueryStatistic alongside the Reads samples.
            Assert.Contains(large.QueryStatistic, info => info != null && info.Kind == QueryInfo.InfoType.Time);
        }

        [Fact]
        public void EveryStatisticsMessageOfConcurrentWorkersIsKept()
        {
            SqlStress stress = Stress("SELECT * FROM small", 8, 40);
            RunToEnd(stress);

            // The stand-in sends one IO and one TIME message for each query.
            Assert.Equal(2 * 8 * 40, stress.TotalCount);
            // With eight workers adding at once, each of the 640 messages must be both counted and
            // stored.
            Assert.Equal(2 * 8 * 40, stress.QueryStatistic.Count(info => info != null));
        }

        [Fact]
        public void AFailingQueryIsShownAndEndsTheRun()
        {
            // SELEC is a syntax error. Each of the two threads is expected to show one box quoting
            // the query, and both boxes are acknowledged with OK.
            SqlStress stress = Stress("SELEC * FROM small", 2, 3);
            string[] texts = new string[2];
            WhenShown(box => { texts[0] = MessageText(box); Click(box, "OK"); },
                box => { texts[1] = MessageText(box); Click(box, "OK"); });
            RunToEnd(stress);

            Assert.All(texts, text => Assert.Contains("SELEC", text));
            // TotalCount is expected to settle at exactly 6, the threads times the iterations,
            // rather than the two per query of a successful run.
            Assert.Equal(2 * 3, stress.TotalCount);
        }

        [Fact]
        public void CancelEndsARunningTest()
        {
            // Counting 200,000 recursive rows keeps each query busy, so Cancel arrives with most
            // of the 2,000 queries still pending.
            SqlStress stress = Stress("WITH RECURSIVE n(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM n WHERE x < 200000) SELECT count(*) FROM n", 2, 1000);
            stress.StartTest(null);
            Helpers.WaitFor(() => stress.TotalCount > 0, 30000);
            stress.Cancel();

            // The count read after Cancel must stay fixed for the next 1.5 seconds and remain
            // below the 2,000 a full run would reach.
            int afterCancel = stress.TotalCount;
            Thread.Sleep(1500);
            Assert.Equal(afterCancel, stress.TotalCount);
            Assert.True(afterCancel < stress.Threads * stress.Iterations);
        }
    }
}
