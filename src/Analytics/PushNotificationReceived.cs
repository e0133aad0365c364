/*
 * Records a received push notification. The notification's own property collection is nested under
 * the key notification, and the event has no label and no error entry.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class PushNotificationReceived : AnalyticsEvent
	{
		public PushNotificationReceived( PropertyCollection notification ) 
			: base( "Push Notification Received" )
		{
			Notification = notification;
		}

		public PropertyCollection Notification
		{
			get
			{ 
				return Get<PropertyCollection>( "notification" );
			}

			protected set
			{
				Set<PropertyCollection>( "notification", value );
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
