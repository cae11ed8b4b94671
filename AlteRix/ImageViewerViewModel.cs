/*
 * Backs an attachment viewer by keeping its own list of audit attachments, a selected index, and
 * the audit, question and action or finding ids that locate the media. Index-based getters return
 * one attachment's URL, bytes, title or focus flag, or an empty value when the index is out of
 * range. Setters write through RealmManager.Update. Uploads go through the list in order, stop at
 * the first failure and pass each returned attachment to ImageViewerDelegate, while the screen
 * type decides the media parent type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace AlteRix
{
    public class ImageViewerViewModel
    {
        public List<AuditDetailAttachments> MediaAttachementList { get; set; }
        /// <summary>
        /// These ids are fixed at construction and choose the upload path and the local save
        /// target. An AuditID of 0 means no audit timestamp is sent.
        /// </summary>
        private readonly int AuditID, QuestionID, ActionFindingInternalID;
        public int SelectedIndex { get; set; }

        private ImageAccessType AccessType = ImageAccessType.ViewOnly;
        private readonly ScreenType screenType;
        /// <summary>
        /// Holds the index last passed to UpdateImageSelectedStatus, or -1 before any call. It is
        /// used to clear the focus of the item chosen before.
        /// </summary>
        public int previousIndex = -1;
        public IImageViewerDelegate ImageViewerDelegate;
        bool FromCamera = false;
        /// <summary>
        /// Copies the references from the caller's list into a new list, so later adds or removes
        /// on either list do not affect the other, though the items stay shared. Null or empty
        /// input gives an empty list. A call with exactly seven arguments binds here, leaving
        /// FromCamera false.
        /// </summary>
        public ImageViewerViewModel(List<AuditDetailAttachments> mediaAttachementList, ImageAccessType type,
                                    ScreenType screen, int audit, int question, int actionFindingID, int selIndex)
        {
            MediaAttachementList = new List<AuditDetailAttachments>();
            if (mediaAttachementList != null && mediaAttachementList.Count > 0)
            {
                MediaAttachementList.AddRange(mediaAttachementList);
            }
            AccessType = type;
            AuditID = audit;
            QuestionID = question;
            ActionFindingInternalID = actionFindingID;
            SelectedIndex = selIndex;
            screenType = screen;
        }
        /// <summary>
        /// Same as the other constructor, but with a default first index of 0 and a camera flag. It
        /// is chosen when six or eight arguments are passed.
        /// </summary>
        public ImageViewerViewModel(List<AuditDetailAttachments> mediaAttachementList, ImageAccessType type,
                                    ScreenType screen, int audit, int question, int actionFindingID, int selIndex = 0,bool fromCamera = false)
        {
            MediaAttachementList = new List<AuditDetailAttachments>();
            if (mediaAttachementList != null && mediaAttachementList.Count > 0)
            {
                MediaAttachementList.AddRange(mediaAttachementList);
            }
            AccessType = type;
            AuditID = audit;
            QuestionID = question;
            ActionFindingInternalID = actionFindingID;
            SelectedIndex = selIndex;
            screenType = screen;
            FromCamera = fromCamera;
        }
        public bool IsFromCamera()
        {
            return FromCamera;
        }
        public ImageAccessType OpType()
        {
            return AccessType;
        }

        /// <summary>
        /// Builds a one-based position label. For example, SelectedIndex 0 with three attachments
        /// gives "1", the localised Of text and "3", joined by spaces.
        /// </summary>
        public string GetTitle()
        {
            var str = (SelectedIndex + 1).ToString() + " " +
                StringExtensionClass.Localised(DisplayStrings.Common.Of) + " " +
                    GetImagesCount().ToString();
            return str;
        }

        public int GetImagesCount()
        {
            return MediaAttachementList?.Count ?? 0;
        }

        public ScreenType GetScreenType()
        {
            return screenType;
        }

        public string GetFileName()
        {
            if (SelectedIndex >= 0 && MediaAttachementList != null && SelectedIndex < MediaAttachementList.Count)
            {
                return MediaAttachementList[SelectedIndex].FileName;
            }
            return "";
        }

        public string GetDescription()
        {
            if (SelectedIndex >= 0 && MediaAttachementList != null && SelectedIndex < MediaAttachementList.Count)
            {
                return MediaAttachementList[SelectedIndex].Title;
            }
            return "";
        }
        /// <summary>
        /// Out-of-range indexes are ignored, and the title change runs inside RealmManager.Update
        /// like the other writes to attachments.
        /// </summary>
        public void SetDescription(string description)
        {
            if (SelectedIndex >= 0 && MediaAttachementList != null && SelectedIndex < MediaAttachementList.Count)
            {
                RealmManager.Update(() =>
                {
                    MediaAttachementList[SelectedIndex].Title = description;
                });
            }
        }
        public string GetURL(int index)
        {
            if ((index >= 0 && MediaAttachementList != null) && index < MediaAttachementList.Count)
            {
                return MediaAttachementList[index].Url;
            }
            return "";
        }
        public string GetThumbnailURL(int index)
        {
            if ((index >= 0 && MediaAttachementList != null) && index < MediaAttachementList.Count)
            {
                return MediaAttachementList[index].ThumbnailUrl;
            }
            return "";
        }
        /// <summary>
        /// Returns a new empty array rather than null when the index is out of range, but an
        /// in-range item can still return null MediaData.
        /// </summary>
        public byte[] GetByteArray(int index)
        {
            if ((index >= 0 && MediaAttachementList != null) && index < MediaAttachementList.Count)
            {
                return MediaAttachementList[index].MediaData;
            }
            return new byte[0];
        }
        public byte[] GetThumbnailData(int index)
        {
            if ((index >= 0 && MediaAttachementList != null) && index < MediaAttachementList.Count)
            {
                return MediaAttachementList[index].ThumbnailData;
            }
            return new byte[0];
        }
        /// <summary>
        /// Only replaces bytes on an in-range item that already has MediaData; an item with none is
        /// left unchanged. The plain assignment is tried first, and if it throws, the same
        /// assignment is repeated inside RealmManager.Update.
        /// </summary>
        public void UpdateImageByteArray(int index, byte[] imageByteArray)
        {
            if (index >= 0 && MediaAttachementList != null && index < MediaAttachementList.Count
                                        && MediaAttachementList[index].MediaData != null)
            {
                try
                {
                    MediaAttachementList[index].MediaData = imageByteArray;
                }
                catch (Exception)
                {
                    RealmManager.Update(() =>
                    {
                        MediaAttachementList[index].MediaData = imageByteArray;
                    });
                }
            }
        }

        /// <summary>
        /// Takes FileName, or, when that is null, the Url text after its last slash (the whole Url
        /// if it has no slash), and compares its extension to the list ignoring case. For example,
        /// media/clip.MP4 gives .MP4, which matches. An out-of-range index or no name gives false.
        /// </summary>
        public bool IsVideo(int index)
        {
            if ((index >= 0 && MediaAttachementList != null) && index < MediaAttachementList.Count)
            {
                var fileName = MediaAttachementList[index].FileName;
                if (fileName == null && MediaAttachementList[index].Url != null)
                {
                    fileName = MediaAttachementList[index].Url.Substring(MediaAttachementList[index].Url.LastIndexOf("/") + 1);
                }
                if (fileName != null)
                {
                    var extension = Path.GetExtension(fileName);
                    if (extension.Equals(".MOV", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".MP4", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".3gp", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".flv", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".m4a", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".asf", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".avi", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".m4u", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".m4v", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".mpe", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".mpeg", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".mpg", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".mpg4", StringComparison.OrdinalIgnoreCase)
                          || extension.Equals(".mkv", StringComparison.OrdinalIgnoreCase)
                            || extension.Equals(".wmv", StringComparison.OrdinalIgnoreCase)
                              || extension.Equals(".webm", StringComparison.OrdinalIgnoreCase))
                              
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Focuses the given item and sets any different earlier item to the opposite value. For
        /// example, with previousIndex 2, calling with 5 and true focuses item 5, unfocuses item 2
        /// and stores 5.
        /// </summary>
        public void UpdateImageSelectedStatus(int index, bool isFocus)
        {
            if (MediaAttachementList != null && MediaAttachementList.Count > index)
            {
                RealmManager.Update(() =>
                {
                    MediaAttachementList[index].IsFocus = isFocus;
                });
                if (previousIndex != -1 && previousIndex != index)
                {
                    RealmManager.Update(() =>
                    {
                        MediaAttachementList[previousIndex].IsFocus = !isFocus;
                    });
                }
                previousIndex = index;
            }
        }

        public bool ImageSelectedStatus(int index)
        {
            if (MediaAttachementList != null && MediaAttachementList.Count > index)
            {
                return MediaAttachementList[index].IsFocus;
            }
            return false;
        }

        /// <summary>
        /// An empty list counts as complete. Otherwise, any title that is null, empty or only
        /// whitespace makes the result false.
        /// </summary>
        public bool IsTitleAddedToAllImages()
        {
            if (MediaAttachementList?.Count <= 0)
            {
                return true;
            }
            foreach (var item in MediaAttachementList)
            {
                if (string.IsNullOrEmpty(item.Title) || string.IsNullOrWhiteSpace(item.Title))
                {
                    return false;
                }
            }
            return true;
        }


        #region API Calls

        /// <summary>
        /// With AuditID 0, the completion gets false at once and no request is sent.
        /// </summary>
        public void UpdateAuditlastUpdatedDate(Action<bool> completion)
        {
            if (AuditID == 0)
            {
                completion?.Invoke(false);
                return;
            }
            AuditNetworkModel.UpdateAuditLastUpdateDate(AuditID.ToString(), completion);
        }

        /// <summary>
        /// The method is async void, so callers learn the outcome only through completion. An empty
        /// list reports success straight away. Attachments upload one at a time to a single path,
        /// and the first failure leaves later items unsent.
        /// </summary>
        public async void UploadMediaFiles(Action<bool, IList<ErrorsModel>> completion)
        {
            if (MediaAttachementList?.Count <= 0)
            {
                completion(true, null);
                return;
            }

            var parentType = GetMediaParentType();
            var apiUrlPath = MediaUploadManager.GetAPIPath(parentType, AuditID, QuestionID, ActionFindingInternalID);
            foreach (var attachement in MediaAttachementList)
            {
                var uloadedMedia = await MediaUploadManager.CallUploadMediaAPIAsync(attachement, apiUrlPath);

                // A response with a message but no attachment model becomes a single error
                // carrying that message.
                if (uloadedMedia != null && uloadedMedia.ReferenceAttachmentModel == null && !string.IsNullOrEmpty(uloadedMedia?.Message))
                {
                    completion(false, new List<ErrorsModel> { new ErrorsModel { Message = uloadedMedia.Message } });
                    return;
                }
                // A null response, or one with errors, fails with its error list; that list is
                // null when the response itself is null.
                if (uloadedMedia == null || (uloadedMedia?.Errors?.Count > 0))
                {
                    completion(false, uloadedMedia?.Errors);
                    return;
                }

                InsertNewMedia(uloadedMedia);
            }
            completion(true, null);
        }

        /// <summary>
        /// Saves every attachment through MediaUploadManager with the same ids and parent type that
        /// the upload path uses.
        /// </summary>
        public void SaveMediaLocally()
        {
            foreach (var media in MediaAttachementList)
            {
                var type = GetMediaParentType();
                MediaUploadManager.SaveLocally(AuditID, QuestionID, ActionFindingInternalID, media, type);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns true only for the action, finding and incident create or edit screens while
        /// ActionFindingInternalID is 0. Every other screen gives false.
        /// </summary>
        public bool IsNewActionFinding()
        {
            switch (screenType)
            {
                case ScreenType.EditAction:
                case ScreenType.CreateAction:
                case ScreenType.EditFinding:
                case ScreenType.CreateFinding:
                case ScreenType.CaptureIncident:
                    {
                        if (ActionFindingInternalID == 0)
                        {
                            return true;
                        }
                        break;
                    }
            }
            return false;
        }
        public void AddMediaToNewActionFidning()
        {
            foreach (var item in MediaAttachementList)
            {
                ImageViewerDelegate?.UpdateMediaAttachment(item);
            }
        }

        /// <summary>
        /// Edit and gallery screens of actions and findings map to Action or Finding. Every other
        /// screen, including CreateAction and CreateFinding, falls back to Audit.
        /// </summary>
        MediaParentType GetMediaParentType()
        {
            switch (screenType)
            {
                case ScreenType.EditAction:
                case ScreenType.ActionDefaultGallery:
                    return MediaParentType.Action;
                case ScreenType.EditFinding:
                case ScreenType.FindingDefaultGallery:
                    return MediaParentType.Finding;
                default:
                    return MediaParentType.Audit;
            }
        }
        
        /// <summary>
        /// Responses without a ReferenceAttachmentModel are dropped without notifying the delegate.
        /// </summary>
        void InsertNewMedia(MediaAttachmentResponse media)
        {
            if (media.ReferenceAttachmentModel != null)
            {
                ImageViewerDelegate?.UpdateMediaAttachment(media.ReferenceAttachmentModel);
            }
        }
        #endregion Private methods
    }
}
