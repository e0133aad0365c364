/*
 * Writes log lines to standard error, prefixed with the layer. string.Format is applied only when
 * arguments are given, so braces in a bare message print unchanged.
 */
using System;

namespace Dalvinia.Utils
{
	public static class Log
	{
		public enum Layer { AL, BL, DAL, DL, SAL }

		public enum Type { Exceptions }

		public static void WriteLine(Layer layer, string format, params object[] args)
		{
			Console.Error.WriteLine("[{0}] {1}", layer, args.Length > 0 ? string.Format(format, args) : format);
		}

		public static void WriteLine(Layer layer, Type type, string format, params object[] args)
		{
			WriteLine(layer, type + ": " + (args.Length > 0 ? string.Format(format, args) : format));
		}
	}
}
