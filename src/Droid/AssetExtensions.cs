/*
 * Maps an AssetType value onto the matching boolean flag of an Asset, so callers can pick assets
 * by enum rather than by naming each flag; ProductExtensions uses it when searching a product's
 * asset list.
 */
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    public static class AssetExtensions
    {
        public enum AssetType
        {
            AllAssets,
            Zip,
            BookZip,
            CoverImage,
            CoverImageRetina
        }

        public static bool IsAssetType(this Asset asset, AssetType type)
        {
            if(type == AssetType.AllAssets)
                return asset.IsAllAssets;
            else if(type == AssetType.BookZip)
                return asset.IsBookZip;
            else if(type == AssetType.CoverImage)
                return asset.IsCoverImage;
            else if(type == AssetType.CoverImageRetina)
                return asset.IsCoverImageRetina;
            else if(type == AssetType.Zip)
                return asset.IsZip;

            // Reached only for a value outside the five declared names, such as a cast integer, so
            // such a request never matches an asset.
            return false;
        }
    }
}
