/*
 * Records the app opening as an analytics event titled "App Opened", with no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class AppOpenedEvent : AnalyticsEvent
	{
		public AppOpenedEvent() 
			: base( "App Opened" )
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
