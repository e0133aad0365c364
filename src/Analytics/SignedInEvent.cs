/*
 * Records a successful sign-in; it carries only its title and no label.
 */
using System;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class SignedInEvent : AnalyticsEvent
	{
		public SignedInEvent() 
			: base( "Signed In" )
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
