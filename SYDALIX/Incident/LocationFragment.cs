/*
 * Shows a location picker with a horizontal list of head locations, a vertical list of
 * sub-locations and a search box that filters the sub-locations. Choosing a sub-location that has
 * children appends it to headLocations and reloads the lower list with those children. Tapping a
 * head entry cuts headLocations back to that entry and reloads its children. NewInstance must run
 * before the fragment is created, because OnCreate and OnCreateView read the static LocationModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AlteRix;
using AlteRix.Models;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Fragments;
using SYDALIX.Views.MainLocationView;
using static Android.Resource;

namespace SYDALIX.Incident
{
    /// <summary>
    /// This fragment contains the view locations
    /// </summary>
    public class LocationFragment : BaseFragment
    {
        private EditText searchBox;
        public LocationsDetailAPI location;
        List<LocationsDetailAPI> SubLocations;
        RecyclerView LocationRecycler;
        RecyclerView SubLocationRecycler;
        RecyclerView SearchRecycler;
        ListAdapter<LocationsDetailAPI, LocationViewHolder> locationAdapter;
        ListAdapter<LocationsDetailAPI, MainLocationViewHolder> headLocationAdapter;
        /// <summary>
        /// The model goes into a static field shared by every instance, so the most recent call
        /// decides what any later-created fragment shows.
        /// </summary>
        public static LocationFragment NewInstance(LocationsInternalModel locationModel)
        {
            LocationModel = locationModel;

            return new LocationFragment();
        }
        /// <summary>
        /// Store internal locations
        /// </summary>
        public static LocationsInternalModel LocationModel;
        /// <summary>
        /// Holds the head entries; SelectInternalLocation adds to it and SelectedHeadLocation
        /// removes from its end.
        /// </summary>
        List<LocationsDetailAPI> headLocations = new List<LocationsDetailAPI>();
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // ToList makes a new list, so Add and RemoveRange on headLocations leave
            // LocationModel.Locations unchanged.
            headLocations= LocationModel.Locations.ToList();
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_location, container, false);

            Android.Views.View searchLocationLayout = rootView.FindViewById(Resource.Id.locationSearchLayout);
            searchBox = searchLocationLayout.FindViewById<EditText>(Resource.Id.editTextSearchBox);
            searchBox.Hint = DisplayStrings.Search.Placeholder.Localised();




            SearchRecycler =  rootView.FindViewById<RecyclerView>(Resource.Id.SearchResult);



            LocationRecycler= rootView.FindViewById<RecyclerView>(Resource.Id.LocationRecyclerView);

            SubLocationRecycler = rootView.FindViewById<RecyclerView>(Resource.Id.locationRecyclerView);
            searchBox.TextChanged += SearchBox_TextChanged;
            LinearLayoutManager layoutManager = new LinearLayoutManager(rootView.Context,LinearLayoutManager.Horizontal,false);
            LocationRecycler.SetLayoutManager(layoutManager);

            // LoadHeadLocation calls Last(), which throws on an empty list, so
            // LocationModel.Locations needs at least one entry.
            LoadHeadLocation(LocationModel.Locations.ToList(), Resource.Layout.row_mainlocation);



            LinearLayoutManager layManager = new LinearLayoutManager(rootView.Context);
            SubLocationRecycler.SetLayoutManager(layManager);
            // The lower list starts with the same top-level locations, while SubLocations stays
            // null until ReloadData first runs.
            LoadLocation(LocationModel.Locations.ToList(), Resource.Layout.location_row);

            return rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

        }
        void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Clearing the text puts the full sub-location list back, once a drill-down has
                // filled SubLocations.
                if (e.Text.ToString().Length == 0 && SubLocations != null)
                {
                    locationAdapter._list = SubLocations;
                    locationAdapter.selectItem();
                }
                else if (!e.Text.ToString().Equals(""))
                {
                    var result = LocationViewModel.SearchLocation(e.Text.ToString(), SubLocations);
                    // With no matches, _list keeps its previous contents and is only refreshed.
                    if (result.Count > 0 && e.Text.ToString().Length > 0)
                    {
                        locationAdapter._list = result;
                    }
                        
                        locationAdapter.selectItem();



                   
                }
                }
            catch (Exception)
            {

            }
        }
        void LoadLocation( List<LocationsDetailAPI> locations, int resourceId)
        {
            // Each row gets SelectInternalLocation as its callback, while the adapter itself uses
            // SelectedLocation.
            void ShowLocation(LocationsDetailAPI location, LocationViewHolder holder)
            {

                holder.SetData(location, SelectInternalLocation);
            }
            locationAdapter = new ListAdapter<LocationsDetailAPI, LocationViewHolder>(locations, ShowLocation, resourceId, SelectedLocation);
            SubLocationRecycler.SetAdapter(locationAdapter);


        }
        void LoadHeadLocation(List<LocationsDetailAPI> locations, int resourceId)
        {
            // Captured once; each row compares its Id with this item's Id to tell the holder
            // whether it is the final entry.
            var lastItem = locations.Last();
            void ShowLocation(LocationsDetailAPI location, MainLocationViewHolder holder)
            {
               
                holder.SetData(location, lastItem.Id==location.Id);
            }
            headLocationAdapter = new ListAdapter<LocationsDetailAPI, MainLocationViewHolder>(locations, ShowLocation, resourceId, SelectedHeadLocation);
            LocationRecycler.SetAdapter(headLocationAdapter);


        }
        /// <summary>
        /// Points the lower adapter at the chosen location's children and the head adapter at
        /// headLocations, refreshes both, then sets the lower adapter's selectedPosition to 0.
        /// </summary>
        void ReloadData(LocationsDetailAPI location)
        {
            SubLocations = location.SubLocations.ToList();
            headLocationAdapter._list = headLocations;
            locationAdapter._list = SubLocations;
            headLocationAdapter.selectItem();
            locationAdapter.selectItem();

            locationAdapter.selectedPosition = 0;
        }
        void SelectLocation(ListAdapterClickEventArgs args)
        {
            if (SubLocations != null)
            {
                // The old selection is read before location is overwritten, so both flags can be
                // changed in one update.
                var selectedLocation = SubLocations.Find(l => l.isSelected);

                // Indexes the adapter's current list, which may be search results rather than
                // SubLocations.
                location = locationAdapter._list[args.Position];
                // Clearing the old flag and setting the new one run inside a single
                // RealmManager.Update call.
                RealmManager.Update(() =>
                {
                    if (selectedLocation != null) selectedLocation.isSelected = false;
                    location.isSelected = true;
                });
                locationAdapter.selectedPosition = args.Position;
                locationAdapter.NotifyItemChanged(args.Position);


            }
        }
        void SelectInternalLocation(ListAdapterClickEventArgs args)
        {
            SelectLocation(args);
            // Drills down only when the chosen location has children; for example, with
            // headLocations [A], choosing B with children gives [A, B] and shows B's children.
            if (location?.SubLocations?.ToList().Count > 0)
            {
                headLocations.Add(location);
                ReloadData(location);
            }

        }
        void SelectedLocation(LocationsDetailAPI locationDetailsApi, ListAdapterClickEventArgs args)
        {
            SelectLocation(args);
            locationAdapter.selectItem();
        }
        void SelectedHeadLocation(LocationsDetailAPI locationDetailsApi, ListAdapterClickEventArgs args)
        {
            // Example: with headLocations [A, B, C] and position 0, RemoveRange(1, 2) leaves [A]
            // and the list shows A's children; tapping the last entry removes nothing.
            LocationsDetailAPI thelocation = headLocations[args.Position];
            headLocations.RemoveRange(args.Position+1,(headLocations.Count- (args.Position+1)));

            ReloadData(thelocation);

           

        }

    }
}
