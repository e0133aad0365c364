/*
 * Models an exam board under one subject, along with the packs it lists. Products is read from the
 * examiner's JSON and pairs with Product.Examiners. Subject is not read from the examiner's JSON;
 * Subject.Examiners, which is read from JSON, names it as its inverse.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// Examiner entity: an exam board within one subject. This class inherits from DalviniaEntity.
	/// </summary>
	[Serializable]
	[ManagedEntity("Examiners")]
	[JsonObject(MemberSerialization.OptIn)]
	public class Examiner : DalviniaEntity, IExaminer
	{
		#region Constructors

		public Examiner() { }

		public Examiner(string objectID) : base(objectID) { }

		public Examiner(ManagedObjectContext context) : base(context) { }

		public Examiner(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		#endregion

		#region Properties

		public new abstract class Attributes : DalviniaEntity.Attributes
		{
			public const string Name = "Name";

			/* Relationships */

			public const string Products = "Products";

			public const string Subject = "Subject";

			protected Attributes()
			{
			}
		}

		[JsonProperty("name")]
		[ManagedProperty(Attributes.Name)]
		public string Name
		{
			get { return GetValue<string>(Attributes.Name); }
			set { SetValue(Attributes.Name, value); }
		}

		[JsonProperty("products")]
		[ManagedRelationship(Attributes.Products, typeof(Product), RelationshipType.ToMany, "Examiners", DeleteRule.Nullify)]
		public ManagedCollection<Product> Products
		{
			get { return GetValue<ManagedCollection<Product>>(Attributes.Products); }
		}

		/// <summary>
		/// The subject's side uses Cascade, so deleting a subject also deletes its examiners.
		/// Nullify on this side leaves the subject in place when an examiner is deleted.
		/// </summary>
		[ManagedRelationship(Attributes.Subject, typeof(Subject), RelationshipType.ToOne, "Examiners", DeleteRule.Nullify)]
		public Subject Subject
		{
			get { return GetValue<Subject>(Attributes.Subject); }
			set { SetValue(Attributes.Subject, value); }
		}

		#endregion
	}
}
