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
	}
}
