/*
 * Checks SqlStress.GetReport on hand-built samples. Reads samples carry scan and logical-read
 * counts, Time samples carry CPU and elapsed times, and each report merges both kinds into one
 * QueryInfo. The assembly attribute turns off parallel test runs for the whole assembly, since its
 * tests share static settings, environment variables and dialogs.
 */
using System.Linq;
using AlroVex.DBTools;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlroVex.Tests
{
    public class SqlStressReportTests
    {
        static QueryInfo Reads(int scans, int reads)
        {
            return new QueryInfo(QueryInfo.InfoType.Reads) { ScanCount = scans, LogicalReads = reads };
        }

        static QueryInfo Time(int cpu, int elapsed)
        {
            return new QueryInfo(QueryInfo.InfoType.Time) { CpuTime = cpu, ElapsedTime = elapsed };
        }

        [Fact]
        public void ReportsTakeMinimumMaximumAndAverageOfEachKind()
        {
            SqlStress stress = new SqlStress();
            // The null entry is skipped, and each figure comes only from samples of its own kind;
            // for example, the CPU minimum of 4 comes from the values 7 and 4, and the scan
            // minimum of 1 from 2, 1 and 3.
            stress.QueryStatistic.AddRange(new[] { Reads(2, 30), Time(7, 9), Reads(1, 50), null, Time(4, 20), Reads(3, 10) });

            QueryInfo min = stress.GetReport(SqlStress.ReportKind.Minimum);
            QueryInfo max = stress.GetReport(SqlStress.ReportKind.Maximum);
            QueryInfo avg = stress.GetReport(SqlStress.ReportKind.Average);

            Assert.Equal(QueryInfo.InfoType.All, avg.Kind);
            Assert.Equal(new[] { 1, 10, 4, 9 }, new[] { min.ScanCount, min.LogicalReads, min.CpuTime, min.ElapsedTime });
            Assert.Equal(new[] { 3, 50, 7, 20 }, new[] { max.ScanCount, max.LogicalReads, max.CpuTime, max.ElapsedTime });
            // Integer division: 11 ms of CPU over two samples is 5.
            Assert.Equal(new[] { 2, 30, 5, 14 }, new[] { avg.ScanCount, avg.LogicalReads, avg.CpuTime, avg.ElapsedTime });
        }

        [Fact]
        public void KindWithoutSamplesReportsZero()
        {
            SqlStress stress = new SqlStress();
            // With only a Reads sample, the time figures have no samples, and each report is
            // expected to give zero for them without failing on the average.
            stress.QueryStatistic.Add(Reads(4, 8));

            foreach (SqlStress.ReportKind kind in new[] { SqlStress.ReportKind.Minimum, SqlStress.ReportKind.Maximum, SqlStress.ReportKind.Average })
            {
                QueryInfo report = stress.GetReport(kind);
                Assert.Equal(new[] { 4, 8, 0, 0 }, new[] { report.ScanCount, report.LogicalReads, report.CpuTime, report.ElapsedTime });
            }
        }
    }
}
