/*
 * Shows one product by delegating to a ProductPresenter created together with the fragment; the
 * presenter is attached to the inflated layout and detached when the fragment detaches.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;


namespace Dalvinia.Droid
{
    using global::Dalvinia.Data;
    public class ProductFragment : FragmentBase
    {
        private ProductPresenter mPresenter;
        private Product mProduct;

        public ProductFragment()
        {
            mPresenter = new ProductPresenter(this);
        }

        public void ShowProduct( NavigationData data, Product product )
        {
            // Kept for the toolbar title, so GetToolbarTitle needs ShowProduct to have been called
            // first.
            mProduct = product;
            mPresenter.ShowProduct( data, product );
        }

        public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState )
        {
            View root = inflater.Inflate(Resource.Layout.product_layout, container, false);
            mPresenter.Attach( root );
            return root;
        }

        public override void OnDetach()
	    {
            mPresenter.Detach();
            base.OnDetach();
        }     

        public override string GetToolbarTitle()
        {
            return mProduct.Title;
        }
    }
}
