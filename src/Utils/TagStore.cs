/*
 * Keeps string tags by key in a JSON file under the app's documents directory. Every call reads
 * the whole file, and Add or Remove rewrite it. All of this happens under one static lock, so
 * calls in this process never interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Dalvinia.Utils
{
	/// <summary>
	/// Tags (such as ETags) by key, kept in a file beside the store so they outlive the process.
	/// </summary>
	public static class TagStore
	{
		static readonly object _lock = new object();

		static string FilePath
		{
			get { return Path.Combine(Dalvinia.DocumentsDirectory, "TagStore.json"); }
		}

		public static string Get(string key)
		{
			lock (_lock)
			{
				string value;
				return Load().TryGetValue(key, out value) ? value : null;
			}
		}

		public static void Add(string key, string value)
		{
			lock (_lock)
			{
				var tags = Load();
				tags[key] = value;
				File.WriteAllText(FilePath, JsonConvert.SerializeObject(tags));
			}
		}

		public static void Remove(string key)
		{
			lock (_lock)
			{
				var tags = Load();
				// The file is rewritten only when the key was present.
				if (tags.Remove(key))
					File.WriteAllText(FilePath, JsonConvert.SerializeObject(tags));
			}
		}

		static Dictionary<string, string> Load()
		{
			// With no file yet, the set is empty, so Get returns null for every key.
			if (!File.Exists(FilePath))
				return new Dictionary<string, string>();

			return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath));
		}
	}
}
