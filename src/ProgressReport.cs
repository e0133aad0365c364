namespace Dalvinia
{
	/// <summary>
	/// BestTopic and WorstTopic may be null; nothing here sets them.
	/// </summary>
	public class ProgressReport
	{
		public int TotalQuizzes { get; set; }
		public float AverageScore { get; set; }
		public TopicScore BestTopic { get; set; }
		public TopicScore WorstTopic { get; set; }
		public float SkipRate { get; set; }
		public float PercentageLearned { get; set; }

		/// <summary>
		/// The skip rate as a rounded whole percentage, e.g. 0.125 gives "13%".
		/// </summary>
		public string SkipRateText()
		{
			return ((int)((SkipRate * 100) + 0.5)).ToString() + "%";
		}
	}
}
