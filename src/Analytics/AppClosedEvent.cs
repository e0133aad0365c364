/*
 * Records the app closing as an analytics event titled "App Closed", with no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class AppClosedEvent : AnalyticsEvent
	{
		public AppClosedEvent() 
			: base( "App Closed" )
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
