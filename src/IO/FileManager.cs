using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using Dalvinia.Data;
using Dalvinia.Utils;

namespace Dalvinia.IO
{
	/// <summary>
	/// Files kept for entities under Dalvinia.DocumentsDirectory, in one folder per entity:
	/// "&lt;type name&gt;/&lt;id&gt;/&lt;field&gt;".
	/// </summary>
	public static class FileManager
	{
		static readonly HttpClient _httpClient = new HttpClient();

		public static string FilePath(IEntity entity, string field)
		{
			return Path.Combine(EntityDirectory(entity), field);
		}

		/// <summary>
		/// Returns the local path, or null when the download fails.
		/// </summary>
		public static string DownloadFile(IEntity entity, string field, string url)
		{
			try
			{
				string path = FilePath(entity, field);
				Directory.CreateDirectory(EntityDirectory(entity));

				using (HttpResponseMessage response = _httpClient.GetAsync(url).Result)
				{
					response.EnsureSuccessStatusCode();
					using (FileStream file = File.Create(path))
					{
						response.Content.ReadAsStreamAsync().Result.CopyTo(file);
					}
				}
				return path;
			}
			catch (Exception e)
			{
				Log.WriteLine(Log.Layer.DAL, "Failed to download {0}: {1}", url, e);
				return null;
			}
		}

		/// <summary>
		/// Downloads the archive and extracts it to the "&lt;field&gt;_unzipped" folder, whose path
		/// it returns; null on failure.
		/// </summary>
		public static string DownloadAndExtractZipFile(IEntity entity, string field, string url)
		{
			string zipPath = DownloadFile(entity, field, url);
			if (zipPath == null)
				return null;

			try
			{
				string path = FilePath(entity, field + "_unzipped");
				if (Directory.Exists(path))
					Directory.Delete(path, true);

				ZipFile.ExtractToDirectory(zipPath, path);
				return path;
			}
			catch (Exception e)
			{
				Log.WriteLine(Log.Layer.DAL, "Failed to extract {0}: {1}", zipPath, e);
				return null;
			}
		}

		public static void CopyFile(IEntity entity, string field, string sourcePath)
		{
			Directory.CreateDirectory(EntityDirectory(entity));
			File.Copy(sourcePath, FilePath(entity, field), true);
		}

		public static string FileToBase64(IEntity entity, string field)
		{
			return Convert.ToBase64String(File.ReadAllBytes(FilePath(entity, field)));
		}

		/// <summary>
		/// Removes every file kept for the entity.
		/// </summary>
		public static void Delete(IEntity entity)
		{
			DeleteDirectory(EntityDirectory(entity));
		}

		/// <summary>
		/// Removes the files of every entity of the type.
		/// </summary>
		public static void ClearEntity(Type type)
		{
			DeleteDirectory(Path.Combine(Dalvinia.DocumentsDirectory, type.Name));
		}

		static string EntityDirectory(IEntity entity)
		{
			return Path.Combine(Dalvinia.DocumentsDirectory, entity.GetType().Name, entity.Id);
		}

		static void DeleteDirectory(string path)
		{
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}
	}
}
