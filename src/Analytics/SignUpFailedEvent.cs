/*
 * Records a failed sign-up, keeping only the wrapped error entry; the label is null.
 */
using System;
using Dalvinia.Data.Access;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class SignUpFailedEvent : AnalyticsEvent
	{
		public SignUpFailedEvent( IError error )
			: base( "Sign Up Failed", error )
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
