using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlteRix.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using RestSharp;

namespace AlteRix
{
    public class CorrectiveActionPlanShortFormViewModel : PreviewViewModelDataSource, PreviewViewModelDelegate
    {
        private CorrectiveActionPlanShortFormResponse correctiveActionPlanShortForm;
        public Action<bool> ReloadParentAction;

        // MARK: - creatie initialization
        public CorrectiveActionPlanShortFormViewModel(CorrectiveActionPlanShortFormResponse _correctiveActionPlanShortForm)
        {
            correctiveActionPlanShortForm = _correctiveActionPlanShortForm;
        }

        public async void CreateCorrectiveAction(PreviewViewModel previewViewModel, Action<List<ErrorsModel>> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }
            CorrectiveActionPlanShortFormResponse response = null;
            CorrectiveActionPlanHistoryResponse correctiveActionPlanHistoryResponse = null;
            var allTasks = new List<Task>();
            allTasks.Add(Task.Run(() =>
            {
                response = CallCreateActionShortFormAPI(previewViewModel);
            }));
            await Task.WhenAll(allTasks);
            if (response == null)
            {
                completion(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }
            if (response.Errors.Count > 0)
            {
                completion(response.Errors.ToList());
                return;
            }
            else if (response.Entity == null && !string.IsNullOrEmpty(response.Message))
            {
                completion(new List<ErrorsModel>() { new ErrorsModel() { Message = response.Message } });
                return;
            }

            if (response != null)
            {
                allTasks = new List<Task>();
                allTasks.Add(Task.Run(() =>
                {
                    correctiveActionPlanHistoryResponse = NORLANIAFindingNetworkModel.CallCorrectiveActionPlanHistoryAPI(previewViewModel.RecordId, null);
                }));
                await Task.WhenAll(allTasks);
                if (correctiveActionPlanHistoryResponse != null)
                {
                    var responseDetailModel = RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(previewViewModel.RecordId));
                    AddCorrectiveActionPlanToNORLANIAFindings(responseDetailModel, correctiveActionPlanHistoryResponse);
                }
                previewViewModel.segementedType = SegementedType.Edit;
                completion(null);
            }
            else
            {
                completion(null);
            }
        }

        public static void AddCorrectiveActionPlanToNORLANIAFindings(NORLANIAFindingsDetailResponse detailModel, CorrectiveActionPlanHistoryResponse actionPlanResponse)
        {
            if (actionPlanResponse.rows != null && detailModel != null && detailModel.Entity != null)//this block is to complete the relationship in between.
            {
                RealmManager.Update(() =>
                {
                    detailModel.Entity.correctiveActionPlanHistory.Clear();//To clear the locat offline NORLANIAFindings
                });

                foreach (var actionPlan in actionPlanResponse.rows)
                {
                    RealmManager.Update(() =>
                    {
                        detailModel.Entity.correctiveActionPlanHistory.Add(actionPlan);
                    });
                }
            }
        }

        private CorrectiveActionPlanShortFormResponse CallCreateActionShortFormAPI(PreviewViewModel previewViewModel)
        {
            var headers = new Dictionary<string, string> {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId  },
                    { "Platform", "Mobile" }
                };
            try
            {
                var saveFields = ConvertDetailFieldsToRecordSaveFields(previewViewModel.GetDataFields(), false);

                var JsonObject = JsonConvert.SerializeObject(saveFields, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                var jsonToWrite = JArray.Parse(JsonObject);

                foreach (var attr in jsonToWrite.Descendants().OfType<JProperty>()
                         .Where(attr => attr.Name.Contains("DocumentAttachmentID") || attr.Name.Contains("AttachmentURI"))
                         .ToList())
                {
                    attr.Remove();
                }

                JsonObject = jsonToWrite.ToString();

                var response = RequestHelper.GetResponse<CorrectiveActionPlanShortFormResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.CorretiveActionPlanSubmitFormAPI, previewViewModel.RecordId, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.POST,
                    ContentType = eContentType.JSON,
                    PostData = JsonObject
                }, false, null);

                if (response != null && response.Entity != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response?.Entity?.Properties?.InternalId ?? 0);
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public List<object> ConvertDetailFieldsToRecordSaveFields(List<DetailFieldsModel> body, bool withOutId = true)
        {
            List<object> saveFields = new List<object>();
            foreach (DetailFieldsModel obj in body)
            {
                if (obj.Name == "SupportingAttachment")
                {
                    var attachmentList = obj?.Value?.CAPAttachmentList;
                    List<CAPAttachment> CAPAttachments = new List<CAPAttachment>();
                    if (attachmentList != null && attachmentList.Count > 0)
                    {
                        foreach (DataFieldCAPAttachmentListItem attachment in attachmentList)
                        {
                            if (attachment.Description != null && attachment.FileContent != null)
                            {
                                CAPAttachments.Add(new CAPAttachment(attachment.Description, attachment.FileContent));
                            }
                        }
                        saveFields.Add(CAPAttachments);
                    }
                }
                else
                {
                    RecordSaveFields field = new RecordSaveFields();
                    field.Name = obj.Name.Trim();
                    field.Value = obj.Value;
                    saveFields.Add(field);
                }
            }
            return saveFields;
        }

        private CorrectiveActionPlanShortFormResponse CallSaveActionShortFormAPI(PreviewViewModel previewViewModel)
        {
            var headers = new Dictionary<string, string> {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId  },
                    { "Platform", "Mobile" }
                };
            try
            {
                var saveFields = ConvertDetailFieldsToRecordSaveFields(previewViewModel.GetDataFields());

                var response = RequestHelper.GetResponse<CorrectiveActionPlanShortFormResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionSaveShortFormUrl, previewViewModel.RecordId, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.PUT,
                    ContentType = eContentType.JSON,
                    PostData = saveFields
                }, false, null);

                if (response != null && response.Entity != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response?.Entity?.InternalId ?? 0);
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public async void SaveCorrectiveAction(PreviewViewModel previewViewModel, Action<bool, List<ErrorsModel>> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(false, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }
            CorrectiveActionPlanShortFormResponse response = null;
            var allTasks = new List<Task>();
            allTasks.Add(Task.Run(() =>
            {
                response = CallSaveActionShortFormAPI(previewViewModel);
            }));
            await Task.WhenAll(allTasks);
            if (response == null)
            {
                completion(false, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }
            if (response.Errors.Count > 0)
            {
                completion(false, response.Errors.ToList());
                return;
            }
            else if (response.Entity == null && !string.IsNullOrEmpty(response.Message))
            {
                completion(false, new List<ErrorsModel>() { new ErrorsModel() { Message = response.Message } });
                return;
            }

            if (response != null)
            {
                completion(true, null);
            }
            else
            {
                completion(true, null);
            }
        }

        // MARK: - API calling
        public static async void GetCorrectiveActionShortForm(string internalGUID, Action<CorrectiveActionPlanShortFormResponse, List<ErrorsModel>>completion)
        {
            CorrectiveActionPlanShortFormResponse response = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }
            var allTasks = new List<Task>();
            allTasks.Add(Task.Run(() =>
            {
                response = GetCorrectiveActionShortFormAPI(internalGUID);
            }));
            await Task.WhenAll(allTasks);
            if (response == null)
            {
                completion(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }
            if (response.Errors.Count > 0)
            {
                completion(null, response.Errors.ToList());
                return;
            }
            else if (response != null && !string.IsNullOrEmpty(response.Message))
            {
                completion(response, new List<ErrorsModel>() { new ErrorsModel() { Code = "Refresh TableView", Message = response.Message } });
                return;
            }
            completion(response, null);
        }

        public static CorrectiveActionPlanShortFormResponse GetCorrectiveActionShortFormAPI(string internalGUID, ProgressChangedHandler handler = null)
        {
            try
            {
                var method = eHttpMethod.GET;

                var headers = new Dictionary<string, string> {
                        { "Authorization", SharedAppManager.Instance.AccessToken },
                        { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId  },
                        { "Platform", "Mobile" }
                    };

                var response = RequestHelper.GetResponse<CorrectiveActionPlanShortFormResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetCorretiveActionPlanCreateFormAPI, internalGUID, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = method,
                    ContentType = eContentType.JSON
                }, false, handler);

                if (response != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(internalGUID);
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public List<DetailFieldsModel> GetRecordDataFields()
        {
            try
            {
                return correctiveActionPlanShortForm.Entity.Fields.ToList().FindAll(x => x.Type == "Field");
            }
            catch
            {
                return new List<DetailFieldsModel>();
            }
        }

        public List<AuditDetailAttachments> GetMediaAttachments()
        {
            return null;
        }

        public List<AuditDetailAttachments> GetRemovedMediaAttachments()
        {
            return null;
        }

        public int GetIntenalId()
        {
            return correctiveActionPlanShortForm?.Entity?.InternalId ?? 0;
        }

        public string GetTitle()
        {
            try
            {
                if (correctiveActionPlanShortForm.Entity.InternalId == 0)
                {
                    return correctiveActionPlanShortForm.Entity.Title;
                }
                else
                {
                    return correctiveActionPlanShortForm.Entity.Fields.ToList().Find(x => x.Name == "Title").Value.ValueStr;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        public int GetVersionItemId()
        {
            return correctiveActionPlanShortForm.Entity?.VersionItemId ?? 0;
        }

        public bool IsCreateForm()
        {
            return correctiveActionPlanShortForm.Entity.InternalId == 0;
        }

        public string GetRecordType()
        {
            try
            {
                return correctiveActionPlanShortForm.Entity.Fields.ToList().Find(x => x.Name == "Record Type").Value.ValueStr;
            }
            catch (Exception)
            {
            }
            return "";
        }

        public bool IsImagesViewVisible()
        {
            return false;
        }

        public object GetModel()
        {
            return correctiveActionPlanShortForm;
        }

        public void AddImage(AuditDetailAttachments image)
        {

        }

        public void RemoveImage(AuditDetailAttachments image, bool isOffline)
        {

        }

        public ChooseActionViewModel GetChooseActionViewModel(int result, bool isThreeOptions)
        {
            return null;
        }

        public IChooseActionSource GetChooseActionSource()
        {
            return null;
        }

        public void UpdateMobileUpdateDateTime()
        {

        }

        public void CreateRecordAsync(PreviewViewModel previewViewModel, Action<List<ErrorsModel>> completion)
        {
            CreateCorrectiveAction(previewViewModel, completion);
        }

        public void SaveRecordAsync(PreviewViewModel previewViewModel, Action<bool, List<ErrorsModel>> completion)
        {
            SaveCorrectiveAction(previewViewModel, completion);
        }

        public void ReloadParentView()
        {
            ReloadParentAction?.Invoke(true);
        }

        public void UpdateMobileUpdateDateTime(PreviewViewModel previewViewModel)
        {
            
        }
    }

    public class CAPAttachment
    {
        public string Description;
        public string FileContent;

        public CAPAttachment(string description, string fileContent)
        {
            Description = description;
            FileContent = fileContent;
        }
    }
}
