/*
 * Describes a user account as a managed entity whose every property reads and writes through the
 * inherited GetValue and SetValue, keyed by a string from the nested Attributes class. The same
 * constant also names the property in its ManagedProperty or ManagedRelationship attribute, so one
 * constant ties the stored key to the declared managed name. Serialization is opt-in, so only
 * members marked with JsonProperty go to and from JSON. The four relationships declare a target
 * type, a to-one or to-many kind, a name from the other side and a delete rule.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Dalvinia.Service;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// User entity: the account, anonymous or named, and the packs it owns. This class inherits
	/// from DalviniaEntity.
	/// </summary>
	[Serializable]
	[ManagedEntity("Users")]
	[JsonObject(MemberSerialization.OptIn)]
	[ServiceObject("user")]
	[ServiceResource("users")]
	public class User : DalviniaEntity, IUser
	{
		#region Constructors

		public User() { }

		public User(string objectID) : base(objectID) { }

		public User(ManagedObjectContext context) : base(context) { }

		public User(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		#endregion

		#region Properties

		/// <summary>
		/// Holds the key strings shared by the managed attributes and the accessors. It derives
		/// from the base entity's Attributes, so inherited keys stay reachable through
		/// User.Attributes, and 'new' hides the base class of the same name.
		/// </summary>
		public new abstract class Attributes : DalviniaEntity.Attributes
		{
			public const string Email = "Email";

			public const string AuthenticationToken = "AuthenticationToken";

			public const string IsAnonymous = "IsAnonymous";

			public const string Password = "Password";

			public const string PasswordConfirmation = "PasswordConfirmation";

			public const string RegisteredWithFacebook = "RegisteredWithFacebook";

			/* Relationships */

			public const string Country = "Country";

			public const string LastSelectedQualification = "LastSelectedQualification";

			public const string Products = "Products";

			public const string Assets = "Assets";

			/// <summary>
			/// Abstract with a protected constructor, so the class is never created, only derived
			/// from as this one is.
			/// </summary>
			protected Attributes()
			{
			}
		}

		#region Attributes

		[JsonProperty("email")]
		[ManagedProperty(Attributes.Email)]
		public string Email
		{
			get { return GetValue<string>(Attributes.Email); }
			set { SetValue(Attributes.Email, value); }
		}

		[JsonProperty("authentication_token")]
		[ManagedProperty(Attributes.AuthenticationToken)]
		public string AuthenticationToken
		{
			get { return GetValue<string>(Attributes.AuthenticationToken); }
			set { SetValue(Attributes.AuthenticationToken, value); }
		}

		[JsonProperty("anonymous")]
		[ManagedProperty(Attributes.IsAnonymous)]
		public bool IsAnonymous
		{
			get { return GetValue<bool>(Attributes.IsAnonymous); }
			set { SetValue(Attributes.IsAnonymous, value); }
		}

		[JsonProperty("password")]
		[ManagedProperty(Attributes.Password)]
		public string Password
		{
			get { return GetValue<string>(Attributes.Password); }
			set { SetValue(Attributes.Password, value); }
		}

		[JsonProperty("password_confirmation")]
		[ManagedProperty(Attributes.PasswordConfirmation)]
		public string PasswordConfirmation
		{
			get { return GetValue<string>(Attributes.PasswordConfirmation); }
			set { SetValue(Attributes.PasswordConfirmation, value); }
		}

		[JsonProperty("registered_with_facebook")]
		[ManagedProperty(Attributes.RegisteredWithFacebook)]
		public bool RegisteredWithFacebook
		{
			get { return GetValue<bool>(Attributes.RegisteredWithFacebook); }
			set { SetValue(Attributes.RegisteredWithFacebook, value); }
		}

		#endregion

		#region Relationships

		[JsonProperty("country")]
		[ManagedRelationship(Attributes.Country, typeof(Country), RelationshipType.ToOne, "Users", DeleteRule.Nullify)]
		public Country Country
		{
			get { return GetValue<Country>(Attributes.Country); }
			set { SetValue(Attributes.Country, value); }
		}

		/// <summary>
		/// Has no JsonProperty, so with opt-in serialization this relationship is left out of JSON,
		/// unlike Country, Products and Assets.
		/// </summary>
		[ManagedRelationship(Attributes.LastSelectedQualification, typeof(Qualification), RelationshipType.ToOne, "SelectedByUsers", DeleteRule.Nullify)]
		public Qualification LastSelectedQualification
		{
			get { return GetValue<Qualification>(Attributes.LastSelectedQualification); }
			set { SetValue(Attributes.LastSelectedQualification, value); }
		}

		/// <summary>
		/// The packs the user has on the service, sent with the user.
		/// </summary>
		[JsonProperty("products")]
		[ManagedRelationship(Attributes.Products, typeof(Product), RelationshipType.ToMany, "Users", DeleteRule.Nullify)]
		public ManagedCollection<Product> Products
		{
			// Get-only, so callers add and remove items on the returned collection instead of
			// assigning a new one.
			get { return GetValue<ManagedCollection<Product>>(Attributes.Products); }
		}

		/// <summary>
		/// The user's own files, such as the avatar.
		/// </summary>
		[JsonProperty("assets")]
		[ManagedRelationship(Attributes.Assets, typeof(Asset), RelationshipType.ToMany, "User", DeleteRule.Cascade)]
		public ManagedCollection<Asset> Assets
		{
			// Declared with DeleteRule.Cascade, where the other three relationships use Nullify.
			get { return GetValue<ManagedCollection<Asset>>(Attributes.Assets); }
		}

		#endregion

		#endregion
	}
}
