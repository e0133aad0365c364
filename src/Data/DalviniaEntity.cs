/*
 * Gives each entity the service sends a shared Id and CreatedAt, held under the Attributes keys
 * and read from the "id" and "created_at" JSON fields. Subclasses add their own keys by declaring
 * a new nested Attributes class that derives from this one.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// Base of the entities the service sends: the service's Id and creation time are stored with
	/// them.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class DalviniaEntity : ManagedObject, IEntity
	{
		public DalviniaEntity() { }

		public DalviniaEntity(string objectID) : base(objectID) { }

		public DalviniaEntity(ManagedObjectContext context) : base(context) { }

		public DalviniaEntity(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		public abstract class Attributes
		{
			public const string Id = "Id";

			public const string CreatedAt = "CreatedAt";

			protected Attributes()
			{
			}
		}

		[JsonProperty("id")]
		[ManagedProperty(Attributes.Id)]
		public string Id
		{
			get { return GetValue<string>(Attributes.Id); }
			set { SetValue(Attributes.Id, value); }
		}

		[JsonProperty("created_at")]
		[ManagedProperty(Attributes.CreatedAt)]
		public DateTime CreatedAt
		{
			get { return GetValue<DateTime>(Attributes.CreatedAt); }
			set { SetValue(Attributes.CreatedAt, value); }
		}

		/// <summary>
		/// Etag is a plain auto-property with no ManagedProperty or JsonProperty, so it is not held
		/// through SetValue and, under OptIn, is not read from JSON.
		/// </summary>
		public string Etag { get; set; }
	}
}
