using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// A row in the topics list: a category, a header row or a swipe hint.
    /// </summary>
    public class TopicItem
    {
        public bool IsHeader { get; set; }
        public string HeaderTitle { get; set; }
        public Category Category { get; set; }

        public bool IsLearnt { get; set; }
        public bool IsUpdating { get; set; }

        public bool IsEnabled
        {
            get { return !IsHeader; }
        } 

        public bool IsSwipable
        {
            get
            {
                // Must be checked only for non-header items that have a category.
                return !IsHeader && Category.ContentCount > 0;
            }
        }

        /// <summary>
        /// Puts unlearnt topics first, then the header, then learnt topics, with case-insensitive
        /// title order inside each group.
        /// </summary>
        public int CompareTo(TopicItem other)
        {
            // If either is a header, put it between the unlearnt and the learnt ones
            if(IsHeader) return other.IsLearnt ? -1 : 1;
            if(other.IsHeader) return IsLearnt ? 1 : -1;
            
            // Put the unlearnt ones first
            if(IsLearnt != other.IsLearnt) return IsLearnt ? 1 : -1;
            
            // Sort them by title
            return Util.CompareIgnoreCases(Category.Title, other.Category.Title);       
        }
    }

    /// <summary>
    /// Marker type recognised by the adapter to show the swipe hint row.
    /// </summary>
    class SwipeHintItem : TopicItem
    {
        public SwipeHintItem()
        {
        }
    }
}
