/*
 * Row holder that embeds a vertical list describing one attachment being uploaded: an editable
 * title row and a read-only row showing the file name and size. SetData builds both rows and
 * creates the inner adapter on first use, after which it only swaps the adapter's list. Edits made
 * in the inner rows come back through FieldChanged.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;

using Android.Views;

using SYDALIX.ReusableListAdapter;
using AlteRix;

namespace SYDALIX.Views.Audit
{
    public class FileListLayout : BaseViewHolder
    {
        Action<bool> EnableDone;
        RecyclerView FileRecycler;
        AuditDetailAttachments AuditAttachment;
        ListAdapter<FilterOption, AuditAnswerLayout> Adapter;

        public FileListLayout(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            FileRecycler = itemView.FindViewById<RecyclerView>(Resource.Id.FileRecycler);

            LinearLayoutManager manager = new LinearLayoutManager(itemView.Context, RecyclerView.Vertical, false);
            FileRecycler.SetLayoutManager(manager);
        }

        /// <summary>
        /// Only the first inner row, the title, writes back to the attachment; edits at any other
        /// position are ignored.
        /// </summary>
        void FieldChanged(string value, int position)
        {
            if (position == 0)
            {
                AuditAttachment.Title = value;
            }
        }

        public void SetData(AuditDetailAttachments attachment, int position, Action<bool> enableDone)
        {
            EnableDone = enableDone;
            AuditAttachment = attachment;

            FiltersSectionList mixedList = new FiltersSectionList();

            mixedList.SectionTitle = "Upload File";

            try
            {
                // The default title is the file name without its extension, for example "report"
                // for "report.pdf"; if this throws, the existing title is kept.
                AuditAttachment.Title = System.IO.Path.GetFileNameWithoutExtension(AuditAttachment.FileName);
            }
            catch (System.Exception)
            {
            }


            mixedList.Filters = new List<FilterOption>(){
                new FilterOption(AuditAttachment.Title,0,"",DisplayStrings.Audit.Title.Localised()+" *"),
                new FilterOption(attachment.FileName+"    "+ attachment.FileSize, 0,"", DisplayStrings.Common.FileName.Localised()),
            };

            // The adapter is created once per holder; later binds give the same adapter the new
            // list and a full refresh, so the inner RecyclerView is not reattached.
            if (Adapter is null)
            {
                Adapter = new ListAdapter<FilterOption, AuditAnswerLayout>(mixedList.Filters, (item, holder) =>
                {
                    holder.ChangedField = FieldChanged;
                    holder.SetFileReference(item, holder.AdapterPosition, EnableDone);
                }, Resource.Layout.category_view_new);

                FileRecycler.SetAdapter(Adapter);
            }
            else
            {
                Adapter._list = mixedList.Filters;
                Adapter.NotifyDataSetChanged();
            }
        }
    }
}
