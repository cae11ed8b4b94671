/*
 * Supplies a preview builder with a record's fields, title, type, version id and media, lets it
 * add or remove images, and yields the action-choice model and its selection source.
 */
using System.Collections.Generic;
namespace AlteRix
{
    //Contains all common manadatory methods and properties to use to Preview Model View builder
    public interface PreviewViewModelDataSource
    {
        List<DetailFieldsModel> GetRecordDataFields();

         List<AuditDetailAttachments> GetMediaAttachments();

         /// <summary>
         /// Separate from GetMediaAttachments: returns images taken out rather than current ones.
         /// </summary>
         List<AuditDetailAttachments> GetRemovedMediaAttachments();

        int GetIntenalId();

        bool IsImagesViewVisible();

        void AddImage(AuditDetailAttachments image);

        void RemoveImage(AuditDetailAttachments image, bool isOffline);

        void UpdateMobileUpdateDateTime();

        string GetTitle();

        string GetRecordType();

        int GetVersionItemId();

        bool IsCreateForm();

        object GetModel();

        ChooseActionViewModel GetChooseActionViewModel(int result, bool isThreeOptions);

        IChooseActionSource GetChooseActionSource();
    }
}
