/*
 * Records sharing a quiz result. The product passed as quiz supplies the product entry and the
 * label, while the score percentage and the chosen share option are stored under scorePercentage
 * and shareOption.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class SharedResultsEvent : ProductEvent
	{
		public SharedResultsEvent( int scorePercentage, string shareOption, Product quiz )
			: base( "Shared Results", quiz )
		{
			ScorePercentage = scorePercentage;

			ShareOption = shareOption;
		}

		public int ScorePercentage
		{
			get
			{
				return Get<int>( "scorePercentage" );
			}

			protected set
			{
				Set<int>( "scorePercentage", value );
			}
		}

		public string ShareOption
		{
			get
			{
				return Get<string>( "shareOption" );
			}

			protected set
			{
				Set<string>( "shareOption", value );
			}
		}
	}
}
