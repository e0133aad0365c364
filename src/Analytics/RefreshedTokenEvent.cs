/*
 * Records a refreshed device token by storing the token string under the key deviceToken; there is
 * no error entry and no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public partial class RefreshedTokenEvent : AnalyticsEvent
	{
		public RefreshedTokenEvent( string deviceToken ) 
			: base( "Refreshed Token" )
		{
			DeviceToken = deviceToken;
		}

		public string DeviceToken
		{
			get
			{ 
				return Get<string>( "deviceToken" );
			}

			protected set
			{
				Set<string>( "deviceToken", value );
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
