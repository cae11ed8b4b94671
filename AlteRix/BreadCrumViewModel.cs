/*
 * Drives a picker over a tree of entries, where each entry points to its parent through ParentId.
 * Categories and causes are each read once from the local database through RealmManager and
 * flattened into LocationsDetailAPI entries. The entries are then turned into BreadCrumModel rows.
 * The two view-model classes share every method body apart from the data they load and the
 * delegate they call. They fill lists owned by the view, reached through
 * BreadCrumViewControllerDataSource getters, clearing and refilling them in place: the table for
 * one level, the path row above it, and search results with a ' > ' joined title. An entry whose
 * ParentId equals its own Id, or whose Id or ParentId is 0, counts as top level; Done passes the
 * chosen rows to Delegate before the view closes.
 */
using System;
using System.Collections.Generic;
using AlteRix.Models;
namespace AlteRix
{

    /// <summary>
    /// One picker row, copied from a LocationsDetailAPI entry by ConvertObjectToBreadCrumModel or
    /// built directly for the displayName entry, which uses Id 0 and ParentId 0.
    /// </summary>
    public class BreadCrumModel
    {
        public Int64 Id;
        public string Name;
        /// <summary>
        /// Id of the parent entry; for top-level entries it equals Id or is 0, and the upward walks
        /// below stop there.
        /// </summary>
        public Int64 ParentId;
        public string Type;
        /// <summary>
        /// Search copies it from a chosen row with the same Name, ParentId and Id;
        /// ConvertLocationFilterAPI_To_BreadCrumModel sets it to true.
        /// </summary>
        public bool IsSelected;
        public bool IsSelectable;
        /// <summary>
        /// Set only on search results: the names from displayName down to the parent, each followed
        /// by ' &gt; ', e.g. 'All &gt; Building &gt; '.
        /// </summary>
        public string BreadCrumTitle;
        /// <summary>
        /// The LocationsDetailAPI entry this row was made from.
        /// </summary>
        public object OriginalObject;
        /// <summary>
        /// True when the source entry has at least one SubLocations item.
        /// </summary>
        public bool IsRightArrowEnabled;
    }

    public class CategoriesBreadCrumViewModel: BreadCrumViewControllerDelegate
    {
        /// <summary>
        /// Holds the entries matched by the most recent search.
        /// </summary>
        private List<LocationsDetailAPI> FilteredDetailsApiList = null;
        public bool isEditable { get; set; } = false;
        public CategoriesBreadCrumViewModelDelegate Delegate;
        public CIndexPath indexPath;

        /// <summary>
        /// Flat list of every entry, filled once at construction; every lookup in the class
        /// searches it by Id, ParentId, Name or Type.
        /// </summary>
        private List<LocationsDetailAPI> locationDetailsApiList = new List<LocationsDetailAPI>();
        /// <summary>
        /// Holds the raw entries behind the level last built by GetBreadCrumTableViewModels.
        /// </summary>
        public List<LocationsDetailAPI> HierarchyApiLocations = new List<LocationsDetailAPI>();
        private SettingsViewModel settings = new SettingsViewModel();

        /// <summary>
        /// Name of the entry that starts every path and begins every search title.
        /// </summary>
        private string displayName;

        // Constructor
        public CategoriesBreadCrumViewModel(bool IsEditable, string displayName)
        {
            this.displayName = displayName;
            isEditable = IsEditable;
            // Loads the entries right away, so every later call works on data read at
            // construction; if nothing is stored, the list stays empty and levels and searches
            // come back empty.
            loadLocationData();
        }

        private void loadLocationData()
        {
            // Reads the stored category response under the tag for Constants.CategoriesTag; a null
            // result keeps the empty list from the field initializer.
            CategoryResponse _model = RealmManager.GetObject<CategoryResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.CategoriesTag));

            if (_model != null)
            {
                locationDetailsApiList = _model.ConvertTolocationsDetail();
            }
        }


        /// <summary>
        /// Closes the picker without calling Delegate.
        /// </summary>
        public void BreadCrumViewOnTapCancelButton(BreadCrumViewControllerDataSource breadCrumViewController)
        {
            breadCrumViewController.DismissingModalViewController(true);
        }

        public void BreadCrumViewOnTapDoneButton(BreadCrumViewControllerDataSource breadCrumViewController)
        {
            // Delegate must be set before Done is tapped, since it is called without a null check;
            // it receives the current selected list before the view is dismissed.
            Delegate.CategoriesBreadCrumViewModel(this, breadCrumViewController.GetSelectedBreadCrumModels());
            breadCrumViewController.DismissingModalViewController(true);
        }

        #region Methods
        /// <summary>
        /// Rebuilds the search result list: every entry whose Name contains the trimmed text,
        /// ignoring case, becomes a row with its earlier selection state and a path title.
        /// searchText must not be null, because Trim runs before any check.
        /// </summary>
        public void GetBreadCrumModels(BreadCrumViewControllerDataSource breadCrumViewController, string searchText)
        {
            var searchString = searchText.Trim();
            if (searchString != null && (searchString != "" || searchString.Length > 0))
            {
                // Clears the previous results; RemoveAll keeps only rows whose Name is null.
                breadCrumViewController.GetBreadCrumsearchTableViewModels().RemoveAll(item => item.Name != null);
                // Upper-casing both sides lets 'flo' match 'Floor'; every entry needs a non-null
                // Name or ToUpper throws.
                FilteredDetailsApiList = locationDetailsApiList.FindAll(x => x.Name.ToUpper().Contains(searchString.ToUpper()));
                var searchResults = ConvertObjectToBreadCrumModel(FilteredDetailsApiList);

                foreach (BreadCrumModel breadCrum in searchResults)
                {
                    // Keeps a row ticked across searches: a chosen row with the same Name,
                    // ParentId and Id passes its IsSelected on, and without one the row starts
                    // unselected.
                    BreadCrumModel breadCrumSave = breadCrumViewController.GetSelectedBreadCrumModels().Find(x => x.Name == breadCrum.Name && x.ParentId == breadCrum.ParentId && x.Id == breadCrum.Id);
                    if (breadCrumSave != null)
                    {
                        breadCrum.IsSelected = breadCrumSave.IsSelected;
                    }
                    else
                    {
                        breadCrum.IsSelected = false;
                    }
                    // With a title requested and isNotSameLevel false, this returns only
                    // breadCrum, with BreadCrumTitle set to its ancestors' path and not its own
                    // name. Example: Floor (Id 5, ParentId 3) under Building (Id 3, ParentId 3),
                    // with displayName 'All', gets 'All > Building > '.
                    List<BreadCrumModel> tempBreadCrumModels = GetRelatedNavigationModels(breadCrum, true, false);

                    if (tempBreadCrumModels.Count > 0)
                        breadCrumViewController.GetBreadCrumsearchTableViewModels().Add(tempBreadCrumModels[0]);
                }
            }
            else
            {
                // Empty or blank text clears the results instead of matching every entry.
                breadCrumViewController.GetBreadCrumsearchTableViewModels().RemoveAll(item => item.Name != null);
            }
        }

        /// <summary>
        /// Gets the parent bread crum model.
        /// </summary>
        /// <returns>The parent bread crum model.</returns>
        /// <param name="breadCrumViewController">Bread crum view controller.</param>
        /// <param name="breadCrum">Bread crum.</param>
        public BreadCrumModel GetParentBreadCrumModel(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel breadCrum)
        {
            // Looks up the entry whose Id is the row's ParentId; only the first match is used.
            List<LocationsDetailAPI> navigation = locationDetailsApiList.FindAll(x => x.Id == breadCrum.ParentId);
            if (navigation.Count > 0)
            {
                LocationsDetailAPI obj = navigation[0];
                // A top-level entry is its own parent, so finding the same Id, Name and ParentId
                // means there is no higher level and null is returned. Null also comes back when
                // no entry has that Id, e.g. for ParentId 0.
                if (obj.Id == breadCrum.Id && obj.Name == breadCrum.Name && obj.ParentId == breadCrum.ParentId)
                {
                    return null;
                }
                else
                {
                    List<BreadCrumModel> tempNavigation = ConvertObjectToBreadCrumModel(navigation);
                    if (tempNavigation.Count > 0) return tempNavigation[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Refills the table list for one level, chosen by isNotSameLevel and selectedModel. Moving
        /// right shows the selected row's children, and moving left shows the selected row's own
        /// level. A null or top-level selection shows the top level.
        /// </summary>
        public void GetBreadCrumTableViewModels(BreadCrumViewControllerDataSource
                                                breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel)
        {
            // Set when a left move has to fall back to the top level.
            bool isShowingCompleteHierarchy = false;
            if (isNotSameLevel && selectedModel != null) // For 'GoRight'
            {
                breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);
                // Children are entries whose ParentId is the selected Id, excluding the selected
                // entry itself because a top-level entry is its own parent. Example: Building (Id
                // 3, ParentId 3) lists Floor (Id 5, ParentId 3) but not Building. A row with Id or
                // ParentId 0 gets the top-level set instead.
                if (selectedModel.Id != 0 && selectedModel.ParentId != 0)
                {
                    // find page sibblings
                    HierarchyApiLocations = locationDetailsApiList.FindAll(x => x.ParentId == selectedModel.Id && !(x.Id == selectedModel.Id));
                }
                else
                {
                    breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);

                    // find orphan pages
                    HierarchyApiLocations = locationDetailsApiList.FindAll(item => !(item.Id != item.ParentId && item.Id != 0) || item.ParentId == 0);
                }

                // Rows keep the stored list's order. In the branch above, an entry counts as top
                // level when Id equals ParentId, Id is 0 or ParentId is 0; the fallback below uses
                // the same test.
                List<BreadCrumModel> navigationGoRight = ConvertObjectToBreadCrumModel(HierarchyApiLocations);

                foreach (BreadCrumModel obj in navigationGoRight)
                {
                    breadCrumViewController.GetAllBreadCrumModels().Add(obj);
                }
            }
            else
            {
                // Moving left: a self-parented selection, or one with a zero Id or ParentId, goes
                // straight to the top level; otherwise the table shows the entries sharing its
                // ParentId.
                if (!isNotSameLevel && selectedModel != null) // 'GoLeft'
                {
                    breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);
                    if (selectedModel.ParentId == selectedModel.Id || selectedModel.Id == 0 || selectedModel.ParentId == 0)
                    {
                        // data is root(Parent category) or missing
                        isShowingCompleteHierarchy = true;
                    }
                    else  //called when location doesnt get updated in realm (very rare, backend or internet issue)
                    {
                        // Siblings share the selected ParentId. The parent itself (a self-parented
                        // entry) and Id 0 are excluded, so the selection stays in the list.
                        // Example: Room (Id 7, ParentId 5) lists every entry with ParentId 5,
                        // itself included.
                        HierarchyApiLocations = locationDetailsApiList.FindAll(x => x.ParentId == selectedModel.ParentId && x.Id != selectedModel.ParentId && x.Id != 0);

                        List<BreadCrumModel> navigationGoLeft = ConvertObjectToBreadCrumModel(HierarchyApiLocations);

                        foreach (BreadCrumModel obj in navigationGoLeft)
                        {
                            breadCrumViewController.GetAllBreadCrumModels().Add(obj);
                        }

                        if (!(navigationGoLeft.Count > 0)) // if null data for the given ParentId then 'Show whole hierarchy'
                        {
                            isShowingCompleteHierarchy = true;
                        }
                    }
                }

                // Reached for a null selection from either direction, or when the fallback flag is
                // set; the table becomes the top-level set.
                if (selectedModel == null || isShowingCompleteHierarchy)
                {
                    // called when location doesnt get updated in realm (very rare, backend or internet issue)
                    breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);

                    // find orphan pages
                    HierarchyApiLocations = locationDetailsApiList.FindAll(item => !(item.Id != item.ParentId && item.Id != 0) || item.ParentId == 0);
                    List<BreadCrumModel> navigation = ConvertObjectToBreadCrumModel(HierarchyApiLocations);
                    isShowingCompleteHierarchy = false;

                    foreach (BreadCrumModel obj in navigation)
                    {
                        breadCrumViewController.GetAllBreadCrumModels().Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Refills the path row. With a selection, it holds the displayName entry followed by the
        /// ancestors top-down. Without one, it holds just the displayName entry, and only when the
        /// table has rows.
        /// </summary>
        public void GetBreadCrumCollectionViewModels(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel)
        {
            breadCrumViewController.GetBreadCrumCollectionModels().RemoveAll(item => item.Name != null);
            List<BreadCrumModel> hierarchyTree = new List<BreadCrumModel>();
            if (selectedModel != null)
            {
                hierarchyTree = GetRelatedNavigationModels(selectedModel, false, isNotSameLevel);
            }
            else
            {
                // With no selection and an empty table, the path row stays empty.
                if (breadCrumViewController.GetAllBreadCrumModels().Count > 0)
                    hierarchyTree = GetRelatedNavigationModels(null, false, isNotSameLevel);
            }
            if (hierarchyTree.Count > 0)
            {
                foreach (BreadCrumModel obj in hierarchyTree)
                {
                    breadCrumViewController.GetBreadCrumCollectionModels().Add(obj);
                }
            }
        }

        /// <summary>
        /// Walks ParentId links upward from selectedModel. It then either returns the path
        /// root-first, or, when requiredBreadCrumTitle is true, writes the path into
        /// selectedModel.BreadCrumTitle and returns a one-item list holding selectedModel.
        /// </summary>
        public List<BreadCrumModel> GetRelatedNavigationModels(BreadCrumModel selectedModel, bool requiredBreadCrumTitle, bool isNotSameLevel)
        {

            List<BreadCrumModel> HierarchyTree = new List<BreadCrumModel>();
            List<string> breadCrumTitle = new List<string>();

            // A null selection gives only the displayName entry, with Id 0 and ParentId 0.
            if (selectedModel == null)
            {
                BreadCrumModel navigationTexModel = new BreadCrumModel() { Id = 0, Name = displayName, ParentId = 0 };
                HierarchyTree.Add(navigationTexModel);
                return HierarchyTree;
            }
            else
            {
                bool isTreeExpanded = true;

                BreadCrumModel breadCrumModel = selectedModel;

                //Adding 'Selectable Item' to breadCrumTitle 
                if (isNotSameLevel && breadCrumModel.Id != 0 && breadCrumModel.ParentId != 0)
                {
                    // The selection itself joins the path only when moving right and both its Id
                    // and ParentId are non-zero; otherwise the path holds ancestors only.
                    HierarchyTree.Add(breadCrumModel);
                    if (breadCrumModel.Name != null && requiredBreadCrumTitle) breadCrumTitle.Add(breadCrumModel.Name);
                }

                // Each pass finds the entry whose Id is the current ParentId and steps to it. The
                // walk ends when there is none, or when that entry has the same Id or the same
                // Name as the current one, as for a self-parented top entry. Example: from Room
                // (Id 7, ParentId 5) it adds Floor (Id 5, ParentId 3), then Building (Id 3,
                // ParentId 3), then stops because Building's parent is itself.
                while (isTreeExpanded)
                {
                    List<LocationsDetailAPI> HierarchyData = locationDetailsApiList.FindAll(x => x.Id == breadCrumModel.ParentId);
                    if (HierarchyData != null && HierarchyData.Count > 0)
                    {
                        if (breadCrumModel.Id != HierarchyData[0].Id && breadCrumModel.Name != HierarchyData[0].Name) // If navigation is to be continued
                        {
                            // Only the first entry with that Id is followed.
                            breadCrumModel = ConvertObjectToBreadCrumModel(HierarchyData)[0];
                            HierarchyTree.Add(breadCrumModel);
                            if (breadCrumModel.Name != null && requiredBreadCrumTitle) breadCrumTitle.Add(breadCrumModel.Name);
                        }
                        else // when breadCrumModel (i.e. page object in Model layer) and PageViewModelObject (i.e. in View) equal, that mean Root obj is reached and we have to stop navigation and display total tree
                        {
                            isTreeExpanded = false;
                        }
                    }
                    else // When navigation.Count == 0 for the given parentId - we get a situation where tree can not be expanded any more for a node with given Id.
                    {
                        isTreeExpanded = false;
                    }
                }

                // Appending 'Current Location' data for Apple bread crum viewcontroller to show up.
                BreadCrumModel navigationModelGoWholeString = new BreadCrumModel() { Id = 0, Name = displayName, ParentId = 0 };
                if (navigationModelGoWholeString.Name != null && requiredBreadCrumTitle) breadCrumTitle.Add(navigationModelGoWholeString.Name);
                // The displayName entry is added last, so after Reverse it comes first; Room
                // moving right gives All, Building, Floor, Room.
                HierarchyTree.Add(navigationModelGoWholeString);
                HierarchyTree.Reverse();

                if (requiredBreadCrumTitle)
                {
                    // Titles were gathered from leaf to root; reversing puts displayName first.
                    breadCrumTitle.Reverse();
                    string currentBreadcrumTitle = "";
                    foreach (string title in breadCrumTitle)
                    {
                        currentBreadcrumTitle += title;
                        // Every name gets a trailing separator, including the last, e.g. 'All >
                        // Building > Floor > Room > '.
                        currentBreadcrumTitle += " > ";
                    }
                    // This changes the caller's object, and the path list built above is not
                    // returned in this case.
                    selectedModel.BreadCrumTitle = currentBreadcrumTitle;
                    return new List<BreadCrumModel>() { selectedModel };
                }
                else return HierarchyTree;
            }
        }

        /// <summary>
        /// Makes one row per entry in input order; IsSelected starts false, and each entry's
        /// SubLocations must not be null because its Count is read.
        /// </summary>
        public List<BreadCrumModel> ConvertObjectToBreadCrumModel(List<LocationsDetailAPI> locationsData)
        {
            List<BreadCrumModel> navigation = new List<BreadCrumModel>();
            foreach (LocationsDetailAPI location in locationsData)
            {
                BreadCrumModel tempNavigationModel = new BreadCrumModel() { Id = location.Id, Name = location.Name, Type = location.Type, ParentId = location.ParentId, OriginalObject = location, IsSelectable = location.selectable, IsRightArrowEnabled = location.SubLocations.Count > 0 ? true : false };
                navigation.Add(tempNavigationModel);
            }
            return navigation;
        }

        /// <summary>
        /// Copies the first entry with the given Id into a LocationFilterAPI; any exception while
        /// finding or copying it is caught, and null is returned.
        /// </summary>
        public LocationFilterAPI GetLocationDetailById(int Id)
        {
            try
            {
                LocationsDetailAPI locationsDetail = locationDetailsApiList.Find(item => item.Id == Id);
                LocationFilterAPI locationDetails = new LocationFilterAPI { Id = locationsDetail.Id, Name = locationsDetail.Name, ParentId = locationsDetail.ParentId, Type = locationsDetail.Type };
                return locationDetails;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// An entry matches only if Id, ParentId, Type and Name all agree; the first match becomes
        /// a row already marked selected, and null comes back when nothing matches.
        /// </summary>
        public BreadCrumModel ConvertLocationFilterAPI_To_BreadCrumModel(LocationFilterAPI locationDetails)
        {
            List<LocationsDetailAPI> HierarchyData = locationDetailsApiList.FindAll(x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type && x.Name == locationDetails.Name);

            if (HierarchyData.Count > 0)
            {

                List<BreadCrumModel> navigation = ConvertObjectToBreadCrumModel(HierarchyData);

                if (navigation.Count > 0)
                {
                    navigation[0].IsSelected = true;
                    return navigation[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the same four fields and returns a new LocationFilterAPI copied from the
        /// first match; null when nothing matches.
        /// </summary>
        public LocationFilterAPI ConvertBreadCrumModel_To_LocationFilterAPI(BreadCrumModel locationDetails)
        {
            List<LocationsDetailAPI> HierarchyData = locationDetailsApiList.FindAll(x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type && x.Name == locationDetails.Name);

            if (HierarchyData.Count > 0)
            {
                LocationsDetailAPI objlocationDetails = HierarchyData[0];
                LocationFilterAPI locationsDetail = new LocationFilterAPI { Id = objlocationDetails.Id, Name = objlocationDetails.Name, ParentId = objlocationDetails.ParentId, Type = objlocationDetails.Type };
                return locationsDetail;
            }
            return null;
        }
        #endregion

    }

    /// <summary>
    /// Same picker logic as the category view model, but over cause entries and reporting to its
    /// own delegate type.
    /// </summary>
    public class CausesBreadCrumViewModel : BreadCrumViewControllerDelegate
    {
        private List<LocationsDetailAPI> FilteredDetailsApiList = null;
        public bool isEditable { get; set; } = false;
        public CausesBreadCrumViewModelDelegate Delegate;
        public CIndexPath indexPath;

        /// <summary>
        /// Every cause entry, flattened from the stored causes model; all lookups search this list.
        /// </summary>
        private List<LocationsDetailAPI> locationDetailsApiList = new List<LocationsDetailAPI>();
        public List<LocationsDetailAPI> HierarchyApiLocations = new List<LocationsDetailAPI>();
        private SettingsViewModel settings = new SettingsViewModel();

        private string displayName;

        // Constructor
        public CausesBreadCrumViewModel(bool IsEditable, string displayName)
        {
            this.displayName = displayName;
            isEditable = IsEditable;
            // Loads once; with no stored causes the list stays empty.
            loadLocationData();
        }

        private void loadLocationData()
        {
            // Reads the causes model under the tag for Constants.CausesTag; conversion runs only
            // when one is found.
            CausesModel causeModel = RealmManager.GetObject<CausesModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.CausesTag));
            if (causeModel != null)
            {
                locationDetailsApiList = causeModel.ConvertTolocationsDetail();
            }
        }


        public void BreadCrumViewOnTapCancelButton(BreadCrumViewControllerDataSource breadCrumViewController)
        {
            breadCrumViewController.DismissingModalViewController(true);
        }

        public void BreadCrumViewOnTapDoneButton(BreadCrumViewControllerDataSource breadCrumViewController)
        {
            // Hands the chosen rows to Delegate, which must already be set, then closes the view.
            Delegate.CausesBreadCrumViewModel(this, breadCrumViewController.GetSelectedBreadCrumModels());
            breadCrumViewController.DismissingModalViewController(true);
        }

        #region Methods
        /// <summary>
        /// Case-insensitive Name containment over all cause entries, with selection carried over
        /// from the chosen list and a title naming the ancestors.
        /// </summary>
        public void GetBreadCrumModels(BreadCrumViewControllerDataSource breadCrumViewController, string searchText)
        {

            //Searching
            var searchString = searchText.Trim();
            // Blank input goes to the clearing branch; a null searchText throws at Trim first.
            if (searchString != null && (searchString != "" || searchString.Length > 0))
            {
                breadCrumViewController.GetBreadCrumsearchTableViewModels().RemoveAll(item => item.Name != null); // To Update new results to Table view so 'Today Results Heading' don't get appended.
                FilteredDetailsApiList = locationDetailsApiList.FindAll(x => x.Name.ToUpper().Contains(searchString.ToUpper()));
                var searchResults = ConvertObjectToBreadCrumModel(FilteredDetailsApiList);


                foreach (BreadCrumModel breadCrum in searchResults)
                {
                    // Matching on Name, ParentId and Id restores a row's earlier tick.
                    BreadCrumModel breadCrumSave = breadCrumViewController.GetSelectedBreadCrumModels().Find(x => x.Name == breadCrum.Name && x.ParentId == breadCrum.ParentId && x.Id == breadCrum.Id);
                    if (breadCrumSave != null)
                    {
                        breadCrum.IsSelected = breadCrumSave.IsSelected;
                    }
                    else
                    {
                        breadCrum.IsSelected = false;
                    }
                    // Returns breadCrum alone with its title set. E.g. a cause with ParentId 0,
                    // where no entry has Id 0, gets just the display name plus ' > '.
                    List<BreadCrumModel> tempBreadCrumModels = GetRelatedNavigationModels(breadCrum, true, false);

                    if (tempBreadCrumModels.Count > 0)
                        breadCrumViewController.GetBreadCrumsearchTableViewModels().Add(tempBreadCrumModels[0]);
                }
            }
            else
            {
                breadCrumViewController.GetBreadCrumsearchTableViewModels().RemoveAll(item => item.Name != null);
            }
        }

        /// <summary>
        /// Gets the parent bread crum model.
        /// </summary>
        /// <returns>The parent bread crum model.</returns>
        /// <param name="breadCrumViewController">Bread crum view controller.</param>
        /// <param name="breadCrum">Bread crum.</param>
        public BreadCrumModel GetParentBreadCrumModel(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel breadCrum)
        {
            //Function to Go Left

            List<LocationsDetailAPI> navigation = locationDetailsApiList.FindAll(x => x.Id == breadCrum.ParentId);
            // Returns the parent row for a left move, or null when the row's ParentId names no
            // entry or the row is its own parent.
            if (navigation.Count > 0)
            {
                LocationsDetailAPI obj = navigation[0];
                if (obj.Id == breadCrum.Id && obj.Name == breadCrum.Name && obj.ParentId == breadCrum.ParentId)
                {
                    return null;
                }
                else
                {
                    List<BreadCrumModel> tempNavigation = ConvertObjectToBreadCrumModel(navigation);
                    if (tempNavigation.Count > 0) return tempNavigation[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the table list for the next level: children when moving right, the selection's
        /// own level when moving left, and the top level for a null or top-level selection.
        /// </summary>
        public void GetBreadCrumTableViewModels(BreadCrumViewControllerDataSource
                                                breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel)
        {
            bool isShowingCompleteHierarchy = false;
            if (isNotSameLevel && selectedModel != null) // For 'GoRight'
            {
                breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);
                // A zero Id or ParentId sends a right move to the top-level set instead of to
                // children.
                if (selectedModel.Id != 0 && selectedModel.ParentId != 0)
                {
                    // find page sibblings
                    HierarchyApiLocations = locationDetailsApiList.FindAll(x => x.ParentId == selectedModel.Id && !(x.Id == selectedModel.Id));
                }
                else
                {
                    breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);

                    // find orphan pages
                    HierarchyApiLocations = locationDetailsApiList.FindAll(item => !(item.Id != item.ParentId && item.Id != 0) || item.ParentId == 0);
                }

                List<BreadCrumModel> navigationGoRight = ConvertObjectToBreadCrumModel(HierarchyApiLocations);

                foreach (BreadCrumModel obj in navigationGoRight)
                {
                    breadCrumViewController.GetAllBreadCrumModels().Add(obj);
                }
            }
            else
            {
                if (!isNotSameLevel && selectedModel != null) // 'GoLeft'
                {
                    breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);
                    // Self-parented selections, and those with a zero Id or ParentId, skip the
                    // sibling lookup and show the top-level set.
                    if (selectedModel.ParentId == selectedModel.Id || selectedModel.Id == 0 || selectedModel.ParentId == 0)
                    {
                        // data is root(Parent category) or missing
                        isShowingCompleteHierarchy = true;
                    }
                    else  //called when location doesnt get updated in realm (very rare, backend or internet issue)
                    {
                        // Lists entries sharing the selection's ParentId, leaving out the parent
                        // and Id 0.
                        HierarchyApiLocations = locationDetailsApiList.FindAll(x => x.ParentId == selectedModel.ParentId && x.Id != selectedModel.ParentId && x.Id != 0);

                        List<BreadCrumModel> navigationGoLeft = ConvertObjectToBreadCrumModel(HierarchyApiLocations);

                        foreach (BreadCrumModel obj in navigationGoLeft)
                        {
                            breadCrumViewController.GetAllBreadCrumModels().Add(obj);
                        }

                        if (!(navigationGoLeft.Count > 0)) // if null data for the given ParentId then 'Show whole hierarchy'
                        {
                            isShowingCompleteHierarchy = true;
                        }
                    }
                }

                // Fallback for a null selection or an empty sibling list: show every entry whose
                // Id equals its ParentId, or whose Id or ParentId is 0.
                if (selectedModel == null || isShowingCompleteHierarchy)
                {
                    // called when location doesnt get updated in realm (very rare, backend or internet issue)
                    breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);

                    // find orphan pages
                    HierarchyApiLocations = locationDetailsApiList.FindAll(item => !(item.Id != item.ParentId && item.Id != 0) || item.ParentId == 0);
                    List<BreadCrumModel> navigation = ConvertObjectToBreadCrumModel(HierarchyApiLocations);
                    isShowingCompleteHierarchy = false;

                    foreach (BreadCrumModel obj in navigation)
                    {
                        breadCrumViewController.GetAllBreadCrumModels().Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Refills the path row from GetRelatedNavigationModels without a title; with no selection
        /// and an empty table, the row stays empty.
        /// </summary>
        public void GetBreadCrumCollectionViewModels(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel)
        {
            breadCrumViewController.GetBreadCrumCollectionModels().RemoveAll(item => item.Name != null);
            List<BreadCrumModel> hierarchyTree = new List<BreadCrumModel>();
            if (selectedModel != null)
            {
                hierarchyTree = GetRelatedNavigationModels(selectedModel, false, isNotSameLevel);
            }
            else
            {
                if (breadCrumViewController.GetAllBreadCrumModels().Count > 0)
                    hierarchyTree = GetRelatedNavigationModels(null, false, isNotSameLevel);
            }
            if (hierarchyTree.Count > 0)
            {
                foreach (BreadCrumModel obj in hierarchyTree)
                {
                    breadCrumViewController.GetBreadCrumCollectionModels().Add(obj);
                }
            }

        }

        /// <summary>
        /// Walks upward from the selection through ParentId links, building the path root-first, or
        /// a title on the selection when requiredBreadCrumTitle is set.
        /// </summary>
        public List<BreadCrumModel> GetRelatedNavigationModels(BreadCrumModel selectedModel, bool requiredBreadCrumTitle, bool isNotSameLevel)
        {

            List<BreadCrumModel> HierarchyTree = new List<BreadCrumModel>();
            List<string> breadCrumTitle = new List<string>();

            //Added Remaining Locations
            if (selectedModel == null)
            {
                BreadCrumModel navigationTexModel = new BreadCrumModel() { Id = 0, Name = displayName, ParentId = 0 };
                HierarchyTree.Add(navigationTexModel);
                return HierarchyTree;
            }
            else
            {
                bool isTreeExpanded = true;

                BreadCrumModel breadCrumModel = selectedModel;
                //Adding 'Selectable Item' to breadCrumTitle 
                if (isNotSameLevel && breadCrumModel.Id != 0 && breadCrumModel.ParentId != 0)
                {
                    HierarchyTree.Add(breadCrumModel);
                    if (breadCrumModel.Name != null && requiredBreadCrumTitle) breadCrumTitle.Add(breadCrumModel.Name);
                }

                // Continues only while the found parent differs from the current node in both Id
                // and Name; a missing parent also ends the walk.
                while (isTreeExpanded)
                {
                    // find parent node
                    List<LocationsDetailAPI> HierarchyData = locationDetailsApiList.FindAll(x => x.Id == breadCrumModel.ParentId);
                    if (HierarchyData != null && HierarchyData.Count > 0)
                    {
                        if (breadCrumModel.Id != HierarchyData[0].Id && breadCrumModel.Name != HierarchyData[0].Name) // If navigation is to be continued
                        {
                            breadCrumModel = ConvertObjectToBreadCrumModel(HierarchyData)[0];
                            HierarchyTree.Add(breadCrumModel);
                            if (breadCrumModel.Name != null && requiredBreadCrumTitle) breadCrumTitle.Add(breadCrumModel.Name);
                        }
                        else // when breadCrumModel (i.e. page object in Model layer) and PageViewModelObject (i.e. in View) equal, that mean Root obj is reached and we have to stop navigation and display total tree
                        {
                            isTreeExpanded = false;
                        }
                    }
                    else // When navigation.Count == 0 for the given parentId - we get a situation where tree can not be expanded any more for a node with given Id.
                    {
                        isTreeExpanded = false;
                    }
                }

                // Appending 'Current Location' data for Apple bread crum viewcontroller to show up.
                BreadCrumModel navigationModelGoWholeString = new BreadCrumModel() { Id = 0, Name = displayName, ParentId = 0 };
                if (navigationModelGoWholeString.Name != null && requiredBreadCrumTitle) breadCrumTitle.Add(navigationModelGoWholeString.Name);
                HierarchyTree.Add(navigationModelGoWholeString);
                // Reversed so the displayName entry is first and the deepest node is last.
                HierarchyTree.Reverse();

                if (requiredBreadCrumTitle)
                {
                    breadCrumTitle.Reverse();

                    //Add all string from BreadCrumTitle rather than UniqueID
                    string currentBreadcrumTitle = "";
                    foreach (string title in breadCrumTitle)
                    {
                        currentBreadcrumTitle += title;
                        currentBreadcrumTitle += " > ";
                    }

                    // The title is stored on the caller's object, which is returned alone in a new
                    // list.
                    selectedModel.BreadCrumTitle = currentBreadcrumTitle;
                    return new List<BreadCrumModel>() { selectedModel };
                }
                else return HierarchyTree;
            }
        }

        /// <summary>
        /// One row per entry, keeping order; a row's arrow flag follows whether the entry has
        /// sub-locations.
        /// </summary>
        public List<BreadCrumModel> ConvertObjectToBreadCrumModel(List<LocationsDetailAPI> locationsData)
        {
            List<BreadCrumModel> navigation = new List<BreadCrumModel>();
            foreach (LocationsDetailAPI location in locationsData)
            {
                BreadCrumModel tempNavigationModel = new BreadCrumModel() { Id = location.Id, Name = location.Name, Type = location.Type, ParentId = location.ParentId, OriginalObject = location, IsSelectable = location.selectable, IsRightArrowEnabled = location.SubLocations.Count > 0 ? true : false };
                navigation.Add(tempNavigationModel);
            }
            return navigation;
        }

        /// <summary>
        /// Null when finding or copying the entry throws.
        /// </summary>
        public LocationFilterAPI GetLocationDetailById(int Id)
        {
            try
            {
                LocationsDetailAPI locationsDetail = locationDetailsApiList.Find(item => item.Id == Id);
                LocationFilterAPI locationDetails = new LocationFilterAPI { Id = locationsDetail.Id, Name = locationsDetail.Name, ParentId = locationsDetail.ParentId, Type = locationsDetail.Type };
                return locationDetails;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Needs an exact match on Id, ParentId, Type and Name; the resulting row is marked
        /// selected.
        /// </summary>
        public BreadCrumModel ConvertLocationFilterAPI_To_BreadCrumModel(LocationFilterAPI locationDetails)
        {
            List<LocationsDetailAPI> HierarchyData = locationDetailsApiList.FindAll(x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type && x.Name == locationDetails.Name);

            if (HierarchyData.Count > 0)
            {

                List<BreadCrumModel> navigation = ConvertObjectToBreadCrumModel(HierarchyData);

                if (navigation.Count > 0)
                {
                    navigation[0].IsSelected = true;
                    return navigation[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Works the other way round from the method above: the first exact match becomes a new
        /// LocationFilterAPI, or null is returned.
        /// </summary>
        public LocationFilterAPI ConvertBreadCrumModel_To_LocationFilterAPI(BreadCrumModel locationDetails)
        {
            List<LocationsDetailAPI> HierarchyData = locationDetailsApiList.FindAll(x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type && x.Name == locationDetails.Name);

            if (HierarchyData.Count > 0)
            {
                LocationsDetailAPI objlocationDetails = HierarchyData[0];
                LocationFilterAPI locationsDetail = new LocationFilterAPI { Id = objlocationDetails.Id, Name = objlocationDetails.Name, ParentId = objlocationDetails.ParentId, Type = objlocationDetails.Type };
                return locationsDetail;
            }
            return null;
        }
        #endregion
    }

}
