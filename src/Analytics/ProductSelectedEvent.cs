/*
 * Records selecting a product; through ProductEvent, the product name becomes the label.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class ProductSelectedEvent : ProductEvent
	{
		public ProductSelectedEvent( Product product )
			: base( "Product Selected", product )
		{
		}
	}
}
