/*
 * Records archiving a product; through ProductEvent, the product's name becomes the label.
 */
using System;
using Dalvinia.Data;

namespace Dalvinia.Analytics
{
	[Serializable]
	public class ArchivedProductEvent : ProductEvent
	{
		public ArchivedProductEvent( Product product )
			: base( "Archived Product", product )
		{			
		}
	}
}
