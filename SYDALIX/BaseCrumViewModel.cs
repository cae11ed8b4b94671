/*
 * Turns a flat list of location records (locationDetailsApiList) into breadcrumb models for a
 * hierarchical picker. It fills four lists: one level's items for a table (AllBreadCrumModels), a
 * root-to-node trail (BreadCrumCollectionModels), name search results (BreadCrumSearchModels) and
 * the current picks (SelectedBreadCrumModels). Parents are found by matching a record's ParentId
 * to another record's Id. A record whose Id equals its ParentId, or whose Id or ParentId is zero,
 * counts as top level. Selection changes go through AddToSelectedModels, which updates the pick
 * list, re-marks IsSelected on the table items, sets canSubmit and raises isDoneEnabledAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix;
using AlteRix.Models;

namespace SYDALIX
{
    public class BaseCrumViewModel
    {
        public string displayName;
        public string Title;
        public string TabTitle;
        public CIndexPath indexPath;
        public bool canSubmit;
        public bool willHideTab;
        public bool isSingleSelection;
        public bool isEditable = true;
        /// <summary>
        /// Lets UpdateBreadCrumCollection run its completion once on the first call that has a
        /// selection, even when the selection is unchanged; it is then cleared and never set again
        /// here.
        /// </summary>
        bool isInitialLaunch = true;
        public bool isForceEnabled;
        /// <summary>
        /// Every set, including one to the same value, invokes isDoneEnabledAction with the new
        /// value when a handler is attached.
        /// </summary>
        private bool isNavigationDoneButtonEnabled
        {
            get
            {
                return isDoneEnabled;
            }
            set
            {
                isDoneEnabled = value;
                 isDoneEnabledAction?.Invoke(isDoneEnabled);
            }
        }
        public Action<bool> isDoneEnabledAction;
        private bool isDoneEnabled;
        //FILTER BREADCRUM
        public List<BreadCrumModel> AllBreadCrumModels = new List<BreadCrumModel>();
        /// <summary>
        /// Records matched by the most recent non-empty search in GetBreadCrumModels.
        /// </summary>
        protected List<LocationsDetailAPI> FilteredDetailsApiList;
        /// <summary>
        /// Each entry is a search hit whose BreadCrumTitle holds its ancestor path.
        /// </summary>
        public List<BreadCrumModel> BreadCrumSearchModels = new List<BreadCrumModel>();
        /// <summary>
        /// Entries are identified by Id and Name in most checks; RemovedFromSelectedModels matches
        /// on Id alone.
        /// </summary>
        public List<BreadCrumModel> SelectedBreadCrumModels = new List<BreadCrumModel>();
        public List<BreadCrumModel> BreadCrumCollectionModels = new List<BreadCrumModel>();

        //BEADCRUM
        protected List<LocationsDetailAPI> locationDetailsApiList = new List<LocationsDetailAPI>();
        /// <summary>
        /// The raw records behind the current AllBreadCrumModels, kept in step by
        /// GetBreadCrumTableViewModels.
        /// </summary>
        public List<LocationsDetailAPI> HierarchyApiLocations = new List<LocationsDetailAPI>();
        protected SettingsViewModel settings = new SettingsViewModel();
        public BaseCrumViewModel() { }

        private void ClearSelectedModels()
        {
            // Removes every entry that has a Name or an OriginalObject; only an entry with both
            // null survives.
            SelectedBreadCrumModels.RemoveAll(item => item.Name != null || item.OriginalObject != null);
        }

        /// <summary>
        /// Matches on Id and Name only, so the same record reached under a different ParentId still
        /// counts as present.
        /// </summary>
        bool isAlreadyExist(BreadCrumModel _breadCrumModel)
        {
            var items = SelectedBreadCrumModels.FindAll((item) => item.Id == _breadCrumModel.Id && item.Name == _breadCrumModel.Name);
            if (items != null && items.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stricter than isAlreadyExist: ParentId must also match.
        /// </summary>
        private bool isEqualBreadCumModels(BreadCrumModel breadCrum1, BreadCrumModel breadCrum2)
        {
            if ((breadCrum1.Id == breadCrum2.Id) && breadCrum1.Name == breadCrum2.Name && breadCrum1.ParentId == breadCrum2.ParentId)
            {
                return true;
            }
            return false;
        }

        private void RemovedFromSelectedModels(BreadCrumModel _breadCrumModel)
        {
            // Builds a new list without every entry sharing this Id, whatever its Name, then
            // re-marks the table items against it.
            SelectedBreadCrumModels = SelectedBreadCrumModels.FindAll((item) => item.Id != _breadCrumModel.Id);
            UpdateBreadCrumModelSelection(SelectedBreadCrumModels);
        }
        /// <summary>
        /// Single mode is decided by the isSingleSelection field: the list is emptied and then
        /// holds just this model. Multi mode toggles: a model not yet present (same Id and Name) is
        /// added and handed to completion; one already present is removed and completion gets null.
        /// </summary>
        public void AddToSelectedModels(BreadCrumModel _breadCrumModel, bool isSingleSelection, Action<BreadCrumModel> completion)
        {
            _breadCrumModel.IsSelected = true;
            if (this.isSingleSelection)
            {
                ClearSelectedModels();
                SelectedBreadCrumModels.Add(_breadCrumModel);
            }
            else
            {
                if (!isAlreadyExist(_breadCrumModel))
                {
                    SelectedBreadCrumModels.Add(_breadCrumModel);
                    UpdateBreadCrumModelSelection(SelectedBreadCrumModels);
                    canSubmit = SelectedBreadCrumModels.Count > 0;
                    isNavigationDoneButtonEnabled = true;
                    // The last element is the model just added.
                    completion(SelectedBreadCrumModels[SelectedBreadCrumModels.Count - 1]);
                }
                else
                {
                    RemovedFromSelectedModels(_breadCrumModel);
                    UpdateBreadCrumModelSelection(SelectedBreadCrumModels);
                    canSubmit = SelectedBreadCrumModels.Count > 0;
                    isNavigationDoneButtonEnabled = true;
                    completion(null);
                }
                return;
            }
            canSubmit = SelectedBreadCrumModels.Count > 0;
            UpdateBreadCrumModelSelection(SelectedBreadCrumModels);
            isNavigationDoneButtonEnabled = true;
            completion(SelectedBreadCrumModels[0]);
        }

        /// <summary>
        /// Sets IsSelected on each table item to whether any entry in the given list has the same
        /// Id and Name. For example, with picks {Id 3 "Lab"}, a table item {3, "Lab"} becomes
        /// selected, while {3, "Office"} and {4, "Lab"} are cleared.
        /// </summary>
        public void UpdateBreadCrumModelSelection(List<BreadCrumModel> _selectedBreadCrumModels)
        {
            AllBreadCrumModels.ForEach(bcrmModel =>
            {
                var items = _selectedBreadCrumModels.FindAll((_breadCrumModel) => bcrmModel.Id == _breadCrumModel.Id && bcrmModel.Name == _breadCrumModel.Name);
                if (items != null && items.Count > 0)
                {
                    bcrmModel.IsSelected = true;
                }
                else
                {
                    bcrmModel.IsSelected = false;
                }

            });
        }
        /// <summary>
        /// Drops the picks and then clears the flag on every table item, so the view shows nothing
        /// selected.
        /// </summary>
        public void UpdateBreadCrumModelUnSelection()
        {
            ClearSelectedModels();
            AllBreadCrumModels.ForEach(bcrmModel =>
            {
                bcrmModel.IsSelected = false;
            });
        }


        /// <summary>
        /// Runs completion when nothing is picked. Otherwise it runs only if the first pick differs
        /// from the given model in Id, Name or ParentId, or the level changed, or it is the first
        /// such call. For example, picks [{5,"A",2}] with model {5,"A",2}, same level and after the
        /// first launch, skips completion.
        /// </summary>
        public void UpdateBreadCrumCollection(BreadCrumModel _breadCrumModel, bool isNotSameLevel, Action completion)
        {
            if (SelectedBreadCrumModels.Count > 0)
            {
                // The non-short-circuit | evaluates the equality check every time, even when a
                // later flag is already true.
                if ((!isEqualBreadCumModels(SelectedBreadCrumModels[0], _breadCrumModel)) | isNotSameLevel | isInitialLaunch)
                {
                    isInitialLaunch = false;
                    completion();
                }
            }
            else
            {
                completion();
            }
        }
        public void GetBreadCrumModels(string searchText)
        {
            string searchString = searchText.Trim();
            // An input that trims to empty clears the search results instead of searching.
            if (!(searchString == null | searchString == "" | searchString.Length <= 0))
            {
                // Clears every named result before refilling.
                BreadCrumSearchModels.RemoveAll(item => item.Name != null);
                // Case-insensitive substring match, done by upper-casing both sides.
                FilteredDetailsApiList = locationDetailsApiList.FindAll(x => x.Name.ToUpper().Contains(searchString.ToUpper()));
                var breadCrumModels = ConvertObjectToBreadCrumModel(FilteredDetailsApiList);
                foreach (var model in breadCrumModels)
                {
                    // With requiredBreadCrumTitle true, this returns a one-item list holding this
                    // same model with BreadCrumTitle filled in, so the IsSelected mark set below
                    // also shows on the added search result.
                    var items = GetRelatedNavigationModels(model, true, false);
                    if (items.Count > 0)
                    {
                        BreadCrumSearchModels.Add(items[0]);
                    }
                    if (isAlreadyExist(model))
                    {
                        model.IsSelected = true;
                    }
                }
            }
            else
            {
                BreadCrumSearchModels.RemoveAll(item => item.Name != null);
            }
        }

        /// <summary>
        /// Looks up the record whose Id is the model's ParentId. It returns that record as a model
        /// when one exists and differs from the input, and null when the only such record is the
        /// input itself (a self-parented top-level node). When no record has that Id, it returns
        /// the input unchanged. For example, {Id 5, ParentId 0} with no record of Id 0 comes back
        /// as itself.
        /// </summary>
        public BreadCrumModel GetParentBreadCrumModel(BreadCrumModel breadCrum)
        {
            var filterDetailItems = locationDetailsApiList.FindAll((x) => x.Id == breadCrum.ParentId);
            if (filterDetailItems.Count > 0)
            {
                var locationsDetailApi = filterDetailItems[0];
                if (!(locationsDetailApi.Id == breadCrum.Id && locationsDetailApi.Name == breadCrum.Name && locationsDetailApi.ParentId == breadCrum.ParentId))
                {
                    var items = ConvertObjectToBreadCrumModel(filterDetailItems);
                    if (items.Count > 0)
                    {
                        return items[0];
                    }
                }
                else
                {
                    return null;
                }
            }
            else
                return breadCrum;
            return null;
        }
        /// <summary>
        /// Rebuilds the table list. With isNotSameLevel it drills down, listing the records whose
        /// ParentId is the selected Id. Otherwise it lists the selected model's siblings, the
        /// records sharing its ParentId. For example, for {Id 5, ParentId 2}, drilling lists
        /// children of 5 and staying lists records under 2. A null selection, a top-level selection
        /// at the same level, or an empty sibling set falls through to the top-level records below.
        /// </summary>
        public void GetBreadCrumTableViewModels(BreadCrumModel selectedModel, bool isNotSameLevel)
        {
            bool isNeedNotClearBreadCrum = false;
            if (isNotSameLevel && selectedModel != null)
            {
                AllBreadCrumModels.RemoveAll(item => item.Name != null);
                if (selectedModel.Id != 0 && selectedModel.ParentId != 0)
                {
                    // Excludes the node itself in case it is self-parented.
                    HierarchyApiLocations = locationDetailsApiList.FindAll((x) => x.ParentId == selectedModel.Id && x.Id != selectedModel.Id);
                }
                else
                {
                    AllBreadCrumModels.RemoveAll(item => item.Name != null);
                    // A drill from a top-level or zero-Id node shows the top level rather than its
                    // children.
                    HierarchyApiLocations = locationDetailsApiList.FindAll((item) => item.Id == item.ParentId | item.Id == 0 | item.ParentId == 0);
                }

                var breadCrumModels = ConvertObjectToBreadCrumModel(HierarchyApiLocations);
                foreach (var model in breadCrumModels)
                {
                    AllBreadCrumModels.Add(model);
                }
            }
            else if (!isNotSameLevel && selectedModel != null)
            {
                AllBreadCrumModels.RemoveAll(item => item.Name != null);
                if (selectedModel.ParentId == selectedModel.Id | selectedModel.Id == 0 | selectedModel.ParentId == 0)
                {
                    isNeedNotClearBreadCrum = true;
                }
                else
                {
                    // Excludes the parent record and Id 0, so a self-parented parent or a zero
                    // record does not appear among its own children.
                    HierarchyApiLocations = locationDetailsApiList.FindAll((x) => x.ParentId == selectedModel.ParentId && x.Id != selectedModel.ParentId && x.Id != 0);
                    var breadCrumModels = ConvertObjectToBreadCrumModel(HierarchyApiLocations);
                    foreach (var model in breadCrumModels)
                    {
                        AllBreadCrumModels.Add(model);
                    }
                    // The sibling set normally contains the selected record itself, so it is empty
                    // only when no record shares that ParentId.
                    if (breadCrumModels.Count <= 0)
                    {
                        isNeedNotClearBreadCrum = true;
                    }
                }
            }
            // The top-level fallback shared by all three cases named above.
            if (selectedModel == null | isNeedNotClearBreadCrum)
            {
                AllBreadCrumModels.RemoveAll(item => item.Name != null);
                HierarchyApiLocations = locationDetailsApiList.FindAll((item) => item.Id == item.ParentId | item.Id == 0 | item.ParentId == 0);
                var breadCrumModels = ConvertObjectToBreadCrumModel(HierarchyApiLocations);
                isNeedNotClearBreadCrum = false;
                foreach (var model in breadCrumModels)
                {
                    AllBreadCrumModels.Add(model);
                }
            }
        }

        /// <summary>
        /// Rebuilds the trail shown above the table. With a selection it is the root-to-node chain;
        /// with none but a loaded table it is just the root; otherwise it stays empty.
        /// </summary>
        public void GetBreadCrumCollectionViewModels(BreadCrumModel selectedModel, bool isNotSameLevel)
        {
            BreadCrumCollectionModels.RemoveAll(item => item.Name != null);
            List<BreadCrumModel> breadCrumCollectionModels = new List<BreadCrumModel>();
            if (selectedModel != null)
            {
                breadCrumCollectionModels = GetRelatedNavigationModels(selectedModel, false, isNotSameLevel);
            }
            else if (AllBreadCrumModels.Count > 0)
            {
                breadCrumCollectionModels = GetRelatedNavigationModels(null, false, isNotSameLevel);
            }
            if (breadCrumCollectionModels.Count > 0)
            {
                foreach (var item in breadCrumCollectionModels)
                {
                    BreadCrumCollectionModels.Add(item);
                }
            }
        }

        /// <summary>
        /// Walks up from selectedModel through locationDetailsApiList, collecting each parent
        /// child-first. It then appends a synthetic root (Id 0, Name Title) and reverses, so the
        /// list reads root first. selectedModel itself heads the chain only when isNotSameLevel is
        /// set and both of its Ids are non-zero. With requiredBreadCrumTitle it instead returns
        /// selectedModel alone, with BreadCrumTitle such as "Sites &gt; Building A &gt; " for Title
        /// "Sites" and parent "Building A" at the same level.
        /// </summary>
        public List<BreadCrumModel> GetRelatedNavigationModels(BreadCrumModel selectedModel, bool requiredBreadCrumTitle, bool isNotSameLevel)
        {
            List<BreadCrumModel> BreadCrumTitles = new List<BreadCrumModel>();
            List<String> strTitleResource = new List<string>();
            if (selectedModel != null)
            {
                bool isLoop = true;
                var _selectedModel = selectedModel;
                if (isNotSameLevel && (_selectedModel.Id != 0 && _selectedModel.ParentId != 0))
                {
                    BreadCrumTitles.Add(_selectedModel);
                    if ((_selectedModel.Name != null && requiredBreadCrumTitle))
                    {
                        strTitleResource.Add(_selectedModel.Name);
                    }
                }
                while (isLoop)
                {
                    var items = locationDetailsApiList.FindAll((x) => x.Id == _selectedModel.ParentId);
                    if (items != null && items.Count > 0)
                    {
                        // Stops when the parent has the current node's Id or Name. This ends the
                        // walk at a self-parented record, and also ends it at a parent that merely
                        // shares the child's name.
                        if ((_selectedModel.Id == items[0].Id) || (_selectedModel.Name == items[0].Name))
                        {
                            isLoop = false;
                        }
                        else
                        {
                            // Only the first record with the parent Id is followed when several
                            // share it.
                            _selectedModel = ConvertObjectToBreadCrumModel(items)[0];
                            BreadCrumTitles.Add(_selectedModel);
                            if ((_selectedModel.Name != null && requiredBreadCrumTitle))
                            {
                                strTitleResource.Add(_selectedModel.Name);
                            }
                        }
                    }
                    else
                    {
                        isLoop = false;
                    }
                }
                var rootBreadCrumModel = new BreadCrumModel { Id = 0, Name = Title, ParentId = 0 };
                if (rootBreadCrumModel.Name != null && requiredBreadCrumTitle)
                {
                    strTitleResource.Add(rootBreadCrumModel.Name);
                }
                BreadCrumTitles.Add(rootBreadCrumModel);
                BreadCrumTitles.Reverse();
                if (requiredBreadCrumTitle)
                {
                    strTitleResource.Reverse();
                    string breadCrumTitle = "";
                    foreach (var s in strTitleResource)
                    {
                        breadCrumTitle += s;
                        // Every name, including the last, is followed by the separator.
                        breadCrumTitle += " > ";
                    }
                    selectedModel.BreadCrumTitle = breadCrumTitle;
                    List<BreadCrumModel> list = new List<BreadCrumModel>();
                    list.Add(selectedModel);
                    return list;
                }
            }
            else
            {
                var rootBreadCrumModel = new BreadCrumModel { Id = 0, Name = Title, ParentId = 0 };
                BreadCrumTitles.Add(rootBreadCrumModel);
            }
            return BreadCrumTitles;
        }

        /// <summary>
        /// Copies the record's fields one to one and keeps the record in OriginalObject, which
        /// ClearSelectedModels and the Convert methods below rely on.
        /// </summary>
        public List<BreadCrumModel> ConvertObjectToBreadCrumModel(List<LocationsDetailAPI> locationsData)
        {
            List<BreadCrumModel> breadCrumModels = new List<BreadCrumModel>();
            foreach (var data in locationsData)
            {
                var crumModel = new BreadCrumModel
                {
                    Id = data.Id,
                    Name = data.Name,
                    Type = data.Type,
                    IsSelectable = data.selectable,
                    ParentId = data.ParentId,
                    OriginalObject = data,
                    IsRightArrowEnabled = (data.SubLocations.Count > 0 | data.ChildrenExist) ? true : false
                };
                breadCrumModels.Add(crumModel);
            }
            return breadCrumModels;
        }
        /// <summary>
        /// Any exception raised while finding or copying the record is caught, and null is
        /// returned.
        /// </summary>
        public LocationFilterAPI GetLocationDetailById(int Id)
        {
            try
            {
                var locationsDetailApi = locationDetailsApiList.Find((item) => item.Id == Id);
                return new LocationFilterAPI { Id = locationsDetailApi.Id, Name = locationsDetailApi.Name, ParentId = locationsDetailApi.ParentId, Type = locationsDetailApi.Type };
            }
            catch
            { }
            return null;
        }
        /// <summary>
        /// Needs an exact match on Id, ParentId, Type and Name; the first match is returned marked
        /// as selected, or null when nothing matches.
        /// </summary>
        public BreadCrumModel ConvertLocationFilterAPI_To_BreadCrumModel(LocationFilterAPI locationDetails)
        {
            var loctionApiDetail = locationDetailsApiList.FindAll(x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type && x.Name == locationDetails.Name);
            if (loctionApiDetail.Count > 0)
            {
                var breadCrumModels = ConvertObjectToBreadCrumModel(loctionApiDetail);
                if (breadCrumModels.Count > 0)
                {
                    breadCrumModels[0].IsSelected = true;
                    return breadCrumModels[0];
                }
            }
            return null;
        }
        /// <summary>
        /// The reverse of the method above: the same exact four-field match, copied back into a new
        /// LocationFilterAPI, or null when nothing matches.
        /// </summary>
        public LocationFilterAPI ConvertBreadCrumModel_To_LocationFilterAPI(BreadCrumModel locationDetails)
        {
            var locationsDetailApi = locationDetailsApiList.FindAll(x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type && x.Name == locationDetails.Name);
            if (locationsDetailApi.Count > 0)
            {
                var item = locationsDetailApi[0];
                return new LocationFilterAPI { Id = item.Id, Name = item.Name, ParentId = item.ParentId, Type = item.Type };
            }
            return null;
        }
    }
}
