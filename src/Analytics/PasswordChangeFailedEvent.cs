/*
 * Records a failed password change, keeping only the wrapped error entry; the label is null.
 */
using System;
using Dalvinia.Data.Access;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class PasswordChangeFailedEvent : AnalyticsEvent
	{
		public PasswordChangeFailedEvent( IError error )
			: base( "Password Change Failed", error )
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
