// Stand-in for Java.IO (File, ICloseable, IOException) over System.IO.
using System;
using System.IO;

namespace Java.IO
{
	public partial interface ICloseable
	{
		void Close();
	}

	public partial class IOException : System.Exception
	{
		public IOException() { }
		public IOException(string message) : base(message) { }

		public void PrintStackTrace() { Console.Error.WriteLine(ToString()); }
	}

	public partial class File : Java.Lang.Object
	{
		private readonly string path;

		public File(string pathname) { path = pathname; }
		public File(string parent, string child) { path = System.IO.Path.Combine(parent, child); }
		public File(File parent, string child) : this(parent.path, child) { }

		/// <summary>
		/// Unlike Java's getAbsolutePath, this resolves ".." segments.
		/// </summary>
		public string AbsolutePath { get { return System.IO.Path.GetFullPath(path); } }

		public bool Exists() { return System.IO.File.Exists(path) || Directory.Exists(path); }

		public bool Mkdirs()
		{
			if (Exists()) return false;
			try { Directory.CreateDirectory(path); return true; }
			catch (System.Exception) { return false; }
		}

		public override string ToString() { return path; }
	}
}
