/*
 * Records a password reset request by storing the given email address under the key email; there
 * is no error entry and no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class PasswordResetRequestedEvent : AnalyticsEvent
	{
		public PasswordResetRequestedEvent( string email ) 
			: base( "Password Reset Requested" )
		{			
			Email = email;
		}

		public string Email
		{ 
			get
			{ 
				return Get<string>( "email" );
			}

			protected set
			{
				Set<string>( "email", value );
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
