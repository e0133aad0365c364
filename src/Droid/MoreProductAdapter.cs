/*
 * Lists products in a list view, sorted by title with case ignored, and reports row taps and
 * buy-button taps through delegates. The constructor copies and sorts the given products and
 * caches the free label, the button color and the icon size. Each row shows a cover from whichever
 * of the product, its sample or its full version has been fetched, then title, author and
 * publisher with fallbacks, and one trailing state: a check mark, a spinner, or an arrow with a
 * buy button. ItemLoaded replaces the product at a position, and the other progress calls just
 * redraw.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Square.Picasso;
using System.IO;
using Dalvinia.Data;
using Dalvinia.Analytics;
using Newtonsoft.Json;

namespace Dalvinia.Droid
{
  public class MoreProductAdapter : BaseAdapter
  {
    public delegate void ItemClickDelegate(int position, Product product);
    /// <summary>
    /// Called from a row tap with that row's position and the product captured when the row was
    /// built.
    /// </summary>
    public ItemClickDelegate ItemClick { get; set; }

    public delegate void BuyProductDelegate(int position, Product product);
    public BuyProductDelegate BuyProduct { get; set; }

    public delegate void TryProductDelegate(int position, Product product);

    private List<Product> mProducts = new List<Product>();
    private string mStrFree;
    private Android.Graphics.Color mBuyBtnBg;
    private int mIconWidth;
    private int mIconHeight;
    private Context mContext;
    private LayoutInflater mInflater;

    public MoreProductAdapter(Context context, List<Product> products)
    {
      mContext = context;
      mInflater = LayoutInflater.From(context);

      mStrFree = mContext.GetString(Resource.String.button_free);
      mBuyBtnBg = Util.GetColor(mContext, Resource.Color.indigo);
      mIconWidth = mContext.Resources.GetDimensionPixelSize(Resource.Dimension.product_list_icon_width);
      mIconHeight = mContext.Resources.GetDimensionPixelSize(Resource.Dimension.product_list_icon_height);

      // A null or empty list leaves the adapter empty; the caller's list is copied, so later
      // additions to it are not shown.
      if (products != null && products.Count > 0)
      {
        mProducts.AddRange(products);
        mProducts.Sort((l, r) => Util.CompareIgnoreCases(l.Title, r.Title));
      }
    }

    /// <summary>
    /// Only redraws, because each row works out its loading state from the product itself in
    /// SetupButtonsAndArrow.
    /// </summary>
    public void StartLoading(int position)
    {
      NotifyDataSetChanged();
    }

    public void ItemLoaded(int position, Product downloadedProduct)
    {
      // The position indexes the sorted list, the order GetView uses, so callers must pass a
      // position taken from this adapter.
      mProducts[position] = downloadedProduct;
      NotifyDataSetChanged();
    }

    public void LoadingFailed(int position)
    {
      NotifyDataSetChanged();
    }

    public override Java.Lang.Object GetItem(int position)
    {
      // The adapter has to return a Java object, so the product is wrapped, with a new wrapper on
      // each call.
      return new ProductObject() { Product = mProducts[position] };
    }

    public override long GetItemId(int position)
    {
      return position;
    }

    public override int Count
    {
      get { return mProducts.Count; }
    }

    public override bool IsEnabled(int position)
    {
      var product = mProducts[position];
      // A row can be clicked once the product, its sample or its full version has been fetched,
      // the same test GetCoverImage uses.
      return product.Fetched || (product.SampleProduct != null && product.SampleProduct.Fetched) || (product.FullProduct != null && product.FullProduct.Fetched);
    }

    public override View GetView(int position, View convertView, ViewGroup parent)
    {
      // Each call inflates a fresh row and convertView is not reused, so nothing from an earlier
      // row carries over.
      View view = mInflater.Inflate(Resource.Layout.product_list_item, parent, false);

      var cover = view.FindViewById<ImageView>(Resource.Id.Cover);
      var titleView = view.FindViewById<TextView>(Resource.Id.Title);
      var authorView = view.FindViewById<TextView>(Resource.Id.Author);
      var publisherView = view.FindViewById<TextView>(Resource.Id.Publisher);

      var product = mProducts[position];

      // set cover image
      var productCover = GetCoverImage(product);
      // When nothing has been fetched yet, the cover view keeps whatever the layout gives it.
      if (!string.IsNullOrEmpty(productCover))
      {
        // Loads the cover from a local file, shrunk to the icon size from resources; a smaller
        // image is not enlarged.
        Picasso.With(mContext)
                         .Load(new Java.IO.File(productCover))
                         .Resize(mIconWidth, mIconHeight)
                         .OnlyScaleDown()
                         .Into(cover);
          
      }

      // set text
      titleView.Text = product.Title;
      authorView.Text = GetAuthorName(product.Author);
      publisherView.Text = GetPublisherName(product.Publisher);

      // set up the buy/try, progress bar button and arrows
      SetupButtonsAndArrow(view, position, product);

      // setup click listener on the whole row
      view.SetClick((s, e) => {
        if (ItemClick != null)
        {
          ItemClick(position, product);
        }
      });

      return view;
    }

    private void SetupButtonsAndArrow(View view, int position, Product product)
    {
      var nextArrow = view.FindViewById(Resource.Id.NextArrow);
      var loading = view.FindViewById(Resource.Id.ProgressBar);
      var check = view.FindViewById(Resource.Id.CheckMark);

      var full = product;
      // Both full and sample fall back to the product itself when it has no separate version, so
      // the checks below also work for a single product.
      if (product.FullProduct != null) {
        full = product.FullProduct;
      }

      var sample = product;
      if (product.SampleProduct != null) {
        sample = product.SampleProduct;
      }

      // Order matters: a fetched full version shows the check mark even while a sample download is
      // still running.
      if (full.Fetched) {
        // when the full product is already downloaded
        loading.Visibility = ViewStates.Gone;
        nextArrow.Visibility = ViewStates.Invisible;
        check.Visibility = ViewStates.Visible;
      } else if (full.IsLoading() || sample.IsLoading()) {
        // when product download in progress
        loading.Visibility = ViewStates.Visible;
        nextArrow.Visibility = ViewStates.Invisible;
        check.Visibility = ViewStates.Gone;
      } else {
        // when init or download failed
        nextArrow.Visibility = ViewStates.Visible;
        loading.Visibility = ViewStates.Gone;
        check.Visibility = ViewStates.Gone;

        // The buy button is set up only in this idle or failed state; in the other two states it
        // keeps the layout's visibility.
        SetupButtons(view, position, product);
      }
    }

    private void SetupButtons (View view, int position, Product product)
    {
      // setup the buy/try buttons
      var btnBuy = view.FindViewById<TextView>(Resource.Id.BuyButton);
      // The full version is not fetched here, yet the product itself can be when it has a separate
      // full version; the button is then hidden.
      if (product.Fetched) {
        btnBuy.Visibility = ViewStates.Gone;
      } else {
        btnBuy.Background = new CapsuleDrawable(mBuyBtnBg, Android.Graphics.Color.Transparent);
        btnBuy.SetClick((s, e) => {
          if (BuyProduct != null) {
            BuyProduct(position, product);
          }
        });
        btnBuy.Text = mStrFree;
      }
    }

    private string GetAuthorName(string author)
    {
      if (!string.IsNullOrEmpty(author))
      {
        return author;
      }

      return mContext.GetString(Resource.String.explore_product_author_unknown);
    }

    private string GetPublisherName(Publisher publisher)
    {
      if (publisher != null && !string.IsNullOrEmpty(publisher.Name))
      {
        return publisher.Name;
      }

      return mContext.GetString(Resource.String.explore_product_publisher_unknown);
    }

    /// <summary>
    /// Prefers the product itself, then its sample, then its full version, and returns null when
    /// none has been fetched.
    /// </summary>
    private string GetCoverImage(Product product)
    {
      Product p = null;
      if (product.Fetched) {
        p = product;
      } else if (product.SampleProduct != null && product.SampleProduct.Fetched) {
        p = product.SampleProduct;
      } else if (product.FullProduct != null && product.FullProduct.Fetched) {
        p = product.FullProduct;
      }

      if (p != null) { return p.GetProductCoverImage(); }
      return null;
    }
  }
}
