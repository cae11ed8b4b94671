/*
 * Helpers shared by the audit screens: loader wrappers, two-color text spans, opening a file in an
 * external viewer, turning a breadcrumb into a location filter, and opening a system record
 * preview. The form lookups read cached responses from RealmManager, keep those stored for the
 * current user name and return the entity of the first one whose internal id matches, or null.
 * Removals from the downloaded action and finding lists run inside RealmManager.Update, so the
 * change is made within a write.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AlteRix;
using AlteRix.Models;
using SYDALIX.Views.ActionFindings;
using AndroidX.Core.Content;
using Android.Webkit;
using Android.Net;
using SYDALIX.Controller.BaseActivity;
using Java.IO;

namespace SYDALIX.Controller.Audit
{
    public class CreateActivity : BaseActivity.BaseActivity
    {
        public void showLoader(Action onCancel)
        {
            ShowLoading();
        }

        public void hideLoader()
        {
            HideLoading();
        }

        /// <summary>
        /// Offsets are character positions with an exclusive end, e.g. for "Name*", 0..4 and 4..5
        /// color the name and the star separately.
        /// </summary>
        public SpannableString setSpannableString(string text, int start1, int end1, Color color1, int start2, int end2, Color color2)
        {
            SpannableString styledQuestion = new SpannableString(text);
            styledQuestion.SetSpan(new ForegroundColorSpan(color1), start1, end1, 0);
            styledQuestion.SetSpan(new ForegroundColorSpan(color2), start2, end2, 0);
            return styledQuestion;
        }
        /// <summary>
        /// Opens a local file through a FileProvider content URI with read permission granted, and
        /// takes the MIME type from the extension. If no installed app can handle it, nothing
        /// happens.
        /// </summary>
        public void FileClicked(string url)
        {
            try
            {
                File file = new File(url);
                Intent intent = new Intent();
                intent.AddFlags(ActivityFlags.NewTask);
                intent.SetAction(Android.Content.Intent.ActionView);
                String extension = MimeTypeMap.GetFileExtensionFromUrl(url);
                // Lower-cased because the MIME lookup matches extensions by exact text.
                String mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
                Android.Net.Uri photoURI = FileProvider.GetUriForFile(this, "com.norlania.connect.provider", file);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(photoURI, mimeType);              
                StartActivity(intent);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
            } 
            
        }
        /// <summary>
        /// Any exception while building the filter, such as a failing id cast, yields null instead
        /// of propagating.
        /// </summary>
        public LocationFilterAPI LocationViewSource_SelectedLocation(BreadCrumModel loc)
        {
            try
            {
                return new LocationFilterAPI { Name = loc.Name, Id = (int)loc.Id, ParentId = (int)loc.ParentId, Type = loc.Type };
            }
            catch (Exception)
            {

            }
            return null;
        }
        public void ShowPreviewOfSystemRecord(RecordPreviewDetailResponse recordPreviewDetailResponse)
        {
            PreviewViewModel viewModel = new PreviewViewModel(new SystemRecordsPreviewViewModel(recordPreviewDetailResponse), SegementedType.Normal);
            // ShortformPreview receives its view model through this static property, so it has to
            // be set before the activity starts.
            Controller.ActionFindings.ShortformPreview.ViewModel = null;
            Controller.ActionFindings.ShortformPreview.ViewModel = viewModel;
            Intent resultintent = new Intent(this, typeof(Controller.ActionFindings.ShortformPreview));
            resultintent.PutExtra("Title", viewModel.GetTitle());
            resultintent.PutExtra("OpType", 0);
            StartActivity(resultintent);

        }

        /// <summary>
        /// Internal ids are compared as strings here, unlike GetAuditDetailForm, which compares
        /// ints.
        /// </summary>
        public Form GetActionsDetailForm(string internalID)
        {
            return (from x in RealmManager.GetList<ActionsDetailResponse>() where x.Username == SharedAppManager.Instance.UserName select x).ToList().FirstOrDefault(o => o.Entity.InternalId.ToString() == internalID)?.Entity;
        }

        public Form GetFindingsDetailForm(string internalID)
        {
            return (from x in RealmManager.GetList<FindingsDetailResponse>() where x.Username == SharedAppManager.Instance.UserName select x).ToList().FirstOrDefault(o => o.Entity.InternalId.ToString() == internalID)?.Entity;
        }
        /// <summary>
        /// Virtual so a derived activity can supply its own view model for the record.
        /// </summary>
        public virtual AuditCreateViewModel GetRecordViewModel(int internalId)
        {
            return new AuditCreateViewModel(GetAuditDetailForm(internalId));
        }

        public Form GetAuditDetailForm(int internalID)
        {
            return (from x in RealmManager.GetList<AuditDetailFormResponse>() where x.Username == SharedAppManager.Instance.UserName select x).ToList().FirstOrDefault(o => o.Entity.InternalId == internalID)?.Entity;
        }

        public void removeActionFromDownoadList(int recordId)
        {
            ActionsListDownloaded actionDownloadedList = RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));
            // A missing list or a record id of 0 is a no-op. Ids are stored as strings, so 42 is
            // matched against "42".
            if (actionDownloadedList == null || recordId == 0)
            {
                return;
            }
            ActionsListModel alreadyExist = actionDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());
            if (alreadyExist == null)
            {
                return;
            }
            RealmManager.Update(() => {
                actionDownloadedList.rows.Remove(alreadyExist);
            });
        }

        public void removeFindingFromDownoadList(int recordId)
        {
            FindingsListDownloaded findingDownloadedList = RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));
            if (findingDownloadedList == null || recordId == 0)
            {
                return;
            }
            FindingsListModel alreadyExist = findingDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());
            if (alreadyExist == null)
            {
                return;
            }
            RealmManager.Update(() => {
                findingDownloadedList.rows.Remove(alreadyExist);
            });
        }
    }
}
