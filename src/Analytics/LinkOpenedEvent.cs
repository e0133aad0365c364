/*
 * Records opening a link by storing its URL under the key url; there is no error entry and no
 * label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class LinkOpenedEvent : AnalyticsEvent
	{
		public LinkOpenedEvent( string url ) 
			: base( "Link Opened" )
		{			
			URL = url;
		}

		public string URL
		{ 
			get
			{ 
				return Get<string>( "url" );
			}

			protected set
			{
				Set<string>( "url", value );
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
