/*
 * Binds one audit question (an AlteRix.Element of type "Free Text", "Single Response" or "Multiple
 * Choice") to a RecyclerView row, showing its label, an option list, comment and internal comment
 * fields, and attachments, and writes answers back inside RealmManager.Update calls. The
 * constructor resolves the views once and routes mic, add-attachment and option taps to a single
 * clickListener, tagged with the row's AdapterPosition at the moment of the tap. SetContext must
 * run before SetData, because option and attachment lists are built with a LinearLayoutManager on
 * the stored activity, and the text handlers do nothing without the view model. Option taps pass
 * through SelectedChoiceResponse, which recomputes IsAnswered and the checked flags, updates the
 * required markers and then re-raises the tap. Comment edits store the text and recompute
 * IsAnswered for the question type.
 */
using AlteRix;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Views.InputMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using Android.Util;
using FFImageLoading;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Content;
using Android.App;
using Android.Content.PM;
using Android.Net;
using SYDALIX.Views.Audit;
using SYDALIX.Views;

namespace SYDALIX.UnifiedAudit.UnifiedAuditCategory
{
    /// <summary>
    /// Holders are recycled across rows, so SetData resets visibility, height and every list on
    /// each bind rather than relying on earlier state.
    /// </summary>
    public class UnifiedAuditCategoryViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// The one outward callback; Sender tells the receiver what was tapped: "Comment",
        /// "InternalComment", an AuditOptions, an AuditDetailAttachments, or nothing for the
        /// add-attachment button.
        /// </summary>
        Action<ListAdapterClickEventArgs> clickListener;
        Activity activity;
        /// <summary>
        /// Null until SetData runs; both text-change handlers return early while it is null.
        /// </summary>
        AlteRix.Element item;
        View freeTextLayout, commentLayout, internalCommentLayout, addAttachLayout, view;
        RecyclerView singleResponseRecycler, attchmentRecyclerView;
        TextView label_tv, attach_tv, add_button_tv, commentLable, commentRequired, internalCommentLable, internalCommentRequired, attachmentRequired, provideInEnglishTV;
        EditText comment_edit_tv, internal_comment_edit_tv;
        /// <summary>
        /// Shared by SetChoiceData and ShowtAttachment, which each give their recycler a fresh
        /// manager, so the field only holds whichever was created last.
        /// </summary>
        RecyclerView.LayoutManager recyclerviewManager;
        CategoryViewModel categoryViewModel;
        /// <summary>
        /// Sent with AdapterPosition to the view model so it can locate this question inside its
        /// category.
        /// </summary>
        int CategoryPos;
        ImageButton CommentMic, InternalCommentMic;
        public bool isRecording = false;
        LinearLayout mailLL;
        RelativeLayout add_button_cv;
        /// <summary>
        /// Called with (this row's AdapterPosition, attachment index) from DeleteAttachment, so it
        /// has to be assigned before any attachment delete button is tapped.
        /// </summary>
        public Action<int, int> DeleteAttachemnt;
        protected readonly int VOICE = 10;
        /// <summary>
        /// The listeners read AdapterPosition when they fire, not when they are registered, so a
        /// recycled holder reports the row it currently shows.
        /// </summary>
        public UnifiedAuditCategoryViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            mailLL = (LinearLayout)itemView.FindViewById(Resource.Id.mailLL);
            freeTextLayout = itemView.FindViewById<View>(Resource.Id.freeTextLayout);
            commentLayout = itemView.FindViewById<View>(Resource.Id.commentLayout);
            internalCommentLayout = itemView.FindViewById<View>(Resource.Id.internalcommentLayout);
            addAttachLayout = itemView.FindViewById<View>(Resource.Id.addAttachLayout);
            view = itemView.FindViewById<View>(Resource.Id.view);
            singleResponseRecycler = (RecyclerView)itemView.FindViewById(Resource.Id.single_response_recycler);
            attchmentRecyclerView = (RecyclerView)itemView.FindViewById(Resource.Id.attachment_recycler_view);
            attach_tv = (TextView)itemView.FindViewById(Resource.Id.attach_tv);
            add_button_cv = (RelativeLayout)itemView.FindViewById(Resource.Id.add_button_cv);
            add_button_tv = (TextView)itemView.FindViewById(Resource.Id.add_button_tv);

            // The comment and internal comment blocks share one inner layout, so the same IDs are
            // resolved inside each container to reach separate views.
            commentLable = (TextView)commentLayout.FindViewById(Resource.Id.textview_commonly_used);
            commentRequired = (TextView)commentLayout.FindViewById(Resource.Id.isrequired);
            provideInEnglishTV = (TextView)commentLayout.FindViewById(Resource.Id.provideInEnglishMessageTextView);
            CommentMic = (ImageButton)commentLayout.FindViewById(Resource.Id.com_mic_icon);
            CommentMic.Click += (sender, e) =>
            {
                {
                    // Only the event is raised here; starting voice input is left to whoever
                    // handles the "Comment" sender.
                    clickListener(new ListAdapterClickEventArgs { Sender = "Comment", View = CommentMic, Position = AdapterPosition });

                }
            };

            internalCommentLable = (TextView)internalCommentLayout.FindViewById(Resource.Id.textview_commonly_used);
            internalCommentRequired = (TextView)internalCommentLayout.FindViewById(Resource.Id.isrequired);
            InternalCommentMic = (ImageButton)internalCommentLayout.FindViewById(Resource.Id.com_mic_icon);
            InternalCommentMic.Click += (sender, e) =>
            {
                {
                    clickListener(new ListAdapterClickEventArgs { Sender = "InternalComment", View = InternalCommentMic, Position = AdapterPosition });
                }
            };

            label_tv = (TextView)itemView.FindViewById(Resource.Id.textview_commonly_used);
            attachmentRequired = (TextView)addAttachLayout.FindViewById(Resource.Id.isrequired);

            comment_edit_tv = (EditText)commentLayout.FindViewById(Resource.Id.inputText);
            // TextChanged also fires when ShowComment assigns Text during binding, so binding a
            // row runs CommentValueTextChanged with that row's item.
            comment_edit_tv.TextChanged += CommentValueTextChanged;

            internal_comment_edit_tv = (EditText)internalCommentLayout.FindViewById(Resource.Id.inputText);
            internal_comment_edit_tv.TextChanged += InternalCommentValueTextChanged;

            // The click lambdas above capture the constructor parameter directly, so they work
            // regardless of when this field is set.
            this.clickListener = clickListener;
            // Tapping the row background dismisses the soft keyboard.
            mailLL.Click += OnHideKeyBoard;

            add_button_tv.Click += ((sender, e) =>
            {
                // No Sender is set, so the receiver recognises this tap by View being
                // add_button_tv.
                clickListener(new ListAdapterClickEventArgs { View = add_button_tv, Position = AdapterPosition });
            });
        }

        /// <summary>
        /// Needs the activity from SetContext and a focused view; if either is missing the
        /// resulting exception is caught and ignored, so the tap has no effect.
        /// </summary>
        public void OnHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                var imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Must be called before SetData and before the user types, since activity feeds the list
        /// layout managers and categoryViewModel gates the comment handlers.
        /// </summary>
        public void SetContext(Activity activity, CategoryViewModel categoryViewModel, int CategoryPos)
        {
            this.activity = activity;
            this.CategoryPos = CategoryPos;
            this.categoryViewModel = categoryViewModel;
        }

        internal void SetData(AlteRix.Element item)
        {
            this.item = item;
            // Any other QuestionType matches no case, leaving the row exactly as its previous
            // binding left it.
            switch (item.QuestionType)
            {
                case "Free Text":
                    if (item.ShowQuestion)
                    {
                        SetLable(item);
                        // Free Text shows only the options whose InternalId is -1, as a
                        // multi-select list.
                        var options = item.Options.ToList().Where(o => o.InternalId == -1).ToList();
                        SetChoiceData(item.DisplayTitle, options, true);
                        // A Free Text question always shows the comment-required marker.
                        ShowCommentRequired(true);
                        ShowAttahchmentRequired(false);
                        ShowComment(item.ShowComments);
                        ShowInternalComment(item.ShowInternalComments);
                        ShowInternalCommentRequired(false);
                        ShowtAttachment(item.ShowAttachments);
                        view.Visibility = ViewStates.Visible;
                        // Hidden questions collapse to zero height rather than Gone, so every
                        // visible branch must restore WrapContent for a recycled holder.
                        mailLL.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                        
                    }
                    else
                    {
                        mailLL.LayoutParameters.Height = 0;
                    }
                    break;
                case "Single Response":
                    if (item.ShowQuestion)
                    {
                        SetLable(item);
                        SetChoiceData(item.DisplayTitle, item.Options.ToList(), false);
                        ShowComment(item.ShowComments);
                        ShowInternalComment(item.ShowInternalComments);
                        ShowInternalCommentRequired(false);
                        ShowtAttachment(item.ShowAttachments);

                        // The required markers follow the option flagged IsDefault, which
                        // UpdateOptions sets on the selected option; with no default both markers
                        // stay hidden.
                        AuditOptions options = item.Options.ToList().Find(x => x.IsDefault == true);
                        ShowCommentRequired(options != null && options.CommentsRequired);
                        ShowAttahchmentRequired(options != null && options.AttachmentsRequired);

                        view.Visibility = ViewStates.Visible;
                        mailLL.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    }
                    else
                    {
                        mailLL.LayoutParameters.Height = 0;
                    }
                    break;
                case "Multiple Choice":
                    if (item.ShowQuestion)
                    {
                        SetLable(item);
                        SetChoiceData(item.DisplayTitle, item.Options.ToList(), true);
                        ShowComment(item.ShowComments);
                        ShowInternalComment(item.ShowInternalComments);
                        ShowInternalCommentRequired(false);
                        ShowtAttachment(item.ShowAttachments);
                        // The first checked option in list order decides both markers; if none is
                        // checked they are hidden.
                        AuditOptions options = item.Options.ToList().Find(x => x.IsChecked == true);
                        ShowCommentRequired(options != null && options.CommentsRequired);
                        ShowAttahchmentRequired(options != null && options.AttachmentsRequired);
                        view.Visibility = ViewStates.Visible;
                        mailLL.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    }
                    else
                    {
                        mailLL.LayoutParameters.Height = 0;
                    }
                    break;
            }

        }

        private void ShowCommentRequired(bool IsReuqired)
        {
            commentRequired.Visibility = IsReuqired ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Assigning Text here raises CommentValueTextChanged, so binding alone can rewrite
        /// Comments and recompute IsAnswered.
        /// </summary>
        private void ShowComment(bool IsVisible)
        {
            commentLable.Text = DisplayStrings.Common.Comment.Localised();
            ((TextView)comment_edit_tv).Hint = DisplayStrings.Common.TypeHere.Localised();
            ((TextView)comment_edit_tv).Text = item.Comments != "" ? item.Comments : "";
            provideInEnglishTV.Text = DisplayStrings.Common.ProvideInEnglish.Localised();
            commentLayout.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ShowInternalCommentRequired(bool IsReuqired)
        {
            internalCommentRequired.Visibility = IsReuqired ? ViewStates.Visible : ViewStates.Gone;
        }
        /// <summary>
        /// Like ShowComment, assigning Text here raises InternalCommentValueTextChanged during
        /// binding.
        /// </summary>
        private void ShowInternalComment(bool IsVisible)
        {
            ((TextView)internal_comment_edit_tv).Hint = DisplayStrings.Common.TypeHere.Localised();
            internalCommentLable.Text = DisplayStrings.Common.InternalComment.Localised();
            ((TextView)internal_comment_edit_tv).Text = item.InternalComments != "" ? item.InternalComments : "";
            internalCommentLayout.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// For a mandatory, editable question, " *" is appended and only its final character is
        /// coloured red: "Fire exits" becomes "Fire exits *" (length 12), so the span covers 11 to
        /// 12.
        /// </summary>
        private void SetLable(AlteRix.Element item)
        {
            if (item.IsMandatory && !item.ReadOnly)
            {
                label_tv.Text = item.DisplayTitle;
                label_tv.Text = label_tv.Text + " *";
                string text = label_tv.Text;
                SpannableString spannableString = new SpannableString(text);
                spannableString.SetSpan(new ForegroundColorSpan(Color.ParseColor("#FF2B1F")), text.Length - 1, text.Length, SpanTypes.ExclusiveExclusive);
                label_tv.SetText(spannableString, TextView.BufferType.Spannable);
            }
            else
            {
                label_tv.Text = item.DisplayTitle;
            }
            label_tv.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// A new adapter is built on every bind; each option row is drawn by
        /// FilterItemViewHolder.SetOptionsForCategory and its taps arrive in SelectedChoiceResponse
        /// with the option's index in data.
        /// </summary>
        private void SetChoiceData(string title, List<AuditOptions> data, bool CanMultiSelect)
        {
            var adapter = new ListAdapter<AuditOptions, FilterItemViewHolder>(data,
                   (item, holder) => holder.SetOptionsForCategory(title, item, CanMultiSelect),
                   SYDALIX.Resource.Layout.item_single_response,
                 SelectedChoiceResponse);
            recyclerviewManager = new LinearLayoutManager(activity);
            singleResponseRecycler.SetLayoutManager(recyclerviewManager);
            singleResponseRecycler.SetAdapter(adapter);
            singleResponseRecycler.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The flag only controls whether the attachment section is visible; with existing
        /// attachments the button reads "Change" and the list is shown, otherwise it reads "Attach"
        /// and the list is hidden.
        /// </summary>
        private void ShowtAttachment(bool IsRequired)
        {
            attach_tv.Text = DisplayStrings.Attachments.Title.Localised();
            if (item.Attachments != null && item.Attachments.Count>0)
            {
                add_button_tv.Text = DisplayStrings.UnifiedAudit.Change.Localised();
                var adapter = new ListAdapter<AuditDetailAttachments, AttachmentItemViewHolder>(item.Attachments.ToList(),
                (item, holder) =>
                {
                    // Each attachment row reports only its own index; DeleteAttachment adds this
                    // question's row position.
                    holder.DeleteAttachemnt += DeleteAttachment;
                    holder.SetData(item);
                },
                SYDALIX.Resource.Layout.item_attchment,
              SelectedAttchement);
                recyclerviewManager = new LinearLayoutManager(activity);
                attchmentRecyclerView.SetLayoutManager(recyclerviewManager);
                attchmentRecyclerView.SetAdapter(adapter);
                attchmentRecyclerView.Visibility = ViewStates.Visible;
            }
            else
            {
                add_button_tv.Text = DisplayStrings.Attachments.Attach.Localised();
                attchmentRecyclerView.Visibility = ViewStates.Gone;
            }
            addAttachLayout.Visibility = IsRequired ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Combines the question row's position with the attachment's index inside that row.
        /// </summary>
        void DeleteAttachment(int pos)
        {
            DeleteAttachemnt(AdapterPosition, pos);
        }
        /// <summary>
        /// The inner attachment click args are nested in ListAdapterClickEventArg so the receiver
        /// gets both the question row and the attachment.
        /// </summary>
        void SelectedAttchement(AuditDetailAttachments sender, ListAdapterClickEventArgs Args)
        {
            clickListener(new ListAdapterClickEventArgs { Sender = sender, Position = AdapterPosition, ListAdapterClickEventArg = Args });
        }

        private void ShowAttahchmentRequired(bool IsRequired)
        {
            attachmentRequired.Visibility = IsRequired ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// ShowChild first sets IsAnswered from the tapped option; UpdateOptions then changes the
        /// checked flags and may overwrite IsAnswered for options that need a comment or an
        /// attachment.
        /// </summary>
        void SelectedChoiceResponse(AuditOptions SelectedOption, ListAdapterClickEventArgs Args)
        {
            ShowChild(SelectedOption);
            UpdateOptions(Args.Position);

            // IsChecked is read after UpdateOptions has toggled it, so for Multiple Choice the
            // markers reflect the new state and clear when the option is unchecked.
            if (item.QuestionType== "Multiple Choice")
            {
                if (SelectedOption.IsChecked)
                {
                    ShowCommentRequired(SelectedOption.CommentsRequired);
                    ShowAttahchmentRequired(SelectedOption.AttachmentsRequired);
                }
                else
                {
                    ShowCommentRequired(false);
                    ShowAttahchmentRequired(false);
                }
            }
            else
            {
                ShowCommentRequired(SelectedOption.CommentsRequired);
                ShowAttahchmentRequired(SelectedOption.AttachmentsRequired);
            }

            // Re-raised only after the Realm state is updated, so the receiver sees the new
            // IsChecked and IsAnswered values.
            clickListener(new ListAdapterClickEventArgs { View = Args.View, Sender = SelectedOption, Position = AdapterPosition, ListAdapterClickEventArg = Args });
        }

        /// <summary>
        /// pos indexes the list that the option adapter was built from: the full Options list for
        /// Single Response and Multiple Choice, and the InternalId -1 subset for Free Text.
        /// </summary>
        void UpdateOptions(int pos)
        {
            if (item.QuestionType == "Single Response")
            {
                // Radio behaviour: the tapped option gets IsChecked and IsDefault, and every other
                // option loses both, one Realm update per option.
                foreach (var items in item.Options.Select((value, i) => new { i, value }))
                {
                    RealmManager.Update(() =>
                    {
                        if (items.i == pos)
                        {
                            // IsAnswered is recomputed here only when the selected option requires
                            // a comment or an attachment; otherwise the value ShowChild set
                            // stands.
                            if (items.value.CommentsRequired && items.value.AttachmentsRequired)
                            {
                                // For example, an option that requires both, with Comments "ok"
                                // and no attachments, leaves the question unanswered.
                                if ((item.Comments != null && item.Comments != "") && item.Attachments != null && item.Attachments.Count > 0)
                                {
                                    item.IsAnswered = true;
                                }
                                else
                                {
                                    item.IsAnswered = false;
                                }
                            }
                            else if (items.value.CommentsRequired)
                            {
                                if (item.Comments != null && item.Comments != "")
                                {
                                    item.IsAnswered = true;
                                }
                                else
                                {
                                    item.IsAnswered = false;
                                }
                            }
                            else if (items.value.AttachmentsRequired)
                            {
                                if (item.Attachments != null && item.Attachments.Count > 0)
                                {
                                    item.IsAnswered = true;
                                }
                                else
                                {
                                    item.IsAnswered = false;
                                }
                            }
                            items.value.IsChecked = true;
                            items.value.IsDefault = true;
                        }
                        else
                        {
                            items.value.IsChecked = false;
                            items.value.IsDefault = false;
                        }
                    });
                }
            }
            else if (item.QuestionType == "Multiple Choice")
            {
                // Only the tapped option is toggled; the others keep their state, apart from the
                // exclusivity rule below.
                foreach (var items in item.Options.Select((value, i) => new { i, value }))
                {
                    if (items.i == pos)
                    {
                        RealmManager.Update(() =>
                        {
                            if (items.value.CommentsRequired && items.value.AttachmentsRequired)
                            {
                                if ((item.Comments != null && item.Comments != "") && (item.Attachments != null && item.Attachments.Count > 0))
                                {
                                    item.IsAnswered = true;
                                }
                                else
                                {
                                    item.IsAnswered = false;
                                }
                            }
                            else if (items.value.CommentsRequired)
                            {
                                if (item.Comments != null && item.Comments != "")
                                {
                                    item.IsAnswered = true;
                                }
                                else
                                {
                                    item.IsAnswered = false;
                                }
                            }
                            else if (items.value.AttachmentsRequired)
                            {
                                if (item.Attachments != null && item.Attachments.Count > 0)
                                {
                                    item.IsAnswered = true;
                                }
                                else
                                {
                                    item.IsAnswered = false;
                                }
                            }
                            // Toggling rather than setting means a second tap on the same option
                            // unchecks it.
                            items.value.IsChecked = !items.value.IsChecked;
                        });
                    }
                }

                // Options with InternalId -1 are exclusive: with options [A, B, X(-1)] and A
                // checked, tapping X (pos 2) clears A and B, and tapping B afterwards clears X.
                if (item.Options[pos].InternalId == -1)
                {
                    foreach (var items in item.Options.Select((value, i) => new { i, value }))
                    {
                        if (items.i != pos)
                        {
                            RealmManager.Update(() =>
                            {
                                items.value.IsChecked = false;
                            });
                        }
                    }
                }
                else
                {
                    foreach (var items in item.Options.Select((value, i) => new { i, value }))
                    {
                        if (items.value.InternalId == -1)
                        {
                            RealmManager.Update(() =>
                            {
                                items.value.IsChecked = false;
                            });
                        }
                    }
                }
            }
            else if (item.QuestionType == "Free Text")
            {
                // The index i counts inside the filtered -1 subset, matching the list
                // SetChoiceData showed for Free Text, so pos lines up with the tapped row.
                foreach (var items in item.Options.Where(o => o.InternalId == -1).Select((value, i) => new { i, value }))
                {
                    if (items.i == pos)
                    {
                        RealmManager.Update(() =>
                        {
                            // Any tap marks the question answered, including one that unchecks the
                            // option.
                            item.IsAnswered = true;
                            items.value.IsChecked = !items.value.IsChecked;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Sets IsAnswered from the option's requirements against the current comment and
        /// attachments; an option that requires only attachments matches no branch and leaves
        /// IsAnswered unchanged here.
        /// </summary>
        private void ShowChild(AuditOptions options)
        {

            if (options.CommentsRequired && options.AttachmentsRequired)
            {
                if (!string.IsNullOrEmpty(item.Comments))
                {
                    // The null-conditional Count compares as false when Attachments is null, so a
                    // missing list counts as no attachments.
                    if (item.Attachments?.Count > 0)
                    {
                        RealmManager.Update(() =>
                        {
                            item.IsAnswered = true;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            item.IsAnswered = false;
                        });
                    }
                }
                else
                {
                    RealmManager.Update(() =>
                    {
                        item.IsAnswered = false;
                    });
                }
            }
            else if (!options.CommentsRequired && !options.AttachmentsRequired)
            {
                // An option with no requirements answers the question on its own.
                RealmManager.Update(() =>
                {
                    item.IsAnswered = true;
                });
            }
            else if (options.CommentsRequired)
            {
                if (!string.IsNullOrEmpty(item.Comments))
                {
                    RealmManager.Update(() =>
                    {
                        item.IsAnswered = true;
                    });
                }
                else
                {
                    RealmManager.Update(() =>
                    {
                        item.IsAnswered = false;
                    });
                }
            }
        }

        /// <summary>
        /// The first non-empty text for a null Comments is written straight to Realm; later changes
        /// that differ from the stored value go through the view model with CategoryPos and
        /// AdapterPosition. The per-type switch then writes Comments directly again.
        /// </summary>
        protected void CommentValueTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (item == null) return;
            if (categoryViewModel != null)
            {
                if (item.Comments == null)
                {
                    if (e.Text.ToString() != "")
                    {
                        RealmManager.Update(() => { item.Comments = e.Text.ToString(); });
                        categoryViewModel.UpdateLocalMobileDateTime();
                    }
                }
                else
                if (!e.Text.ToString().Equals(item.Comments))
                {
                    categoryViewModel.UpdateCommentValue(CategoryPos, AdapterPosition, e.Text.ToString(),
                        () =>
                        {
                        });
                    categoryViewModel.UpdateLocalMobileDateTime();
                }

                switch (item.QuestionType)
                {
                    case "Free Text":
                        // Both branches give the same result: the question counts as answered
                        // exactly when the comment is non-empty.
                        RealmManager.Update(() => { item.Comments = e.Text.ToString(); });
                        if (item.IsMandatory)
                        {
                            if (item.Comments?.Length > 0)
                            {
                                RealmManager.Update(() =>
                                {
                                    item.IsAnswered = true;
                                });
                            }
                            else
                            {
                                RealmManager.Update(() =>
                                {
                                    item.IsAnswered = false;
                                });
                            }
                        }
                        else
                        {
                            RealmManager.Update(() =>
                            {
                                item.IsAnswered = item.Comments?.Length > 0;
                            });
                        }
                        break;
                    case "Single Response":
                        RealmManager.Update(() => { item.Comments = e.Text.ToString(); });
                        // The first entry of item.Value is matched to an option by InternalId to
                        // find the selected option and its index in Options.
                        if (item.Value?.Count > 0)
                        {
                            var option = item.Options.ToList().Find(x => x.InternalId == item.Value[0].Id);
                            var pos = item.Options.ToList().FindIndex(x => x.InternalId == item.Value[0].Id);
                            // Only a comment-required option reacts: clearing the text marks the
                            // question unanswered, and any other text re-runs UpdateOptions, which
                            // for Single Response reselects the same option and rechecks the
                            // comment and attachment rules.
                            if (option.CommentsRequired)
                            {
                                if (e.Text.ToString() == "")
                                {
                                    RealmManager.Update(() => { item.IsAnswered = false; });
                                }
                                else
                                {
                                    UpdateOptions(pos);
                                }
                            }
                        }
                        break;
                    case "Multiple Choice":
                        RealmManager.Update(() => { item.Comments = e.Text.ToString(); });
                        if (item.Value?.Count > 0)
                        {
                            var option = item.Options.ToList().Find(x => x.InternalId == item.Value[0].Id);
                            var pos = item.Options.ToList().FindIndex(x => x.InternalId == item.Value[0].Id);
                            if (option.CommentsRequired)
                            {
                                if (e.Text.ToString() == "")
                                {
                                    RealmManager.Update(() => { item.IsAnswered = false; });
                                }
                                else
                                {
                                    // For Multiple Choice, UpdateOptions handles pos as if that
                                    // option had been tapped, which toggles its IsChecked.
                                    UpdateOptions(pos);
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Internal comments use the same first-write and view-model logic but never affect
        /// IsAnswered; the text is always stored afterwards, even when it has not changed.
        /// </summary>
        protected void InternalCommentValueTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (item == null) return;
            if (categoryViewModel != null)
            {
                if (item.InternalComments == null)
                {
                    if (e.Text.ToString() != "")
                    {
                        RealmManager.Update(() => { item.InternalComments = e.Text.ToString(); });
                        categoryViewModel.UpdateLocalMobileDateTime();
                    }
                }
                else
                if (!e.Text.ToString().Equals(item.InternalComments))
                {
                    categoryViewModel.UpdateInternalCommentValue(CategoryPos, AdapterPosition, e.Text.ToString(),
                        () =>
                        {
                        });
                    categoryViewModel.UpdateLocalMobileDateTime();
                }
                RealmManager.Update(() => { item.InternalComments = e.Text.ToString(); });
            }
        }
    }
}
