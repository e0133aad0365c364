/*
 * Looks up a Product's assets by kind and resolves local file paths from them. Each lookup walks
 * product.Assets in order and returns the first match, or null when the list is null or nothing
 * matches. The cover lookup prefers the retina image and falls back to the ordinary one. The cover
 * path is returned only if that file exists on disk.
 */
using System;
using Android.App;
using Android.Webkit;
using Dalvinia.Data;
using Java.IO;

namespace Dalvinia.Droid
{
    public static class ProductExtensions
    {
        public static string GetAssetPath(this Product product)
        {
            if(product.Assets != null)
            {
                foreach(Asset asset in product.Assets)
                {
                    // The first asset flagged IsAllAssets wins, and its LocalFilePath is returned
                    // even if that is null or empty.
                    if(asset.IsAllAssets)
                        return asset.LocalFilePath;
                }
            }

            return null;
        }

        public static Asset GetAssetOfType(this Product product, AssetExtensions.AssetType type)
        {
            if(product.Assets != null)
            {
                foreach(Asset asset in product.Assets)
                {
                    if(asset.IsAssetType(type))
                        return asset;
                }
            }
            return null;
        }

        public static Asset GetCoverAsset(this Product product)
        {
            // First try retina
            Asset asset = product.GetAssetOfType(AssetExtensions.AssetType.CoverImageRetina);

            // Falls back only when no retina asset exists at all; a retina asset whose file is
            // missing is still chosen, and GetProductCoverImage then returns null instead of
            // trying the ordinary cover.
            if(asset == null)
                asset = product.GetAssetOfType(AssetExtensions.AssetType.CoverImage);

            return asset;
        }

        public static string GetProductCoverImage(this Product product)
        {
            Asset asset = product.GetCoverAsset();
            // Both an empty recorded path and a path whose file is gone yield null, so callers get
            // either a usable path or null.
            if(asset != null && !String.IsNullOrEmpty(asset.LocalFilePath))
                if(new File(asset.LocalFilePath).Exists())
                    return asset.LocalFilePath;

            return null;
        }

        public static bool IsLoading(this Product product)
        {
            // Reports whatever Dalvinia.IsDownloading returns for this product.
            return Dalvinia.IsDownloading(product);
        }
    }
}
