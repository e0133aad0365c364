/*
 * Keeps a pack's quiz score totals so Product.RagRating can average them: OverallRating 2.4 over
 * TotalQuizzes 3 gives a mean of 0.8. It has no JsonProperty members and no service Id, so it is
 * not exchanged as JSON.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// The quiz ratings of a pack: OverallRating is their running sum, TotalQuizzes their count.
	/// </summary>
	[Serializable]
	[ManagedEntity("Ratings")]
	[JsonObject(MemberSerialization.OptIn)]
	public class Rating : ManagedObject
	{
		public Rating() { }

		public Rating(string objectID) : base(objectID) { }

		public Rating(ManagedObjectContext context) : base(context) { }

		public Rating(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		public abstract class Attributes
		{
			public const string OverallRating = "OverallRating";

			public const string TotalQuizzes = "TotalQuizzes";

			public const string Product = "Product";
		}

		[ManagedProperty(Attributes.OverallRating)]
		public float OverallRating
		{
			get { return GetValue<float>(Attributes.OverallRating); }
			set { SetValue(Attributes.OverallRating, value); }
		}

		[ManagedProperty(Attributes.TotalQuizzes)]
		public int TotalQuizzes
		{
			get { return GetValue<int>(Attributes.TotalQuizzes); }
			set { SetValue(Attributes.TotalQuizzes, value); }
		}

		/// <summary>
		/// Product.Rating uses Cascade, so deleting the pack deletes this record. Nullify here
		/// leaves the pack in place if the rating is deleted.
		/// </summary>
		[ManagedRelationship(Attributes.Product, typeof(Product), RelationshipType.ToOne, "Rating", DeleteRule.Nullify)]
		public Product Product
		{
			get { return GetValue<Product>(Attributes.Product); }
			set { SetValue(Attributes.Product, value); }
		}
	}
}
