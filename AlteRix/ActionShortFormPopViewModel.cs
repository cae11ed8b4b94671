/*
 * Turns a numeric menu choice into one of three record actions: open local data, upload, or
 * download by internal ID. It reports each step through the optional Delegate.
 */
using System;
using System.Linq;
using Plugin.Connectivity;

namespace AlteRix
{
	public class ActionShortFormPopViewModel : IChooseActionSource
	{
		

		public bool showDetailScreen = false;
		public string internalID = null;
		public FindingsActionChooseModel Delegate = null;

		public ActionShortFormPopViewModel(string internalId)
		{
			this.internalID = internalId;
		}

		public virtual void OptionSelected(int index)
		{
			 // An index outside 0–2 matches no case and is ignored.
			 RecordOptionsSelction option = (RecordOptionsSelction)index;
		
			switch (option)
			{
				case RecordOptionsSelction.openLocal:
					this.Delegate?.OpenLocalData(this);
					break;
				case RecordOptionsSelction.UploadLocal :
					// With no connection only an alert is shown, and nothing is uploaded.
					if( !CrossConnectivity.Current.IsConnected) {
						this.Delegate?.ShowAlert(this,DisplayStrings.Common.Error.Localised(),DisplayStrings.Common.NoInternetConnection.Localised());
					}
					else
					{
						this.Delegate?.ShowLoadingIndicator(this);
						this.Delegate?.SaveActionShortForm(this,showDetailScreen);
					}
					break;
				case RecordOptionsSelction.DownloadFromWeb:
					this.Delegate?.ShowLoadingIndicator(this);

					FindingsActionNetworkModel.DownloadRecord(internalID, (errorlist) =>
					{
						this.Delegate?.HideLoadingIndicator(this);
						// A null or empty error list counts as success, so the delegate receives
						// null.
						if (errorlist == null || errorlist?.Count <= 0 || errorlist == null)
						{
							this.Delegate?.DownloadedActionShortForm(this,null);
						}
						else
						{
							this.Delegate?.DownloadedActionShortForm(this,errorlist);
							// A first error coded "Refresh TableView" still reaches
							// DownloadedActionShortForm but skips ShowErrorResponse.
							if(errorlist[0].Code != "Refresh TableView"){
								this.Delegate?.ShowErrorResponse(this, errorlist);
							}
						}
					});
					break;

			}
		}
		public enum RecordOptionsSelction
		{
			openLocal = 0,
			UploadLocal,
			DownloadFromWeb,
		}
	}
}
