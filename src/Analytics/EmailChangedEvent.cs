/*
 * Records a successful email change by storing the previous and new addresses under previousEmail
 * and newEmail; unlike the failure event, it has no error entry and no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class EmailChangedEvent : AnalyticsEvent
	{
		public EmailChangedEvent( string previousEmail, string newEmail )
			: base( "Email Changed" )
		{
			PreviousEmail = previousEmail;

			NewEmail = newEmail;
		}

		public string PreviousEmail
		{
			get
			{
				return Get<string>( "previousEmail" );
			}
			set
			{
				Set<string>( "previousEmail", value );
			}
		}

		public string NewEmail
		{
			get
			{
				return Get<string>( "newEmail" );
			}
			set
			{
				Set<string>( "newEmail", value );
			}
		}

		public override string Label
		{
			get
			{
				return null;
			}
		}
	}
}
