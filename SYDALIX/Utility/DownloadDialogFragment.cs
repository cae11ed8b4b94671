/*
 * Shows a title-only alert named after the file while an AndroidDownloader fetches the url kept in
 * Arguments. Three paths lead to Finish: the download event, the downloader's action callback and
 * the Cancel button. Finish acts only once, dismissing the dialog and then calling action with the
 * saved path, or cancle when there is none.
 */
using System;
using Android.App;
using Android.OS;
using AlteRix;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace SYDALIX.Utility
{
    /// <summary>
    /// Downloads an attachment to the app's attachments folder while showing a dialog with a cancel button.
    /// When the file is saved the dialog closes and action gets its path; cancle runs when the user cancels
    /// or the download fails.
    /// </summary>
    public class DownloadDialogFragment : DialogFragment
    {
        #region Variable declaration

        /// <summary>
        /// Kept in the Arguments bundle rather than in fields, so the values are still there if the
        /// system re-creates the fragment.
        /// </summary>
        private const string FileNameKey = "fileName";
        private const string UrlKey = "url";

        public Action<string> action;
        public Action cancle;

        private AndroidDownloader downloader;
        /// <summary>
        /// Set by the first Finish. Later calls, such as a download event arriving after Cancel,
        /// are ignored, so only one of action and cancle ever runs.
        /// </summary>
        private bool isFinished;

        #endregion

        /// <summary>
        /// A dialog that downloads the file at the address under the given name.
        /// </summary>
        public static DownloadDialogFragment getInstance(string fileName, string url)
        {
            var fragment = new DownloadDialogFragment();
            var arguments = new Bundle();
            arguments.PutString(FileNameKey, fileName);
            arguments.PutString(UrlKey, url);
            fragment.Arguments = arguments;
            return fragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var fileName = Arguments?.GetString(FileNameKey);
            // The back button and outside touches do not close the dialog; only Cancel or Finish
            // do.
            Cancelable = false;
            var builder = new AlertDialog.Builder(Activity);
            builder.SetTitle(fileName);
            builder.SetNegativeButton(DisplayStrings.Common.Cancel.Localised(), (sender, args) =>
            {
                Finish(null);
            });
            return builder.Create();
        }

        public override void OnStart()
        {
            base.OnStart();
            // OnStart runs each time the fragment becomes visible, and this check starts the
            // download only once per instance.
            if (downloader != null)
            {
                return;
            }
            downloader = new AndroidDownloader();
            downloader.OnFileDownloaded += Downloader_OnFileDownloaded;
            // Any call of the downloader's action counts as a cancel: Finish(null) runs cancle.
            downloader.action = () => Finish(null);
            downloader.DownloadFileWithCredientails(Arguments?.GetString(FileNameKey) ?? string.Empty, Arguments?.GetString(UrlKey) ?? string.Empty, string.Empty);
        }

        private void Downloader_OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            var activity = Activity;
            if (activity == null)
            {
                // Without an activity, Finish runs on the event's own thread. When FileSaved is
                // false the null path leads to cancle.
                Finish(e.FileSaved ? e.Filepath : null);
                return;
            }
            activity.RunOnUiThread(() => Finish(e.FileSaved ? e.Filepath : null));
        }

        private void Finish(string filePath)
        {
            if (isFinished)
            {
                return;
            }
            isFinished = true;
            if (Dialog != null && Dialog.IsShowing)
            {
                Dismiss();
            }
            if (filePath != null)
            {
                action?.Invoke(filePath);
            }
            else
            {
                cancle?.Invoke();
            }
        }
    }
}
