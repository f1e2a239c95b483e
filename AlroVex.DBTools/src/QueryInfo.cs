/*
 * Holds one statistics sample, either reads or timings as Kind says, or an aggregate of both.
 */
namespace AlroVex.DBTools
{
	public class QueryInfo
	{
		public QueryInfo(InfoType kind)
		{
			Kind = kind;
		}

		public enum InfoType
		{
			Reads,
			Time,
			All
		}

		public InfoType Kind { get; set; }
		public int ScanCount { get; set; }
		public int LogicalReads { get; set; }
		public int CpuTime { get; set; }
		public int ElapsedTime { get; set; }
	}
}
