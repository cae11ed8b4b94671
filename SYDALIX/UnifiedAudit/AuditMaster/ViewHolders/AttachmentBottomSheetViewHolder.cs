/*
 * Binds one field of an attachment bottom sheet list to one of three sub-layouts in the same row:
 * free text, pick list or attachment. Callers pass the activity through SetContext and bind each
 * row with setData, which stores the field and view models and then chooses the layout from
 * FieldType. The handlers hooked in the constructor stay attached across rebinds and act on
 * whichever field was bound last. They write answers back through RealmManager.Update and the view
 * models, then call enableDone. setIsAnswered keeps the field's IsAnswered flag in step with what
 * the row shows.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views;
using SYDALIX.Utility;
using AlteRix;

namespace SYDALIX.UnifiedAudit.AuditMaster.ViewHolders
{
	class AttachmentBottomSheetViewHolder : BaseViewHolder
	{

		AttachmentSelectionViewModel attachmentSelectionViewModel;
		/// <summary>
		/// The field currently bound. It is null until setData runs, and both input handlers return
		/// early while it is null.
		/// </summary>
		Fields auditDatafield;

		View attachmentLayout;
		/// <summary>
		/// Set by SetContext. SetPickListData builds its spinner adapter with it, so it must be set
		/// before a pick-list field is bound.
		/// </summary>
		Activity activity;
		View freeTextLayout,pickListLayout,numericLayout;

		TextView freeTextlable, freeTextRequired, attachmentBtn, attachmentRequired, attachmenlable, attachmenDisplayText, pickListLable, pickListRequired;
		EditText freeTextEdit;
		Spinner pickListSpinner;

		AuditInformationViewModel auditInformationViewModel;

		/// <summary>
		/// Kept from the last attachment bind. AttachClic does nothing while it is null.
		/// </summary>
		IOnAttachmentClick attachmentListner;

		/// <summary>
		/// Callback stored by setData and invoked at the end of each pick-list selection and each
		/// text change.
		/// </summary>
		Action enableDone;
		Action<ListAdapterClickEventArgs> clickListener;

		public AttachmentBottomSheetViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
		{
			freeTextLayout = itemView.FindViewById(Resource.Id.free_layout);
			pickListLayout = itemView.FindViewById(Resource.Id.picklayout);
			attachmentLayout = itemView.FindViewById(Resource.Id.attachmentcell);
			numericLayout = itemView.FindViewById(Resource.Id.numeric_layout);

			// The lblname and required ids occur in more than one sub-layout, so each lookup is
			// scoped to its own sub-layout rather than to itemView.
			attachmentBtn = (TextView)attachmentLayout.FindViewById(Resource.Id.btnaction);
			attachmentBtn.Click += AttachClic;
			attachmentRequired = (TextView)attachmentLayout.FindViewById(Resource.Id.required);
			attachmenlable = (TextView)attachmentLayout.FindViewById(Resource.Id.lblname);
			attachmenDisplayText = (TextView)attachmentLayout.FindViewById(Resource.Id.lblnote);

			freeTextlable = (TextView)freeTextLayout.FindViewById(Resource.Id.lblname);
			freeTextRequired = (TextView)freeTextLayout.FindViewById(Resource.Id.required);
			freeTextEdit = (EditText)freeTextLayout.FindViewById(Resource.Id.txtvalue);

			pickListLable = (TextView)pickListLayout.FindViewById(Resource.Id.lblname);
			pickListRequired = (TextView)pickListLayout.FindViewById(Resource.Id.required);
			pickListSpinner = (Spinner)pickListLayout.FindViewById(Resource.Id.pickSpinner);
			// These handlers are attached once here and survive rebinding. They read the fields
			// set by the latest setData call.
			pickListSpinner.ItemSelected += PickListItemSelected;
			freeTextEdit.TextChanged += ValueTextChanged;
			this.clickListener = clickListener;

		}



		public void SetContext(Activity activity)
		{
			this.activity = activity;
		}
		protected void PickListItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (auditDatafield == null)
				return;

			// Position is checked against Options.Count, so with three options a selection at
			// index 3 or higher writes nothing. enableDone still runs in that case.
			if (auditDatafield.FieldType == "DataFieldPickList" && auditDatafield.Options != null && auditDatafield.Options.Count > e.Position)
			{
				// Writes the chosen option into the field's value first, then lets the view model
				// update required attachments. The callback it passes raises clickListener with
				// the spinner as the view and this row's adapter position.
				UpdatePickListValues(e.Position);
				attachmentSelectionViewModel.UpdateRequiredAttachment(auditDatafield.Options[e.Position], () =>
				{
					clickListener(
						new ListAdapterClickEventArgs()
						{
							View = this.pickListSpinner,
							Position = this.AdapterPosition
						});
				});
				// The selected index is stored on the view model, and the field is marked
				// answered, only for a valid pick-list selection.
				attachmentSelectionViewModel.SelectedCertificateOptionsId = e.Position;
				setIsAnswered(true);

			}
			enableDone();
		}

		/// <summary>
		/// Wraps the chosen option's CertificateId and CertificateName in a DataFieldDict and
		/// replaces the field's Value inside RealmManager.Update. Any exception, such as an index
		/// outside Options, is caught and the method returns without rethrowing.
		/// </summary>
		public void UpdatePickListValues(int selectedIndexPath)
		{
			try {
				var dict = new DataFieldDict();
				dict.Id = auditDatafield.Options[selectedIndexPath].CertificateId;
				dict.DisplayName = auditDatafield.Options[selectedIndexPath].CertificateName;
				var fieldValues = new AuditDatafieldValues(dict);
				RealmManager.Update(() => {
					auditDatafield.Value = fieldValues;
				});
			}
			catch { }
		}

		/// <summary>
		/// Also runs when the bind methods assign freeTextEdit.Text, because programmatic text
		/// changes raise TextChanged. The answered flag therefore follows the text actually shown,
		/// so empty or whitespace-only text marks the field unanswered even after a bind set it
		/// answered.
		/// </summary>
		protected  void ValueTextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			if (auditDatafield == null)
				return;
			attachmentSelectionViewModel.UpdateField(this.AdapterPosition, auditDatafield, freeTextEdit.Text);
			setIsAnswered(freeTextEdit.Text.Trim().Length > 0);
			enableDone();
		}

		/// <summary>
		/// Stores the callback and view models before the switch, so text-change events raised
		/// while binding already see the new field. A FieldType outside the four named cases falls
		/// through to SetCompanyDetail. An exception thrown while binding is caught, leaving the
		/// views updated only as far as binding got.
		/// </summary>
		internal void setData(Fields item, AuditInformationViewModel auditInformationViewModel, IOnAttachmentClick attachmentListner, AttachmentSelectionViewModel attachmentSelectionViewModel, Action enableDone)
		{
			this.enableDone = enableDone;
			try
			{
				this.attachmentSelectionViewModel = attachmentSelectionViewModel;
				this.auditDatafield = item;
				this.auditInformationViewModel = auditInformationViewModel;
				switch (auditDatafield.FieldType)
				{
					case "DataFieldString":
					case "Numeric":
						SetShortTextData();
						break;
					case "DataFieldPickList":
						SetPickListData();
						break;
					case "Attachment":
						setattachment(attachmentListner);
						break;
					default:
						SetCompanyDetail();
						break;
				}
			}
			catch(Exception) { }
		}

		/// <summary>
		/// Follows the same steps as SetShortTextData, except that the label shows Name instead of
		/// DisplayName.
		/// </summary>
		private void SetCompanyDetail()
		{
			freeTextLayout.Visibility = ViewStates.Visible;
			pickListLayout.Visibility = ViewStates.Gone;
			attachmentLayout.Visibility = ViewStates.Gone;
			if (auditDatafield.Mandatory)
			{
				freeTextRequired.Visibility = ViewStates.Visible;
			}
			else
			{
				freeTextRequired.Visibility = ViewStates.Gone;
			}
			freeTextlable.Text = auditDatafield.Name;
			if (auditDatafield.Value == null || attachmentSelectionViewModel.Type == AttachmentType.None)
			{
				setIsAnswered(false);
				freeTextEdit.Text = "";
			}
			else
			{
				setIsAnswered(true);
				if (auditDatafield.Name == "PercentageOfTime")
				{
					freeTextEdit.Text = auditDatafield.Value.ValueInt.ToString();
				}
				else
				{
					freeTextEdit.Text = auditDatafield.Value.ValueStr;
				}
			}
			if (auditDatafield.Name == "Phone1" || auditDatafield.Name == "OtherPhone" || auditDatafield.Name == "PostalCode")
			{
				freeTextEdit.SetRawInputType(InputTypes.ClassNumber);
			}
			else if (auditDatafield.Name == "EmailAddress")
			{
				freeTextEdit.SetRawInputType(InputTypes.TextVariationEmailAddress);
			}
			else
			{
				freeTextEdit.SetRawInputType(InputTypes.ClassText);
			}

			if (auditDatafield.FieldType == "Numeric")
			{
				freeTextEdit.SetRawInputType(InputTypes.ClassNumber);
				freeTextEdit.SetFilters(new Android.Text.IInputFilter[]{ new InputFilterMinMax(auditDatafield.Range) });
			}
			if (auditDatafield.ReadOnly)
			{
				freeTextEdit.SetFocusable(ViewFocusability.NotFocusable);
			}
			else
			{
				freeTextEdit.SetFocusable(ViewFocusability.Focusable);
			}
			freeTextEdit.Hint = auditDatafield.PlaceHolder;
			if (auditDatafield.MaximumCharLimit.HasValue)
				freeTextEdit.SetFilters(new Android.Text.IInputFilter[] {
					new InputFilterLengthFilter(auditDatafield.MaximumCharLimit.Value)
				});
			else
				freeTextEdit.SetFilters(new Android.Text.IInputFilter[0]);
		}

		private void SetPickListData()
		{
			attachmentLayout.Visibility = ViewStates.Gone;
			freeTextLayout.Visibility = ViewStates.Gone;
			pickListLayout.Visibility = ViewStates.Visible;
			if (auditDatafield.Mandatory)
			{
				pickListRequired.Visibility = ViewStates.Visible;
			}
			else
			{
				pickListRequired.Visibility = ViewStates.Gone;
			}
			pickListLable.Text = auditDatafield.DisplayName;

			var items = new System.Collections.Generic.List<string>();
			// Stays -1 when no option's CertificateName equals the stored ValueStr. For example,
			// options A, B, C with value B give position 1. If names repeat, the last match wins.
			int position = -1;
			if (auditDatafield.Options != null && auditDatafield.Options.Count > 0)
			{
				foreach (var (i, value) in auditDatafield.Options.Select((value, i) => (i, value)))
				{
					if (auditDatafield.Value != null)
					{
						if (auditDatafield.Options[i].CertificateName.Equals(auditDatafield.Value.ValueStr))
						{
							position = i;
						}
					}
					items.Add(auditDatafield.Options[i].CertificateName);
				}
				var dataAdapter = new ArrayAdapter<string>(this.activity, Resource.Layout.support_simple_spinner_dropdown_item_layout, Resource.Id.tv, items);
				pickListSpinner.Adapter = dataAdapter;
				pickListSpinner.SetSelection(position);
			}
			else
			{
				// With no options, the spinner holds only the stored value's DisplayValue,
				// selected at position 0.
				position = 0;
				items.Add(auditDatafield.Value.ValueDict.DisplayValue);
				var dataAdapter = new ArrayAdapter<string>(this.activity, Resource.Layout.support_simple_spinner_dropdown_item_layout, Resource.Id.tv, items);
				pickListSpinner.Adapter = dataAdapter;
				pickListSpinner.SetSelection(position);
			}

			if (auditDatafield.ReadOnly)
			{
				pickListSpinner.Enabled = false;
			}
			else
			{
				pickListSpinner.Enabled = true;
			}
			// A pick-list field is marked answered whenever it is bound, whatever its selection.
			setIsAnswered(true);
		}

		private void SetShortTextData()
		{
			freeTextLayout.Visibility = ViewStates.Visible;
			pickListLayout.Visibility = ViewStates.Gone;
			attachmentLayout.Visibility = ViewStates.Gone;
			if (auditDatafield.Mandatory)
			{
				freeTextRequired.Visibility = ViewStates.Visible;
			}
			else
			{
				freeTextRequired.Visibility = ViewStates.Gone;
			}
			freeTextlable.Text = auditDatafield.DisplayName;
			// A null value or an AttachmentType.None view model shows an empty box and marks the
			// field unanswered. Otherwise the stored ValueStr is shown, or ValueInt for the field
			// named PercentageOfTime.
			if (auditDatafield.Value == null || attachmentSelectionViewModel.Type == AttachmentType.None)
			{
				setIsAnswered(false);
				freeTextEdit.Text = "";
			}
			else
			{
				setIsAnswered(true);
				if (auditDatafield.Name == "PercentageOfTime")
				{
					freeTextEdit.Text = auditDatafield.Value.ValueInt.ToString();
				}
				else
				{
					freeTextEdit.Text = auditDatafield.Value.ValueStr;
				}
			}
			// Input type comes from the field Name: Phone1, OtherPhone and PostalCode get a number
			// keyboard, EmailAddress gets an email variant, and all others get plain text. A
			// Numeric field type then switches to number regardless of name.
			if (auditDatafield.Name == "Phone1" || auditDatafield.Name == "OtherPhone" || auditDatafield.Name == "PostalCode")
			{
				freeTextEdit.SetRawInputType(InputTypes.ClassNumber);
			}
			else if (auditDatafield.Name == "EmailAddress")
			{
				freeTextEdit.SetRawInputType(InputTypes.TextVariationEmailAddress);
			}
			else
			{
				freeTextEdit.SetRawInputType(InputTypes.ClassText);
			}
			if (auditDatafield.FieldType == "Numeric")
			{
				freeTextEdit.SetRawInputType(InputTypes.ClassNumber);
				freeTextEdit.SetFilters(new Android.Text.IInputFilter[] { new InputFilterMinMax(auditDatafield.Range) });
			}
			// Read-only fields stay visible but cannot take focus, so their text cannot be edited.
			if (auditDatafield.ReadOnly)
			{
				freeTextEdit.SetFocusable(ViewFocusability.NotFocusable);
			}
			else
			{
				freeTextEdit.SetFocusable(ViewFocusability.Focusable);
			}
			freeTextEdit.Hint = auditDatafield.PlaceHolder;
			// A MaximumCharLimit installs a length filter. Otherwise the filters are set to an
			// empty array, so a rebound row does not keep the previous field's length filter.
			if (auditDatafield.MaximumCharLimit.HasValue)
				freeTextEdit.SetFilters(new Android.Text.IInputFilter[] {
					new InputFilterLengthFilter(auditDatafield.MaximumCharLimit.Value)
				});
			else
				freeTextEdit.SetFilters(new Android.Text.IInputFilter[0]);
		}

		/// <summary>
		/// Stores the listener for AttachClic, shows only the attachment layout, and sets the
		/// button and file label from the field's Attachment.
		/// </summary>
		private void setattachment(IOnAttachmentClick attachmentListner)
		{
			this.attachmentListner = attachmentListner;
			freeTextLayout.Visibility = ViewStates.Gone;
			pickListLayout.Visibility = ViewStates.Gone;
			attachmentLayout.Visibility = ViewStates.Visible;
			attachmenDisplayText.Text = auditDatafield.DisplayName;

			// A missing Attachment and one without a FileName are shown the same way: unanswered,
			// the button reads Attach, and the file label is hidden.
			if (auditDatafield.Attachment == null)
			{
				setIsAnswered(false);
				attachmentBtn.Text = DisplayStrings.Attachments.Attach.Localised();
				attachmentRequired.Visibility = auditDatafield.Mandatory ? ViewStates.Visible : ViewStates.Gone;
				attachmenlable.Visibility = ViewStates.Gone;
				return;
			}

			if (auditDatafield.Attachment.FileName == null)
			{
				setIsAnswered(false);
				attachmentBtn.Text = DisplayStrings.Attachments.Attach.Localised();
				attachmentRequired.Visibility = auditDatafield.Mandatory ? ViewStates.Visible : ViewStates.Gone;
				attachmenlable.Visibility = ViewStates.Gone;
				return;
			}


			// With a file name present, the button reads Change and the label shows the
			// attachment's DisplayNameAttribute.
			attachmentBtn.Text = DisplayStrings.UnifiedAudit.Change.Localised();
			setIsAnswered(true);
			attachmenlable.Visibility = ViewStates.Visible;
			attachmentRequired.Visibility = auditDatafield.Mandatory ? ViewStates.Visible : ViewStates.Gone;
			attachmenlable.Text = auditDatafield.Attachment.DisplayNameAttribute;
		}

		/// <summary>
		/// Forwards the current field and this row's adapter position to the listener stored by
		/// setattachment.
		/// </summary>
		private void AttachClic(object sender, EventArgs e)
		{
			if (attachmentListner != null)
			{
				attachmentListner.OnAttachmentClick(auditDatafield, AdapterPosition);
			}
		}


		/// <summary>
		/// Like UpdatePickListValues, this writes to auditDatafield only inside
		/// RealmManager.Update. Both input handlers and every bind method call it.
		/// </summary>
		private void setIsAnswered(bool isanswered)
		{
			RealmManager.Update(() => {
				auditDatafield.IsAnswered = isanswered;
			});
		}
	}
}
