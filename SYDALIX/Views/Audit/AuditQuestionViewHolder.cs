/*
 * Binds one question row of the audit list. The constructor looks up the title, the answered
 * toggle and four counter views, and subscribes the row and each counter area to tap handlers.
 * SetQuestion fills these views from a view model. Taps are reported through two owner-assigned
 * callbacks: SubItemSelected for the row, and BottomItemSelected for the media, actions, findings
 * and attachment areas. Each callback carries the group and child positions and the question id
 * stored by SetQuestion, so SetQuestion must run before any tap and both callbacks must be
 * assigned by the owner.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYDALIX;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using AlteRix;



namespace SYDALIX.Views.Audit
{
    internal class AuditQuestionViewHolder : Java.Lang.Object
    {
        public static string Key = "AuditQuestionViewHolder";
        readonly ImageView DidAnswer;
        private  int _groupPosition;
        private int _childPosition;
        AuditQuestionsCellViewModel CellViewModel;
        public Action<int, int, int> SubItemSelected;
        public Action<BottomItem, int, int, int> BottomItemSelected;
        readonly TextView QuestionText;
        readonly TextView Media;
        readonly TextView Action;
        readonly TextView Document;
        readonly TextView Attachment;

        readonly LinearLayout MediaLayout;
        readonly LinearLayout ActionsLayout;
        readonly LinearLayout FindingsLayout;
        readonly LinearLayout AttachmentLayout;



        /// <summary>
        /// Stores the positions and view model for the tap handlers and shows each count as a plain
        /// integer. The answered icon switches between the on and off toggle images.
        /// </summary>
        public void SetQuestion(AuditQuestionsCellViewModel data, int groupPosition, int childPosition)
        {
            CellViewModel = data;
            this._groupPosition = groupPosition;
            this.QuestionText.Text = data.Title;
            this._childPosition = childPosition;

            this.Attachment.Text = data.AttachmentCount.ToString();
            this.Document.Text = data.FindingsCount.ToString();
            this.Action.Text = data.ActionsCount.ToString();
            this.Media.Text = data.MediaCount.ToString();
            this.DidAnswer.SetImageResource(data.IsQuestionAnswered ? Resource.Mipmap.Unlocktoggleon : Resource.Mipmap.UnlockToggleOff);
        }

        public AuditQuestionViewHolder(View view, AuditQuestionsCellViewModel data, Action<int, int, int> completion, int groupPosition, int childPosition)
        {
            // The four counters and their tappable areas are looked up inside lowerLayout rather
            // than the whole row.
            View lowerLayout = view.FindViewById<View>(Resource.Id.lowerLayout);
            DidAnswer = view.FindViewById<ImageView>(Resource.Id.imgSecAnswered);
            QuestionText = view.FindViewById<TextView>(Resource.Id.txtViewMedia);
            Media = lowerLayout.FindViewById<TextView>(Resource.Id.txtMediaCount);
            Action = lowerLayout.FindViewById<TextView>(Resource.Id.txtActionCount);
            Document = lowerLayout.FindViewById<TextView>(Resource.Id.txtFindingCount);
            Attachment = lowerLayout.FindViewById<TextView>(Resource.Id.txtAttachmentCount);
            MediaLayout = lowerLayout.FindViewById<LinearLayout>(Resource.Id.mediaLayout);
            ActionsLayout = lowerLayout.FindViewById<LinearLayout>(Resource.Id.actionsLayout);
            FindingsLayout = lowerLayout.FindViewById<LinearLayout>(Resource.Id.findingsLayout);
            AttachmentLayout = lowerLayout.FindViewById<LinearLayout>(Resource.Id.attachmentLayout);

            // Row taps and counter-area taps go to separate handlers.
            view.Click += SubItemTapped;
            MediaLayout.Click += MediaLayout_Click;
            ActionsLayout.Click += ActionsLayout_Click;
            FindingsLayout.Click += FindingsLayout_Click;
            AttachmentLayout.Click += AttachmentLayout_Click;
        }

        private void SubItemTapped(object sender, EventArgs e)
        {
            SubItemSelected(this._groupPosition, this._childPosition, this.CellViewModel.QuestionId);
        }

        /// <summary>
        /// The four counter handlers differ only in the BottomItem value they pass along with the
        /// positions and question id.
        /// </summary>
        private void AttachmentLayout_Click(object sender, EventArgs e)
        {
            BottomItemSelected(BottomItem.AttachmentReference, this._groupPosition, this._childPosition, this.CellViewModel.QuestionId);
        }

        private void FindingsLayout_Click(object sender, EventArgs e)
        {
            BottomItemSelected(BottomItem.FindingsReference, this._groupPosition, this._childPosition, this.CellViewModel.QuestionId);
        }

        private void ActionsLayout_Click(object sender, EventArgs e)
        {
            BottomItemSelected(BottomItem.ActionReference, this._groupPosition, this._childPosition, this.CellViewModel.QuestionId);
        }

        private void MediaLayout_Click(object sender, EventArgs e)
        {
            BottomItemSelected(BottomItem.MediaReference, this._groupPosition, this._childPosition, this.CellViewModel.QuestionId);
        }
    }
}
