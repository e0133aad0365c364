/*
 * Models a subject of a qualification, with packs listed directly or under its exam boards, plus
 * the packs the user has selected. Products and Examiners are read from the subject's JSON;
 * Qualification and SelectedProducts are not. ExaminersWithProducts and FetchedProducts build new
 * lists on each read by walking these relationships, so their results are snapshots that do not
 * track later changes.
 */
using System;
using System.Collections.Generic;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// Subject entity: packs of a qualification, directly or under examiners. This class inherits
	/// from DalviniaEntity.
	/// </summary>
	[Serializable]
	[ManagedEntity("Subjects")]
	[JsonObject(MemberSerialization.OptIn)]
	public class Subject : DalviniaEntity
	{
		#region Constructors

		public Subject() { }

		public Subject(string objectID) : base(objectID) { }

		public Subject(ManagedObjectContext context) : base(context) { }

		public Subject(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		#endregion

		#region Properties

		public new abstract class Attributes : DalviniaEntity.Attributes
		{
			public const string Name = "Name";

			/* Relationships */

			public const string Qualification = "Qualification";

			public const string Products = "Products";

			public const string SelectedProducts = "SelectedProducts";

			public const string Examiners = "Examiners";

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

		#endregion

		#region Relationships

		/// <summary>
		/// Inverse of Qualification.Subjects, which is read from the qualification's JSON.
		/// </summary>
		[ManagedRelationship(Attributes.Qualification, typeof(Qualification), RelationshipType.ToOne, "Subjects", DeleteRule.Nullify)]
		public Qualification Qualification
		{
			get { return GetValue<Qualification>(Attributes.Qualification); }
			set { SetValue(Attributes.Qualification, value); }
		}

		[JsonProperty("products")]
		[ManagedRelationship(Attributes.Products, typeof(Product), RelationshipType.ToMany, "Subjects", DeleteRule.Nullify)]
		public ManagedCollection<Product> Products
		{
			get { return GetValue<ManagedCollection<Product>>(Attributes.Products); }
		}

		/// <summary>
		/// The packs the user has downloaded for this subject.
		/// </summary>
		[ManagedRelationship(Attributes.SelectedProducts, typeof(Product), RelationshipType.ToMany, "SelectedInSubjects", DeleteRule.Nullify)]
		public ManagedCollection<Product> SelectedProducts
		{
			get { return GetValue<ManagedCollection<Product>>(Attributes.SelectedProducts); }
		}

		/// <summary>
		/// Cascade deletes a subject's examiners along with it. Qualification.Subjects cascades the
		/// same way, so removing a qualification removes its subjects and their examiners.
		/// </summary>
		[JsonProperty("examiners")]
		[ManagedRelationship(Attributes.Examiners, typeof(Examiner), RelationshipType.ToMany, "Subject", DeleteRule.Cascade)]
		public ManagedCollection<Examiner> Examiners
		{
			get { return GetValue<ManagedCollection<Examiner>>(Attributes.Examiners); }
		}

		#endregion

		#endregion

		public string Title
		{
			get { return Name; }
		}

		/// <summary>
		/// Skips examiners with no packs and keeps the order of Examiners. With no examiners, it
		/// returns an empty list, not null.
		/// </summary>
		public List<Examiner> ExaminersWithProducts
		{
			get
			{
				List<Examiner> examiners = new List<Examiner>();
				foreach (Examiner examiner in Examiners)
				{
					if (examiner.Products.Count > 0)
						examiners.Add(examiner);
				}
				return examiners;
			}
		}

		/// <summary>
		/// The fetched packs of the subject, its own and its examiners'.
		/// </summary>
		public List<Product> FetchedProducts
		{
			get
			{
				// The subject's own fetched packs come first, in the order of Products, followed
				// by the examiners' packs.
				List<Product> products = new List<Product>();
				foreach (Product product in Products)
				{
					if (product.Fetched)
						products.Add(product);
				}
				// The Contains check adds a pack listed by the subject and by an examiner, or by
				// two examiners, only once. For example, if the subject has fetched P1 and an
				// examiner lists fetched P1 and P2, the result is [P1, P2].
				foreach (Examiner examiner in Examiners)
				{
					foreach (Product product in examiner.Products)
					{
						if (product.Fetched && !products.Contains(product))
							products.Add(product);
					}
				}
				return products;
			}
		}
	}
}
