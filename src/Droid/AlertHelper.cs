/*
 * Builds and shows AlertDialogs with one, two or three buttons from resource ids or strings, plus
 * one dialog built from a custom layout. Each standard variant starts a fresh AlertDialog.Builder
 * and adds the title and message only when they are given. It then wires each button to its
 * optional callback, or to an empty handler so the button still appears and closes the dialog, and
 * shows it. The layout overload instead inflates a view and shows the dialog before attaching
 * click handlers to buttons found in that view, so the dialog closes only when those handlers call
 * Dismiss.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Dalvinia.Droid
{
	public class AlertHelper
	{
		/// <summary>
		/// Receives the inflated custom view when its OK button is pressed; returning false keeps
		/// the dialog open.
		/// </summary>
		public delegate bool Validate(View view);
		public delegate void OkPressed(View view);
		public delegate void CancelPressed(View view);

		public static void ShowWithOkButton(Context context, int title, int message, int okString = Android.Resource.String.Ok, System.Action OnOk = null)
		{
			var builder = new Android.App.AlertDialog.Builder(context);
			// A title or message id of 0 means "none" and is skipped.
			if (title != 0)
				builder.SetTitle(title);
			if (message != 0)
				builder.SetMessage(message);
			if (OnOk != null)
				builder.SetPositiveButton(okString, (sender, e) => { OnOk(); });
			else
				builder.SetPositiveButton(okString, (sender, e) => { });
			builder.Show();
		}

		public static void ShowWithOkButton(Context context, int title, string message, int okString = Android.Resource.String.Ok, System.Action OnOk = null)
		{
			var builder = new Android.App.AlertDialog.Builder(context);
			if (title != 0)
				builder.SetTitle(title);
			// A null or empty message string leaves the dialog without a message.
			if (!string.IsNullOrEmpty(message))
				builder.SetMessage(message);
			if (OnOk != null)
				builder.SetPositiveButton(okString, (sender, e) => { OnOk(); });
			else
				builder.SetPositiveButton(okString, (sender, e) => { });
			builder.Show();
		}

		public static void ShowWithBothButtons(Context context, int title, int messageId, int okString = Android.Resource.String.Ok, System.Action OnOk = null, int cancelString = Android.Resource.String.Cancel, System.Action OnCancel = null)
		{
		    // An id of 0 becomes a null message, which the string overload treats as no message;
		    // for example, messageId 0 shows only the title and the buttons.
		    var message = messageId != 0 ? context.GetString( messageId ) : null;
		    ShowWithBothButtons(context, title, message, okString, OnOk, cancelString, OnCancel);
        }

        public static void ShowWithBothButtons(Context context, int title, string message, int okString = Android.Resource.String.Ok, System.Action OnOk = null, int cancelString = Android.Resource.String.Cancel, System.Action OnCancel = null)
		{
			var builder = new Android.App.AlertDialog.Builder(context);
			if (title != 0)
				builder.SetTitle(title);
			// Here only null is skipped, so an empty string still sets an empty message, unlike
			// the single-button string overload.
			if (message != null)
				builder.SetMessage(message);
			if (OnOk != null)
				builder.SetPositiveButton(okString, (sender, e) => { OnOk(); });
			else
				builder.SetPositiveButton(okString, (sender, e) => { });
			if (OnCancel != null)
				builder.SetNegativeButton(cancelString, (sender, e) => { OnCancel(); });
			else
				builder.SetNegativeButton(cancelString, (sender, e) => { });
			builder.Show();
		}

		/// <summary>
		/// The third button is registered as the neutral button and labelled by leftBtnString.
		/// </summary>
		public static void ShowWithThreeButtons(Context context, int title, int message,int okString, System.Action OnOk, int cancelString, System.Action OnCancel, int leftBtnString, System.Action OnLeftBtnClick)
		{
			var builder = new Android.App.AlertDialog.Builder(context);
			if (title != 0)
				builder.SetTitle(title);
			if (message != 0)
				builder.SetMessage(message);
			if (OnOk != null)
				builder.SetPositiveButton(okString, (sender, e) => { OnOk(); });
			else
				builder.SetPositiveButton(okString, (sender, e) => { });
			if (OnCancel != null)
				builder.SetNegativeButton(cancelString, (sender, e) => { OnCancel(); });
			else
				builder.SetNegativeButton(cancelString, (sender, e) => { });
			if (OnLeftBtnClick != null)
				builder.SetNeutralButton(leftBtnString, (sender, e) => { OnLeftBtnClick(); });
			else
				builder.SetNeutralButton(leftBtnString, (sender, e) => { });
			builder.Show();
		}

		public static void ShowWithBothButtons(Context context, int layoutId, Validate OnValidate, OkPressed OnOk, CancelPressed OnCancel)
		{
			var builder = new Android.App.AlertDialog.Builder(context);
			View view = LayoutInflater.From(context).Inflate(layoutId, null);
			builder.SetView(view);
			var dialog = builder.Create();
			// The dialog is shown before the buttons are looked up, and the layout must contain
			// Button views with ids btn_ok and btn_cancel.
			dialog.Show();

			var btnOk = view.FindViewById<Button>(Resource.Id.btn_ok);
			var btnCancel = view.FindViewById<Button>(Resource.Id.btn_cancel);
			btnOk.SetClick((s, e) =>
				{
					// A null validator counts as success; OnOk runs before Dismiss, so it can
					// still read the view's fields.
					if (OnValidate == null || OnValidate(view))
					{
						if (OnOk != null)
							OnOk(view);
						dialog.Dismiss();
					}
				});
			btnCancel.SetClick((s, e) =>
				{
					if (OnCancel != null)
						OnCancel(view);
					// Cancel skips validation and always dismisses.
					dialog.Dismiss();
				});
		}
	}
}
