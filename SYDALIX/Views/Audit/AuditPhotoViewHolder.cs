/*
 * Builds and fills the rows of the audit photo screens. AuditPhotoRecyclerViewHolder wraps a
 * horizontal photo strip: Instance inflates its layout and attaches the media view model, and
 * LoadPhotos must run after that, because it reads MediaViewModel. Row taps go back to the media
 * view model, and remove taps go to DeleteImageAction. AuditPhotoViewHolder draws one image cell
 * from a URL, raw bytes or a thumbnail, and reports edit and remove taps with its adapter
 * position. AuditQuestionHeaderHolder draws a section header whose expand/collapse state lives on
 * the cell view model it was last given.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AlteRix;
using SYDALIX.ReusableListAdapter;
using FFImageLoading;
using SYDALIX.Controller.Gallery;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Utility;
using SYDALIX.Views.Incident;

namespace SYDALIX.Views.Audit
{
	class AuditPhotoRecyclerViewHolder
	{
		public LinearLayout Layout;
		readonly TextView Header;
		public Action<BottomItem> ItemSelected;
		public Action<BottomItem, int, object> DeleteImageAction;
		AuditQuestionMediaViewModel MediaViewModel;
		readonly RecyclerView PhotoRecycler;
		ListAdapter<AuditDetailAttachments, PhotoViewHolder> ListAdapter;

		public bool ViewOnly;

		/// <summary>
		/// Returns the inflated view with its holder. MediaViewModel is set here, after
		/// construction, because the constructor only receives the view, position and delete
		/// callback.
		/// </summary>
		public static Tuple<View, AuditPhotoRecyclerViewHolder> Instance(Context context, int position, AuditQuestionMediaViewModel mediaViewModel, Action<BottomItem, int, Object> DeleteImageAction = null)
		{
			var itemView = LayoutInflater.From(context).Inflate(Resource.Layout.recyclerview_audit_photo, null);
			// The arguments must match the public constructor's signature (View, int, Action), or
			// Activator throws when it cannot find a constructor.
			var holder = (Activator.CreateInstance(typeof(AuditPhotoRecyclerViewHolder), itemView, position, DeleteImageAction)) as AuditPhotoRecyclerViewHolder;
			holder.MediaViewModel = mediaViewModel;
			return new Tuple<View, AuditPhotoRecyclerViewHolder>(itemView, holder);
		}

		public AuditPhotoRecyclerViewHolder(View itemView, int position, Action<BottomItem, int, Object> mDeleteImageAction = null)
		{
			Header = itemView.FindViewById<TextView>(Resource.Id.header);
			Header.Visibility = ViewStates.Gone;
			Layout = itemView.FindViewById<LinearLayout>(Resource.Id.layout);
			PhotoRecycler = itemView.FindViewById<RecyclerView>(Resource.Id.recyclerview);
			DeleteImageAction = mDeleteImageAction;
		}

		/// <summary>
		/// The first call builds the strip. Later calls only tell the existing adapter to redraw,
		/// so new attachments must reach the adapter through the collection it was given on that
		/// first call.
		/// </summary>
		public void LoadPhotos(Boolean IsQuestionMadeNotApplicable = false)
		{
			if (ListAdapter == null)
			{
				// The photos scroll sideways in one row.
				LinearLayoutManager layoutManager = new LinearLayoutManager(PhotoRecycler.Context, LinearLayoutManager.Horizontal, false);
				PhotoRecycler.SetLayoutManager(layoutManager);

				// The decoration is added only on the first call, so the spacing is not applied
				// again on each reload.
				var spcaeItemDecoration = new GridSpaceItemDecoration(20);
				PhotoRecycler.AddItemDecoration(spcaeItemDecoration);

				ListAdapter = new ListAdapter<AuditDetailAttachments, PhotoViewHolder>(MediaViewModel.MediaAttachments, (mediaViewModel, holder) =>
				{
					var item = MediaViewModel.GetCellViewModel(holder.AdapterPosition);
					holder.ItemInteracted = ItemInteracted;
					// The cell delegates its remove and edit taps to ItemInteracted below.
					holder.SetData(mediaViewModel, false, true);
				}, Resource.Layout.card_gallery, SelectedImage);

				PhotoRecycler.SetAdapter(ListAdapter);
			}
			else
				ListAdapter.NotifyDataSetChanged();

			// When the question is marked not applicable, the strip is disabled and drawn at half
			// opacity. Otherwise it is re-enabled at full opacity, so one holder can switch back
			// and forth.
			PhotoRecycler.Clickable = !IsQuestionMadeNotApplicable;
			PhotoRecycler.Enabled = !IsQuestionMadeNotApplicable;
			if (IsQuestionMadeNotApplicable)
				PhotoRecycler.Alpha = 0.5f;
			else
				PhotoRecycler.Alpha = 1f;
		}

		/// <summary>
		/// Acts only on RemoveImage, and ignores it in view-only mode. It passes the tapped
		/// position and that position's media view model to the delete callback.
		/// </summary>
		void ItemInteracted(BottomItem item, ListAdapterClickEventArgs args)
		{
			if (item == BottomItem.RemoveImage)
			{
				if(!ViewOnly)
				{
					// With no media view model, null is passed as the third argument instead of
					// looking one up.
					var mediaViewModel = MediaViewModel?.GetMediaViewModel(args.Position);
					DeleteImageAction.Invoke(item, args.Position, mediaViewModel);
				}				
			}
		}

		/// <summary>
		/// A plain tap forwards only the adapter position. The media view model decides what
		/// opening the image means.
		/// </summary>
		void SelectedImage(AuditDetailAttachments arg1, ListAdapterClickEventArgs arg2)
		{
			MediaViewModel.ItemTapped(arg2.Position);
		}
	}

	/// <summary>
	/// Draws one image cell. Every lookup in SetMedia uses AdapterPosition, so it has to run while
	/// the holder is bound to a row.
	/// </summary>
	class AuditPhotoViewHolder : BaseViewHolder
	{
		public ImageButton EditImage;
		public ImageView imageView, PlayIcon, DeleteImage;
		TextView Title;

		/// <summary>
		/// Receives EditImage or RemoveImage with the adapter position. It may be left unset, in
		/// which case taps do nothing.
		/// </summary>
		public Action<SYDALIX.ReusableListAdapter.BottomItem, int> EditAction;

		public AuditPhotoViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
		{
			PlayIcon = itemView.FindViewById<ImageView>(Resource.Id.imgEmpty);
			imageView = itemView.FindViewById<ImageView>(Resource.Id.itemImage);
			EditImage = itemView.FindViewById<ImageButton>(Resource.Id.editImage);
			DeleteImage = itemView.FindViewById<ImageButton>(Resource.Id.deleteImage);
			Title = itemView.FindViewById<TextView>(Resource.Id.tvImageTitle);

			PlayIcon.ContentDescription = "btnVideo";
			imageView.ContentDescription = "imgImage";
			EditImage.ContentDescription = "btnEdit";
			EditImage.Click += EditImage_Click;
			DeleteImage.Click += DeleteImage_Click;

			// The edit button is pinned to the parent's right edge with a 10 dp right margin,
			// converted to pixels first.
			var px = CalculatePaddingInDp(10);
			RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			layoutParams.AddRule(LayoutRules.AlignParentRight);
			layoutParams.SetMargins(0, 0, px, 0);
			EditImage.LayoutParameters = layoutParams;
		}

		void DeleteImage_Click(object sender, EventArgs e)
		{
			EditAction?.Invoke(BottomItem.RemoveImage, AdapterPosition);
		}			

		void EditImage_Click(object sender, EventArgs e)
		{
			EditAction?.Invoke(BottomItem.EditImage, AdapterPosition);
		}

		/// <summary>
		/// Converts dp sizes to pixels for this display. For example, 100 by 80 at density 3.0
		/// gives 300 by 240 pixels. It writes into the existing LayoutParameters, so the item view
		/// must already have them.
		/// </summary>
		public void SetSize(float width, float height)
		{
			var displayMetrics = new DisplayMetrics();
			ItemView.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);

			ItemView.LayoutParameters.Width = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, width, displayMetrics);
			ItemView.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, height, displayMetrics);
		}

		/// <summary>
		/// Starts an ImageService load of the URL and also starts a CustomDowunloader fetch. Its
		/// callback decodes the returned bytes into a bitmap, but only when data arrived.
		/// Exceptions raised while starting the fetch are swallowed.
		/// </summary>
		public void SetImage(string url, bool canEdit = false)
		{
			EditImage.Visibility = canEdit ? ViewStates.Visible : ViewStates.Gone;
			ImageService.Instance.LoadUrl(url).Into(imageView);
			try
			{
				if (!string.IsNullOrEmpty(url))
				{
					CustomDowunloader.LoadImages(url, data =>
													   {
														   if (data != null)
														   {
															   imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(data, 0, data.Length));

														   }
													   });
				}
			}
			catch (System.Exception)
			{ }
			ImageService.Instance.LoadUrl(url).Into(imageView);
		}

		/// <summary>
		/// Used for titled images, so the play and edit icons are hidden. The FitXy scale is set
		/// inside the callback even when no data came back.
		/// </summary>
		public void SetImage(string url, string title)
		{
			PlayIcon.Visibility = ViewStates.Gone;
			EditImage.Visibility = ViewStates.Gone;
			ImageService.Instance.LoadUrl(url).Into(imageView);
			try
			{
				if (!string.IsNullOrEmpty(url))
				{
					CustomDowunloader.LoadImages(url, data =>
													   {
														   if (data != null)
														   {
															   imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(data, 0, data.Length));

														   }
														   imageView.SetScaleType(ImageView.ScaleType.FitXy);
													   });
				}

			}
			catch (System.Exception)
			{ }
			// A null title leaves whatever text the view already showed.
			if (title != null)
				Title.Text = title;
		}

		/// <summary>
		/// ImageService reads from a stream, so the bytes are wrapped in a MemoryStream. The token
		/// the loader supplies is not passed on, because CancellationToken.None is used.
		/// </summary>
		public void SetImage(byte[] byteArray)
		{
			ImageService.Instance.LoadStream(async cancellationToken => await GetStreamFromImageBytes(CancellationToken.None, byteArray)).Into(imageView);
		}

		async Task<System.IO.Stream> GetStreamFromImageBytes(CancellationToken ct, byte[] imageInBytes)
		{
			// The result is set before it is awaited, so the task is already complete and this
			// returns without waiting.
			var tcs = new TaskCompletionSource<System.IO.Stream>();
			tcs.TrySetResult(new MemoryStream(imageInBytes));
			return await tcs.Task;
		}

		/// <summary>
		/// Shows or hides the edit and delete buttons from the flags. It prefers downloading
		/// ThumbnailUrl, and when that is null or empty it decodes ThumbnailData in place. A
		/// failure while decoding, including missing data, is caught and leaves the previous image.
		/// </summary>
		public void SetGrid(AuditDetailAttachments auditDetailAttachments, bool canEdit = false, bool canDelete = false)
		{
			EditImage.Visibility = canEdit ? ViewStates.Visible : ViewStates.Gone;
			DeleteImage.Visibility = canDelete ? ViewStates.Visible : ViewStates.Gone;
			// These are raw pixels, not dp.
			imageView.SetPadding(10, 10, 10, 10);

			try
			{
				if (!string.IsNullOrEmpty(auditDetailAttachments.ThumbnailUrl))
				{
					CustomDowunloader.LoadImages(auditDetailAttachments.ThumbnailUrl, data =>
					{
						if (data != null)
						{
							var bitMap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
							imageView.SetImageBitmap(bitMap);
						}
					});
				}
				else
				{
					var bitMap = BitmapFactory.DecodeByteArray(auditDetailAttachments.ThumbnailData, 0, auditDetailAttachments.ThumbnailData.Length);
					imageView.SetImageBitmap(bitMap);
				}

			}
			catch (System.Exception)
			{ }
			// Grid cells never show the play icon.
			PlayIcon.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Treats the argument as dip and returns pixels. For example, 10 at density 2.0 gives 20.
		/// </summary>
		public int CalculatePaddingInDp(int px)
		{
			DisplayMetrics displayMetrics = new DisplayMetrics();
			ItemView.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);

			return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, px, displayMetrics);
		}

		/// <summary>
		/// Gallery rows hide edit for videos. They prefer the thumbnail URL, then thumbnail bytes,
		/// and show the play icon. For images they prefer bytes over the URL. Other types always
		/// hide edit and choose FitCenter or CenterCrop. For a video they load the thumbnail bytes,
		/// but only when the main byte array is non-null. Otherwise they fall back to the thumbnail
		/// URL.
		/// </summary>
		public void SetMedia(ImageViewerViewModel viewModel, RecyclerType type, bool canEdit = false, bool setFitCenter = true)
		{
			EditImage.Visibility = canEdit ? ViewStates.Visible : ViewStates.Gone;
			switch (type)
			{
				case RecyclerType.Gallery:

					if (setFitCenter)
					{
						imageView.SetScaleType(ImageView.ScaleType.FitCenter);
					}
					if (viewModel.IsVideo(AdapterPosition))
					{
						EditImage.Visibility = ViewStates.Gone;
						var thumbnailURL = viewModel.GetThumbnailURL(AdapterPosition);
						var thumbnailData = viewModel.GetThumbnailData(AdapterPosition);
						if (thumbnailURL != null)
						{
							SetImage(thumbnailURL);
						}
						else if (thumbnailData != null)
						{
							SetImage(thumbnailData);
						}
						PlayIcon.Visibility = ViewStates.Visible;
					}
					else
					{
						var url = viewModel.GetURL(AdapterPosition);
						var imageBytes = viewModel.GetByteArray(AdapterPosition);
						if (imageBytes != null)
							SetImage(imageBytes);
						else if (url != null)
							SetImage(url);

						PlayIcon.Visibility = ViewStates.Gone;
					}
					break;
				default:
					EditImage.Visibility = ViewStates.Gone;
					var byteArray = viewModel.GetByteArray(AdapterPosition);
					var thumbnail = viewModel.GetThumbnailURL(AdapterPosition);
					if (setFitCenter)
					{
						imageView.SetScaleType(ImageView.ScaleType.FitCenter);
					}
					else
					{
						imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
					}
					if (byteArray != null)
					{
						//Video attachment should be null byte and load thumbnail data only
						if (viewModel.IsVideo(AdapterPosition))
						{
							var thumbByte = viewModel.GetThumbnailData(AdapterPosition);
							SetImage(thumbByte);
						}
						else
							SetImage(byteArray);
					}
					else if (thumbnail != null)
					{
						SetImage(thumbnail);
					}

					// The play icon is sized to 25 dp and centred over the image. For example, at
					// density 2.0 it is 50 by 50 pixels.
					if (viewModel.IsVideo(AdapterPosition))
					{
						DisplayMetrics displayMetrics = new DisplayMetrics();
						ItemView.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);

						var videoIconSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, displayMetrics);

						PlayIcon.Visibility = ViewStates.Visible;
						RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(videoIconSize, videoIconSize);
						layoutParams.AddRule(LayoutRules.CenterInParent);
						PlayIcon.LayoutParameters = layoutParams;
					}
					else
					{
						PlayIcon.Visibility = ViewStates.Gone;
					}
					break;
			}

		}
	}

	/// <summary>
	/// Section header row. The expand/collapse state is kept on the cell view model, not in the
	/// holder.
	/// </summary>
	class AuditQuestionHeaderHolder : BaseViewHolder
	{
		readonly View _view;
		public static string Key = "AuditQuestionHeaderHolder";

		public int groupPos;
		readonly View Line;
		readonly ImageView DidAnswer;

		readonly ImageButton Toggle;
		readonly ImageButton Info;
		readonly TextView QuestionText;
		readonly TextView SectionCount;
		AuditSectionHeaderCellViewModel CellViewModel;

		public Action<AuditElement> InfoTapped;
		public Action<AuditSectionHeaderCellViewModel, int> SectionTapped;

		public AuditQuestionHeaderHolder(View view, AuditSectionHeaderCellViewModel question, int groupPosition) : base(view, question, groupPosition)
		{
			_view = view;
			Line = view.FindViewById<View>(Resource.Id.line);
			Info = view.FindViewById<ImageButton>(Resource.Id.info);

			// Margins are turned into pixels from the view's own display metrics: 20 dp on the
			// left and 10 dp on the right.
			var InfoLeftTwentyDP = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, view.Context.Resources.DisplayMetrics);
			var InfoRightPaddingTenDP = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, view.Context.Resources.DisplayMetrics);

			//Padding right
			LinearLayout.LayoutParams infoParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			infoParams.Gravity = GravityFlags.Center;
			infoParams.SetMargins(0, 0, InfoRightPaddingTenDP, 0);
			Info.LayoutParameters = infoParams;

			DidAnswer = view.FindViewById<ImageView>(Resource.Id.didAnswer);

			//Padding Left
			LinearLayout.LayoutParams didAnswerParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			didAnswerParams.Gravity = GravityFlags.Center;
			didAnswerParams.SetMargins(InfoLeftTwentyDP, 0, 0, 0);
			DidAnswer.LayoutParameters = didAnswerParams;

			Toggle = view.FindViewById<ImageButton>(Resource.Id.toggle);

			LinearLayout.LayoutParams toggleParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			toggleParams.Gravity = GravityFlags.Center;
			// The toggle gets 10 dp before it and 20 dp after it, which mirrors the answered
			// icon's 20 dp left margin.
			toggleParams.SetMargins(InfoRightPaddingTenDP, 0, InfoLeftTwentyDP, 0);
			Toggle.LayoutParameters = toggleParams;
			SectionCount = view.FindViewById<TextView>(Resource.Id.sectionCount);
			QuestionText = view.FindViewById<TextView>(Resource.Id.question);
			Info.SetImageResource(Resource.Drawable.info_24);
			SectionCount.Visibility = ViewStates.Gone;

			//Info click event
			Info.Click += Info_Click;
			//Toggle/Subsection (expand/collapse) click event

			Toggle.Click += Toggle_Click;
			// Tapping anywhere on the header behaves the same as tapping the toggle.
			_view.Click += Toggle_Click;


			groupPos = groupPosition;
		}

		/// <summary>
		/// Must run before any tap, because both click handlers read CellViewModel and it is only
		/// assigned here. It also replaces the constructor's groupPos with the position this row is
		/// now bound to.
		/// </summary>
		public void SetHeader(AuditSectionHeaderCellViewModel question, int position)
		{
			CellViewModel = question;
			groupPos = position;
			QuestionText.Text = question.Title;
			Info.Visibility = question.ShouldShowInfoButton ? ViewStates.Visible : ViewStates.Gone;

			//Question styling 
			_view.SetBackgroundColor(question.IsSubsection ? Helper.GetColor(ItemView.Context, Resource.Color.whiteTwoColor)
															  : Helper.GetColor(ItemView.Context, Resource.Color.greenColor));

			QuestionText.SetTextColor(question.IsSubsection ? Helper.GetColor(ItemView.Context, Resource.Color.graphiteBlueColor)
															  : Helper.GetColor(ItemView.Context, Resource.Color.whiteColor));

			DidAnswer.SetImageResource(question.IsAllQuestionsAnswer() ? Resource.Drawable.audit_question_answered
																		: Resource.Drawable.audit_question_not_answered);

			// A plus icon means collapsed and a minus icon means expanded.
			Toggle.SetImageResource(question.IsCollapsed ? Resource.Drawable.plus_blue
														  : Resource.Drawable.minus_white);
		}

		public void CreateAuditSectionHeader(AuditCreateSectionHeaderCellViewModel cellViewModel, int position)
		{
		}

		/// <summary>
		/// The flag is flipped first, so SectionTapped receives the new state and the header's
		/// position. The icon changes only when SetHeader runs again.
		/// </summary>
		void Toggle_Click(object sender, EventArgs e)
		{
			CellViewModel.IsCollapsed = !CellViewModel.IsCollapsed;
			SectionTapped(CellViewModel, groupPos);
		}

		void Info_Click(object sender, EventArgs e)
		{
			// Passes the section element, not the cell view model, to the info handler.
			InfoTapped(CellViewModel.Section);
		}
	}
}
