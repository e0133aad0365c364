/*
 * Thin static wrappers over Android's Log that tag every message with one fixed tag. There is one
 * method per level (error, warning, debug, verbose), and each has an overload that also passes an
 * exception so its stack trace is logged.
 */
using System;
using Android.Util;

namespace Dalvinia.Droid
{
    public class Debugger
    {
        /// <summary>
        /// Shared by all eight methods, so their logcat output can be filtered by this one tag.
        /// </summary>
        private static readonly string TAG = "Dalvinia";

        public static void E(string message)
        {
            Log.Error(TAG, message);
        }

        public static void W(string message)
        {
            Log.Warn(TAG, message);
        }

        public static void D(string message)
        {
            Log.Debug(TAG, message);
        }

        public static void V(string message)
        {
            Log.Verbose(TAG, message);
        }

        public static void E(string message, Exception e)
        {
            Log.Error(TAG, message, e);
        }

        public static void W(string message, Exception e)
        {
            Log.Warn(TAG, message, e);
        }

        public static void D(string message, Exception e)
        {
            Log.Debug(TAG, message, e);
        }

        public static void V(string message, Exception e)
        {
            Log.Verbose(TAG, message, e);
        }
    }
}
