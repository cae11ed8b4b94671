/*
 * Base RecyclerView row holder with three constructors for different list kinds: audit item rows
 * that keep a completion callback with group and child positions, section header rows that keep
 * only a group position, and plain rows that report clicks. GetStreamFromImageByte wraps a byte
 * array in a MemoryStream through an already-completed task.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;

namespace SYDALIX.Views
{
    public class BaseViewHolder : RecyclerView.ViewHolder
    {
        public Action<bool> longPress;
        public Action<int, int> completion;
        protected int groupPosition, childPosition;

        public BaseViewHolder(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition) : base(view)
        {
            this.completion = completion;
            this.groupPosition = groupPosition;
            this.childPosition = childPosition;
        }
        public BaseViewHolder(View view, AuditSectionHeaderCellViewModel question, int groupPosition) : base(view)
        {
            this.groupPosition = groupPosition;
        }
        public BaseViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {

            // The position is read from AdapterPosition at click time, not from the constructor
            // argument, so it follows the row after items move.
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
        public async Task<Stream> GetStreamFromImageByte(CancellationToken ct, byte[] imageInBytes)
        {
            var s = new TaskCompletionSource<Stream>();
            s.TrySetResult(new MemoryStream(imageInBytes));
            return await s.Task;
        }
    }

}
