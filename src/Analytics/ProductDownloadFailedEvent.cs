/*
 * Records a failed product download with its error. The two constructors differ only in whether a
 * subject is stored, which turns the label "(Q -> S) -> P" into "(Q) -> P".
 */
using System;
using Dalvinia.Data;
using Dalvinia.Data.Access;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class ProductDownloadFailedEvent : ProductNavigationEvent
	{
		public ProductDownloadFailedEvent( Qualification qualification, Subject subject, Product product, IError error )
			: base( "Download Product Failed", qualification, subject, product, error )
		{						
		}

		public ProductDownloadFailedEvent( Qualification qualification, Product product, IError error )
			: base( "Download Product Failed", qualification, product, error )
		{						
		}
	}
}
