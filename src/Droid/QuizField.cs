/*
 * Data holders for quiz rows: a base with layout id, indexer label and background, text and
 * enabled flag, plus question, answer and explanation subclasses that add file names or colours.
 * Deriving from Java.Lang.Object lets instances pass through Java APIs.
 */
namespace Dalvinia.Droid
{
    public abstract class QuizField : Java.Lang.Object
    {
		public int Layout { get; set; }
        public string Indexer { get; set; }
		public int IndexerBackground { get; set; }
        public string Text { get; set; }
        public bool Enabled { get; set; }
    }

    public class QuestionField : QuizField
    {
        public string ThumbnailFile { get; set; }
        public string PassageFile { get; set; }
    }

    public class AnswerField : QuizField
    {
        public int IndexerColor { get; set; }
        public int TextColor { get; set; }
    }

    public class ExplanationField : QuizField
    {
        public string ThumbnailFile { get; set; }
    }
}
