/*
 * Records a sign-out; it carries only its title and no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class SignedOutEvent : AnalyticsEvent
	{
		public SignedOutEvent() 
			: base( "Signed Out" )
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
