using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// The app started by stubs/Device, as its start command starts it, against stubs/Server.
	/// </summary>
	[Collection("DefaultContext")]
	public class StartTests
	{
		[Fact]
		public void StartShowsTheServersQualifications()
		{
			var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
			var names = data["qualifications"].AsArray().Select(q => (string)q["name"]).ToList();
			using (var device = new AppSession())
			{
				var screen = device.Run("wait " + names.Last());

				Assert.StartsWith("== SplashActivity", device.Output);
				Assert.StartsWith("== MainActivity", screen);
				foreach (var name in names)
					Assert.Matches(@"\[\d+\] " + Regex.Escape(name), screen);
			}
		}
	}
}
