using System;
using System.Diagnostics;
using System.Threading;
using AlroVex.DBTools;

namespace SqlStressExample
{
    /// <summary>
    /// Runs a SQL query stress test: SqlStressExample CONNECTION_STRING QUERY THREADS ITERATIONS.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: SqlStressExample.exe CONNECTION_STRING QUERY THREADS ITERATIONS");
                return 2;
            }
            SqlStress stress = new SqlStress();
            stress.ConnectionString = args[0];
            stress.SqlQuery = args[1];
            stress.Threads = int.Parse(args[2]);
            stress.Iterations = int.Parse(args[3]);

            if (!stress.TestConnection())
            {
                Console.WriteLine("Connection failed");
                return 1;
            }
            Console.WriteLine("Connection OK");

            // SqlStress raises no completion event. Every query raises at least one statistics
            // message, and TotalCount counts them all, so the run is over once TotalCount has
            // reached Threads * Iterations and then stays put.
            Stopwatch watch = Stopwatch.StartNew();
            stress.StartTest(null);
            int last = -1;
            while ((stress.TotalCount < stress.Threads * stress.Iterations || stress.TotalCount != last)
                && watch.Elapsed.TotalMinutes < 10)
            {
                last = stress.TotalCount;
                Thread.Sleep(1000);
            }

            Console.WriteLine("Queries counted: {0} in {1} ms", stress.TotalCount, watch.ElapsedMilliseconds);
            Print("Minimum", stress.GetReport(SqlStress.ReportKind.Minimum));
            Print("Maximum", stress.GetReport(SqlStress.ReportKind.Maximum));
            Print("Average", stress.GetReport(SqlStress.ReportKind.Average));
            return 0;
        }

        static void Print(string name, QueryInfo report)
        {
            Console.WriteLine("{0}: scan count {1}, logical reads {2}, CPU time {3} ms, elapsed time {4} ms",
                name, report.ScanCount, report.LogicalReads, report.CpuTime, report.ElapsedTime);
        }
    }
}
