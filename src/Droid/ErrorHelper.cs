/*
 * Maps load and account failures to string resources and shows them as alert dialogs through
 * AlertHelper. Loading errors choose between a network message, an authorisation message and a
 * generic one. Account errors go through GetErrorMessage, which also checks for invalid input and
 * for an email field.
 */
using Android.Content;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    public class ErrorHelper
    {
        #region Public-facing Helper Methods

        /// <summary>
        /// Shows the generic network message with title id 0. The button label defaults to the
        /// platform OK string.
        /// </summary>
        public static void ShowNetworkError(Context context, int okString = Android.Resource.String.Ok)
        {
            AlertHelper.ShowWithOkButton(context, 0, Resource.String.Error_DataLoad_Network, okString);
        }

        public static void ShowUnknownError(Context context, int okString = Android.Resource.String.Ok)
        {
            AlertHelper.ShowWithOkButton(context, 0, Resource.String.Error_DataLoad_Other, okString);
        }

        /// <summary>
        /// A null error falls back to the generic message. NetworkFailure is tested before
        /// AuthorisationFailure, so an error with both flags set shows the network message.
        /// </summary>
        public static void ShowLoadingError(Context context, int errTitleId, IError error, int okString = Android.Resource.String.Ok)
        {
            int errorMsgId = Resource.String.Error_DataLoad_Other;
            if (error != null)
            {
                if (error.NetworkFailure) errorMsgId = Resource.String.Error_DataLoad_Network;
                else if (error.AuthorisationFailure) errorMsgId = Resource.String.Error_DataLoad_Auth;
            }
            AlertHelper.ShowWithOkButton(context, errTitleId, errorMsgId, okString);
        }

        /// <summary>
        /// Chooses the message the same way as ShowLoadingError but shows two buttons. OnOk runs
        /// for the first button and OnCancel, which is null by default, for the second.
        /// </summary>
        public static void ShowLoadingErrorWithRetry(Context context, int errTitleId, IError error, int okString, System.Action OnOk, int cancelString = Android.Resource.String.Cancel, System.Action OnCancel = null)
        {
            int errorMsgId = Resource.String.Error_DataLoad_Other;
            if (error != null)
            {
                if (error.NetworkFailure) errorMsgId = Resource.String.Error_DataLoad_Network;
                else if (error.AuthorisationFailure) errorMsgId = Resource.String.Error_DataLoad_Auth;
            }
            AlertHelper.ShowWithBothButtons(context, errTitleId, errorMsgId, okString, OnOk, cancelString, OnCancel);
        }

        public static void ShowAccountError(Context context, int errTitleId, IError error, int okString = Android.Resource.String.Ok)
        {
            AlertHelper.ShowWithOkButton(context, errTitleId, GetErrorMessage(error), okString);
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Expects a non-null error. InvalidData takes priority over the other flags: an "email"
        /// key in Fields gives the invalid-email message, and any other key gives the generic login
        /// one. An authorisation failure also gives the generic login message.
        /// </summary>
        private static int GetErrorMessage(IError error)
        {
            if (error.InvalidData)
            {
                if (error.Fields.ContainsKey("email")) return Resource.String.Login_Error_InvalidEmail;
                else return Resource.String.Login_Error_Other;
            }
            else if (error.AuthorisationFailure)
            {
                return Resource.String.Login_Error_Other;
            }
            else if (error.NetworkFailure)
            {
                return Resource.String.Error_DataLoad_Network;
            }
            return Resource.String.Error_DataLoad_Other;
        }

        #endregion
    }
}
