/*
 * Shows the subtopics of one topic by handing the topic and its children to a
 * ProductTopicsPresenter built with this fragment. OnViewCreated attaches the presenter to the
 * view, and OnDestroyView detaches it. The topic stored by ShowTopics also supplies the toolbar
 * title and the tracked screen event.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// The subtopics of one topic, on the topics page layout; ShowTopics must be called before the
    /// view is created.
    /// </summary>
    public class ProductSubtopicsFragment : FragmentBase
    {
        private ProductTopicsPresenter mPresenter;
        private Product mProduct;
        private Category mTopic;

        public ProductSubtopicsFragment()
        {
            // Created in the constructor so that ShowTopics can pass data to it before any view
            // exists.
            mPresenter = new ProductTopicsPresenter(this);
        }

        public void ShowTopics(NavigationData data, Product product, Category topic, IReadOnlyCollection<Category> children)
        {
            mProduct = product;
            mTopic = topic;
            mPresenter.ShowTopics(data, product, topic, children);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_product_topic, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            mPresenter.Attach(view);
            DalviniaAnalytics.Track(new CategoryScreenEvent(mProduct, mTopic));
        }

        public override void OnDestroyView()
        {
            mPresenter.Detach();
            base.OnDestroyView();
        }

        public override string GetToolbarTitle()
        {
            // Needs ShowTopics first, because mTopic is null until then.
            return mTopic.Title;
        }
    }
}
