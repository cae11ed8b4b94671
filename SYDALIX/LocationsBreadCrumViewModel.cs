/*
 * Builds breadcrumb navigation over a stored list of locations and fills a breadcrumb view
 * controller's search, hierarchy and path lists on request. Both constructors load the location
 * list, internal or external by LocationType, so it is ready before any controller callback.
 * Hierarchy comes only from Id/ParentId links: a record counts as top-level when its Id equals its
 * ParentId or either is zero. Each fill method first removes the controller list's named entries,
 * then adds newly converted models. On Done, the controller's selected models go to Delegate
 * before the view is dismissed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix;
using AlteRix.Models;

namespace SYDALIX
{

	public class LocationsBreadCrumViewModel : BaseCrumViewModel, BreadCrumViewControllerDelegate
	{

		/// <summary>
		/// Receives the controller's selected models when Done is tapped; it is used without a null
		/// check, so it must be assigned first.
		/// </summary>
		public LocationsBreadCrumViewModelDelegate Delegate;
		public LocationType LocationType;
		/// <summary>
		/// Does not set displayName, which later names the root crumb with Id 0.
		/// </summary>
		public LocationsBreadCrumViewModel(bool IsEditable, LocationType locationType = LocationType.Internal)
		{
			this.isEditable = IsEditable;
			this.LocationType = locationType;
			loadLocationData();
		}

		public LocationsBreadCrumViewModel(String DisplayName, bool IsEditable, LocationType locationType = LocationType.Internal)
		{
			this.displayName = DisplayName;
			this.isEditable = IsEditable;
			this.LocationType = locationType;
			loadLocationData();
		}

		private void loadLocationData()
		{
			// If the stored object is missing, no location list is assigned here.
			var locationsObject = RealmManager.GetObject<LocationsInternalModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.LocationTag));
			if (locationsObject != null)
			{
				switch (LocationType)
				{
					case LocationType.Internal:
						locationDetailsApiList = (List<LocationsDetailAPI>)settings.GetOrderedLocationList(locationsObject.Locations.ToList()).ToList();
						break;
					case LocationType.External:
						locationDetailsApiList = (List<LocationsDetailAPI>)settings.GetOrderedLocationList(locationsObject.ExternalLocations.ToList()).ToList();
						break;
				}

			}
		}
		public void BreadCrumViewOnTapCancelButton(BreadCrumViewControllerDataSource breadCrumViewController)
		{
			breadCrumViewController.DismissingModalViewController(true);
		}
		public void BreadCrumViewOnTapDoneButton(BreadCrumViewControllerDataSource breadCrumViewController)
		{
			// The selection is read before dismissal so the delegate gets the state the user
			// confirmed.
			Delegate.LocationsBreadCrumViewModel(this, breadCrumViewController.GetSelectedBreadCrumModels());
			breadCrumViewController.DismissingModalViewController(true);
		}
		public void GetBreadCrumModels(BreadCrumViewControllerDataSource breadCrumViewController, string searchText)
		{
			// Only a query that is non-blank after trimming runs a search; otherwise the search
			// list is just cleared.
			string searchString = searchText.Trim();
			if (searchString != null && searchString != "" || searchString.Length > 0)
			{
				// RemoveAll only drops entries whose Name is non-null.
				breadCrumViewController.GetBreadCrumsearchTableViewModels().RemoveAll(item => item.Name != null);
				// Upper-casing both sides makes this a case-insensitive substring match, so "lab"
				// finds "Main Lab".
				FilteredDetailsApiList = locationDetailsApiList.FindAll(x => x.Name.ToUpper().Contains(searchString.ToUpper()));
				foreach (BreadCrumModel breadCrum in LocationConvertObjectToBreadCrumModel(FilteredDetailsApiList))
				{
					// Results copy their checked state from the controller's selected list,
					// matched on Name, ParentId and Id, so selections survive a new search.
					var matchObject = breadCrumViewController.GetSelectedBreadCrumModels().Find(x => x.Name == breadCrum.Name && x.ParentId == breadCrum.ParentId && x.Id == breadCrum.Id);
					if (matchObject != null)
					{
						breadCrum.IsSelected = matchObject.IsSelected;
					}
					else
					{
						breadCrum.IsSelected = false;
					}
					// With requiredBreadCrumTitle true, the result holds only this crumb with its
					// BreadCrumTitle path set, so index 0 is the entry to show.
					var navigationData = LocationGetRelatedNavigationModels(breadCrum, true, false);
					if (navigationData.Count > 0)
					{
						breadCrumViewController.GetBreadCrumsearchTableViewModels().Add(navigationData[0]);
					}
				}
			}
			else
			{
				breadCrumViewController.GetBreadCrumsearchTableViewModels().RemoveAll(item => item.Name != null);
			}
		}
		/// <summary>
		/// Returns the crumb itself when no record has its ParentId as Id. It returns null when the
		/// parent record equals the crumb (a root pointing to itself). Otherwise it returns the
		/// converted parent.
		/// </summary>
		public BreadCrumModel GetParentBreadCrumModel(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel breadCrum)
		{
			var item = locationDetailsApiList.FindAll(x => x.Id == breadCrum.ParentId);
			if (item.Count > 0)
			{
				LocationsDetailAPI itemModel = item[0];
				if (itemModel.Id == breadCrum.Id && itemModel.Name == breadCrum.Name && itemModel.ParentId == breadCrum.ParentId)
				{
					return null;
				}
				var convertedItem = LocationConvertObjectToBreadCrumModel(item);
				if (convertedItem.Count > 0)
				{
					return convertedItem[0];
				}
			}
			else
			{
				return breadCrum;
			}
			return null;
		}
		/// <summary>
		/// With isNotSameLevel true, shows the selected location's children; a selection whose Id
		/// or ParentId is zero shows the top-level records. With false, shows the selection's
		/// siblings. A null selection, a top-level selection or no siblings falls through to the
		/// top-level reset below.
		/// </summary>
		public void GetBreadCrumTableViewModels(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel)
		{
			bool isResetHierarchy = false;
			if (isNotSameLevel == true && selectedModel != null)
			{
				breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);
				if (selectedModel.Id != 0 && selectedModel.ParentId != 0)
				{
					HierarchyApiLocations = locationDetailsApiList.FindAll(x => x.ParentId == selectedModel.Id && x.Id != selectedModel.Id);
				}
				else
				{
					breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);
					HierarchyApiLocations = locationDetailsApiList.FindAll(item => (item.Id == item.ParentId || item.Id == 0 || item.ParentId == 0));
				}
				foreach (BreadCrumModel model in LocationConvertObjectToBreadCrumModel(HierarchyApiLocations))
				{
					breadCrumViewController.GetAllBreadCrumModels().Add(model);
				}
			}
			else if (isNotSameLevel == false && selectedModel != null)
			{
				breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);
				// Top-level selections have no sibling level, so the list resets to the roots.
				if (selectedModel.ParentId == selectedModel.Id || selectedModel.Id == 0 || selectedModel.ParentId == 0)
				{
					isResetHierarchy = true;
				}
				else
				{
					// Siblings share the selection's ParentId and include the selection itself;
					// the parent and Id 0 are excluded.
					HierarchyApiLocations = locationDetailsApiList.FindAll(x => x.ParentId == selectedModel.ParentId && x.Id != selectedModel.ParentId && x.Id != 0);
					var convertedItem = LocationConvertObjectToBreadCrumModel(HierarchyApiLocations);
					foreach (BreadCrumModel model in convertedItem)
					{
						breadCrumViewController.GetAllBreadCrumModels().Add(model);
					}
					if (convertedItem.Count <= 0)
					{
						isResetHierarchy = true;
					}
				}
			}
			if (selectedModel == null || isResetHierarchy)
			{
				breadCrumViewController.GetAllBreadCrumModels().RemoveAll(item => item.Name != null);
				HierarchyApiLocations = locationDetailsApiList.FindAll(item => (item.Id == item.ParentId || item.Id == 0 || item.ParentId == 0));
				var hierarchyModels = LocationConvertObjectToBreadCrumModel(HierarchyApiLocations);
				isResetHierarchy = false;
				foreach (BreadCrumModel model in hierarchyModels)
				{
					breadCrumViewController.GetAllBreadCrumModels().Add(model);
				}
			}
		}
		/// <summary>
		/// Fills the collection with the path from the root crumb down. A null selection gives only
		/// the root crumb when the hierarchy list is non-empty, and an empty collection when it is
		/// empty.
		/// </summary>
		public void GetBreadCrumCollectionViewModels(BreadCrumViewControllerDataSource breadCrumViewController, BreadCrumModel selectedModel, bool isNotSameLevel)
		{
			breadCrumViewController.GetBreadCrumCollectionModels().RemoveAll(item => item.Name != null);
			var relatedNavigationModel = new List<BreadCrumModel>();
			if (selectedModel != null)
			{
				relatedNavigationModel = LocationGetRelatedNavigationModels(selectedModel, false, isNotSameLevel);
			}
			else if (breadCrumViewController.GetAllBreadCrumModels().Count > 0)
			{
				relatedNavigationModel = LocationGetRelatedNavigationModels(null, false, isNotSameLevel);
			}
			if (relatedNavigationModel.Count > 0)
			{
				foreach (BreadCrumModel model in relatedNavigationModel)
				{
					breadCrumViewController.GetBreadCrumCollectionModels().Add(model);
				}
			}
		}
		/// <summary>
		/// Walks up parent links from selectedModel. Example with Room(5, parent 3), Floor(3,
		/// parent 1) and Building(1, parent 1), starting at Room with isNotSameLevel false: the
		/// walk adds Floor and Building, then stops at Building's self-parent. After the root crumb
		/// is added and the list is reversed, the result is root, Building, Floor.
		/// </summary>
		public List<BreadCrumModel> LocationGetRelatedNavigationModels(BreadCrumModel selectedModel, bool requiredBreadCrumTitle, bool isNotSameLevel)
		{
			var breadCrums = new List<BreadCrumModel>();
			var breadCrumTitles = new List<string>();
			if (selectedModel == null)
			{
				// A null selection yields just the root crumb named displayName.
				breadCrums.Add(new BreadCrumModel() { Id = 0, Name = displayName, ParentId = 0 });
				return breadCrums;
			}
			else
			{
				var finishLoop = true;
				var _selectedModel = selectedModel;
				// The selection itself only joins the path when drilling down and neither its Id
				// nor its ParentId is zero.
				if (isNotSameLevel == true && _selectedModel.Id != 0 && _selectedModel.ParentId != 0)
				{
					breadCrums.Add(_selectedModel);
					if (_selectedModel.Name != null && requiredBreadCrumTitle)
					{
						breadCrumTitles.Add(_selectedModel.Name);
					}
				}
				do
				{
					var item = locationDetailsApiList.FindAll(x => x.Id == _selectedModel.ParentId);
					if (item != null && item.Count > 0)
					{
						// The walk ends when the parent shares either the Id or the Name of the
						// current crumb, or when no parent exists.
						if (_selectedModel.Id != item[0].Id && _selectedModel.Name != item[0].Name)
						{
							_selectedModel = LocationConvertObjectToBreadCrumModel(item)[0];
							breadCrums.Add(_selectedModel);
							if (_selectedModel.Name != null && requiredBreadCrumTitle)
							{
								breadCrumTitles.Add(_selectedModel.Name);
							}
						}
						else
						{
							finishLoop = false;
						}
					}
					else
					{
						finishLoop = false;
					}
				} while (finishLoop);
				var breadCrum = new BreadCrumModel() { Id = 0, Name = displayName, ParentId = 0 };
				if (breadCrum.Name != null && requiredBreadCrumTitle)
				{
					breadCrumTitles.Add(breadCrum.Name);
				}
				breadCrums.Add(breadCrum);
				// Reversing puts the root first, since the walk collected from the bottom up.
				breadCrums.Reverse();
				if (requiredBreadCrumTitle)
				{
					// In the example above this gives "displayName > Building > Floor > ", each
					// title followed by the separator.
					breadCrumTitles.Reverse();
					string searchPath = "";
					foreach (string title in breadCrumTitles)
					{
						searchPath += title;
						searchPath += " > ";
					}
					// The caller's model object is changed in place and returned alone in a new
					// list.
					selectedModel.BreadCrumTitle = searchPath;
					var temp = new List<BreadCrumModel>();
					temp.Add(selectedModel);
					return temp;
				}
			}
			return breadCrums;
		}
		public List<BreadCrumModel> LocationConvertObjectToBreadCrumModel(List<LocationsDetailAPI> locationsData)
		{
			var convertedList = new List<BreadCrumModel>();
			foreach (LocationsDetailAPI locationData in locationsData)
			{
				var breadCrumModel = new BreadCrumModel()
				{
					Id = locationData.Id,
					Name = locationData.Name,
					Type = locationData.Type,
					ParentId = locationData.ParentId,
					OriginalObject = locationData,
					IsSelectable = locationData.selectable,
					IsRightArrowEnabled = locationData.SubLocations.Count > 0 ? true : false
				};
				convertedList.Add(breadCrumModel);
			}
			return convertedList;
		}
		/// <summary>
		/// List.Find returns null for an unknown Id. Reading its fields then throws, and the catch
		/// turns that into a null result.
		/// </summary>
		public LocationFilterAPI LocationGetLocationDetailById(int Id)
		{
			try
			{
				var validLocation = locationDetailsApiList.Find(item => item.Id == Id);
				return new LocationFilterAPI()
				{
					Id = validLocation.Id,
					Name = validLocation.Name,
					ParentId = validLocation.ParentId,
					Type = validLocation.Type
				};
			}
			catch
			{

			}
			return null;
		}
		public BreadCrumModel LocationConvertLocationFilterAPI_To_BreadCrumModel(LocationFilterAPI locationDetails)
		{
			// All four fields must match a stored record; the first match comes back marked as
			// selected, or null if none matches.
			var result = locationDetailsApiList.FindAll(x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type && x.Name == locationDetails.Name);
			if (result.Count > 0)
			{
				var convertedData = LocationConvertObjectToBreadCrumModel(result);
				if (convertedData.Count > 0)
				{
					convertedData[0].IsSelected = true;
					return convertedData[0];
				}
			}
			return null;
		}
		/// <summary>
		/// Builds a new filter object from the stored record that matches all four fields, not from
		/// the passed-in model, and returns null when none matches.
		/// </summary>
		public LocationFilterAPI LocationConvertBreadCrumModel_To_LocationFilterAPI(BreadCrumModel locationDetails)
		{
			var result = locationDetailsApiList.FindAll(x => x.Id == locationDetails.Id && x.ParentId == locationDetails.ParentId && x.Type == locationDetails.Type && x.Name == locationDetails.Name);
			if (result.Count > 0)
			{
				var tempModel = result[0];
				return new LocationFilterAPI()
				{
					Id = tempModel.Id,
					Name = tempModel.Name,
					ParentId = tempModel.ParentId,
					Type = tempModel.Type
				};
			}
			return null;
		}
	}
}
