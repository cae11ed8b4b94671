/*
 * Shows one tab of an audit's references (links, documents or system records) in a vertical list,
 * and lets the user open or remove them. NewInstance picks the tab's view model, OnCreateView
 * builds the list, and LoadReferences chooses the adapter by reference type. Tapping a file
 * downloads it into the record's attachments folder, saves the local path on the reference and
 * opens it in another app. Links open directly, and system records load a short-form preview.
 * Removal asks for confirmation, deletes through the shared view model and toggles the empty-list
 * view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.ActionFindings;
using SYDALIX.Controller.Audit;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.ActionFindings;
using SYDALIX.Views.RecordList;
using AlteRix;
using Plugin.Connectivity;

namespace SYDALIX.Views.Fragments
{
	public class ReferenceListFragment : BaseFragment
	{
		private ProgressBar Loader;
		/// <summary>
		/// Set while a download runs so that further taps are ignored; the completion handler
		/// clears it first, whatever the outcome.
		/// </summary>
		private bool isFileDownloading;
		private TextView NoRecordLabel;
		private View rootView;
		private View NoRecords;
		public RecyclerView ReferenceRecycler;
		public AuditReferenceModel ViewModel;
		public AuditRefTableViewModel RefTabViewModel;
		public Action<BottomItem, ListAdapterClickEventArgs> ItemInteracted;
		/// <summary>
		/// Only one of the two adapters is attached at a time: record tabs use RecordAdapter, while
		/// link and document tabs use ReferenceAdapter.
		/// </summary>
		private ListAdapter<AuditSystemReferences, SystemRecordViewLayout> RecordAdapter;
		private ListAdapter<AuditDetailAttachments, ReferenceItemViewLayout> ReferenceAdapter;

		/// <summary>
		/// selectedTab indexes AuditRefTableViewControllers and must be in range; the fragment
		/// keeps the whole model so that removals act on its shared lists.
		/// </summary>
		public static ReferenceListFragment NewInstance(AuditReferenceModel viewModel, int selectedTab)
		{
			var myFragment = new ReferenceListFragment { ViewModel = viewModel, RefTabViewModel = viewModel.AuditRefTableViewControllers[selectedTab] };
			return myFragment;
		}
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_references, container, false);
			rootView = view;
			view.SetBackgroundColor(Helper.GetColor(Context, Resource.Color.white));
			NoRecords = view.FindViewById<View>(Resource.Id.NoRecords);
			NoRecordLabel = view.FindViewById<TextView>(Resource.Id.NoAttachLabel);
			ReferenceRecycler = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
			var attachmentLayoutManager = new LinearLayoutManager(view.Context, LinearLayoutManager.Vertical, false);
			ReferenceRecycler.SetLayoutManager(attachmentLayoutManager);
			LoadReferences();
			Loader = (ProgressBar)view.FindViewById(Resource.Id.loader);
			ItemInteracted += MoreImageClick;
			return view;
		}
		/// <summary>
		/// A Link or Document tab lists the matching attachment list with its own empty message,
		/// and a Record tab lists system records. Any other type leaves the list untouched and the
		/// empty view hidden.
		/// </summary>
		public void LoadReferences()
		{
			NoRecords.Visibility = ViewStates.Gone;
			switch (RefTabViewModel.AuditReferenceType)
			{
				case AuditReferenceTypeEnum.Link:
				case AuditReferenceTypeEnum.Document:
					NoRecordLabel.Text = RefTabViewModel.AuditReferenceType == AuditReferenceTypeEnum.Link ? StringExtensionClass.Localised(DisplayStrings.References.NoURLAdded) : StringExtensionClass.Localised(DisplayStrings.References.NoFileAdded);
					LoadReference(ViewModel, RefTabViewModel.AuditReferenceType == AuditReferenceTypeEnum.Link ? ViewModel.TextLinkReferences : ViewModel.DocumentReferences);
					break;
				case AuditReferenceTypeEnum.Record:
					NoRecordLabel.Text = StringExtensionClass.Localised(DisplayStrings.References.NoRecordAdded);
					LoadRecords(ViewModel);
					break;
			}
		}
		/// <summary>
		/// Each call builds a new adapter over the given list object and attaches it, so removals
		/// made through the view model on that same list appear after NotifyDataSetChanged. Row
		/// menu actions go to MoreImageClick and row taps go to referenceTapped.
		/// </summary>
		private void LoadReference(AuditReferenceModel ViewModel, List<AuditDetailAttachments> attachments)
		{
			ReferenceAdapter = null;

			if (ReferenceAdapter == null)
			{
				ReferenceAdapter = new ListAdapter<AuditDetailAttachments, ReferenceItemViewLayout>(
					attachments,
					(content, item) =>
					{
						item.ItemInteracted = new Action<BottomItem, ListAdapterClickEventArgs>(MoreImageClick);
						item.SetData(content, RefTabViewModel.AuditReferenceType == AuditReferenceTypeEnum.Document, !ViewModel.ViewOnly, null);
					},
					Resource.Layout.referenceitemview_layout,
					referenceTapped
				);
				ReferenceRecycler.SetAdapter(ReferenceAdapter);
			}
			else
			{
				ReferenceAdapter.removeAll();
				ReferenceAdapter._list = attachments;
				ReferenceAdapter.NotifyDataSetChanged();
			}
			NoRecords.Visibility = attachments.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
		}
		/// <summary>
		/// After the user confirms, removes the reference at the tapped position from the list
		/// matching this tab, refreshes the adapter showing it and shows the empty view once that
		/// list is empty. For example, removing position 0 from a one-item document list leaves
		/// zero items and shows the empty view.
		/// </summary>
		private void MoreImageClick(BottomItem arg1, ListAdapterClickEventArgs arg2)
		{
			CommonFunctionality.alertDialogShow(Context, StringExtensionClass.Localised(DisplayStrings.Common.Confirm), StringExtensionClass.Localised(DisplayStrings.Common.ItemConfirmationMsg), () =>
			{
				if (RefTabViewModel.AuditReferenceType == AuditReferenceTypeEnum.Document)
				{
					ViewModel.RemoveAuditReferencesFromSelection(ViewModel.DocumentReferences[(int)arg2.Position]);
					ReferenceAdapter.NotifyDataSetChanged();
					if (ViewModel.DocumentReferences.Count == 0)
						NoRecords.Visibility = ViewStates.Visible;
					else
						NoRecords.Visibility = ViewStates.Gone;
				}
				else if (RefTabViewModel.AuditReferenceType == AuditReferenceTypeEnum.Link)
				{
					ViewModel.RemoveAuditReferencesFromSelection(ViewModel.TextLinkReferences[(int)arg2.Position]);
					ReferenceAdapter.NotifyDataSetChanged();
					if (ViewModel.TextLinkReferences.Count == 0)
						NoRecords.Visibility = ViewStates.Visible;
					else
						NoRecords.Visibility = ViewStates.Gone;
				}
				else if (RefTabViewModel.AuditReferenceType == AuditReferenceTypeEnum.Record)
				{
					ViewModel.RemoveAuditReferencesFromSelection(ViewModel.SystemRecordReferences[(int)arg2.Position]);
					RecordAdapter.NotifyDataSetChanged();
					if (ViewModel.SystemRecordReferences.Count == 0)
						NoRecords.Visibility = ViewStates.Visible;
					else
						NoRecords.Visibility = ViewStates.Gone;
				}

			}, null, true, null, null);

		}
		/// <summary>
		/// Taps are ignored while a download runs. RecordIdStr names the per-record attachments
		/// subfolder: a RecordId of 57 gives "57", and 0 gives the temporary attachments folder
		/// constant.
		/// </summary>
		private void referenceTapped(object referenceObject, ListAdapterClickEventArgs arg2)
		{
			if (isFileDownloading) return;
			int RecordId = this.ViewModel.RecordId;
			string RecordIdStr = RecordId == 0 ? Constants.RecordTempAttachmentsDir : String.Format("{0}", RecordId);

			if (referenceObject is AuditDetailAttachments)
			{
				var reference = referenceObject as AuditDetailAttachments;

				// File references are opened from a local copy; any other type is treated as a web
				// link.
				if (reference.Type == "File")
				{
					// Only a remote file with no local path is downloaded, and only when online;
					// when offline, control falls through to the no-connection message below.
					if (reference.Url != null && reference.FileUrl == null)
					{
						if (CrossConnectivity.Current.IsConnected)
						{

							this.Loader.Visibility = ViewStates.Visible;
							var webClient = new WebClient();

							if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
							{
								foreach (var item in AppSettings.TrackingHeaders)
								{
									webClient.Headers.Add(item.Key, item.Value);
								}
							}
							// The handler runs once per download and hides the loader on every
							// path that ends.
							webClient.DownloadDataCompleted += (s, e) =>
									{
										isFileDownloading = false;

										if (e.Error != null)
										{
											this.Loader.Visibility = ViewStates.Gone;
											CommonFunctionality.alertDialogShow(Activity, null, e.Error.Message, null, null, true);
										}
										else
										{
											var bytes = e.Result;
											var dirPath = Android.App.Application.Context.GetExternalFilesDir(null).ToString();
											var fileName = reference.FileName ?? "";
											var docPath = "";

											// The first write fails if the record's folder does
											// not exist yet, so the catch creates it and retries
											// once. A second failure, including a file name
											// rejected by ResolveAttachmentPath, hides the loader,
											// shows the message and stops.
											try
											{
												docPath = ResolveAttachmentPath(System.IO.Path.Combine(dirPath, Constants.AttachmentsLocDir, RecordIdStr), fileName);
												System.IO.File.WriteAllBytes(docPath, bytes);
											}
											catch (Exception)
											{
												try
												{
													Directory.CreateDirectory(System.IO.Path.Combine(dirPath, Constants.AttachmentsLocDir, RecordIdStr));
													docPath = ResolveAttachmentPath(System.IO.Path.Combine(dirPath, Constants.AttachmentsLocDir, RecordIdStr), fileName);
													System.IO.File.WriteAllBytes(docPath, bytes);
												}
												catch (Exception ex)
												{
													this.Loader.Visibility = ViewStates.Gone;
													CommonFunctionality.alertDialogShow(Activity, null, ex.Message, null, null, true);
													return;
												}
											}


											this.Loader.Visibility = ViewStates.Gone;
											// The local path is stored inside RealmManager.Update.
											// The file then opens through a FileProvider content
											// URI with read permission granted and a MIME type
											// taken from the lowercased extension, so a name
											// ending in .PDF is looked up as pdf. If no app can
											// handle it, a cannot-open message is shown.
											this.Activity.RunOnUiThread(() =>
											{
												RealmManager.Update(() =>
												{
													reference.FileUrl = docPath;
												});
												var fileUrl = reference.FileUrl;
												try
												{
													Java.IO.File file = new Java.IO.File(fileUrl);
													Intent intent = new Intent();
													intent.AddFlags(ActivityFlags.NewTask);
													intent.SetAction(Intent.ActionView);
													string extension = MimeTypeMap.GetFileExtensionFromUrl(fileUrl);
													string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
													global::Android.Net.Uri fileUriCam = FileProvider.GetUriForFile(Activity, "com.norlania.connect.provider", file);
													intent.AddFlags(ActivityFlags.GrantReadUriPermission);
													intent.SetDataAndType(fileUriCam, mimeType);
													Android.Content.PM.PackageManager packageManager = Activity.PackageManager;

													if (intent.ResolveActivity(packageManager) != null)
														StartActivity(intent);
													else
														CommonFunctionality.alertDialogShow(Activity, null, StringExtensionClass.Localised(DisplayStrings.Common.CantOpenFile), null, null, true);
												}
												catch (Exception)
												{
												}
											});
										}
									};

							// Set just before the asynchronous download starts, so the handler
							// above always has a matching clear.
							isFileDownloading = true;
							var uri = new Uri(reference.Url);
							webClient.DownloadDataAsync(uri);
						}
					}
					// A saved file is opened from a path rebuilt from the record folder and
					// FileName, not from FileUrl. Right after a download starts, FileUrl is still
					// null, so this branch is skipped.
					if (reference.FileUrl != null)
					{
						try
						{
							Activity.RunOnUiThread(() =>
							{
								var dirPath = Android.App.Application.Context.GetExternalFilesDir(null).ToString();
								var fileName = reference.FileName ?? "";
								try
								{
									var docPath = ResolveAttachmentPath(System.IO.Path.Combine(dirPath, Constants.AttachmentsLocDir, RecordIdStr), fileName);
									try
									{
										Java.IO.File file = new Java.IO.File(docPath);
										Intent intent = new Intent();
										intent.AddFlags(ActivityFlags.NewTask);
										intent.SetAction(Intent.ActionView);
										string extension = MimeTypeMap.GetFileExtensionFromUrl(docPath);
										string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
										intent.AddFlags(ActivityFlags.GrantReadUriPermission);
										global::Android.Net.Uri fileUriCam = FileProvider.GetUriForFile(Activity, "com.norlania.connect.provider", file);
										intent.SetDataAndType(fileUriCam, mimeType);
										Android.Content.PM.PackageManager packageManager = Activity.PackageManager;

										if (intent.ResolveActivity(packageManager) != null)
											StartActivity(intent);
										else
											CommonFunctionality.alertDialogShow(Activity, null, StringExtensionClass.Localised(DisplayStrings.Common.CantOpenFile), null, null, true);
									}
									catch (Exception)
									{
									}
								}
								catch
								{

								}
							});
						}
						catch
						{
						}
					}
					else
					{
						// Reached when no local copy exists; when offline, the user is told there
						// is no connection.
						if (!CrossConnectivity.Current.IsConnected)
						{
							CommonFunctionality.alertDialogShow(Activity, null, StringExtensionClass.Localised(DisplayStrings.Common.NoInternetConnection), null, null, true);
							return;
						}
					}
				}
				else
				{
					if (reference.Url != null && reference.Url != "")
					{
						try
						{
							global::Android.Net.Uri uri = global::Android.Net.Uri.Parse(reference.Url);
							if (!string.IsNullOrEmpty(uri.Authority))
							{
								Intent intent = new Intent(Intent.ActionView, uri);
								Android.Content.PM.PackageManager packageManager = Activity.PackageManager;

								if (intent.ResolveActivity(packageManager) != null)
									StartActivity(intent);
								else
									CommonFunctionality.alertDialogShow(Activity, null, StringExtensionClass.Localised(DisplayStrings.Common.CantOpenFile), null, null, true);
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
			else if (referenceObject is AuditSystemReferences)
			{
				var reference = referenceObject as AuditSystemReferences;
				if (reference != null && reference.Detail != null)
				{
					LoadRecordShortForm(reference.Detail.Id.ToString());
				}
			}
		}

		/// <summary>
		/// Resolves fileName inside folder and rejects any result outside it. With folder
		/// /f/att/57, a.pdf gives /f/att/57/a.pdf. ../x.pdf normalises to /f/att/x.pdf, which lacks
		/// the base prefix, so it throws. An empty name resolves to the folder itself, whose length
		/// equals the base, so it also throws.
		/// </summary>
		private static string ResolveAttachmentPath(string folder, string fileName)
		{
			// The trailing separator stops a sibling folder such as /f/att/570 from passing the
			// prefix test.
			var baseDir = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, fileName));
			if (!fullPath.StartsWith(baseDir, StringComparison.Ordinal) || fullPath.Length == baseDir.Length)
				throw new UnauthorizedAccessException("Invalid attachment file name.");
			return fullPath;
		}

		/// <summary>
		/// Asks the audit view model to download the record's short form. A result with no errors
		/// opens the preview; otherwise the errors are joined into a numbered list and shown in a
		/// dialog.
		/// </summary>
		private void LoadRecordShortForm(string recordId)
		{
			AuditCreateActivity.ViewModel.DownloadRecordShortForm(recordId, new Action<object, List<ErrorsModel>>((object obj, List<ErrorsModel> errorList) =>
			{
				if (errorList == null && obj != null)
				{
					ShowPreviewOfSystemRecord(obj as RecordPreviewDetailResponse);
					return;
				}

				// For two errors, Denied and Missing, this gives "1. Denied", a newline, then "2.
				// Missing", with no trailing newline.
				string errorString = "";
				for (int i = 0; i < errorList.Count; i++)
				{
					errorString = errorString + (i + 1).ToString() + ". " + errorList[i].Message;
					if (i < errorList.Count - 1)
						errorString = errorString + "\n";
				}

				var cantEditCheck = errorList.Any(item => item.Code == "101");
				CommonFunctionality.alertDialogShow(Activity, "", errorString, () =>
				{
					if (cantEditCheck)
					{
					}
				});
			}));

		}

		/// <summary>
		/// The preview activity gets its model through a static property, which is cleared and then
		/// set before the activity starts; the intent carries only an empty title and operation
		/// type 0.
		/// </summary>
		private void ShowPreviewOfSystemRecord(RecordPreviewDetailResponse recordPreviewDetailResponse)
		{
			var viewModel = new PreviewViewModel(new SystemRecordsPreviewViewModel(recordPreviewDetailResponse), SegementedType.ShortForm);
			ShortformPreview.ViewModel = null;
			ShortformPreview.ViewModel = viewModel;

			var intent = new Intent(Activity, typeof(ShortformPreview));
			intent.PutExtra("Title","");
			intent.PutExtra("OpType", 0);
			StartActivity(intent);
		}

		/// <summary>
		/// Mirrors LoadReference for system records, building a fresh adapter over the view model's
		/// SystemRecordReferences each time.
		/// </summary>
		private void LoadRecords(AuditReferenceModel ViewModel)
		{
			RecordAdapter = null;

			if (RecordAdapter == null)
			{
				RecordAdapter = new ListAdapter<AuditSystemReferences, SystemRecordViewLayout>(
					ViewModel.SystemRecordReferences,
					(content, item) =>
					{
						// A recycled row keeps its earlier handler, so the handler is removed
						// before being added, which keeps one confirmation per tap.
						item.MoreClick -= MoreImageClick2;
						item.MoreClick += MoreImageClick2;
						item.SetData(content, false, !ViewModel.ViewOnly, false);
					},
					Resource.Layout.systemrecordview_layout
				);
				ReferenceRecycler.SetAdapter(RecordAdapter);
			}
			else
			{
				RecordAdapter.removeAll();
				RecordAdapter._list = ViewModel.SystemRecordReferences;
				RecordAdapter.NotifyDataSetChanged();
			}
			NoRecords.Visibility = ViewModel.SystemRecordReferences.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
		}
		/// <summary>
		/// Same confirmation and removal as MoreImageClick, but for record rows, which pass the
		/// position directly instead of inside the event arguments.
		/// </summary>
		private void MoreImageClick2(View arg1, int pos, SYDALIX.ReusableListAdapter.ListAdapterClickEventArgs obj)
		{
			CommonFunctionality.alertDialogShow(Activity, StringExtensionClass.Localised(DisplayStrings.Common.Confirm), StringExtensionClass.Localised(DisplayStrings.Common.ItemConfirmationMsg), () =>
			{
				if (RefTabViewModel.AuditReferenceType == AuditReferenceTypeEnum.Document)
				{
					ViewModel.RemoveAuditReferencesFromSelection(ViewModel.DocumentReferences[pos]);
					ReferenceAdapter.NotifyDataSetChanged();
					if (ViewModel.DocumentReferences.Count == 0)
						NoRecords.Visibility = ViewStates.Visible;
					else
						NoRecords.Visibility = ViewStates.Gone;
				}
				else if (RefTabViewModel.AuditReferenceType == AuditReferenceTypeEnum.Link)
				{
					ViewModel.RemoveAuditReferencesFromSelection(ViewModel.TextLinkReferences[pos]);
					ReferenceAdapter.NotifyDataSetChanged();
					if (ViewModel.TextLinkReferences.Count == 0)
						NoRecords.Visibility = ViewStates.Visible;
					else
						NoRecords.Visibility = ViewStates.Gone;
				}
				else if (RefTabViewModel.AuditReferenceType == AuditReferenceTypeEnum.Record)
				{
					ViewModel.RemoveAuditReferencesFromSelection(ViewModel.SystemRecordReferences[pos]);
					RecordAdapter.NotifyDataSetChanged();
					if (ViewModel.SystemRecordReferences.Count == 0)
						NoRecords.Visibility = ViewStates.Visible;
					else
						NoRecords.Visibility = ViewStates.Gone;
				}

			}, null, true, null, null);
		}
	}
}
