using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace Dalvinia.Tests
{
	/// <summary>
	/// The app as its start command runs it: a fresh stubs/Server and the device (stubs/Device) booting a fresh
	/// install pointed at it. Run gives one device command and returns the screen it printed.
	/// </summary>
	public sealed class AppSession : IDisposable
	{
		public WebApplication Server { get; private set; }
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "dalvinia-device-" + Guid.NewGuid().ToString("N"));
		public DeviceProcess Device { get; private set; }

		public AppSession(params string[] serverArgs)
		{
			Server = DalviniaServer.Create(new[] { "--urls", "http://127.0.0.1:0" }.Concat(serverArgs).ToArray());
			Server.StartAsync().Wait();
			Device = DeviceProcess.Start(DataDir, Server.Urls.First() + "/");
		}

		public string Output => Device.Output;

		public string Run(string command) { return Device.Run(command); }

		/// <summary>Runs the commands in turn; returns the last screen.</summary>
		public string Run(params string[] commands)
		{
			string screen = null;
			foreach (var command in commands) screen = Device.Run(command);
			return screen;
		}

		/// <summary>Looks again until no download shows its progress in a row; returns the last screen.</summary>
		public string Settle()
		{
			string screen;
			int i = 0;
			do screen = Run("screen"); while (screen.Contains("/100)") && ++i < 60);
			return screen;
		}

		/// <summary>Looks again until text has shown since seen (screens already printed); returns seen and the screens
		/// after it.</summary>
		public string Until(string text, string seen = "")
		{
			for (int i = 0; i < 40 && !seen.Contains(text); i++) seen += Run("screen");
			return seen;
		}

		/// <summary>Stops the server, runs whileDown, and starts it again at the same address; its users and their
		/// state stay, as the server keeps them in its statics.</summary>
		public void ServerDown(Action whileDown)
		{
			string url = Server.Urls.First();
			Server.StopAsync().Wait();
			whileDown();
			Server = ServerFixture.Start(url);
		}

		/// <summary>Ends the app process and starts it again on the same files, as a user reopening it;
		/// whileStopped runs between.</summary>
		public string Restart(Action whileStopped = null)
		{
			Device.Dispose();
			whileStopped?.Invoke();
			Device = DeviceProcess.Start(DataDir, Server.Urls.First() + "/");
			return Device.Output;
		}

		public void Dispose()
		{
			Device.Dispose();
			Server.StopAsync().Wait();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
