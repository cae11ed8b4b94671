using System;
using Android.App;
using Android.Content;
using AlteRix;

namespace SYDALIX.Views.Alert
{
    /// <summary>
    /// Alerts called on a screen (this.alertDialogShow, this.changeAlertTwo).
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// The button of a two-choice alert that was tapped: ONE is the positive (right) button, titled by the
        /// last choice; TWO the other choice.
        /// </summary>
        public enum UIAlertReturn
        {
            /// <summary>
            /// The negative (cancel) button also reports this value.
            /// </summary>
            CANCEL = 0,
            ONE = 1,
            TWO = 2
        }

        /// <summary>
        /// Shows an alert; see CommonFunctionality.alertDialogShow.
        /// </summary>
        public static void alertDialogShow(this Context context, string title, string message, Action positiveAction = null, Action negativeAction = null, bool isCancelable = true, string positiveTitle = null, string negativeTitle = null)
        {
            CommonFunctionality.alertDialogShow(context, title, message, positiveAction, negativeAction, isCancelable, positiveTitle, negativeTitle);
        }

        /// <summary>
        /// Shows an alert with two choices and a cancel button; the completion gets the UIAlertReturn value
        /// of the tapped button (as an int).
        /// </summary>
        public static void changeAlertTwo(this Context context, string title, string cancelTitle, string firstTitle, string secondTitle, Action<int> completion)
        {
            var builder = new AlertDialog.Builder(context);
            // A null or empty title leaves the alert without a title.
            if (!string.IsNullOrEmpty(title))
            {
                builder.SetTitle(title);
            }
            // Dismissing with back or an outside tap calls no completion, because only the button
            // handlers invoke it.
            builder.SetCancelable(true);
            builder.SetPositiveButton(secondTitle, (sender, args) => completion?.Invoke((int)UIAlertReturn.ONE));
            builder.SetNeutralButton(firstTitle, (sender, args) => completion?.Invoke((int)UIAlertReturn.TWO));
            builder.SetNegativeButton(cancelTitle, (sender, args) => completion?.Invoke((int)UIAlertReturn.CANCEL));
            builder.Create().Show();
        }
    }
}
