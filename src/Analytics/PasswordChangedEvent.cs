/*
 * Records a successful password change; there are no entries beyond its title and no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class PasswordChangedEvent : AnalyticsEvent
	{
		public PasswordChangedEvent() 
			: base( "Password Changed" )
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
