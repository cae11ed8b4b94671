/*
 * Shows one selectable row of a list, with a title and a check box, and reports clicks back to the
 * adapter. SetData binds a cell's title and checked state and takes the shared view model. A click
 * on the row or on the check box flips the checked flag of the list item at the row's adapter
 * position, inside a RealmManager.Update call. It then invokes the click callback. SetData must
 * run before any click, because the handler reads the view model stored there.
 */
using Android.Graphics;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using System;


namespace SYDALIX.Controller.ActionFindings
{
    public class ManagementSystemViewHolder : RecyclerView.ViewHolder
    {
        View itemView;

        readonly TextView Name;
        readonly CheckBox CheckBox;


        /// <summary>
        /// Set by SetData. The click handler reads this shared view model rather than the cell
        /// passed to SetData.
        /// </summary>
        ManagementOwnerViewModel _ViewModel;

        private readonly View OptionLayout;

        System.Action<ListAdapterClickEventArgs> Listener;


        public ManagementSystemViewHolder(View itemView, System.Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            OptionLayout = itemView.FindViewById<View>(Resource.Id.optionLayout);
            CheckBox = itemView.FindViewById<CheckBox>(Resource.Id.checkBox);
            Name = itemView.FindViewById<TextView>(Resource.Id.name);

            Listener = clickListener;

            // Clicks on the row and on the check box go to the same handler.
            itemView.Click += CheckBox_Click;
            CheckBox.Click += CheckBox_Click;
            this.itemView = itemView;
        }

        void CheckBox_Click(object sender, EventArgs e)
        {
            RealmManager.Update(() =>
            {
                // Finds the item by AdapterPosition in the view model's list and flips its flag.
                // The check box and text style are only restyled by a later SetData call.
                _ViewModel.GetListData()[(int)AdapterPosition].IsChecked = !_ViewModel.GetListData()[(int)AdapterPosition].IsChecked;
            });

            // The callback gets the row's view and its adapter position.
            Listener(new ListAdapterClickEventArgs { View = ItemView, Position = (int)AdapterPosition });
        }

        public void SetData(ManagementOwnerCellViewModel CellViewModel, ManagementOwnerViewModel ViewModel)
        {
            _ViewModel = ViewModel;
            // When the view model is not editable, neither the row nor the check box accepts
            // clicks.
            CheckBox.Clickable = ViewModel.isEditable;
            itemView.Clickable = ViewModel.isEditable;


            this.Name.Text = CellViewModel.Title;
            CheckBox.Checked = CellViewModel.IsChecked;
            Name.SetTextColor(CellViewModel.IsChecked ? Utility.Helper.GetColor(ItemView.Context, Resource.Color.normalTextColor) : Utility.Helper.GetColor(ItemView.Context, Resource.Color.greyTextColor));

            // Checked rows always have an alpha of 1.0, and so do unchecked rows while editable.
            // Unchecked rows in a read-only list fade to 0.4.
            SetAlpha(CellViewModel.IsChecked ? 1.0f : ViewModel.isEditable ? 1.0f : 0.4f);

            try
            {
                // Checked rows are shown in bold, and unchecked rows in normal weight. Any
                // exception from SetTypeface is caught and ignored.
                if (CellViewModel.IsChecked)
                {
                    Name.SetTypeface(Name.Typeface, TypefaceStyle.Bold);
                }
                else
                {
                    Name.SetTypeface(Name.Typeface, TypefaceStyle.Normal);
                }
            }
            catch (Exception)
            {

            }
        }


        void SetAlpha(float alphaValue)
        {
            Name.Alpha = alphaValue;
            CheckBox.Alpha = alphaValue;

        }
    }
}
