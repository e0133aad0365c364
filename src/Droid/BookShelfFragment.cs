/*
 * Lists a given set of products in a RecyclerView through a BookAdapter and wires its tap, delete
 * and download callbacks. ShowProducts must run before the view is created, because OnViewCreated
 * builds the adapter from mProducts and tracks the screen from mData. The async delete and
 * download handlers await the service and then check mAttached, so they leave the adapter and
 * Activity alone once the view is gone. A tap stores the book in the shared NavigationData and
 * moves on to the next screen.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// The fetched products of a subject or qualification as a swipeable book list: a tap opens a
    /// book, the menu deletes it, and a deleted book can be downloaded again.
    /// </summary>
    public class BookShelfFragment : FragmentBase
    {
        /// <summary>
        /// Shared navigation state: OnBookClick writes the chosen product into it, and the screen
        /// and download events read its qualification and subject.
        /// </summary>
        private NavigationData mData;
        private List<Product> mProducts;
        private BookAdapter mAdapter;
        private string mTitle;
        /// <summary>
        /// True only between OnViewCreated and OnDestroyView; the async handlers check it after
        /// each await.
        /// </summary>
        private bool mAttached = false;

        public BookShelfFragment() { }

        /// <summary>
        /// Only stores its arguments; OnViewCreated reads both of them.
        /// </summary>
        public void ShowProducts(NavigationData data, List<Product> products)
        {
            mData = data;
            mProducts = products;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_bookshelf, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // GetToolbarTitle returns null until this line has run.
            mTitle = GetString(Resource.String.products_title);
            mAttached = true;

            mAdapter = new BookAdapter(Activity, mProducts);
            mAdapter.ClickItem = OnBookClick;
            mAdapter.DeleteItem = OnDeleteBook;
            mAdapter.DownloadItem = OnDownloadBook;

            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            recyclerView.SetAdapter(mAdapter);

            DalviniaAnalytics.Track(new BookshelfScreenEvent(mData.Qualification, mData.Subject));
        }

        public override void OnDestroyView()
        {
            mAttached = false;
            base.OnDestroyView();
        }

        public override string GetToolbarTitle()
        {
            return mTitle;
        }

        private void OnBookClick(int position, Product product)
        {
            mData.Product = product;
            DalviniaAnalytics.Track(new ProductSelectedEvent(product));
            Navigator.Next(NavigationScreen.PRODUCT_LIST, NavigationAction.SELECT_PRODUCT, mData);
        }

        private async void OnDeleteBook(int position, Product product)
        {
            await Dalvinia.DeleteProduct(product);
            // Redraws the row once the delete finishes, unless the view was destroyed in the
            // meantime.
            if (mAttached)
                mAdapter.NotifyItemChanged(position);
        }

        private async void OnDownloadBook(int position, Product product)
        {
            var task = Dalvinia.DownloadProduct(mData.Subject, product);
            // The row reads the running download and shows its progress bar.
            mAdapter.NotifyItemChanged(position);

            // By now the view may be gone; the early return leaves the adapter and Activity
            // untouched, although the download has already ended.
            IResult<Product> result = await task;
            if (!mAttached)
                return;

            if (result.Success)
            {
                // Passes the product from the result, not the tapped one, so the row holds what
                // the download returned.
                mAdapter.ItemLoaded(position, result.Result);
                DalviniaAnalytics.Track(new ProductDownloadedEvent(mData.Qualification, mData.Subject, result.Result));
            }
            else
            {
                // Redraws the row now that the download has ended, then shows the error in a
                // dialog.
                mAdapter.NotifyItemChanged(position);
                ErrorHelper.ShowLoadingError(Activity, 0, result.Error, Android.Resource.String.Ok);
                DalviniaAnalytics.Track(new ProductDownloadFailedEvent(mData.Qualification, mData.Subject, product, result.Error));
            }
        }
    }
}
