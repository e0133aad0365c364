/*
 * Records a failed sign-in, keeping only the wrapped error entry; the label is null.
 */
using System;
using Dalvinia.Data.Access;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class SignInFailedEvent : AnalyticsEvent
	{
		public SignInFailedEvent( IError error )
			: base( "Sign In Failed", error )
		{			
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
