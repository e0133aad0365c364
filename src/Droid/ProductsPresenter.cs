/*
 * Backs the product list. It copies the products it is given, binds them to a ListView when
 * attached, and on a tap writes the chosen product into the shared NavigationData and hands it to
 * the navigator. It records a screen event on attach and a selection event before navigating.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
	public class ProductsPresenter
	{
		private NavigationData mData;
		private List<Product> mProductList;
		private ListView mListView;
		private BaseAdapter mListAdapter;
		private INavigatorProvider mNavigatorProvider;

		public ProductsPresenter(INavigatorProvider provider)
		{
			mNavigatorProvider = provider;
		}

		public void ShowProducts(NavigationData data, IReadOnlyCollection<Product> products)
		{
			mData = data;
			// A null collection leaves an empty list. A non-null one is copied, so the adapter
			// doesn't see later changes to the caller's collection.
			mProductList = new List<Product>();
			if (products != null)
			{
				mProductList.AddRange(products);
			}
		}

		public void Attach(View rootView)
		{
			if (rootView == null)
				return;

			mListView = rootView.FindViewById<ListView>(Resource.Id.list_view);
			if (mListView != null)
			{
				mListAdapter = new ProductAdapter(rootView.Context, mProductList);
				mListView.Adapter = mListAdapter;
				mListView.ItemClick += OnListItemClick;
			}

			// The screen event is sent whether or not the list view was found.
			DalviniaAnalytics.Track(new ProductChoiceScreenEvent(mData.Qualification, mData.Subject));
		}

		public void OnProductClick(int position)
		{
			var item = mListAdapter.GetItem(position) as ProductObject;
			// The product is stored in the NavigationData passed along, so later screens read it
			// from there.
			mData.Product = item.Product;

			DalviniaAnalytics.Track(new ProductSelectedEvent(item.Product));

			mNavigatorProvider.Navigator.Next(NavigationScreen.PRODUCT_LIST, NavigationAction.SELECT_PRODUCT, mData);
		}

		private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs args)
		{
			OnProductClick(args.Position);
		}
	}
}
