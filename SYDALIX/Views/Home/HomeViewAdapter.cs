/*
 * Drives the home screen's vertical RecyclerView, where each top-level menu element becomes one
 * row and the row's position doubles as its view type. Row 0 is a media strip, row 1 is the
 * updates carousel or a no-data placeholder, and row 2 is the menu grid. Counts, the updates
 * response and isLoading are read only when a view holder is created, so they must be set before
 * the RecyclerView requests rows. Clicks from every row come back through one selectedItem
 * callback, tagged by row kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Media;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using AlteRix.Models.Home;
using Plugin.Connectivity;
using Xamarin.Essentials;
namespace SYDALIX.Views.Home
{
    
    class HomeViewAdapter : RecyclerView.Adapter
    {
        private ViewGroup parent;
        private Android.Content.Context context;

        private readonly Action<int, ListAdapterClickEventArgs> selectedItem;
        private readonly HomeModel _homeModel;
        HomeUpdatesResponse homeUpdatesResponse;
        private int auditCount;
        private int taskCount;

        /// <summary>
        /// Passed to the no-data carousel holder when that holder is created; changing it later
        /// does not affect an existing placeholder.
        /// </summary>
        public bool isLoading = false;

        /// <summary>
        /// Stores only the context; the menu model and the click callback stay unset.
        /// </summary>
        public HomeViewAdapter(Android.Content.Context context)
        {
            this.context = context;
        }

        public HomeViewAdapter(HomeModel homeModel, Action<int, ListAdapterClickEventArgs> selectedItem)
        {
            _homeModel = homeModel;
            this.selectedItem = selectedItem;
        }

        public HomeViewAdapter(HomeModel homeModel, Action<int, ListAdapterClickEventArgs> selectedItem, int auditCount, int taskCount, HomeUpdatesResponse homeUpdatesResponse)
            : this(homeModel, selectedItem)
        {
            this.auditCount = auditCount;
            this.taskCount = taskCount;
            this.homeUpdatesResponse = homeUpdatesResponse;
        }

        /// <summary>
        /// Stores the new counts only; an existing grid row keeps its old badges until its holder
        /// is created again.
        /// </summary>
        public void SetAuditAndTaskCount(int auditCount, int taskCount)
        {
            this.auditCount = auditCount;
            this.taskCount = taskCount;
        }
        public void SetUpdates(HomeUpdatesResponse homeUpdatesResponse)
        {
            this.homeUpdatesResponse = homeUpdatesResponse;
        }
        /// <summary>
        /// The tags passed to selectedItem match row positions: 2 for grid tiles, 1 for the
        /// carousel and 0 for media, so one callback can tell which row was tapped.
        /// </summary>
        internal void SelectedItem(ListAdapterClickEventArgs args)
        {
            selectedItem(2, args);
        }
        internal void SelectedImageCarousal(ListAdapterClickEventArgs args)
        {
            selectedItem(1, args);
        }
        internal void SelectedMedia(ListAdapterClickEventArgs args)
        {
            selectedItem(0, args);
        }

        /// <summary>
        /// Every position gets its own view type, so holders are never shared between rows and
        /// OnCreateViewHolder receives the position as viewType.
        /// </summary>
        public override int GetItemViewType(int position) => position;
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            this.parent = parent;
            RecyclerView.ViewHolder viewHolder = null;
            // menuElement[viewType] selects the menu element for that row, and its child Elements
            // become the items shown inside the row.
            var menuElement = _homeModel.MenuModel.Elements.ToList();
            switch (viewType)
            {
                case 0:
                    return new MediaViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.design_home_media, parent, false), menuElement[viewType].Elements.ToList(), SelectedMedia);
                case 1:
                    // The carousel appears only when the updates list is non-null and non-empty,
                    // the device is online, and at least one update has a Thumbnail or ImageText;
                    // every other case gets the no-data placeholder.
                    if (homeUpdatesResponse?.Updates != null)
                    {
                        if (homeUpdatesResponse?.Updates?.Count > 0 && CrossConnectivity.Current.IsConnected)
                        {
                            List<UpdatesModel> updatesModelsList = new List<UpdatesModel>();

                            // For example, of three updates where one has neither Thumbnail nor
                            // ImageText, two reach the carousel; if none qualify, the placeholder
                            // is used.
                            homeUpdatesResponse?.Updates?.ToList().ForEach(updatesModel =>
                            {
                                if (updatesModel.Thumbnail != null || updatesModel.ImageText != null)
                                {
                                    updatesModelsList.Add(updatesModel);
                                }
                            });
                            if (updatesModelsList.Count > 0)
                            {
                                // The carousel receives both the full response and the filtered
                                // list.
                                viewHolder =  new CarousalViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.design_home_carousal, parent, false), menuElement[viewType].Elements.ToList(), SelectedImageCarousal, homeUpdatesResponse,updatesModelsList);
                                return viewHolder;
                            }
                            else
                            {
                                viewHolder = new NoDataCarousalViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.design_home_nodata_carousal, parent, false), SelectedImageCarousal,isLoading);
                                return viewHolder;
                            }
                           
                        }
                        else
                        {
                            viewHolder = new NoDataCarousalViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.design_home_nodata_carousal, parent, false), SelectedImageCarousal,isLoading);
                            return viewHolder;
                        }
                    }
                    else
                    {
                        viewHolder = new NoDataCarousalViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.design_home_nodata_carousal, parent, false), SelectedImageCarousal,isLoading);
                        return viewHolder;
                    }
                case 2:
                    viewHolder = new GridViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.design_home_layout, parent, false), menuElement[viewType].Elements.ToList(), SelectedItem,auditCount, taskCount);
                    return viewHolder;
                default:
                    return viewHolder;
            }
        }
        /// <summary>
        /// Rows are filled in their holder constructors, so binding changes nothing for any
        /// position.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                switch (position)
                {
                    case 0:

                        break;
                    case 1:

                        break;
                    case 2:

                        break;
                }
            }
            catch (Exception ex)
            {
                var e = ex.Message;
            }
        }
        /// <summary>
        /// The row count equals the number of top-level menu elements.
        /// </summary>
        public override int ItemCount => _homeModel.MenuModel.Elements.Count;
    }
}
