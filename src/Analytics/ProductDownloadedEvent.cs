/*
 * Records a completed product download. Omitting the subject drops it from the label, which gives
 * "(Q) -> P" instead of "(Q -> S) -> P".
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class ProductDownloadedEvent : ProductNavigationEvent
	{
		public ProductDownloadedEvent( Qualification qualification, Subject subject, Product product )
			: base( "Product Downloaded", qualification, subject, product )
		{						
		}

		public ProductDownloadedEvent( Qualification qualification, Product product )
			: base( "Product Downloaded", qualification, product )
		{						
		}
	}
}
