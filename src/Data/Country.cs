/*
 * Models a country as a managed entity with a name, a region code and the users linked to it. It
 * derives from ManagedObject directly, so unlike the DalviniaEntity types it has no service Id or
 * creation time.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	[Serializable]
	[ManagedEntity("Countries")]
	[JsonObject(MemberSerialization.OptIn)]
	public class Country : ManagedObject
	{
		public Country() { }

		public Country(string objectID) : base(objectID) { }

		public Country(ManagedObjectContext context) : base(context) { }

		public Country(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		public abstract class Attributes
		{
			public const string Name = "Name";

			public const string Code = "Code";

			public const string Users = "Users";
		}

		[JsonProperty("name")]
		[ManagedProperty(Attributes.Name)]
		public string Name
		{
			get { return GetValue<string>(Attributes.Name); }
			set { SetValue(Attributes.Name, value); }
		}

		/// <summary>
		/// The region code, e.g. "GB".
		/// </summary>
		[JsonProperty("code")]
		[ManagedProperty(Attributes.Code)]
		public string Code
		{
			get { return GetValue<string>(Attributes.Code); }
			set { SetValue(Attributes.Code, value); }
		}

		/// <summary>
		/// Users is the inverse of the user's Country relationship. Under Nullify, deleting a
		/// country clears that link and leaves the users in place.
		/// </summary>
		[ManagedRelationship(Attributes.Users, typeof(User), RelationshipType.ToMany, "Country", DeleteRule.Nullify)]
		public ManagedCollection<User> Users
		{
			get { return GetValue<ManagedCollection<User>>(Attributes.Users); }
		}
	}
}
