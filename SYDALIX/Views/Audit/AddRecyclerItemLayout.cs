/*
 * A RecyclerView view holder for one audit form section, built around an Add button and two lists.
 * It shows text and document references with system references, a photo strip, associated actions,
 * or corrective action plan history. The owner assigns ViewModel and the callback fields, then
 * calls SetData on every bind. SetData picks a branch from the section item's kind, rebuilds a
 * ListAdapter over the view model's data, and sets visibility for the Add row, the reference
 * switch and the no-data view. Row taps and removal gestures go back out through ItemSelected,
 * ReferenceRemoved and the base completion, tagged with this holder's positions. The two Delete
 * methods change the detail collections inside RealmManager.Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.Audit;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.ActionFindings;
using SYDALIX.Views.Incident;
using SYDALIX.Views.RecordList;
using AlteRix;
using Plugin.Connectivity;

namespace SYDALIX.Views.Audit
{
    /// <summary>
    /// Holders are reused across section kinds, so SetData resets visibility, positions and
    /// adapters before any branch-specific setup.
    /// </summary>
    internal class AddRecyclerItemLayout : BaseViewHolder
    {
        public Button Add, Remove;
        public RelativeLayout AddItem;
        public View ToggleReference;
        public TextView AddTitleText, ToggleText;
        public AndroidX.AppCompat.Widget.SwitchCompat EnableReference;
        public AutofitRecyclerView PhotosRecycler;
        /// <summary>
        /// SetData and both Delete methods read this view model without checks, so it must be
        /// assigned before either is called.
        /// </summary>
        public AuditCreateViewModel ViewModel;
        public AuditCreateSectionItem SectionItem;
        public AutofitRecyclerView GenericRecycler;
        public LinearLayoutManager LayoutManager;
        public List<AuditDetailAttachments> AuditReferences;
        /// <summary>
        /// Raised with the new switch state only when the user changes it while online.
        /// </summary>
        public Action<bool> CheckedChange;
        /// <summary>
        /// Raised from photo rows with the group position, the child position and the tapped
        /// photo's index boxed as the object argument.
        /// </summary>
        public Action<BottomItem, int, int, object> ItemSelected;
        /// <summary>
        /// Raised when a reference or action row asks to be removed, with the group position, the
        /// row index and the click arguments.
        /// </summary>
        public Action<BottomItem, int, int, object> ReferenceRemoved;
        public Action<string> FileClick;
        /// <summary>
        /// SetData replaces this adapter and the three below on every bind, so none of them
        /// outlives a rebind.
        /// </summary>
        public ListAdapter<AuditDetailAttachments, PhotoViewHolder> ListAdapter;
        public ListAdapter<AuditDetailAttachments, ReferenceItemViewLayout> TextDocAdapter;
        public ListAdapter<CorrectiveActionPlanModel, SystemRecordViewLayout> SystemReferenceAdapter2;
        public ListAdapter<AuditSystemReferences, SystemRecordViewLayout> SystemReferenceAdapter;
        public ListAdapter<FindingsActionSysRecordCellViewModel, SystemRecordViewLayout> CorrectiveActionPlanHistoryAdapter;
        public Context context;

        public TextView noteTitleTV;
        public ImageView no_data_image;
        public View NoDataView;


        /// <summary>
        /// The setter updates the backing flag before writing Checked. The CheckedChange handler
        /// then sees the new state already equal to EnableSwitch and raises nothing, so setting the
        /// switch from code never echoes back through CheckedChange.
        /// </summary>
        public bool EnableSwitch
        {
            get => isSwitchEnabled;
            set
            {
                isSwitchEnabled = value;
                EnableReference.Checked = isSwitchEnabled;
            }
        }
        /// <summary>
        /// These flags record which of the two spacing decorations was last added to the shared
        /// PhotosRecycler. The same recycler serves both the reference list and the photo strip.
        /// </summary>
        bool isSwitchEnabled = false;
        bool isReferenceEnabled = false;
        bool isPhotosEnabled = false;

        /// <summary>
        /// Writes the value straight into EnableReference.Enabled, so true enables the switch and
        /// false disables it. It hides the base member of the same name.
        /// </summary>
        public new bool disableToggleButton
        {
            get => _disableToggleButton;
            set
            {
                _disableToggleButton = value;
                EnableReference.Enabled = (_disableToggleButton);
            }
        }
        bool _disableToggleButton;

        /// <summary>
        /// Looks up every child view once, localises the fixed labels, and wires the Add button to
        /// the base completion callback. The switch starts enabled only if the device is connected
        /// at construction time.
        /// </summary>
        public AddRecyclerItemLayout(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition)
            : base(view, item, completion, groupPosition, childPosition)
        {
            Add = view.FindViewById<Button>(Resource.Id.btnSubmit);
            Remove = view.FindViewById<Button>(Resource.Id.btnRemoveToggle);
            ToggleText = view.FindViewById<TextView>(Resource.Id.txtCheckBox);
            AddTitleText = view.FindViewById<TextView>(Resource.Id.txtAddTitleName);
            AddItem = view.FindViewById<RelativeLayout>(Resource.Id.llAdd);
            ToggleReference = view.FindViewById<View>(Resource.Id.cbReference);
            EnableReference = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.toggleRef);
            PhotosRecycler = view.FindViewById<AutofitRecyclerView>(Resource.Id.recyclerViewAudit);
            GenericRecycler = view.FindViewById<AutofitRecyclerView>(Resource.Id.recyclerViewAudit1);
            NoDataView = view.FindViewById<View>(Resource.Id.nodata);
            // The image and title are looked up inside NoDataView, not the whole row, so ids that
            // repeat elsewhere in the row layout cannot be picked up by mistake.
            no_data_image = NoDataView.FindViewById<ImageView>(Resource.Id.Image);

            try
            {
                no_data_image.SetImageResource(Resource.Drawable.nodata);
            }
            catch (Exception)
            {
                throw;
            }


            noteTitleTV = NoDataView.FindViewById<TextView>(Resource.Id.text_noData);

            noteTitleTV.Text = DisplayStrings.Common.NoData.Localised();
            ToggleText.Text = DisplayStrings.Common.RecordShowReferences.Localised();
            Add.Text = DisplayStrings.Common.Add.Localised();
            Remove.Text = DisplayStrings.Common.Remove.Localised();
            Add.Click += Add_Click;
            // Gives the button a fixed content description, whatever the current language.
            Add.ContentDescription = "btnSubmit";
            context = view.Context;
            EnableReference.Enabled = CrossConnectivity.Current.IsConnected ? true : false;

            // Removing before adding leaves the handler attached exactly once.
            EnableReference.CheckedChange -= EnableReference_CheckedChange;
            EnableReference.CheckedChange += EnableReference_CheckedChange;
        }
        /// <summary>
        /// Only user changes made while online reach CheckedChange. Offline, a warning dialog is
        /// shown and the switch is set back to its previous state.
        /// </summary>
        private void EnableReference_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                CommonFunctionality.alertDialogShow(EnableReference.Context, DisplayStrings.Common.Warning.Localised(), DisplayStrings.Common.Offline.Localised());
                EnableReference.Checked = !e.IsChecked;
            }
            else
            {
                // Example: if EnableSwitch is already true and Checked becomes true again from
                // code, nothing is raised. A real flip from false to true stores true and raises
                // CheckedChange(true).
                if (e.IsChecked != EnableSwitch)
                {
                    if (e.IsChecked)
                    {
                        EnableSwitch = true;
                        CheckedChange?.Invoke(EnableSwitch);
                    }
                    else
                    {
                        EnableSwitch = false;
                        CheckedChange?.Invoke(EnableSwitch);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the positions last stored by SetData, so a recycled holder reports the row it is
        /// bound to now.
        /// </summary>
        private void Add_Click(object sender, EventArgs e)
        {
            completion(groupPosition, childPosition);
        }
        /// <summary>
        /// Branches are tested in order: reference, photo, associated action, then corrective
        /// action plan history. The first match finishes the setup and returns. If none match, only
        /// the resets at the top apply. IsCreateForm true makes the switch non-clickable, and the
        /// Remove button and reference switch start hidden.
        /// </summary>
        public void SetData(AuditCreateSectionItem item, int groupPosition, int childPosition, bool IsCreateForm = false)
        {

            AddItem.Visibility = ViewStates.Visible;
            SectionItem = item;
            LayoutManager = null;
            AuditReferences = null;
            this.groupPosition = groupPosition;
            this.childPosition = childPosition;
            Remove.Visibility = ViewStates.Gone;
            EnableReference.Clickable = (IsCreateForm) ? false : true;
            ToggleReference.Visibility = ViewStates.Gone;
            // The display metrics are used only by the photo branch, to turn its height in dp into
            // pixels.
            DisplayMetrics displayMetrics = new DisplayMetrics();
            ItemView.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);

            // The reference list uses the decoration built with 3 and the photo strip the one
            // built with 8.
            GridSpaceItemDecoration spaceItemDecoration = new GridSpaceItemDecoration(3);
            GridSpaceItemDecoration spaceItemDecoration2 = new GridSpaceItemDecoration(8);

            // Text references come first, then document attachments, in one vertical list in
            // PhotosRecycler. System references go in GenericRecycler below it.
            if (SectionItem.IsReferenceSection())
            {
                NoDataView.Visibility = ViewStates.Gone;
                PhotosRecycler.IsExpanded = true;
                GenericRecycler.IsExpanded = true;
                Remove.Visibility = ViewStates.Gone;
                ToggleReference.Visibility = ViewStates.Visible;
                PhotosRecycler.Visibility = ViewStates.Visible;
                GenericRecycler.Visibility = ViewStates.Visible;
                AuditReferences = new List<AuditDetailAttachments>();

                AddTitleText.Text = DisplayStrings.Common.RecordAddReferences.Localised();
                AuditReferences.AddRange(ViewModel.DetailResponse.TextReferences);
                AuditReferences.AddRange(ViewModel.DetailResponse.DocumentAttachment);

                var verticalLayoutManager = new LinearLayoutManager(PhotosRecycler.Context, LinearLayoutManager.Vertical, false);
                PhotosRecycler.SetLayoutManager(verticalLayoutManager);
                TextDocAdapter = null;
                if (PhotosRecycler.ItemDecorationCount == 0)
                {
                    isReferenceEnabled = true;
                    PhotosRecycler.AddItemDecoration(spaceItemDecoration);
                }
                else if (isPhotosEnabled == true)
                {
                    isPhotosEnabled = false;
                    PhotosRecycler.RemoveItemDecoration(spaceItemDecoration2);
                    PhotosRecycler.AddItemDecoration(spaceItemDecoration);
                }

                {
                    TextDocAdapter = new ListAdapter<AuditDetailAttachments, ReferenceItemViewLayout>(AuditReferences,
                            (content, holder) =>
                            {
                                holder.ItemInteracted = RemoveReferenceClicked;
                                // The second argument is true only when Type is exactly "File".
                                // The third passes whether the record is editable.
                                holder.SetData(content, (content.Type == "File") ? true : false, (ViewModel.DetailResponse.RecordEditable) ? true : false);
                            }, Resource.Layout.ReferenceItemLayout, selectedCallback: (attachment, args) =>
                            {
                                // Taps open the reference detail only when the holder's context is
                                // AuditCreateActivity; in any other context the tap does nothing.
                                if (context is AuditCreateActivity view)
                                {
                                    view.ShowReferenceDetail(attachment);
                                }
                            }
                    );


                    PhotosRecycler.SetAdapter(TextDocAdapter);
                }

                LayoutManager = new LinearLayoutManager(GenericRecycler.Context, LinearLayoutManager.Vertical, false);
                GenericRecycler.SetLayoutManager(LayoutManager);

                SystemReferenceAdapter = null;
                SystemReferenceAdapter = new ListAdapter<AuditSystemReferences, SystemRecordViewLayout>((ViewModel.DetailResponse.SystemReferences).ToList(),
                    (content, holder) =>
                    {

                        holder.MoreClick = RemoveSystemRecord;
                        // A row is marked removable only when the section is editable and the
                        // reference's Detail reports CanView. A null reference or a null Detail
                        // gives false.
                        holder.SetData(content, false,  SectionItem.IsGridEditable() ? content?.Detail?.CanView??false : false);
                    }, Resource.Layout.SystemRecordLayout, selectedCallback: (attachment, args) =>
                    {
                        if (context is AuditCreateActivity view)
                        {
                            view.ShowReferenceDetail(attachment);
                        }
                    }
                );

                // The no-data view appears only when both lists are empty and the section is
                // read-only. In an editable empty section the Add row is shown in its place.
                if (ViewModel.DetailResponse.SystemReferences.Count <= 0 && AuditReferences.Count <= 0&& !SectionItem.IsGridEditable())
                {
                    NoDataView.Visibility = ViewStates.Visible;
                }

                GenericRecycler.SetAdapter(SystemReferenceAdapter);

                // The reference switch and Add row are both visible only for editable sections.
                ToggleReference.Visibility =SectionItem.IsGridEditable() ? ViewStates.Visible : ViewStates.Gone;
                AddItem.Visibility = SectionItem.IsGridEditable() ? ViewStates.Visible : ViewStates.Gone;
                return;
            }

            // Photos appear as one horizontal strip in PhotosRecycler, and GenericRecycler is
            // hidden.
            if (SectionItem.IsPhotoSection())
            {
                NoDataView.Visibility = ViewStates.Gone;
                GenericRecycler.Visibility = ViewStates.Gone;
                PhotosRecycler.Visibility = ViewModel.MediaViewModel.MediaAttachments.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                AddTitleText.Text = DisplayStrings.Common.RecordAddPhotos.Localised();
                // The strip is fixed at 149 dp. At a display density of 2.0 that becomes 298
                // pixels.
                PhotosRecycler.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 149, displayMetrics);
                if (PhotosRecycler.ItemDecorationCount == 0)
                {
                    isPhotosEnabled = true;
                    PhotosRecycler.AddItemDecoration(spaceItemDecoration2);
                }
                else if (isReferenceEnabled)
                {
                    isReferenceEnabled = false;
                    PhotosRecycler.RemoveItemDecoration(spaceItemDecoration);
                    PhotosRecycler.AddItemDecoration(spaceItemDecoration2);
                }
                ListAdapter = null;

                if (ListAdapter == null)
                {
                    LayoutManager = new LinearLayoutManager(PhotosRecycler.Context, LinearLayoutManager.Horizontal, false);
                    PhotosRecycler.SetLayoutManager(LayoutManager);

                    ListAdapter = new ListAdapter<AuditDetailAttachments, PhotoViewHolder>(ViewModel.MediaViewModel.MediaAttachments,
                                 (media, holder) =>
                                 {
                                     holder.ItemInteracted = ItemInteracted;
                                     holder.SetData(media, false, SectionItem.IsGridEditable());
                                 }, Resource.Layout.PhotoRecyclerRow, selectedCallback: (attachment, args) =>
                                 {
                                     // A tap passes only the row position to the media view model,
                                     // which handles it.
                                     ViewModel.MediaViewModel.ItemTapped(args.Position);
                                 }
                         );


                    PhotosRecycler.SetAdapter(ListAdapter);
                    // These padding values are raw pixels, unlike the height above, so they do not
                    // scale with density.
                    PhotosRecycler.SetPadding(15, 5, 15, 5);
                }
                else
                {
                    ListAdapter.NotifyDataSetChanged();
                }

                // Visibility is worked out again after the adapter is set. An empty strip is
                // hidden, and it is replaced by the no-data view only when the section is
                // read-only.
                var attachmentsAvailable = ViewModel.MediaViewModel.MediaAttachments.Count > 0;

                PhotosRecycler.Visibility = attachmentsAvailable ? ViewStates.Visible : ViewStates.Gone;
                if (!attachmentsAvailable&& !SectionItem.IsGridEditable())
                {
                    NoDataView.Visibility = ViewStates.Visible;
                }

                AddItem.Visibility = SectionItem.IsGridEditable() ? ViewStates.Visible : ViewStates.Gone;
                return;
            }

            // Associated actions use GenericRecycler only. The adapter works from a copy of
            // ViewModel.RecordActions taken at bind time.
            if (SectionItem.IsAssociatedActionSection())
            {
                AddTitleText.Text = DisplayStrings.Common.RecordAddActions.Localised();
                NoDataView.Visibility = ViewStates.Gone;
                PhotosRecycler.IsExpanded = true;
                GenericRecycler.IsExpanded = true;
                Remove.Visibility = ViewStates.Gone;
                ToggleReference.Visibility = ViewStates.Gone;

                PhotosRecycler.Visibility =ViewStates.Gone;
                GenericRecycler.Visibility = ViewStates.Visible;
                List<FindingsActionSysRecordCellViewModel> recordActions = new List<FindingsActionSysRecordCellViewModel>();

                recordActions.Clear();
                recordActions.AddRange(ViewModel.RecordActions);

                LayoutManager = new LinearLayoutManager(GenericRecycler.Context, LinearLayoutManager.Vertical, false);
                GenericRecycler.SetLayoutManager(LayoutManager);

                CorrectiveActionPlanHistoryAdapter = null;
                CorrectiveActionPlanHistoryAdapter = new ListAdapter<FindingsActionSysRecordCellViewModel, SystemRecordViewLayout>(recordActions,
                    (content, holder) =>
                    {
                        holder.MoreClick = RemoveSystemRecord;
                        // Each row gets the action's reference, whether the section is editable,
                        // and whether the view model reports that action as downloaded.
                        holder.SetData(content.actionReference, false, SectionItem.IsGridEditable(), ViewModel.IsActionDownloaded(content.actionReference));
                    }, Resource.Layout.SystemRecordLayout, selectedCallback: (attachment, args) =>
                    {
                        if (context is AuditCreateActivity view)
                        {
                            // Unlike references, a tap here passes the row position as well, so
                            // the activity can offer options for that action.
                            view.AuditReferenceTappedOptions(attachment, args.Position);
                        }
                    }
                );

                if (recordActions.Count <= 0 && !SectionItem.IsGridEditable())
                {
                    NoDataView.Visibility = ViewStates.Visible;
                }

                GenericRecycler.SetAdapter(CorrectiveActionPlanHistoryAdapter);

                AddItem.Visibility = SectionItem.IsGridEditable() ? ViewStates.Visible : ViewStates.Gone;
                return;
            }



            // Plan history rows are always read-only, because both flags are passed as false and
            // no remove callback is attached. A tap opens the plan in the activity's short form.
            if (SectionItem.IsCorrectiveActionPlanHistory())
            {
                AddTitleText.Text = DisplayStrings.Common.AddCorrectivePlan.Localised();
                PhotosRecycler.IsExpanded = true;
                GenericRecycler.IsExpanded = true;
                Remove.Visibility = ViewStates.Gone;
                ToggleReference.Visibility = ViewStates.Gone;
                PhotosRecycler.Visibility = ViewStates.Gone;
                GenericRecycler.Visibility = ViewStates.Visible;
             
                List<CorrectiveActionPlanModel> recordActions = new List<CorrectiveActionPlanModel>();

                recordActions.Clear();
                recordActions.AddRange(ViewModel.DetailResponse.correctiveActionPlanHistory);

                LayoutManager = new LinearLayoutManager(GenericRecycler.Context, LinearLayoutManager.Vertical, false);
                GenericRecycler.SetLayoutManager(LayoutManager);

                SystemReferenceAdapter2 = null;
                SystemReferenceAdapter2 = new ListAdapter<CorrectiveActionPlanModel, SystemRecordViewLayout>(recordActions,
                    (content, holder) =>
                    {
                        holder.SetData(content, false, false);
                    }, Resource.Layout.SystemRecordLayout, selectedCallback: (attachment, args) =>
                    {
                        // The tapped item is cast with as, so anything that is not a
                        // CorrectiveActionPlanModel arrives as null.
                        CorrectiveActionPlanModel content = attachment as CorrectiveActionPlanModel;
                        if (context is AuditCreateActivity view)
                        {
                            view.ViewCorrectiveActionShortForm(content);
                        }
                    }
                );

                GenericRecycler.SetAdapter(SystemReferenceAdapter2);

                    // When the plan is disabled, the list shows only if it has entries, and the
                    // no-data view takes its place otherwise.
                    if (ViewModel.IsCorrectiveActionPlanDisabled())
                    {
                    PhotosRecycler.Visibility = ViewStates.Gone;
                    GenericRecycler.Visibility = recordActions.Count>0 ? ViewStates.Visible:ViewStates.Gone;
                    AddItem.Visibility =  ViewStates.Gone;
                    NoDataView.Visibility = recordActions.Count>0 ? ViewStates.Gone : ViewStates.Visible;
                }
                else
                {
                    NoDataView.Visibility = recordActions.Count > 0 ? ViewStates.Gone : ViewStates.Visible;

                    PhotosRecycler.Visibility =  ViewStates.Visible;
                    GenericRecycler.Visibility = recordActions.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                    AddItem.Visibility = recordActions.Count >0?   ViewStates.Visible: ViewStates.Visible;
                }
                // In the end the Add row depends only on isCorrectiveActionEnableCreateOption,
                // whatever the branches above set. Whenever Add is visible the no-data view is
                // hidden, even for an empty history.
                AddItem.Visibility = SectionItem.isCorrectiveActionEnableCreateOption ? ViewStates.Visible : ViewStates.Gone;
                if (AddItem.Visibility == ViewStates.Visible)
                {
                    NoDataView.Visibility = ViewStates.Gone;
                }
            }
        }


        /// <summary>
        /// Wired as the remove callback for system reference and action rows. It reports SwipedLeft
        /// with the group position and row index. For associated actions the click arguments'
        /// Sender is cleared first.
        /// </summary>
        void RemoveSystemRecord(View arg1, int arg2, ListAdapterClickEventArgs obj)
        {
            if (SectionItem.IsAssociatedActionSection())

            {
                obj.Sender = null;
                ReferenceRemoved?.Invoke(BottomItem.SwipedLeft, groupPosition, arg2, obj);

            }
            else
            {
                ReferenceRemoved?.Invoke(BottomItem.SwipedLeft, groupPosition, arg2, obj);
            }
        }

        /// <summary>
        /// Wired to reference rows. It passes the holder's group position and the tapped row's
        /// position through ReferenceRemoved.
        /// </summary>
        void RemoveReferenceClicked(BottomItem item, ListAdapterClickEventArgs obj)
        {
            ReferenceRemoved?.Invoke(item, groupPosition, obj.Position, obj);
        }

        /// <summary>
        /// Both branches send the same call. The photo's row position goes out as the object
        /// argument.
        /// </summary>
        void ItemInteracted(BottomItem item, ListAdapterClickEventArgs args)
        {
            if (item == BottomItem.RemoveImage)
            {
                ItemSelected(item, groupPosition, childPosition, args.Position);
            }
            else
            {
                ItemSelected(item, groupPosition, childPosition, args.Position);

            }
        }

        /// <summary>
        /// The row index is applied to a list copy of SystemReferences, so an index outside
        /// 0..Count-1 throws ArgumentOutOfRangeException. A reference not marked offline is added
        /// to RemovedReferences. The collection itself changes only for type "System Record".
        /// </summary>
        public void DeleteSystemAttachment(int row)
        {
            if (ViewModel.DetailResponse.SystemReferences.ToList()[row] is AuditSystemReferences removedReference)
            {
                AuditSystemReferences _removeReference = removedReference;

                if (_removeReference.IsOffline == false)
                {
                    ViewModel.RemovedReferences.Add(removedReference);
                }
                if (_removeReference.Type == "System Record")
                {
                    // Example: two system references with the same Title and State both match, and
                    // only the first in collection order is removed.
                    var isExist = ViewModel.DetailResponse.SystemReferences.ToList().FindAll(x => x.Title == _removeReference.Title && x.State == _removeReference.State);
                    if (isExist.Count > 0)
                    {
                        // The removal runs inside RealmManager.Update, as every change to the
                        // detail collections in this class does.
                        RealmManager.Update(() =>
                        {
                            ViewModel.DetailResponse.SystemReferences.Remove(isExist[0]);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// A null argument does nothing. A reference not marked offline is added to
        /// RemovedReferences. It is then removed from TextReferences for type "Text / Link" or
        /// DocumentAttachment for type "File", taking the first match on both Title and FileName.
        /// Any other type leaves both collections unchanged.
        /// </summary>
        public void DeleteDocumentAttachment(AuditDetailAttachments removedReference)
        {
            if (removedReference != null)
            {
                AuditDetailAttachments _removeReference = removedReference;

                if (_removeReference.IsOffline == false)
                {
                    ViewModel.RemovedReferences.Add(removedReference);
                }
                // Removes at most one matching text reference, then returns right away.
                if (_removeReference.Type == "Text / Link")
                {
                    var isExist = ViewModel.DetailResponse.TextReferences.ToList().FindAll(x => x.Title == _removeReference.Title && x.FileName == _removeReference.FileName);
                    if (isExist.Count > 0)
                    {
                        RealmManager.Update(() =>
                        {
                            ViewModel.DetailResponse.TextReferences.Remove(isExist[0]);
                        });
                        return;
                    }
                }
                else if (_removeReference.Type == "File")
                {
                    // Document attachments are matched the same way as text references. The first
                    // one with equal Title and FileName is removed.
                    var isExist = ViewModel.DetailResponse.DocumentAttachment.ToList().FindAll(x => x.Title == _removeReference.Title && x.FileName == _removeReference.FileName);
                    if (isExist.Count > 0)
                    {
                        RealmManager.Update(() =>
                        {
                            ViewModel.DetailResponse.DocumentAttachment.Remove(isExist[0]);
                        });
                    }
                }
            }
        }

        void SelectedItem(object item, ListAdapterClickEventArgs args)
        {
        }
    }

    /// <summary>
    /// Builds the same row as the base class and also keeps its own reference to the toggleRef
    /// switch, the same view the base stores as EnableReference.
    /// </summary>
    class CreateReferenceListLayout : AddRecyclerItemLayout
    {
        AndroidX.AppCompat.Widget.SwitchCompat ToggleReferences;
        public CreateReferenceListLayout(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition)
           : base(view, item, completion, groupPosition, childPosition)
        {
         ToggleReferences = view.FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.toggleRef);
        }
    }
}
