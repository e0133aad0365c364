/*
 * Plain data holders for progress rows; deriving from Java.Lang.Object lets instances go where
 * Android APIs expect Java objects.
 */
using System;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Dalvinia.Droid
{
    public class ProgressObject : Object
    {
        public string Title { get; set; }
        public string Text { get; set; }

        public int Score { get; set; }
        public string PercentageText { get; set; }
        public bool IsHeader { get; set; }
    }

    public class ProgressQuizHistoryObject : ProgressObject
    {
    }
}
