/*
 * Records a failed email change. It stores the old and new addresses under previousEmail and
 * newEmail, next to the wrapped error entry, and carries no label.
 */
using System;
using Dalvinia.Data.Access;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class EmailChangeFailedEvent : AnalyticsEvent
	{
		public EmailChangeFailedEvent( string previousEmail, string newEmail, IError error )
			: base( "Email Change Failed", error )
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
