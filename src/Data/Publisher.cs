/*
 * Models a publisher as a plain ManagedObject with no service Id, holding a name and the packs it
 * publishes.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	[Serializable]
	[ManagedEntity("Publishers")]
	[JsonObject(MemberSerialization.OptIn)]
	public class Publisher : ManagedObject
	{
		public Publisher() { }

		public Publisher(string objectID) : base(objectID) { }

		public Publisher(ManagedObjectContext context) : base(context) { }

		public Publisher(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		public abstract class Attributes
		{
			public const string Name = "Name";

			public const string Products = "Products";
		}

		[JsonProperty("name")]
		[ManagedProperty(Attributes.Name)]
		public string Name
		{
			get { return GetValue<string>(Attributes.Name); }
			set { SetValue(Attributes.Name, value); }
		}

		/// <summary>
		/// Inverse of Product.Publisher, which is read from the pack's JSON; this side has no
		/// JsonProperty.
		/// </summary>
		[ManagedRelationship(Attributes.Products, typeof(Product), RelationshipType.ToMany, "Publisher", DeleteRule.Nullify)]
		public ManagedCollection<Product> Products
		{
			get { return GetValue<ManagedCollection<Product>>(Attributes.Products); }
		}
	}
}
