/*
 * A list screen of products. It hands its data and view to ProductsPresenter. MainPresenter calls
 * ShowProducts before the fragment is shown, and OnViewCreated reads the title and attaches the
 * presenter to the inflated view.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
	public class ProductsFragment : FragmentBase
	{
		private ProductsPresenter mPresenter;
		private string mTitle;

		public ProductsFragment()
		{
			mPresenter = new ProductsPresenter(this);
		}

		public void ShowProducts(NavigationData data, IReadOnlyCollection<Product> products)
		{
			mPresenter.ShowProducts(data, products);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.fragment_products, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// String resources need an attached context, so the title is read here. OnResume in
			// FragmentBase later shows it in the toolbar.
			mTitle = GetString(Resource.String.products_title);
			mPresenter.Attach(view);
		}

		public override string GetToolbarTitle()
		{
			return mTitle;
		}
	}
}
