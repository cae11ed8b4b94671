/*
 * Adapts an ActionShortFormModel for a preview screen. It reads the model's fields, title, IDs and
 * attachments, edits its attachment lists inside RealmManager.Update, and builds the option menus
 * for syncing a record. GetChooseActionSource creates the pop-up view model that carries out a
 * chosen option once, keyed by GetIntenalId at that moment, and then reuses it. Most reads and
 * writes catch exceptions and fall back to an empty value or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
	public class ActionShortFormViewModel : PreviewViewModelDataSource
	{
		private ActionShortFormModel actionShortForm;
		/// <summary>
		/// Only the two-argument constructor sets defaultTitle; GetTitle and IsCreateForm depend on
		/// it.
		/// </summary>
		private string defaultTitle;
		private string recordType;

		private ActionShortFormPopViewModel actionShortFormPopViewModel;

		public ActionShortFormViewModel(ActionShortFormModel _actionShortFormResponse)
		{
			this.actionShortForm = _actionShortFormResponse;
		}

		public ActionShortFormViewModel(ActionShortFormModel _actionShortFormResponse,string recordType)
		{
			this.actionShortForm = _actionShortFormResponse;
			try
			{
				// A null recordType yields an empty defaultTitle, which later makes IsCreateForm
				// return false.
				this.defaultTitle = recordType == null ? "" :
						DisplayStrings.ActionFindings.New.Localised() + " " + recordType;


				this.recordType = recordType;
			}
			catch (Exception e)
			{

			}
		}
	
		public List<DetailFieldsModel> GetRecordDataFields()
		{
			try
			{
				// A null form or Fields lands in the catch and yields an empty list rather than
				// null.
				return this.actionShortForm.Fields.ToList();
			}
			catch
			{
				return new List<DetailFieldsModel>();
			}
		}

		public List<AuditDetailAttachments> GetMediaAttachments()
		{
			return this.actionShortForm?.MediaAttachments.ToList();
		}

		public List<AuditDetailAttachments> GetRemovedMediaAttachments()
		{
			return this.actionShortForm?.RemovedMediaAttachments.ToList();
		}

		public int GetIntenalId()
		{
			// Prefers the server InternalId; without it, offlineId is parsed (e.g. "42" gives 42),
			// and 0 is returned when neither is present.
			return (int)(this.actionShortForm?.Properties?.InternalId
				 ?? (!string.IsNullOrEmpty(this.actionShortForm?.offlineId) 
			      ? int.Parse(this.actionShortForm.offlineId) : 0));
		}

		public string  GetTitle()
		{
			try
			{
				// A record with no Properties and a non-empty default title shows the default
				// title without reading any fields.
				if (this.actionShortForm.Properties == null &&
					!string.IsNullOrEmpty(this.defaultTitle))
				{
					return this.defaultTitle;
				}

			    // Find returns null when no field is named Title, so field.Value throws and the
			    // catch returns the default title.
			    var field = this.actionShortForm.Fields.ToList().Find((x) => x.Name == "Title");
				var title = field.Value.ValueStr;

				return String.IsNullOrEmpty(title) ?
						(string.IsNullOrEmpty(this.defaultTitle) ? "" : this.defaultTitle) : title;
			}
			catch (Exception e)
			{
				return string.IsNullOrEmpty(this.defaultTitle) ? "" : this.defaultTitle;
			}
		}

		public string GetRecordType()
		{
			try
			{
				return string.IsNullOrEmpty(this.recordType) ? "" : this.recordType;
			}
			catch (Exception e)
			{
				return "";
			}
		}

		public int GetVersionItemId()
		{
			return this.actionShortForm?.VersionItemId ?? 0;
		}

		/// <summary>
		/// True only when the two-argument constructor received a non-null recordType, because
		/// defaultTitle is built from the same parts there.
		/// </summary>
		public bool IsCreateForm()
		{
			var titleString = DisplayStrings.ActionFindings.New.Localised() + " " + this.recordType;
			return this.defaultTitle == titleString;
		}

		public object GetModel()
		{
			return this.actionShortForm;
		}

		public bool IsImagesViewVisible()
		{
			return true;
		}

		public void AddImages()
		{
		}

		public void AddImage(AuditDetailAttachments image)
		{
			try
			{
				// Attachment edits run through RealmManager.Update, and any exception is
				// swallowed.
				RealmManager.Update(() =>
				{
					this.actionShortForm?.MediaAttachments.Add(image);
				});
			}
			catch
			{
			}
		}

		/// <summary>
		/// To be called when removing from an existing saved actionshort form.
		/// </summary>
		/// <param name="image"></param>
		public void RemoveImage(AuditDetailAttachments image, bool isOffline)
		{
			try
			{
				//Only if  online, we have to return to server.
				if (!isOffline)
				{
					// The image is added to RemovedMediaAttachments before it is taken out of
					// MediaAttachments, in two separate Update calls.
					RealmManager.Update(() =>
					{
						this.actionShortForm?.RemovedMediaAttachments.Add(image);
					});
				}

				RealmManager.Update(() =>
				{
					this.actionShortForm?.MediaAttachments.Remove(image);
				});
			}
			catch
			{
			}
		}



		public ChooseActionViewModel GetChooseActionViewModel(int result, bool isThreeOptions)
		{
			// Each integer list lines up with its labels and uses RecordOptionsSelction values:
			// SaveToRemote is 1 (UploadLocal), DownloadFromRemote is 2, and OpenLocal is 0.
			if (isThreeOptions)
			{
				//local record
				if (result == -1)
				{
					var ls = new List<string>
					{
						DisplayStrings.OfflineSync.SaveToRemote.Localised(),
                        DisplayStrings.OfflineSync.DownloadFromRemote.Localised(),
                        DisplayStrings.OfflineSync.OpenLocal.Localised(),
					};

					var chooseActionViewModel = new ChooseActionViewModel(ls, new List<int>{ 1, 2, 0 });

					return chooseActionViewModel;
				}
				else
				{
					var ls = new List<string>
					{
						DisplayStrings.OfflineSync.DownloadFromRemote.Localised(),
						DisplayStrings.OfflineSync.SaveToRemote.Localised(),
						DisplayStrings.OfflineSync.OpenLocal.Localised(),
					};

					var chooseActionViewModel = new ChooseActionViewModel(ls, new List<int> { 2, 1, 0 });

					return chooseActionViewModel;
				}
			}
			else //web
			{
				var ls = new List<string>
				{
					DisplayStrings.OfflineSync.DownloadAndReplaceLocal.Localised(),
                    DisplayStrings.OfflineSync.ContinueAndReplaceWeb.Localised(),
				};

				// The two web labels reuse codes 2 and 1, matching DownloadFromWeb and
				// UploadLocal.
				var chooseActionViewModel = new ChooseActionViewModel(ls, new List<int> { 2, 1 });

				return chooseActionViewModel;
			}
		}

		public IChooseActionSource GetChooseActionSource()
		{
			// The internal ID is captured as a string when the object is created, so a later
			// change to the ID does not reach it.
			if(this.actionShortFormPopViewModel == null){
				this.actionShortFormPopViewModel = new ActionShortFormPopViewModel(this.GetIntenalId().ToString());
			}
			return this.actionShortFormPopViewModel;
		}

		public void UpdateMobileUpdateDateTime()
		{
			try
			{
				RealmManager.Update(() =>
				{
					// Stores the current local time after conversion through
					// ConvertLocalTimeToUTCD.
					this.actionShortForm.MobileUpdatedDateTime = DateTime.Now.ConvertLocalTimeToUTCD();
				});
			}
			catch
			{

			}
		}
	}
}
