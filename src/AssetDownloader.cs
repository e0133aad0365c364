/*
 * Starts background downloads of assets through a task collection keyed by the asset itself, so a
 * request for an asset already being fetched starts nothing new. Each run records success or
 * failure on the asset and then saves its context.
 */
using System;
using System.Threading.Tasks;
using Dalvinia.IO;
using Dalvinia.Utils;
using Dalvinia.Data;

namespace Dalvinia
{
    static class AssetDownloader
	{
        static CoalescedTaskCollection<Asset> _assetDownloadTasks
            = new CoalescedTaskCollection<Asset>();

        public static void DownloadAsset(Asset asset)
        {
            // Nothing starts for a null asset, one already downloaded, one with an empty path, or
            // one whose download is already running.
            if ( asset != null &&
                 !asset.IsDownloaded &&
                 !String.IsNullOrEmpty(asset.Path) &&
                 !IsDownloadingAsset(asset) )
            {
                _assetDownloadTasks.Run(asset, () => 
                {
                    DebugTimer.Time(Log.Layer.BL, "Asset Download [" + asset.Id + "]", () =>
                    {
                        Dalvinia.Relentlessly(() =>
                        {
                            string remotePath = null;
                            // Zipped assets are downloaded and extracted, and others are
                            // downloaded as is. Either way, a null return is treated as failure
                            // below.
                            if ( asset.NeedsUnzipping )
                                remotePath = FileManager.DownloadAndExtractZipFile(asset, "file", asset.Path);
                            else
                                remotePath = FileManager.DownloadFile(asset, "file", asset.Path);

                            // A non-null path sets IsDownloaded and clears HasDownloadFailed, and
                            // null does the reverse. Both outcomes are persisted by the Save that
                            // follows.
                            if ( remotePath != null )
                            {
                                asset.IsDownloaded = true;
                                asset.HasDownloadFailed = false;
                            }
                            else
                            {
                                asset.IsDownloaded = false;
                                asset.HasDownloadFailed = true;
                            }
                            asset.Context.Save();
                        });
                    });
                });
            }
        }

        public static bool IsDownloadingAsset(Asset asset)
        {
            return _assetDownloadTasks.IsRunningTaskForToken(asset);
        }

        /// <summary>
        /// Returns the running task so callers can await it, or null when no download is in
        /// progress for this asset.
        /// </summary>
        public static Task DownloadTaskForAsset(Asset asset)
        {
            var coalescer = _assetDownloadTasks.CoalescerForToken(asset);
            if ( coalescer != null )
                return coalescer.RunningTask;

            return null;
        }
	}
}
