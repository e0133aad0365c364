/*
 * Models a qualification in the catalogue: its name, a device-side Fetched flag, the subjects and
 * packs the service lists for it, and the packs and users linked to it locally. Subjects are read
 * from its JSON, and the Cascade rule deletes them along with the qualification. Fetched,
 * SelectedProducts and SelectedByUsers have no JsonProperty, so under OptIn they are never read
 * from JSON.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Dalvinia.Service;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// Qualification entity: holds subjects, or packs directly when it has none. This class
	/// inherits from DalviniaEntity.
	/// </summary>
	[Serializable]
	[ManagedEntity("Qualifications")]
	[JsonObject(MemberSerialization.OptIn)]
	[ServiceObject("qualification")]
	[ServiceResource("qualifications")]
	public class Qualification : DalviniaEntity
	{
		#region Constructors

		public Qualification() { }

		public Qualification(string objectID) : base(objectID) { }

		public Qualification(ManagedObjectContext context) : base(context) { }

		public Qualification(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		#endregion

		#region Properties

		/// <summary>
		/// The nested Attributes class adds this entity's keys to the inherited Id and CreatedAt.
		/// The relationship keys must match the inverse names other entities use; for example,
		/// Product.Qualifications names "Products".
		/// </summary>
		public new abstract class Attributes : DalviniaEntity.Attributes
		{
			public const string Name = "Name";

			public const string Fetched = "Fetched";

			/* Relationships */

			public const string Subjects = "Subjects";

			public const string Products = "Products";

			public const string SelectedProducts = "SelectedProducts";

			public const string SelectedByUsers = "SelectedByUsers";

			protected Attributes()
			{
			}
		}

		#region Attributes

		[JsonProperty("name")]
		[ManagedProperty(Attributes.Name)]
		public string Name
		{
			get { return GetValue<string>(Attributes.Name); }
			set { SetValue(Attributes.Name, value); }
		}

		/// <summary>
		/// Kept on the device only: set once the qualification's subjects have been fetched.
		/// </summary>
		[ManagedProperty(Attributes.Fetched)]
		public bool Fetched
		{
			get { return GetValue<bool>(Attributes.Fetched); }
			set { SetValue(Attributes.Fetched, value); }
		}

		#endregion

		#region Relationships

		[JsonProperty("subjects")]
		[ManagedRelationship(Attributes.Subjects, typeof(Subject), RelationshipType.ToMany, "Qualification", DeleteRule.Cascade)]
		public ManagedCollection<Subject> Subjects
		{
			get { return GetValue<ManagedCollection<Subject>>(Attributes.Subjects); }
		}

		/// <summary>
		/// Packs held by the qualification itself, used when it has no subjects.
		/// </summary>
		[JsonProperty("products")]
		[ManagedRelationship(Attributes.Products, typeof(Product), RelationshipType.ToMany, "Qualifications", DeleteRule.Nullify)]
		public ManagedCollection<Product> Products
		{
			get { return GetValue<ManagedCollection<Product>>(Attributes.Products); }
		}

		/// <summary>
		/// Inverse of Product.SelectedInQualifications. Nullify leaves the packs in place when the
		/// qualification is deleted.
		/// </summary>
		[ManagedRelationship(Attributes.SelectedProducts, typeof(Product), RelationshipType.ToMany, "SelectedInQualifications", DeleteRule.Nullify)]
		public ManagedCollection<Product> SelectedProducts
		{
			get { return GetValue<ManagedCollection<Product>>(Attributes.SelectedProducts); }
		}

		/// <summary>
		/// Pairs with the user's LastSelectedQualification relationship, as named in the inverse
		/// argument.
		/// </summary>
		[ManagedRelationship(Attributes.SelectedByUsers, typeof(User), RelationshipType.ToMany, "LastSelectedQualification", DeleteRule.Nullify)]
		public ManagedCollection<User> SelectedByUsers
		{
			get { return GetValue<ManagedCollection<User>>(Attributes.SelectedByUsers); }
		}

		#endregion

		#endregion

		/// <summary>
		/// Read-only and always equal to Name; Category and Subject expose the same pair.
		/// </summary>
		public string Title
		{
			get { return Name; }
		}
	}
}
