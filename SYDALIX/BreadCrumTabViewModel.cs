/*
 * Builds the breadcrumb view models and matching section headers for one filter field from a tree
 * response cached in Realm. The constructor builds at once from the tree stored under the base
 * tag. GetTreePOSTAPI posts to the tree endpoint in a background task, stores the result, and
 * rebuilds from the cache when no errors came back; RefreshControllers rebuilds without a network
 * call. ConstructDataSource clears and refills DataSource and CrumViewModels together, so each
 * section added goes with one breadcrumb view model, and every child gets this object as delegate
 * and the same SelectedBreadCrumModels list. The Done state is pushed to isDoneEnabledAction.
 */
using System;
using System.Collections.Generic;
using AlteRix;
using AlteRix.Models;
using AlteRix.Services;
using Plugin.Connectivity;

namespace SYDALIX
{
    /// <summary>
    /// Different View Models will be created per type of Breadcrum.
    /// Refer BaseCrumViewModel
    /// </summary>
    public class BreadCrumTabViewModel : LocationsBreadCrumViewModelDelegate, OrganisationScopeBreadCrumDelegate, CategoriesBreadCrumViewModelDelegate, CausesBreadCrumViewModelDelegate
    {
        /// <summary>
        /// Copied into each new child's willHideTab; set to true after a Categories or
        /// CauseCategory item and never reset here, so later children in the same group, and all
        /// children on any later rebuild, hide their tab.
        /// </summary>
        public bool isTabBarDisabled = false;
        /// <summary>
        /// Set to displayName by the Categories, CauseCategory and organisation-scope branches of
        /// ConstructDataSource; stays empty when only the null-response or location branches run.
        /// </summary>
        public string Title = "";
        public bool isEditable { get; set; }
        /// <summary>
        /// Holds one section per entry in CrumViewModels, in the same order, all titled with
        /// displayName.
        /// </summary>
        public List<FiltersSectionList> DataSource { get; set; } = new List<FiltersSectionList>();
        public List<BaseCrumViewModel> CrumViewModels = new List<BaseCrumViewModel>();

        public bool isDoneEnabled = false;
        public Action<bool> isDoneEnabledAction;

        /// <summary>
        /// The same list reference is assigned to every child view model, so selections are read
        /// from one shared list.
        /// </summary>
        public List<BreadCrumModel> SelectedBreadCrumModels;

        public bool IsMultiSelectionEnabled = false;

        public RecordFilterModel filterModel;

        /// <summary>
        /// Node type names; each drives one breadcrumb, and they are joined into the cache tag for
        /// the per-field tree.
        /// </summary>
        public List<string> _group;

        /// <summary>
        /// When non-empty and the device is online, GetTreeResponse reads the per-group tree
        /// instead of the base one; a null value also sends non-location items to the location
        /// breadcrumb.
        /// </summary>
        public string fieldName;

        /// <summary>
        /// Sent to the tree endpoint as versionItemId; zero makes the location breadcrumb
        /// force-enabled.
        /// </summary>
        public int versionItemID;

        private string displayName;

        // Global filter case
        public BreadCrumTabViewModel(string displayName, List<string> group, List<BreadCrumModel> selectedBreadCrumModels, bool IsEditable, bool isMultiSelectionEnabled = false, int versionitemId = 0, string fieldname = null, bool defaultTree = true)
        {
            this.displayName = displayName;
            this.IsMultiSelectionEnabled = isMultiSelectionEnabled;
            SelectedBreadCrumModels = selectedBreadCrumModels;
            isEditable = IsEditable;
            _group = group;
            versionItemID = versionitemId;
            fieldName = fieldname;

            // Uses the base-tag tree even when fieldName is set; if nothing is cached the response
            // is null and a single organisation-scope entry is built.
            ConstructDataSource(group, RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag)));
        }

        public void RefreshControllers()
        {
            // Rebuilds from whatever Realm holds now, using the same tag choice as a completed API
            // call.
            ConstructDataSource(_group, GetTreeResponse());
        }

        private GetTreeResponse GetTreeResponse()
        {
            // Picks the cache key that CallTreeAPI writes; for a group of ["A","B"] the tag is
            // built from GetTreeTag followed by "AB". Offline or with no field name the base tag
            // is used.
            if (!string.IsNullOrEmpty(fieldName) && CrossConnectivity.Current.IsConnected)
            {
                return RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag.ToString() + string.Join("", _group)));
            }
            else
            {
                return RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
            }
        }

        // This method will perform Tree API call
        // The completion handler will be informed when control is returned from API
        public void GetTreePOSTAPI(Action<IList<ErrorsModel>> completion)
        {
            // Rebuilds only when a response arrived with an empty Errors list, and reads the tree
            // back from Realm rather than using the response directly, so it depends on GetTreeAPI
            // having stored it first.
            Action<GetTreeResponse> call = (response) =>
            {
                if ((response != null && response.Errors.Count <= 0))
                {
                    ConstructDataSource(_group, GetTreeResponse());
                }
                if (completion != null)
                {
                    // Receives the error list, or null when the request threw and no response
                    // exists.
                    completion(response?.Errors);
                }
            };
            GetTreeAPI(_group, fieldName, call, versionItemID);
        }

        /// <summary>
        /// Being async void, callers cannot await it; the completion callback is the only signal
        /// that the request finished.
        /// </summary>
        async void GetTreeAPI(List<string> nodeTypes, string fieldName, Action<GetTreeResponse> completion, int versionItemId = 0)
        {
            GetTreeResponse getTreeResponse = null;
            // The blocking request runs inside a task started with Task.Factory.StartNew; the
            // Realm write and the callback run after the await.
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                getTreeResponse = CallTreeAPI(nodeTypes, fieldName, versionItemId);
            });
            if (getTreeResponse != null)
            {
                // A failed call is not stored, but null is still passed on to the completion.
                RealmManager.Add<GetTreeResponse>(getTreeResponse);
            }
            if (completion != null)
            {
                completion(getTreeResponse);
            }
        }

        /// <summary>
        /// Posts the node types, both showExternal and showInternal as true, the version item id
        /// and the field name as JSON, with the access token, licence id and a fixed Platform
        /// header, to the tree path formatted with the user name.
        /// </summary>
        private GetTreeResponse CallTreeAPI(List<string> nodeTypes, string fieldName, int versionItemId=0)
        {
            try
            {
                var getTreeData = new Dictionary<string, object>
                    {
                        {"nodeTypes", nodeTypes},
                        {"showExternal", true},
                        {"showInternal", true},
                        {"versionItemId", versionItemId },
                        {"fieldName", fieldName }
                    };

                var headers = new Dictionary<string, string>
                    {
                        {"Authorization", SharedAppManager.Instance.AccessToken},
                        {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                        {"Platform", "Web"},
                    };

                var getTreeResponse = RequestHelper.GetResponse<GetTreeResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetTree, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.POST,
                    ContentType = eContentType.Json,
                    PostData = getTreeData,
                }, false, null);

                // Tags the result with the same per-group key GetTreeResponse reads when a field
                // name is set, so Realm.Add stores it where the rebuild looks.
                getTreeResponse.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag.ToString() + string.Join("", nodeTypes));
                return getTreeResponse;
            }
            catch (Exception)
            {
                // Any exception, including one from setting Tag on a null result, becomes a null
                // return.
                return null;
            }
        }

        public void ConstructDataSource(List<string> group, GetTreeResponse response)
        {
            // Clear previous cells
            CrumViewModels.Clear();
            // Both lists are cleared first so a rebuild replaces entries instead of appending to
            // them.
            DataSource.Clear();
            // With no tree at all, one organisation-scope entry with an empty node type stands in
            // for the whole group; it gets a fresh cache read, which may also be null.
            if (response == null)
            {
                var section = new FiltersSectionList();
                section.SectionTitle = displayName;
                DataSource.Add(section);
                var orgScopeBreadCrum = new OrganisationScopeBreadCrumViewModel(displayName, "", isEditable, GetTreeResponse());
                orgScopeBreadCrum.iPath = null;

                orgScopeBreadCrum.Delegate = this;
                orgScopeBreadCrum.isSingleSelection = false;
                orgScopeBreadCrum.willHideTab = isTabBarDisabled;
                orgScopeBreadCrum.SelectedBreadCrumModels = SelectedBreadCrumModels;
                orgScopeBreadCrum.TabTitle = displayName;
                orgScopeBreadCrum.Title = displayName;
                CrumViewModels.Add(orgScopeBreadCrum);
            }
            else {
                // Adds one section and one breadcrumb per group item, in group order.
                foreach (var item in group)
                {
                    // Only the default branch uses this tree lookup.
                    var currentTree = response?.GetTreeByNodeType(item);

                    switch (item.GetNodeTypeEnum())
                    {
                        case NodeType.Categories:
                            var section = new FiltersSectionList();
                            section.SectionTitle = displayName;
                            DataSource.Add(section);
                            var categoriesBreadCrum = new CategoriesBreadCrumViewModel(isEditable, displayName);
                            categoriesBreadCrum.isSingleSelection = false;
                            categoriesBreadCrum.willHideTab = isTabBarDisabled;
                            categoriesBreadCrum.SelectedBreadCrumModels = SelectedBreadCrumModels;
                            categoriesBreadCrum.Title = displayName;
                            categoriesBreadCrum.TabTitle = displayName;
                            categoriesBreadCrum.indexPath = null;
                            categoriesBreadCrum.Delegate = this;
                            CrumViewModels.Add(categoriesBreadCrum);
                            // Set after the child is created, so this child keeps the previous
                            // value and only later ones hide their tab.
                            isTabBarDisabled = true;
                            Title = displayName;
                            break;
                        case NodeType.CauseCategory:
                            section = new FiltersSectionList();
                            section.SectionTitle = displayName;
                            DataSource.Add(section);
                            Title = displayName;
                            var causesBreadCrum = new CausesBreadCrumViewModel(isEditable,displayName);
                            causesBreadCrum.indexPath = null;
                            causesBreadCrum.Delegate = this;
                            causesBreadCrum.isSingleSelection = false;
                            causesBreadCrum.willHideTab = isTabBarDisabled;
                            causesBreadCrum.SelectedBreadCrumModels = SelectedBreadCrumModels;
                            causesBreadCrum.Title = displayName;
                            causesBreadCrum.TabTitle = displayName;
                            CrumViewModels.Add(causesBreadCrum);
                            isTabBarDisabled = true;
                            break;
                        default:
                            // && binds tighter than ||, so this reads (tree found and fieldName
                            // set) or item is "LocationType". A "LocationType" item always gets
                            // organisation scope; any other item with a tree but no fieldName gets
                            // the location breadcrumb.
                            if (currentTree != null && fieldName != null || item == "LocationType")
                            {
                                section = new FiltersSectionList();
                                section.SectionTitle = displayName;
                                DataSource.Add(section);
                                Title = displayName;
                                var orgScopeBreadCrum = new OrganisationScopeBreadCrumViewModel(displayName, item, isEditable, GetTreeResponse());
                                orgScopeBreadCrum.iPath = null;
                                orgScopeBreadCrum.Delegate = this;
                                // Single selection applies only to Control node types; other
                                // organisation-scope items allow several selections.
                                orgScopeBreadCrum.isSingleSelection = item.GetNodeTypeEnum() == NodeType.Control;
                                orgScopeBreadCrum.willHideTab = isTabBarDisabled;
                                orgScopeBreadCrum.SelectedBreadCrumModels = SelectedBreadCrumModels;
                                orgScopeBreadCrum.TabTitle = displayName;
                                orgScopeBreadCrum.Title = displayName;
                                CrumViewModels.Add(orgScopeBreadCrum);
                            }
                            else {
                                // Used when no tree exists for the item or no field name was
                                // given.
                                this.AddLocationBreadCrum();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an internal-location, single-selection breadcrumb; unlike the other branches it
        /// leaves Title unchanged.
        /// </summary>
        private void AddLocationBreadCrum()
        {
            FiltersSectionList section = new FiltersSectionList();
            section.SectionTitle = displayName;
            DataSource.Add(section);
            var locationType = LocationType.Internal;
            var locationsBreadCrum = new LocationsBreadCrumViewModel(displayName, isEditable, locationType);
            locationsBreadCrum.isSingleSelection = true;
            locationsBreadCrum.willHideTab = isTabBarDisabled;
            locationsBreadCrum.Title = displayName;
            locationsBreadCrum.indexPath = null;
            locationsBreadCrum.Delegate = this;
            locationsBreadCrum.SelectedBreadCrumModels = SelectedBreadCrumModels;
            locationsBreadCrum.TabTitle = displayName;
            // Force-enabled only when no version item id was given (zero).
            locationsBreadCrum.isForceEnabled = versionItemID == 0 ? true : false;
            CrumViewModels.Add(locationsBreadCrum);
        }

        // Helps to know if Done button needs to enable/disable
        public void IsNavigationDoneEnabled(bool isEnabled)
        {
            // Stores the flag and forwards it to the subscriber if one is assigned.
            isDoneEnabled = isEnabled;
            isDoneEnabledAction?.Invoke(isEnabled);
        }

        #region LocationsBreadCrumViewModelDelegate

        public void LocationsBreadCrumViewModel(LocationsBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations)
        {
            var noOfSelectedLocations = selectedLocations.Count;
        }
        #endregion

        #region OrganisationScopeBreadCrumDelegate
        public void OrganisationScopeBreadCrumViewModel(OrganisationScopeBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations)
        {
        }
        #endregion

        #region CategoriesBreadCrumViewModelDelegate
        // Delegate implementation for CategoriesBreadCrumViewModel
        public void CategoriesBreadCrumViewModel(CategoriesBreadCrumViewModel locationsBreadCrumViewModel, List<BreadCrumModel> selectedLocations)
        {
        }
        #endregion

        #region CausesBreadCrumViewModelDelegate
        public void CausesBreadCrumViewModel(CausesBreadCrumViewModel causesBreadCrumViewModel, List<BreadCrumModel> selectedCauses)
        {
        }
        #endregion
    }
}
