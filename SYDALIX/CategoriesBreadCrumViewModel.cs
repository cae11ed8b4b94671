/*
 * Builds breadcrumb navigation over a flat list of category records that is read from the local
 * Realm store at construction and kept in locationDetailsApiList. The tree exists only through Id
 * and ParentId: a record is top level when its Id equals its ParentId or either is 0, and its
 * children are the records whose ParentId equals its Id. The controller passed into each method
 * owns the lists being shown (search results, the current level, the trail and the selection), and
 * these methods clear and refill those lists in place. Done passes the selection to Delegate and
 * then dismisses, while Cancel only dismisses.
 */
using System;
using System.Collections.Generic;
using AlteRix;
using AlteRix.Models;

namespace SYDALIX
{
	public class CategoriesBreadCrumViewModel : BaseCrumViewModel,BreadCrumViewControllerDelegate
	{
		/// <summary>
		/// Receives the selected models when Done is tapped, so it must be assigned before then
		/// because it is called without a null check.
		/// </summary>
		public CategoriesBreadCrumViewModelDelegate Delegate;

		/// <summary>
		/// Data is loaded in the constructor, so the list reflects the store at creation time. This
		/// overload does not assign displayName, so header nodes take whatever Name the base class
		/// holds.
		/// </summary>
		public CategoriesBreadCrumViewModel(bool isEditable)
		{
			this.isEditable = isEditable;
			loadCatagoryData();
		}

		public CategoriesBreadCrumViewModel(bool IsEditable, String displayName)
		{
			this.displayName = displayName;
			isEditable = IsEditable;
			loadCatagoryData();
		}

		/// <summary>
		/// Reads the stored category response under the tag supplied by SharedAppManager and
		/// flattens it into records. When nothing is stored, the list keeps whatever value the base
		/// class gave it.
		/// </summary>
		private void loadCatagoryData()
        {
            var response = RealmManager.GetObject<CategoryResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.CategoriesTag));

			if (response != null)
			{
				locationDetailsApiList = response.ConvertTolocationsDetail();
			}
        }

        /// <summary>
        /// Fills the controller's search table with records whose Name contains the trimmed text,
        /// compared in upper case, so "fru" matches "Fruit". A null or blank query only clears the
        /// table.
        /// </summary>
        public void GetBreadCrumModels(BreadCrumViewControllerDataSource breadCrumViewController, String searchText)
        {
            var searchString = searchText?.Trim();

            if (searchString != null && (searchString != "" || searchString.Length > 0))
            {
                // RemoveAll with Name != null clears every entry except ones whose Name is null,
                // and the same idiom clears the other controller lists below.
                breadCrumViewController.GetBreadCrumsearchTableViewModels().RemoveAll((item) => item.Name != null);

                FilteredDetailsApiList = locationDetailsApiList.FindAll(
                    x => x.Name.ToUpper().Contains(searchString.ToUpper())
                  );

				using (List<BreadCrumModel>.Enumerator enumerator = CategoriesConvertObjectToBreadCrumModel(FilteredDetailsApiList).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						BreadCrumModel breadCrum = enumerator.Current;
                        // Results are freshly built on each search, so a result copies the
                        // selection state of the selected entry with the same Name, ParentId and
                        // Id, and otherwise shows as unselected.
                        var selectedBreadCrum = breadCrumViewController.GetSelectedBreadCrumModels().Find(
                          x => x.Name == breadCrum.Name && x.ParentId == breadCrum.ParentId && x.Id == breadCrum.Id);
						if (selectedBreadCrum != null)
						{
							breadCrum.IsSelected = selectedBreadCrum.IsSelected;
						}
						else
						{
							breadCrum.IsSelected = false;
						}

						// Because requiredBreadCrumTitle is true, this returns only this model,
						// with BreadCrumTitle set to its ancestor path: for example "All > Fruit >
						// " for Apples under Fruit when displayName is "All".
						var breadCrumList = CategoriesGetRelatedNavigationModels(breadCrum, true, false);
						if (breadCrumList.Count > 0)
						{
							breadCrumViewController.GetBreadCrumsearchTableViewModels().Add(breadCrumList[0]);
						}
					}
				}

			}
			else
            {
                breadCrumViewController.GetBreadCrumsearchTableViewModels().RemoveAll((item) => item.Name != null);
            }
        }

        /// <summary>
        /// Returns the model for the first record whose Id equals the crumb's ParentId. It returns
        /// null when no such record exists, or when that record is the crumb itself, as with a
        /// top-level record whose ParentId equals its own Id.
        /// </summary>
        public BreadCrumModel GetParentBreadCrumModel(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel breadCrum)
        {
            List<LocationsDetailAPI> locationsDetailAPI_list = locationDetailsApiList.FindAll(
                    x => x.Id == breadCrum.ParentId
              );
            if(locationsDetailAPI_list.Count > 0)
            {
                var location = locationsDetailAPI_list[0];

                if (location.Id == breadCrum.Id && location.Name == breadCrum.Name && location.ParentId == breadCrum.ParentId)
                {
                    return null;
                }

                var list = CategoriesConvertObjectToBreadCrumModel(locationsDetailAPI_list);

                if(list.Count > 0)
                {
                    return list[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Refills the controller's current-level list. With isNotSameLevel the user is drilling
        /// into selectedModel, so its children are listed; otherwise its siblings are listed. With
        /// no selection, a top-level selection in the same-level case, or a selection with no
        /// siblings, the top-level records are listed instead.
        /// </summary>
        public void GetBreadCrumTableViewModels(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel)
        {
            var isSelectedModelAllBreadCrumLastNode = false;

            if (isNotSameLevel && selectedModel != null)
            {
                breadCrumViewController.GetAllBreadCrumModels().RemoveAll((item) => item.Name != null);

                // Drilling into a model whose Id or ParentId is 0 lists the top level rather than
                // its children. A model with no children leaves the list empty, since this path
                // has no fallback.
                if (selectedModel.Id != 0 && selectedModel.ParentId != 0)
                {
                    HierarchyApiLocations = locationDetailsApiList.FindAll(
                       x => x.ParentId == selectedModel.Id && x.Id != selectedModel.Id
                     );
                }
                else
                {
                    breadCrumViewController.GetAllBreadCrumModels().RemoveAll((item) => item.Name != null);
                    HierarchyApiLocations = locationDetailsApiList.FindAll(
                       item => item.Id == item.ParentId || item.Id == 0 || item.ParentId == 0
                     );

                }

                // Converts whichever set was chosen above. HierarchyApiLocations is shared state
                // and is overwritten on each call.
                foreach (BreadCrumModel breadCrum in CategoriesConvertObjectToBreadCrumModel(HierarchyApiLocations))
                {
                   breadCrumViewController.GetAllBreadCrumModels().Add(breadCrum);
                }
            }
            else if (!isNotSameLevel && selectedModel != null)
            {
                breadCrumViewController.GetAllBreadCrumModels().RemoveAll((item) => item.Name != null);

                // A top-level selection has no parent to list siblings under, so it goes to the
                // top-level fallback below.
                if (selectedModel.ParentId == selectedModel.Id || selectedModel.Id == 0 || selectedModel.ParentId == 0)
                {
                    isSelectedModelAllBreadCrumLastNode = true;
                }
                else
                {
                    // Siblings share the selection's ParentId. The parent itself and any Id 0
                    // record are excluded, so a self-parented root does not appear among its own
                    // children.
                    HierarchyApiLocations = locationDetailsApiList.FindAll(
                        x => x.ParentId == selectedModel.ParentId && x.Id != selectedModel.ParentId && x.Id != 0
                      );


                    var list = CategoriesConvertObjectToBreadCrumModel(HierarchyApiLocations);

                    foreach (BreadCrumModel breadCrum in list)
                    {
                        breadCrumViewController.GetAllBreadCrumModels().Add(breadCrum);
                    }

                    // With no siblings, the fallback below lists the top level instead of leaving
                    // the table blank.
                    if (list.Count <= 0)
                    {
                        isSelectedModelAllBreadCrumLastNode = true;
                    }
                }
            }

            // Top-level records are those whose Id equals their ParentId, or whose Id or ParentId
            // is 0.
            if (selectedModel == null || isSelectedModelAllBreadCrumLastNode)
            {
                breadCrumViewController.GetAllBreadCrumModels().RemoveAll((item) => item.Name != null);

                HierarchyApiLocations = locationDetailsApiList.FindAll(
                    item => item.Id == item.ParentId || item.Id == 0 || item.ParentId == 0
                  );

                List<BreadCrumModel> list = CategoriesConvertObjectToBreadCrumModel(HierarchyApiLocations);
                isSelectedModelAllBreadCrumLastNode = false;

                foreach (BreadCrumModel breadCrum in list)
                {
                    breadCrumViewController.GetAllBreadCrumModels().Add(breadCrum);
                }
            }
        }

        /// <summary>
        /// Rebuilds the trail. With a selection, the trail is the root-first path from
        /// CategoriesGetRelatedNavigationModels. Without one, it is just the header node, and only
        /// when the current level has entries; otherwise the trail stays empty.
        /// </summary>
        public void GetBreadCrumCollectionViewModels(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel)
        {
            breadCrumViewController.GetBreadCrumCollectionModels().RemoveAll((item) => item.Name != null);

            var breadCrumList = new List<BreadCrumModel>();

            if(selectedModel!=null)
            {
                breadCrumList = CategoriesGetRelatedNavigationModels(selectedModel, false, isNotSameLevel);
            }
            else if (breadCrumViewController.GetAllBreadCrumModels().Count > 0)
            {
                breadCrumList = CategoriesGetRelatedNavigationModels(null, false, isNotSameLevel);
            }

            if (breadCrumList.Count > 0)
            {
                foreach (BreadCrumModel breadCrum in breadCrumList)
                {
                    breadCrumViewController.GetBreadCrumCollectionModels().Add(breadCrum);
                }
            }
        }

        /// <summary>
        /// Walks up from selectedModel through ParentId links and returns the path root first,
        /// headed by a synthetic node named displayName with Id and ParentId 0. Example: Apples (Id
        /// 5, ParentId 3) under Fruit (Id 3, ParentId 0), with no record of Id 0, yields [header,
        /// Fruit], plus Apples at the end when isNotSameLevel is true. With requiredBreadCrumTitle,
        /// the path is turned into a title on selectedModel instead, and that mutated model is
        /// returned alone.
        /// </summary>
        public List<BreadCrumModel> CategoriesGetRelatedNavigationModels(BreadCrumModel selectedModel, bool requiredBreadCrumTitle, bool isNotSameLevel)
        {
            var list = new List<BreadCrumModel>();
            var breadCrumTitleList = new List<String>();

            if (selectedModel == null)
            {
                var defaultNode = new BreadCrumModel { Id = 0, Name = displayName, ParentId = 0 };
                list.Add(defaultNode);

                return list;
            }

            bool loop = true;
            var _selectedModel = selectedModel;

            // The selection joins its own trail only when drilling into a non-top-level model.
            // When browsing at the same level, the trail stops at its parent, since the table then
            // lists the selection's siblings.
            if (isNotSameLevel && _selectedModel.Id != 0 && _selectedModel.ParentId != 0)
            {
                list.Add(_selectedModel);
                if (_selectedModel.Name != null && requiredBreadCrumTitle)
                {
                    breadCrumTitleList.Add(_selectedModel.Name);
                }
            }

            while (loop)
            {
                // Each pass looks up the parent of the current node. The walk stops when no record
                // has that Id, or when the parent shares the current node's Id or Name, which is
                // how it ends at a self-parented root.
                var locationDetailsOfSelectedModel = locationDetailsApiList.FindAll(x => x.Id == _selectedModel.ParentId);

                if (locationDetailsOfSelectedModel != null && locationDetailsOfSelectedModel.Count > 0)
                {
                    if (_selectedModel.Id != locationDetailsOfSelectedModel[0].Id && _selectedModel.Name != locationDetailsOfSelectedModel[0].Name)
                    {
                        // If several records share the parent Id, the first one is taken.
                        _selectedModel = CategoriesConvertObjectToBreadCrumModel(locationDetailsOfSelectedModel)[0];
                        list.Add(_selectedModel);
                        if (_selectedModel.Name != null && requiredBreadCrumTitle)
                        {
                            breadCrumTitleList.Add(_selectedModel.Name);
                        }
                    }
                    else
                    {
                        loop = false;
                    }
                }
                else
                {
                    loop = false;
                }
            }

            // The header is appended last and the list is then reversed, so it ends up first. If
            // displayName is null, the header still appears in the path but is left out of the
            // title.
            var headerNode = new BreadCrumModel { Id = 0, Name = displayName, ParentId = 0 };
            if (headerNode.Name != null && requiredBreadCrumTitle)
            {
                breadCrumTitleList.Add(headerNode.Name);
            }
            list.Add(headerNode);

            list.Reverse();

            if (requiredBreadCrumTitle)
            {
                breadCrumTitleList.Reverse();
                // Every name is followed by " > ", so the title ends with a separator, as in "All
                // > Fruit > ".
                string breadCrumTitle = "";

                foreach (String name in breadCrumTitleList)
                {
                    breadCrumTitle = breadCrumTitle + name;
                    breadCrumTitle = breadCrumTitle + " > ";
                }

                selectedModel.BreadCrumTitle = breadCrumTitle;

                var breadCrums = new List<BreadCrumModel>();
                breadCrums.Add(selectedModel);
                return breadCrums;
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// Maps records one to one and keeps each source record in OriginalObject. The right arrow
        /// is enabled only when the record has sub-locations, and an empty input gives an empty
        /// list.
        /// </summary>
        public List<BreadCrumModel> CategoriesConvertObjectToBreadCrumModel(List<LocationsDetailAPI> locationsData)
        {
            var list = new List<BreadCrumModel>();
            foreach (LocationsDetailAPI locationDetail in locationsData)
            {
                var details = new BreadCrumModel();
                details.Id = locationDetail.Id;
                details.Name = locationDetail.Name;
                details.Type = locationDetail.Type;
                details.ParentId = locationDetail.ParentId;
                details.OriginalObject = locationDetail;
				details.IsSelectable = locationDetail.selectable;

				details.IsRightArrowEnabled = locationDetail.SubLocations.Count > 0;

				list.Add(details);
            }
            return list;
        }

        /// <summary>
        /// Returns a filter holding the Id, Name, ParentId and Type of the first record with that
        /// Id. When none matches, Find yields null, the field access throws, and the empty catch
        /// turns that into a null result.
        /// </summary>
        public LocationFilterAPI CategoriesGetLocationDetailById(int Id)
        {
			try
			{
				var location = locationDetailsApiList.Find(
		item => item.Id == Id
		);

				var locationFilter = new LocationFilterAPI();
				locationFilter.Id = location.Id;
				locationFilter.Name = location.Name;
				locationFilter.ParentId = location.ParentId;
				locationFilter.Type = location.Type;

				return locationFilter;
			}
			catch { }

			return null;
        }

        /// <summary>
        /// Finds the record that matches Id, ParentId, Type and Name all together and returns its
        /// model already marked as selected, or null when nothing matches.
        /// </summary>
        public BreadCrumModel CategoriesConvertLocationFilterAPI_To_BreadCrumModel(LocationFilterAPI locationDetails)
        {
            var LocationsDetailAPI = locationDetailsApiList.FindAll(
                x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type
                && x.Name == locationDetails.Name
                );

            if (LocationsDetailAPI.Count > 0)
            {
                var list = CategoriesConvertObjectToBreadCrumModel(LocationsDetailAPI);
                if(list.Count > 0)
                {
                    list[0].IsSelected = true;
                    return list[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Reverses the conversion above: a model that matches a record on all four fields becomes
        /// a filter copied from that record. The local variable shadows the field, which is why the
        /// lookup uses this.
        /// </summary>
        public LocationFilterAPI CategoriesConvertBreadCrumModel_To_LocationFilterAPI(BreadCrumModel locationDetails)
        {
            var locationDetailsApiList = this.locationDetailsApiList.FindAll(
                x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type
                && x.Name == locationDetails.Name
              );

            if (locationDetailsApiList.Count > 0)
            {
                var location = locationDetailsApiList[0];

                var locationFilter = new LocationFilterAPI();
                locationFilter.Id = location.Id;
                locationFilter.Name = location.Name;
                locationFilter.ParentId = location.ParentId;
                locationFilter.Type = location.Type;

                return locationFilter;
            }

            return null;
        }

		/// <summary>
		/// Closes the modal without calling Delegate.
		/// </summary>
		public void BreadCrumViewOnTapCancelButton(BreadCrumViewControllerDataSource breadCrumViewController)
		{
			breadCrumViewController.DismissingModalViewController(true);
		}

		/// <summary>
		/// Delegate is given the controller's selected models before the modal is dismissed.
		/// </summary>
		public void BreadCrumViewOnTapDoneButton(BreadCrumViewControllerDataSource breadCrumViewController)
		{
			Delegate.CategoriesBreadCrumViewModel(this, breadCrumViewController.GetSelectedBreadCrumModels());
			breadCrumViewController.DismissingModalViewController(true);
		}
	}
}
