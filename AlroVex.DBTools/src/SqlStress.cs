/*
 * Runs one SQL query from many threads at once and gathers the server's statistics for it.
 * StartTest builds one worker per thread, each with its own connection, and every worker runs the
 * query a set number of times. Before that, each worker turns on IO and time statistics for its
 * session and routes the server's info messages to ProcessInfoMessages. That handler parses scan
 * count, logical reads, CPU time and elapsed time into the shared QueryStatistic list, under a
 * lock on that list. GetReport then folds the list into minimum, maximum or average figures.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ComponentModel;

namespace AlroVex.DBTools
{
	public class SqlStress
	{
		/// <summary>
		/// Filled side by side with stressThreadList, one Thread and one SqlStressThread per
		/// worker; Cancel walks both lists.
		/// </summary>
		private List<Thread> threadList = new List<Thread>();
		private List<SqlStressThread> stressThreadList = new List<SqlStressThread>();
		private BackgroundWorker backgroundWorker;
		/// <summary>
		/// Group 1 is the scan count, group 2 the literal ", logical reads " text and group 3 the
		/// logical reads, which is why the parser reads group 3.
		/// </summary>
		private Regex readsRegex = new Regex(@"(?:Table \'\w{1,}\'. Scan count )(\d{1,})(, logical reads )(\d{1,})", RegexOptions.Compiled);
		private Regex queryTime = new Regex(@"(?:SQL Server Execution Times:)(?:\s{1,}CPU time = )(\d{1,})(?: ms,\s{1,}elapsed time = )(\d{1,})", RegexOptions.Compiled);
		private string connectionString;
		private string sqlQuery;
		/// <summary>
		/// GetAverageReport uses threads times iterations, 400 with these defaults, as its fallback
		/// divisor.
		/// </summary>
		private int threads = 20;
		private int iterations = 20;
		private List<QueryInfo> queryStatistic = new List<QueryInfo>();
		private int totalcount;

		public SqlStress()
		{
		}

		public string ConnectionString
		{
			get
			{
				return connectionString;
			}
			set
			{
				connectionString = value;
			}
		}

		public string SqlQuery
		{
			get
			{
				return sqlQuery;
			}
			set
			{
				sqlQuery = value;
			}
		}

		public int Threads
		{
			get
			{
				return threads;
			}
			set
			{
				threads = value;
			}
		}

		public int Iterations
		{
			get
			{
				return iterations;
			}
			set
			{
				iterations = value;
			}
		}

		public List<QueryInfo> QueryStatistic
		{
			get { return queryStatistic; }
		}

		public int TotalCount
		{
			get { return totalcount; }
			set { totalcount = value; }
		}

		/// <summary>
		/// Flags every worker first so each stops at its next iteration check, waits a second for
		/// that, then aborts the threads.
		/// </summary>
		public void Cancel()
		{
			foreach (var thread in stressThreadList)
			{
				if (thread != null)
					thread.Canceled = true;
			}
			Thread.Sleep(1000);
			foreach (var thread in threadList)
			{
				if (thread != null)
					thread.Abort();
			}
		}

		public void StartTest(BackgroundWorker backgroundWorker)
		{
			// Statistics and count are reset before any thread starts, so workers never add to a
			// previous run's results.
			queryStatistic.Clear();
			this.backgroundWorker = backgroundWorker;
			totalcount = 0;
			InitThreadList();
			foreach (var thread in threadList)
				thread.Start();
		}

		/// <summary>
		/// Each worker gets its own SqlConnection and SqlCommand, so their sessions, statistics
		/// settings and message handlers stay apart; threads are created here but started by
		/// StartTest.
		/// </summary>
		private void InitThreadList()
		{
			threadList.Clear();
			for (int i = 0; i < threads; i++)
			{
				SqlConnection conn = new SqlConnection(connectionString);

				SqlCommand command = new SqlCommand();
				command.Connection = conn;
				command.CommandText = sqlQuery;

				SqlStressThread stressThread = new SqlStressThread(command, iterations, this);

				Thread thread = new Thread(stressThread.Test);
				thread.Priority = ThreadPriority.BelowNormal;
				thread.IsBackground = true;

				stressThreadList.Add(stressThread);
				threadList.Add(thread);
			}
		}

		/// <summary>
		/// Any exception while opening the connection, including a bad connection string, yields
		/// false.
		/// </summary>
		public bool TestConnection()
		{
			try
			{
				SqlConnection conn = new SqlConnection(connectionString);
				conn.Open();
				conn.Close();
			}
			catch
			{
				return false;
			}
			return true;
		}

		public void ProcessInfoMessages(object sender, SqlInfoMessageEventArgs args)
		{
			// Counts every info message event, not every parsed sample, so one query can raise it
			// more than once. Workers raise it on their own threads, so the count and the list
			// change under one lock.
			lock (queryStatistic)
				totalcount++;
			foreach (SqlError error in args.Errors)
			{
				// A message with zero or several reads matches falls through to the time pattern;
				// e.g. "Table 'T'. Scan count 1, logical reads 7" gives ScanCount 1 and
				// LogicalReads 7.
				MatchCollection matches = readsRegex.Matches(error.Message);
				if (matches.Count == 1)
				{
					QueryInfo info = new QueryInfo(QueryInfo.InfoType.Reads);
					info.ScanCount = Convert.ToInt32(matches[0].Groups[1].Captures[0].Value);
					info.LogicalReads = Convert.ToInt32(matches[0].Groups[3].Captures[0].Value);
					lock (queryStatistic)
						queryStatistic.Add(info);
				}
				else
				{
					matches = queryTime.Matches(error.Message);
					if (matches.Count == 1)
					{
						QueryInfo info = new QueryInfo(QueryInfo.InfoType.Time);
						info.CpuTime = Convert.ToInt32(matches[0].Groups[1].Captures[0].Value);
						info.ElapsedTime = Convert.ToInt32(matches[0].Groups[2].Captures[0].Value);
						lock (queryStatistic)
							queryStatistic.Add(info);
					}
				}
			}
		}

		/// <summary>
		/// Any kind other than Average or Maximum gets the minimum report.
		/// </summary>
		public QueryInfo GetReport(ReportKind kind)
		{
			if (kind == ReportKind.Average)
				return GetAverageReport();
			else if (kind == ReportKind.Maximum)
				return GetMaximumReport();
			else
				return GetMinimumReport();
		}

		private QueryInfo GetMinimumReport()
		{
			QueryInfo result = new QueryInfo(QueryInfo.InfoType.All);
			// The first flags let the first sample of each kind set the value outright instead of
			// being compared with the starting 0; a kind with no samples stays 0.
			bool firstReads = true;
			bool firstTime = true;
			foreach (QueryInfo info in queryStatistic)
			{
				if (info == null)
					continue;

				if (info.Kind == QueryInfo.InfoType.Reads)
				{
					if (firstReads || info.LogicalReads < result.LogicalReads)
						result.LogicalReads = info.LogicalReads;
					if (firstReads || info.ScanCount < result.ScanCount)
						result.ScanCount = info.ScanCount;
					firstReads = false;
				}
				else
				{
					// Any sample that is not Reads counts as timing; e.g. elapsed times 40, 25, 30
					// leave 25.
					if (firstTime || info.CpuTime < result.CpuTime)
						result.CpuTime = info.CpuTime;
					if (firstTime || info.ElapsedTime < result.ElapsedTime)
						result.ElapsedTime = info.ElapsedTime;
					firstTime = false;
				}
			}
			return result;
		}

		private QueryInfo GetMaximumReport()
		{
			// Values start at 0, so a kind with no samples reports 0.
			QueryInfo result = new QueryInfo(QueryInfo.InfoType.All);
			foreach (QueryInfo info in queryStatistic)
			{
				if (info == null)
					continue;

				if (info.Kind == QueryInfo.InfoType.Reads)
				{
					if (info.LogicalReads > result.LogicalReads)
						result.LogicalReads = info.LogicalReads;
					if (info.ScanCount > result.ScanCount)
						result.ScanCount = info.ScanCount;
				}
				else
				{
					if (info.CpuTime > result.CpuTime)
						result.CpuTime = info.CpuTime;
					if (info.ElapsedTime > result.ElapsedTime)
						result.ElapsedTime = info.ElapsedTime;
				}
			}
			return result;
		}

		public QueryInfo GetAverageReport()
		{
			QueryInfo result = new QueryInfo(QueryInfo.InfoType.All);
			int readscount = 0;
			int timecount = 0;
			foreach (QueryInfo info in queryStatistic)
			{
				if (info == null)
					continue;

				if (info.Kind == QueryInfo.InfoType.Reads)
				{
					result.LogicalReads += info.LogicalReads;
					result.ScanCount += info.ScanCount;
					readscount++;
				}
				else
				{
					result.CpuTime += info.CpuTime;
					result.ElapsedTime += info.ElapsedTime;
					timecount++;
				}
			}

			// With no samples of a kind its sum is 0, so dividing by Iterations times threads
			// still gives 0; e.g. reads 10, 20, 30 average 60 / 3 = 20, integer division dropping
			// any remainder.
			if (timecount == 0)
				timecount = Iterations * threads;
			if (readscount == 0)
				readscount = Iterations * threads;

			if (timecount > 0)
			{
				result.CpuTime = result.CpuTime / timecount;
				result.ElapsedTime = result.ElapsedTime / timecount;
			}
			if (readscount > 0)
			{
				result.LogicalReads = result.LogicalReads / readscount;
				result.ScanCount = result.ScanCount / readscount;
			}

			return result;
		}

		public enum ReportKind
		{
			Minimum,
			Maximum,
			Average
		}
	}

	/// <summary>
	/// Runs the query for one worker on its own connection and reports back to the SqlStress that
	/// created it.
	/// </summary>
	class SqlStressThread
	{
		private SqlCommand command;
		private int iterations;
		private SqlStress stressObject;
		private const string STATISTIC_IO_QUERY = "SET STATISTICS IO ON;";
		private const string STATISTIC_TIME_QUERY = "SET STATISTICS TIME ON;";

		public SqlStressThread(SqlCommand command, int iterations, SqlStress stressObject)
		{
			this.command = command;
			this.iterations = iterations;
			this.stressObject = stressObject;
			Canceled = false;
		}

		public bool Canceled { get; set; }

		/// <summary>
		/// Uses the worker's already open connection so the SET options apply to the session the
		/// test queries run in.
		/// </summary>
		private void OpenStat()
		{
			SqlCommand command = new SqlCommand();
			command.CommandText = STATISTIC_IO_QUERY + STATISTIC_TIME_QUERY;
			command.Connection = this.command.Connection;
			command.ExecuteNonQuery();
		}

		public void Test()
		{
			// Retries the open while it times out; on any other failure the worker adds its whole
			// iteration count to TotalCount and quits.
			while (true)
			{
				try
				{
					command.Connection.Open();
				}
				catch (TimeoutException)
				{
					continue;
				}
				catch (Exception e)
				{
					if (e.Message != "")
					{
						// Workers show their messages one at a time.
						lock (stressObject)
							MessageBox.Show(e.Message);
						Canceled = true;
					}
					lock (stressObject.QueryStatistic)
						stressObject.TotalCount += iterations;
					return;
				}
				break;
			}
			// The handler is attached after the SET batch runs, so only messages from the test
			// queries reach ProcessInfoMessages.
			OpenStat();
			command.Connection.InfoMessage += new SqlInfoMessageEventHandler(stressObject.ProcessInfoMessages);

			for (int i = 0; i < iterations; i++)
			{
				if (Canceled)
					break;
				try
				{
					// Every row of every result set is read so the whole batch runs through.
					using (SqlDataReader reader = command.ExecuteReader())
					{
						do
						{
							while (reader.Read())
							{
							}
						} while (reader.NextResult());
						reader.Close();
					}
				}
				catch (Exception e)
				{
					// A failed query ends this worker as a failed connection does, and the
					// iterations it leaves still add their share to TotalCount; an error while the
					// test is canceled is not shown.
					if (!Canceled)
					{
						lock (stressObject)
							MessageBox.Show(e.Message);
						Canceled = true;
						lock (stressObject.QueryStatistic)
							stressObject.TotalCount += iterations - i;
					}
				}
			}

			// Reached after the last iteration or once Canceled stops the loop at its next check.
			command.Connection.Close();
		}
	}
}
