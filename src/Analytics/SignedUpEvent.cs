/*
 * Records a successful sign-up; it carries only its title and no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class SignedUpEvent : AnalyticsEvent
	{
		public SignedUpEvent() 
			: base( "Signed Up" )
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
