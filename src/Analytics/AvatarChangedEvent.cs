/*
 * Records a successful avatar change; it has no entries beyond its title and no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class AvatarChangedEvent : AnalyticsEvent
	{
		public AvatarChangedEvent() 
			: base( "Avatar Changed" )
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
