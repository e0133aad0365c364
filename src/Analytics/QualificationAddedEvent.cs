/*
 * Records adding a qualification. The constructor always stores the wrapped qualification entry,
 * so Label can read Qualification.Name without a null check; no subject, product or error entries
 * exist.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class QualificationAddedEvent : AnalyticsEvent, IQualificationEvent
	{
		public QualificationAddedEvent( Qualification qualification )
			: base( "Qualification Added" )
		{			
			Qualification = new QualificationProperties( qualification );
		}

		public QualificationProperties Qualification
		{ 
			get
			{ 
				return Get<QualificationProperties>( QualificationProperties.Key );
			}

			protected set
			{
				Set<QualificationProperties>( QualificationProperties.Key, value );
			}
		}

		public override string Label
		{
			get
			{
				return Qualification.Name;
			}
		}
	}
}
