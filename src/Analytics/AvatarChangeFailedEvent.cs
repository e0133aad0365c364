/*
 * Records a failed avatar change, keeping only the wrapped error entry; the label is null.
 */
using System;
using Dalvinia.Data.Access;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class AvatarChangeFailedEvent : AnalyticsEvent
	{
		public AvatarChangeFailedEvent( IError error )
			: base( "Avatar Change Failed", error )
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
