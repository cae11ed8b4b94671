/*
 * Breadcrumb view model for choosing organisation-scope locations. Each constructor sets
 * editability and uses a tree response that is either passed in or loaded from the Realm store
 * under the GetTree database tag. It then fills the inherited location list and title for the
 * given node type. Tapping done passes the selected breadcrumbs to Delegate, and cancel does
 * nothing.
 */
using System;
using AlteRix;
using Newtonsoft.Json;
using static AlteRix.DisplayStrings;


namespace SYDALIX
{
    public class OrganisationScopeBreadCrumViewModel : BaseCrumViewModel
    {
        public OrganisationScopeBreadCrumDelegate Delegate;
        public Tuple<int, int> iPath;
        public GetTreeResponse response;

        /// <summary>
        /// This overload always loads the tree from the store and leaves displayName unset.
        /// </summary>
        public OrganisationScopeBreadCrumViewModel(string NodeType, bool isEditable)
        {
            this.isEditable = isEditable;
            response = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
            loadLocationData(NodeType);
        }

        /// <summary>
        /// A null or omitted _response falls back to the stored tree, and displayName is set before
        /// the location data loads.
        /// </summary>
        public OrganisationScopeBreadCrumViewModel(string displayN, string NodeType, bool IsEditable, GetTreeResponse _response =null)            
        {
            displayName = displayN;
            isEditable = IsEditable;
            response = _response;
            if (_response == null)
            {
                response = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
            }
                           loadLocationData(NodeType);
        }

        public OrganisationScopeBreadCrumViewModel(string NodeType, bool IsEditable, GetTreeResponse _response = null)
        {            
            isEditable = IsEditable;
            response = _response;
            if (_response == null)
            {
                response = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
            }
            loadLocationData(NodeType);
        }

        private void loadLocationData(string NodeType)
        {
            // With no tree available, locationDetailsApiList and Title keep their inherited
            // values.
            if (response != null)
            {
                locationDetailsApiList = response.ConvertTolocationsDetail(NodeType);
                Title = response.Title;
            }
        }


        public void BreadCrumViewOnTapCancelButton()
        {
           
        }
        public void BreadCrumViewOnTapDoneButton()
        {
            // Delegate must be assigned before done is tapped, or this line throws
            // NullReferenceException.
            Delegate.OrganisationScopeBreadCrumViewModel(this, SelectedBreadCrumModels);
        }
    }
}
