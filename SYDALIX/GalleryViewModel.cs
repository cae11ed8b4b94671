/*
 * Keeps the media state for one audit screen: the attachment list handed in at construction, a
 * working mediaList of ImageData shown in the gallery, and a Selected list of items the user
 * picked. GetDataSource picks a source by screenType, either querying the device media store
 * (GetGalleryMediaAsync) or mapping the stored attachments (GetLocalMediaAsync) into mediaList,
 * and then runs the caller's completion. GetSelectedMediaFromGallery fills Selected from a picker
 * result Intent, and GetUserSelectedMedia turns Selected into new offline AuditDetailAttachments
 * with timestamped names. Static helpers read whole video files into byte arrays and compress
 * bitmaps to JPEG bytes for media and thumbnail data.
 */
using Android.Provider;
using Android.Content;
using Java.IO;
using System.Collections.Generic;
using System;
using AlteRix;
using Android.Webkit;
using Android.Media;
using Android.Graphics;
using SYDALIX.Views;
using Plugin.Connectivity;
using Android.Database;
using System.IO;
using Android.Net;
using Android.OS;
using System.Runtime.InteropServices;
using System.Linq;
using SYDALIX.Utility;
using SYDALIX.Account;

namespace SYDALIX {
	/// <summary>
	/// Manages the local gallery media for an audit
	/// </summary>
    public class GalleryViewModel {
		
		public GalleryMediaOpType opType;
		
		/// <summary>
		/// Decides the branch taken in GetSelectedMediaCount and GetDataSource, and the answer of
		/// ShouldShowLocalImages.
		/// </summary>
		public ScreenType screenType;
		
		/// <summary>
		/// Kept by reference, not copied, so AddMedia and RemoveMedia change the caller's own list;
		/// it may be null, which the index-based getters below check for.
		/// </summary>
		public List<AuditDetailAttachments> MediaAttachementList;
			
		public bool IsActionSheet;
		
		public Action<string> AlertFilePhotosAction;
		
		public int AuditID, QuestionID, ActionFindingInternalID;

		/// <summary>
		/// Its items are what FetchMediaDataSync asks for data.
		/// </summary>
		public SelectedMediaCollectionViewSource objSelectedMedia = new SelectedMediaCollectionViewSource();

		public List<AuditDetailAttachments> GalleryMediaAttachementList = new List<AuditDetailAttachments>();

		/// <summary>
		/// a list of selected ImageData items
		/// </summary>
		public List<ImageData> Selected = new List<ImageData>();
		
		/// <summary>
		/// Filled by both data-source paths; GetGalleryMediaAsync clears it first, while
		/// GetLocalMediaAsync appends to it without clearing.
		/// </summary>
		public List<ImageData> mediaList = new List<ImageData>();
		
		/// <summary>
		/// inits the media attachments
		/// </summary>
		/// <param name="audit"></param>
		/// <param name="question"></param>
		/// <param name="actionFindingID"></param>
		/// <param name="list"></param>
		/// <param name="screen"></param>
		/// <param name="op"></param>
		/// <param name="isSheet"></param>
		public GalleryViewModel(int audit, int question, int actionFindingID, List<AuditDetailAttachments> list, ScreenType screen, GalleryMediaOpType op = GalleryMediaOpType.Editable, bool isSheet = false) {
			AuditID = audit;
			QuestionID = question;
			ActionFindingInternalID = actionFindingID;
			MediaAttachementList = list;
			screenType = screen;
			opType = op;
			IsActionSheet = isSheet;
		}

		public List<ImageData> GetSelectedMedia() {
			return Selected;
		}

		/// <summary>
		/// gets the current count of the media attachments
		/// </summary>
		/// <returns></returns>
		public int GetSelectedMediaCount() {
			// Picker-driven screens count the in-memory Selected items; every other screen counts
			// the stored attachments instead.
			switch(screenType) {
			
			case ScreenType.CommunityDetails:
            case ScreenType.PostCommunity:
			case ScreenType.Plotmap_Attachments:
			case ScreenType.ActionFindingCategoryDetail:
				return Selected.Count;
			
			default:
				return MediaAttachementList.Count;
			}
		}
		
        // Add and remove assets to and from users selected photos
		public void AddAsset(ImageData AssetDetail) {
			// No duplicate check is made, so the same item can be added twice; List.Remove in
			// RemoveAssetIfExists then takes out only the first occurrence.
			Selected.Add(AssetDetail);
		}

		/// <summary>
		/// adds a media entity to the database
		/// </summary>
		/// <param name="mediaAttachment"></param>
		public void AddMedia(AuditDetailAttachments mediaAttachment) {

            // The list change runs inside the callback passed to RealmManager.Update; the ?. makes
            // it do nothing when no list was supplied.
            RealmManager.Update(() => {
                MediaAttachementList?.Add(mediaAttachment);
            });
            
		}
		public void RemoveMedia(AuditDetailAttachments mediaAttachment) {

            RealmManager.Update(() => {
                MediaAttachementList?.Remove(mediaAttachment);
            });
		}

		/// <summary>
		/// removes an image from the local list
		/// </summary>
		/// <param name="AssetDetail"></param>
		public void RemoveAssetIfExists(ImageData AssetDetail) {

			// Find matches with the == operator on ImageData and returns null when nothing
			// matches, so Remove runs only when a match exists.
			if (Selected.Find((ImageData data)=> {
                return data == AssetDetail;
            }) != null) {
				Selected.Remove(AssetDetail);
			}

		}

		/// <summary>
		/// dumps the images in local list
		/// </summary>
		public void ClearAllImages() {
			Selected.Clear();
		}
		/// <summary>
		/// Same lookup as RemoveAssetIfExists: true when any element compares == to the argument.
		/// </summary>
		public bool isSelected(ImageData imageAsset) {
			if(Selected.Find((ImageData data) => {
				return data == imageAsset;
			}) != null) {
				return true;
			}
			return false;
		}

        public List<AuditDetailAttachments> GetUserSelectedMedia() {
			List<AuditDetailAttachments> Attachments = new List<AuditDetailAttachments>();
			// An empty selection returns an empty list rather than null.
			if (Selected.Count > 0) {
				foreach(ImageData imageData in Selected) {
					// The timestamp and source file name are joined with no separator; for a
					// source Url ending in a.jpg captured at 14:05:09 the name is the date, a
					// space, then 14:05:09a.jpg, and Title drops the .jpg.
					string ImageName = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Path.GetFileName(imageData.Url);
					AuditDetailAttachments attachment = new AuditDetailAttachments {
						MediaData = imageData.Stream,
						ThumbnailData = ConvertBitMapToByteArray(imageData.MediaBitmap),
						FileName = ImageName,
						IsOffline = true,
						Title = Path.GetFileNameWithoutExtension(ImageName),
						FileExtension = imageData.Extension,
						Url = imageData.Url.Length > 0 ? imageData.Url : null
					};
					Attachments.Add(attachment);
				};
            }
			return Attachments;
		}

		/// <summary>
		/// Fetches the meda data from the Gallery object and uses the completion to pass the media data
		/// </summary>
		/// <param name="completionHandler"></param>
		public void FetchMediaDataSync(Controller.Audit.MediaDataFetchCompletion completionHandler)
		{
			// Nothing is invoked when there are no items. Each FetchData callback bumps a shared
			// counter, null results included, and the completion fires only when the counter
			// reaches the item count, so a callback that never arrives means no completion;
			// dataArray holds results in callback order.
			if(objSelectedMedia.items != null && objSelectedMedia.items.Count > 0)
			{
				int cachedImageCount = 0;
				List<ImageData> dataArray = new List<ImageData>();
				foreach (CustomMedia media in objSelectedMedia.items) {
					media.FetchData((ImageData data) => {
						if(data != null)
							dataArray.Add(data);
						cachedImageCount += 1;
						if (objSelectedMedia.items.Count == cachedImageCount)
							completionHandler.Invoke(dataArray);
                    });
				};
			}
		}

		// Local gallery images

		public string GetURL(int index) {
			// Prefers ThumbnailUrl and falls back to Url; an out-of-range index or missing list
			// gives an empty string.
			if (index >= 0 && MediaAttachementList != null && index < MediaAttachementList.Count) {
				if (MediaAttachementList[index].ThumbnailUrl == null)
					return MediaAttachementList[index].Url;
				else
					return MediaAttachementList[index].ThumbnailUrl;
			}
			return "";
		}

		/// <summary>
		/// Out of range gives an empty array, but an in-range attachment can still return null
		/// ThumbnailData.
		/// </summary>
		public byte[] GetThumbnailData(int index) {
			if (index >= 0 && MediaAttachementList != null && index < MediaAttachementList.Count) {
				return MediaAttachementList[index].ThumbnailData;
			}
			return new byte[0];
		}
		public string GetThumbnailURL(int index) {
			if (index >= 0 && MediaAttachementList != null && index < MediaAttachementList.Count) {
				return MediaAttachementList[index].ThumbnailUrl;
			}
			return "";
		}
		/// <summary>
		/// Decided by the FileName string through its IsVideo extension; a null name counts as not
		/// a video.
		/// </summary>
		public bool IsVideo(int index) {
			if (index >= 0 && MediaAttachementList != null && index < MediaAttachementList.Count) {
				string fileName = MediaAttachementList[index].FileName;
				if (fileName != null) {
					return fileName.IsVideo();
				}
			}
			return false;
		}

		/// <summary>
		/// fetching the media attachment for the selected image
		/// </summary>
		/// <param name="imageByteArray"></param>
		/// <param name="isVideo"></param>
		/// <returns></returns>
		public static List<AuditDetailAttachments> GetImageListFromByteArray(byte[] imageByteArray, bool isVideo = false)
		{
			List<AuditDetailAttachments> Attachments = new List<AuditDetailAttachments>();
			// The name is the timestamp plus .mp4 or .jpeg, and Title is that timestamp without
			// the extension; the same bytes serve as both media and thumbnail, and FileExtension
			// is left unset.
			string ImageName = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + (isVideo ? ".mp4" : ".jpeg");
			AuditDetailAttachments attachment = new AuditDetailAttachments
			{
				MediaData = imageByteArray,
				ThumbnailData = imageByteArray,
				IsOffline = true,
				FileName = ImageName,
				Title = Path.GetFileNameWithoutExtension(ImageName),
			};
			Attachments.Add(attachment);
			return Attachments;
		}

        /// <summary>
        /// fetching the files datasource from local storage or from gallery
        /// </summary>
        /// <param name="context"></param>
        /// <param name="completion"></param>
		public void GetDataSource(Context context, Action completion)
		{
			// Device-gallery screens query the media store, stored-attachment screens map
			// MediaAttachementList; PlotMap, BottomSheetImage and any other value do nothing and
			// never invoke completion.
			switch (screenType)
			{
                case ScreenType.CommunityDetails:
                case ScreenType.PostCommunity:
				case ScreenType.Plotmap_Attachments:
				case ScreenType.ActionFindingCategoryDetail:
                case ScreenType.AuditDetails:
                    GetGalleryMediaAsync(context, completion);
					break;

                case ScreenType.ActionFindingDetail:
                case ScreenType.Attachment:
                case ScreenType.AuditScreen:
                case ScreenType.Setting:
                    GetLocalMediaAsync(completion);
					break;

                case ScreenType.PlotMap:
			    case ScreenType.BottomSheetImage:
					break;

				default:
					break;
			}
		}

        /// <summary>
        /// when returning true shows locally captured image
        /// else query fromt the device gallery
        /// </summary>
        /// <returns></returns>
		public bool ShouldShowLocalImages()
		{
			// True for every screen GetDataSource sends to the device query, plus PlotMap and
			// BottomSheetImage.
			return screenType == ScreenType.PostCommunity || screenType == ScreenType.AuditDetails ||
                screenType == ScreenType.Plotmap_Attachments ||
				screenType == ScreenType.ActionFindingCategoryDetail || 
                screenType == ScreenType.PlotMap ||
				screenType == ScreenType.BottomSheetImage || 
                screenType == ScreenType.CommunityDetails;
		}

		/// <summary>
		/// this method retreives media from the stored realm collection instance in an audit instance.
		/// </summary>
		/// <param name="completionHandler"></param>
		private void GetLocalMediaAsync(Action completionHandler) {
			// Each stored attachment becomes an ImageData with no bytes and zero size whose
			// location is a URL; no device I/O happens, so completion runs before this method
			// returns.
			if (MediaAttachementList != null) {
				for (var i = 0; i < MediaAttachementList.Count; i++) {
					if (IsVideo(i)) {
						var thumbnailUri = GetThumbnailURL(i);
						// The MIME type comes from the thumbnail URL, with .MP4 used when
						// getMimeType returns null.
						ImageData imageInfo = new ImageData("Video", null, thumbnailUri.getMimeType() ?? ".MP4", 0, 0, thumbnailUri);
						mediaList.Add(imageInfo);
					} else {
						// Images use the full URL when ThumbnailUrl is null, and .Jpeg when no
						// MIME type is found.
						var thumbnailUri = GetThumbnailURL(i) ?? GetURL(i);
						ImageData imageInfo = new ImageData("Image", null, thumbnailUri.getMimeType() ?? ".Jpeg", 0, 0, thumbnailUri);
						mediaList.Add(imageInfo);
					}
				}
			}
			completionHandler();
		}

		/// <summary>
		/// Reads the whole file into memory in 1024-byte chunks until Read returns -1; the size
		/// field gets the byte count and the location is left empty.
		/// </summary>
		public static ImageData CreateVideoFile(Java.IO.File path, string filetype = ".mp4") {

			var  bytearrayoutputstream = new ByteArrayOutputStream();
			var fis = new FileInputStream(path);
			var buffer = new byte[1024];
			int length;
			while (-1 != (length = fis.Read(buffer)))
				bytearrayoutputstream.Write(buffer, 0, length);
			fis.Close();
			var videodata = bytearrayoutputstream.ToByteArray();
			return new ImageData(new Random().ToString(), videodata, filetype, IntPtr.Zero, videodata.Length, "");
		}

		/// <summary>
		/// gets audit gallery media with video thumbnails
		/// </summary>
		/// <param name="context"></param>
		/// <param name="completion"></param>
		private async void GetGalleryMediaAsync(Context context, Action completion) {

                // Cleared first so each call replaces the gallery contents instead of adding to
                // them.
                mediaList.Clear();

                string[] projection = { "_id", "_data", "date_added", "media_type", "mime_type", "title" };
                var selection = "mime_type=mime_type OR mime_type=mime_type";
                var uri = MediaStore.Files.GetContentUri("external");
                // Rows come newest first by date_added; each row's _data column gives the file
                // path.
                var cursor = context.ContentResolver.Query(uri, projection, selection, null, "date_added DESC");
                while (cursor.MoveToNext()) {
                    var filepath = cursor.GetString(cursor.GetColumnIndexOrThrow("_data"));
                    if (filepath != null) {

                        var file = new Java.IO.File(filepath);
                        // Each decode is awaited, so rows are handled one at a time; a null bitmap
                        // is taken to mean the file is a video.
                        var videoOrimage = await BitmapFactory.DecodeFileAsync(file.AbsolutePath);
                        if (videoOrimage == null) {
                            // Videos get a mini-kind thumbnail as MediaBitmap and their full file
                            // bytes as data.
                            var thumb = ThumbnailUtils.CreateVideoThumbnail(filepath, ThumbnailKind.MiniKind);
                            var imageInfo = CreateVideoFile(file);
                            imageInfo.MediaBitmap = thumb;
                            mediaList.Add(imageInfo);

                        } else {
                            // Images are re-compressed to JPEG at quality 100, so the stored bytes
                            // can differ from the file's own bytes.
                            var bitmapData = ConvertBitMapToByteArray(videoOrimage);
                            var imageInfo = new ImageData("Image", bitmapData, filepath.getMimeType(), IntPtr.Zero, bitmapData.Length, Android.Net.Uri.FromFile(file).Path);
                            imageInfo.MediaBitmap = videoOrimage;
                            mediaList.Add(imageInfo);
                        }
                    }
                }
			// Since the method is async void the caller cannot await it; completion signals that
			// every row has been processed.
			completion();

		}

		/// <summary>
		/// Reads the file like CreateVideoFile, then copies the mini thumbnail through an identity
		/// Matrix with filtering on and compresses the copy to JPEG; FileExtension is .mp4 whatever
		/// the source file was.
		/// </summary>
		private static AuditDetailAttachments addVideoFile(string currentPhotoPath) {
			var bytearrayoutputstream = new ByteArrayOutputStream();
			var fis = new FileInputStream(new Java.IO.File(currentPhotoPath));
			var buffer = new byte[1024];

			int length;
			while (-1 != (length = fis.Read(buffer)))
				bytearrayoutputstream.Write(buffer, 0, length);
			fis.Close();

			var videodata = bytearrayoutputstream.ToByteArray();
			var osthumb = ThumbnailUtils.CreateVideoThumbnail(currentPhotoPath, ThumbnailKind.MiniKind);
			Matrix matrix = new Matrix();

			var thumbnailData = ConvertBitMapToByteArray(Bitmap.CreateBitmap(osthumb, 0, 0, osthumb.Width, osthumb.Height, matrix, true));
			var ImageName = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ".mp4";
			var attachment = new AuditDetailAttachments {
				MediaData = videodata,
				ThumbnailData = thumbnailData,
				FileExtension = ".mp4",
				IsOffline = true,
				FileName = ImageName,
				Title = Path.GetFileNameWithoutExtension(ImageName),
			};
			return attachment;
		}
		
		/// <summary>
		/// getting the user selected media 
		/// </summary>
		/// <param name="context"></param>
		/// <param name="data"></param>
		/// <param name="completion"></param>
		public void GetSelectedMediaFromGallery(Context context, Intent data, Action completion)
		{

			// Cleared first so each picker result replaces the previous selection rather than
			// extending it.
			Selected.Clear();

			var contentURI = data.Data;
			// ClipData is set for multi-select results; otherwise the single Data URI is handled
			// in the else branch.
			ClipData clipData = data.ClipData;
			ContentResolver cR = context.ContentResolver;
			MimeTypeMap mime = MimeTypeMap.Singleton;

			if(clipData != null) {
				for (int i = 0; i < clipData.ItemCount; i++) {
					contentURI = clipData.GetItemAt(i).Uri;
					// MimeTypeMap maps the resolver's MIME type to an extension without a dot, for
					// example image/jpeg to jpg.
					var extension = mime.GetExtensionFromMimeType(cR.GetType(contentURI));
					// Items are added only while mediaList holds fewer than 10 entries; the loop
					// does not change mediaList, so every item gets the same answer.
					if (mediaList.Count < 10) {
						var photoPath = FileUtils.getPath(context, contentURI);
						var ext = "";
						if (photoPath.Contains(".")) {
							// The extension keeps its dot, for example clip.MP4 gives .MP4; a path
							// without a dot leaves it empty.
							ext = photoPath.Substring(photoPath.LastIndexOf("."));
						}
						// A path is treated as video when it contains the word video or ends in a
						// video extension; otherwise it is decoded as a bitmap.
						if (photoPath.Contains("video") || ext.IsVideoFileExtension()) {
							var thumb = ThumbnailUtils.CreateVideoThumbnail(photoPath, ThumbnailKind.MiniKind);
							var imageInfo = CreateVideoFile(new Java.IO.File(photoPath));
							imageInfo.MediaBitmap = thumb;
							imageInfo.Url = photoPath;
							Selected.Add(imageInfo);
						} else {
							Bitmap bitmap = MediaStore.Images.Media.GetBitmap(context.ContentResolver, contentURI);
							byte[] bitmapdata = ConvertBitMapToByteArray(bitmap);
							ImageData imageInfo;
							// API levels above 27 use GetMediaFilePath, older ones
							// GetMediaFilePath2; either way Url is then replaced by photoPath.
							if (Build.VERSION.SdkInt > BuildVersionCodes.OMr1) {
								imageInfo = new ImageData("Image", bitmapdata, extension, IntPtr.Zero, bitmapdata.Length, FilePathManager.GetMediaFilePath(context, contentURI, false));
							} else {
								imageInfo = new ImageData("Image", bitmapdata, extension, IntPtr.Zero, bitmapdata.Length, FilePathManager.GetMediaFilePath2(context, contentURI, false));
							}
							imageInfo.MediaBitmap = bitmap;
							imageInfo.Url = photoPath;
							Selected.Add(imageInfo);
						}
                    }
				}
            } else {
				var extension = mime.GetExtensionFromMimeType(cR.GetType(contentURI));
				var photoPath = FileUtils.getPath(context, contentURI);
				var ext = "";
				if (photoPath.Contains(".")) {
					ext = photoPath.Substring(photoPath.LastIndexOf("."));
				}
				if (photoPath.Contains("video") || ext.IsVideoFileExtension()) {
					var thumb = ThumbnailUtils.CreateVideoThumbnail(photoPath, ThumbnailKind.MiniKind);
					ImageData imageInfo;
					// Single-select videos keep their own extension as file type, using .mp4 only
					// when the path had none; multi-select always uses the .mp4 default.
					if (string.IsNullOrEmpty(ext))
					{
						imageInfo = CreateVideoFile(new Java.IO.File(photoPath),".mp4");
					}
					else{
						imageInfo = CreateVideoFile(new Java.IO.File(photoPath), ext);
					}
					imageInfo.MediaBitmap = thumb;
					imageInfo.Url = photoPath;
					Selected.Add(imageInfo);
				} else {	
					Bitmap bitmap = MediaStore.Images.Media.GetBitmap(context.ContentResolver, contentURI);
					byte[] bitmapdata = ConvertBitMapToByteArray(bitmap);
					ImageData imageInfo;
					if (Build.VERSION.SdkInt > BuildVersionCodes.OMr1) {
						imageInfo = new ImageData("Image", bitmapdata, extension, IntPtr.Zero, bitmapdata.Length, FilePathManager.GetMediaFilePath(context, contentURI, false));
					} else {
						imageInfo = new ImageData("Image", bitmapdata, extension, IntPtr.Zero, bitmapdata.Length, FilePathManager.GetMediaFilePath2(context, contentURI, false));
					}
					imageInfo.MediaBitmap = bitmap;
					imageInfo.Url = photoPath;
					Selected.Add(imageInfo);
				}
			}

			// Called synchronously after all files have been read and decoded on the calling
			// thread.
			completion();
		}
		
		/// <summary>
		/// gets the video attachment with its thumbnail from the uri
		/// </summary>
		/// <param name="context"></param>
		/// <param name="uri"></param>
		/// <param name="isVideo"></param>
		public static List<AuditDetailAttachments> videoThumbnail(Context context, Android.Net.Uri uri, bool isVideo)
		{
			// Resolves the URI to a file path through the data column and wraps the single video
			// attachment in a one-element list.
			AuditDetailAttachments item = addVideoFile(FileUtils.getDataColumn(context, uri, null, null));
            var list = new List<AuditDetailAttachments> { item };
			return list;
		}
		public static byte[] ConvertBitMapToByteArray(Bitmap bitmap) {
			if(bitmap != null) {
				MemoryStream os = new MemoryStream();
				// Quality 100 JPEG keeps detail but not the source format; a null bitmap returns
				// an empty array so callers always receive non-null bytes.
				bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, os);
				return os.ToArray();
			}
			return new byte[0];
		}
	}
}
