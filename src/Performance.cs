/*
 * Holds three settable figures: average performance, skip rate and total quizzes.
 */
namespace Dalvinia
{
	public class Performance
	{
		public float AveragePerformance { get; set; }
		public float SkipRate { get; set; }
		public int TotalQuizzes { get; set; }
	}
}
