using System.Collections.Generic;
using Dalvinia.Data;

namespace Dalvinia
{
	/// <summary>
	/// The quiz ratings of one topic for the progress report; Score is their mean, 0 when none.
	/// </summary>
	public class TopicScore
	{
		public Category Topic { get; set; }

		public List<float> Scores { get; } = new List<float>();

		public float Score
		{
			get
			{
				if (Scores.Count == 0)
					return 0.0f;
				float sum = 0.0f;
				foreach (float score in Scores)
				{
					sum += score;
				}
				return sum / Scores.Count;
			}
		}
	}
}
