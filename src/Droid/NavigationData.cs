using System.Collections.Generic;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// A data object used to pass as arguments in navigation selections.
    /// </summary>
    public class NavigationData
    {
        /// <summary>
        /// Set by the screen that starts navigation; Navigator reads it on the qualification list
        /// without a null check.
        /// </summary>
        public Qualification Qualification
        {
            get;
            set;
        }

        public Subject Subject
        {
            get;
            set;
        }

        public Product Product
        {
            get;
            set;
        }

        public Examiner Examiner
        {
            get;
            set;
        }

        /// <summary>
        /// Filled only when more than one product is to be shown; a single product goes into
        /// Product instead.
        /// </summary>
        public IReadOnlyCollection<Product> ProductList
        {
            get;
            set;
        }

        /// <summary>
        /// Bought Products Category, Paste Papers/Exam Date, User Guides
        /// </summary>
        public Category Category
        {
            get;
            set;
        }
    }
}
