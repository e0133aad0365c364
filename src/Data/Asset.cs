/*
 * Describes a downloadable file record with size, content type, path and download flags. It also
 * classifies the file by marker strings held in Meta, either on the asset itself or on any
 * AssetInfo in Info. Those classifications (zip, book zip, all-assets) drive NeedsUnzipping and
 * LocalFilePath, which chooses between two FileManager path keys. Question.GetAssetFilePath relies
 * on both to look up extracted files for a product. IsDownloaded and HasDownloadFailed are stored,
 * but under OptIn serialization they never appear in JSON.
 */
using System;
using Dalvinia.Data.Access;
using Dalvinia.Data.Store;
using Newtonsoft.Json;
using Dalvinia.IO;

namespace Dalvinia.Data
{
	/// <summary>
	/// Asset entity. This class inherits from DalviniaEntity.
	/// </summary>
	[Serializable]
	[ManagedEntity("Assets")]
	[JsonObject(MemberSerialization.OptIn)]

	public class Asset : DalviniaEntity
	{
		#region Constructors

		public Asset() { }

		public Asset(string objectID) : base( objectID ) { }

		public Asset(ManagedObjectContext context) : base(context) { }

		public Asset(ManagedObjectContext context, string objectID) : base(context, objectID) { }

		#endregion

		#region Constants
            
		/// <summary>
		/// This key is passed to FileManager.FilePath for assets that are not unpacked. Unpacked
		/// assets use "file_unzipped" instead.
		/// </summary>
		public const string FileField = "file";

		#endregion

		#region Properties

		/// <summary>
		/// A enumeration whose values specify the metadata keys available for an Asset object, including inherited metadata keys.
		/// </summary>
		/// <remarks>After inheriting from this class, extend this enumeration to specify any additional metadata keys.</remarks>
		new public abstract class Attributes : DalviniaEntity.Attributes
		{
			public const string Copyright = "Copyright";

			public const string Meta = "Meta";

			public const string Size = "Size";

			public const string ContentType = "ContentType";

			public const string Path = "Path";

			public const string IsDownloaded = "IsDownloaded";

			public const string HasDownloadFailed = "HasDownloadFailed";

			/* Relationships */

			public const string Questions = "Questions";

			public const string Info = "Info";

			public const string Product = "Product";

			public const string User = "User";

			protected Attributes()
			{
			}
		}

		#region Attributes

       

        [JsonProperty("copyright")]
        [ManagedProperty( Attributes.Copyright )]

        public string Copyright
        {
            get { return GetValue<string>( Attributes.Copyright ); }
            set { SetValue( Attributes.Copyright, value ); }
        }

        [JsonProperty("meta")]
        [ManagedProperty( Attributes.Meta )]

        public string Meta
        {
            get { return GetValue<string>( Attributes.Meta ); }
            set { SetValue( Attributes.Meta, value ); }
        }

        /// <summary>
        /// NullValueHandling.Ignore makes Json.NET skip a JSON null for "size" when reading. Size
        /// then keeps its current value instead of failing to convert null to int.
        /// </summary>
        [JsonProperty("size",NullValueHandling=NullValueHandling.Ignore)]
        [ManagedProperty( Attributes.Size )]

        public int Size
        {
            get { return GetValue<int>( Attributes.Size ); }
            set { SetValue( Attributes.Size, value ); }
        }

        [JsonProperty("content_type")]
        [ManagedProperty( Attributes.ContentType )]

        public string ContentType
        {
            get { return GetValue<string>( Attributes.ContentType ); }
            set { SetValue( Attributes.ContentType, value ); }
        }

        [JsonProperty("path")]
        [ManagedProperty( Attributes.Path )]

        public string Path
        {
            get { return GetValue<string>( Attributes.Path ); }
            set { SetValue( Attributes.Path, value ); }
        }

        /// <summary>
        /// Without JsonProperty, neither download flag is written or read as JSON. They are kept
        /// only in the managed store.
        /// </summary>
        [ManagedProperty( Attributes.IsDownloaded )]

        public bool IsDownloaded
        {
            get { return GetValue<bool>( Attributes.IsDownloaded ); }
            set { SetValue( Attributes.IsDownloaded, value ); }
        }

        [ManagedProperty( Attributes.HasDownloadFailed )]

        public bool HasDownloadFailed
        {
            get { return GetValue<bool>( Attributes.HasDownloadFailed ); }
            set { SetValue( Attributes.HasDownloadFailed, value ); }
        }
        #endregion

		#region Relationships

		/// <summary>
		/// Relationship to the <see cref="Question"/> entity where this object
		/// is listed as a primary-key.
		/// </summary>
		[ManagedRelationship( Attributes.Questions, typeof( Question ), RelationshipType.ToMany, "Assets", DeleteRule.Nullify )]
		public ManagedCollection<Question> Questions
		{
			// The property is read-only, so changes go through the collection. Question.Assets
			// declares Cascade on the opposite side, while this side declares Nullify.
			get { return GetValue<ManagedCollection<Question>>( Attributes.Questions ); }
		}
		/// <summary>
		/// Relationship to the <see cref="AssetInfo"/> entity where this object
		/// is listed as a primary-key.
		/// </summary>
		[JsonProperty ("info")]
		[ManagedRelationship( Attributes.Info, typeof( AssetInfo ), RelationshipType.ToMany, "Asset", DeleteRule.Cascade )]
		public ManagedCollection<AssetInfo> Info
		{
			// Info is read from JSON as "info". Each Is* property scans these entries when the
			// asset's own Meta does not match.
			get { return GetValue<ManagedCollection<AssetInfo>>( Attributes.Info ); }
		}

		/// <summary>
		/// Product.Assets is the inverse that Question.GetAssetFilePath walks to find extracted
		/// files.
		/// </summary>
		[ManagedRelationship( Attributes.Product, typeof( Product ), RelationshipType.ToOne, "Assets", DeleteRule.Nullify )]
		public Product Product
		{
			get { return GetValue<Product>(Attributes.Product); }
			set { SetValue(Attributes.Product, value); }
		}

		[ManagedRelationship( Attributes.User, typeof( User ), RelationshipType.ToOne, "Assets", DeleteRule.Nullify )]
		public User User
		{
			get { return GetValue<User>(Attributes.User); }
			set { SetValue(Attributes.User, value); }
		}

		#endregion

		#endregion

        /// <summary>
        /// True if any of the three archive markers is present. For example, Meta "\"assetType\":
        /// \"zip\"" makes IsZip true, so this is true and LocalFilePath uses the unzipped key.
        /// </summary>
        public bool NeedsUnzipping
        {
            get
            {
                return (IsZip || IsBookZip || IsAllAssets);
            }
        }

        public bool IsAllAssets
        {
            get
            {
                // The comparison is an exact, case-sensitive string equality. "\"all\":\"true\""
                // without the space after the colon does not match either accepted form.
                if (Meta == "\"all\": \"true\"" || Meta == "\"allAssets\": \"true\"")
                {
                    return true;
                }
                else 
                {
                    // Reached only when the asset's own Meta matched neither form. The first
                    // matching Info entry returns true, and an empty Info yields false.
                    foreach (AssetInfo metaAsset in Info)
                    {
                        if (metaAsset.Meta == "\"all\": \"true\"" || metaAsset.Meta == "\"allAssets\": \"true\"")
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

		/// <summary>
		/// Unlike the zip markers, this marker is the bare word "avatar" rather than a quoted
		/// key/value fragment.
		/// </summary>
		public bool IsAvatar
		{
			get
			{
                if (Meta == "avatar")
                    return true;
                else 
                {
                    foreach (AssetInfo metaAsset in Info)
                    {
                        if (metaAsset.Meta == "avatar")
                        {
                            return true;
                        }
                    }
                }
                return false;
			}
		}

        /// <summary>
        /// Matches only the exact fragment "\"assetType\": \"zip\"". Any other assetType value
        /// leaves this false.
        /// </summary>
        public bool IsZip
        {
            get
            {
                if (Meta == "\"assetType\": \"zip\"")
                    return true;
                else
                {
                    foreach (AssetInfo metaAsset in Info)
                    {
                        if (metaAsset.Meta == "\"assetType\": \"zip\"")
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool IsBookZip
        {
            get
            {
                if (Meta == "\"bookZip\": \"true\"")
                    return true;
                else
                {
                    foreach (AssetInfo metaAsset in Info)
                    {
                        if (metaAsset.Meta == "\"bookZip\": \"true\"")
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

		public bool IsCoverImage
		{
			get
			{
                if (Meta == "coverImage")
                    return true;
                else
                {
                    foreach (AssetInfo metaAsset in Info)
                    {
                        if (metaAsset.Meta == "coverImage")
                        {
                            return true;
                        }
                    }
                }
                return false;
			}
		}

		/// <summary>
		/// Because equality is exact, a Meta of "coverImage@2x" makes only this property true, and
		/// IsCoverImage stays false.
		/// </summary>
		public bool IsCoverImageRetina
		{
			get
			{
                if (Meta == "coverImage@2x")
                    return true;
                else
                {
                    foreach (AssetInfo metaAsset in Info)
                    {
                        if (metaAsset.Meta == "coverImage@2x")
                        {
                            return true;
                        }
                    }
                }
                return false;
			}
		}

		public string LocalFilePath
		{
			get 
			{
				// Repeats the NeedsUnzipping condition inline, so both must be kept in step if the
				// archive markers change.
				if (IsZip || IsBookZip || IsAllAssets)
				{
					// Unpacked assets resolve through the "file_unzipped" key. GetAssetFilePath in
					// Question combines this path with a file name, so it is treated as a
					// directory.
					return FileManager.FilePath (this, "file_unzipped");
				} else 
				{
					return FileManager.FilePath (this, FileField);
				}
			}
		}
	}
}
