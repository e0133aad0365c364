using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;

namespace Dalvinia.Data
{
	/// <summary>
	/// Asset info object.
	/// It stores the metadata given to an asset.
	/// </summary>
	[Serializable]
	[ManagedEntity("AssetInfo")]
	[JsonObject(MemberSerialization.OptIn)]

	public class AssetInfo : ManagedObject
    {
        #region Constructors
		
		public AssetInfo() { }
		
		public AssetInfo(string objectID) : base( objectID ) { }

		public AssetInfo(ManagedObjectContext context) : base(context) { }

		public AssetInfo(ManagedObjectContext context, string objectID) : base(context, objectID) { }

        #endregion

        #region Properties

        /// <summary>
        /// A enumeration whose values specify the metadata keys available for an Asset object, including inherited metadata keys.
        /// </summary>
        /// <remarks>After inheriting from this class, extend this enumeration to specify any additional metadata keys.</remarks>
        new public abstract class Attributes
        {
            /// <summary>
            /// Derives from ManagedObject, not DalviniaEntity, and these Attributes extend no base
            /// list, so these two keys are the only ones.
            /// </summary>
            public const string Meta = "Meta";

			/* Relationships */
            public const string Asset = "Asset";

            protected Attributes()
            {
            }
        }

        #region Attributes

		/// <summary>
		/// Asset's IsZip, IsAvatar and related flags compare this text exactly. The stored string
		/// must match their markers character for character, spacing and quotes included.
		/// </summary>
		[JsonProperty ("meta")]
		[ManagedProperty(Attributes.Meta)]
		public string Meta {
			get { return GetValue<string> (Attributes.Meta); }
			set { SetValue (Attributes.Meta, value); }
		}
		#endregion

		#region Relationships

		/// <summary>
		/// Relationship to the <see cref="Asset"/> entity where this object
		/// is listed as a primary-key.
		/// </summary>
		[ManagedRelationship( Attributes.Asset, typeof( Asset ), RelationshipType.ToOne, "Info", DeleteRule.Nullify )]
		public Asset Asset
		{
			// Inverse of Asset.Info. Nullify: deleting an info entry only clears the link and
			// leaves the asset in place.
			get { return GetValue<Asset>( Attributes.Asset  ); }
			set { SetValue( Attributes.Asset, value ); }
		}
		#endregion

        #endregion
	}
}
