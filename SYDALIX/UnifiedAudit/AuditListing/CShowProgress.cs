/*
 * Keeps one modal loading spinner for the whole process in the static mDialog field. showProgress
 * first dismisses any dialog still held, then builds a transparent, non-cancelable dialog from the
 * Progress layout and shows it. hideProgress dismisses that dialog and clears the field. Because
 * the field is static, a hide from any caller closes the spinner, whichever caller showed it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

using System;
using System.Runtime.CompilerServices;

namespace SYDALIX.UnifiedAudit.AuditListing
{
    public sealed class CShowProgress
    {
        private static readonly Lazy<CShowProgress> lazy = new Lazy<CShowProgress>(() => new CShowProgress());

        public static CShowProgress mCShowProgress => lazy.Value;

        public static Dialog mDialog;

        public static CShowProgress getInstance()
        {

            return mCShowProgress;

        }

        public CShowProgress() { }

        /// <summary>
        /// The Synchronized attribute serialises showProgress calls on the instance. Without it,
        /// two calls could each build and show a dialog while only one stays referenced. Exceptions
        /// are swallowed, so a failed call returns normally with no dialog shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void showProgress(Context mContext)
        {
            try
            {

                if (mDialog != null)
                {
                    try
                    {
                        mDialog.Dismiss();
                    }
                    catch (Exception)
                    {

                    }
                }

                mDialog = null;
                mDialog = new Dialog(mContext);

                mDialog.SetContentView(Resource.Layout.Progress);

                mDialog.FindViewById(Resource.Id.progressBar).Visibility = ViewStates.Visible;

                mDialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                mDialog.SetCancelable(false);

                mDialog.SetCanceledOnTouchOutside(false);

                mDialog.Show();

            }
            catch (Exception)
            {

            }
        }

        public void hideProgress()
        {

            if (mDialog != null)
            {
                try
                {
                    mDialog.Dismiss();
                }
                catch (Exception)
                {

                }
                // Clearing the field makes a second hideProgress call do nothing.
                mDialog = null;
            }
        }
    }
}
