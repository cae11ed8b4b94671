/*
 * Builds the filter screen model for a record list. For each requested alias it takes the field
 * definition from the FilterListResponse stored under Tag and the user's SavedFilter stored under
 * the same Tag. The result is one RecordFilterModel in DataSource and one section title in
 * SectionDataSource per field. An optional "Cards" quick filter, built from header cards stored
 * under a separate tag, is appended after the fields. SaveOptionsToSavedFilter writes the current
 * selections back to the SavedFilter, and GetOrganisationstructureValues turns saved location ids
 * into breadcrumb models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix;
using static AlteRix.DisplayStrings;

namespace SYDALIX
{
    /// <summary>
    /// One filter row. value and value2 come from the first saved applied filter, arrValues holds
    /// the saved or selected option keys, and SelectedOptions is the checked subset of Options.
    /// </summary>
    public class RecordFilterModel
    {
        public List<FlatListoptions> Options { get; } = new List<FlatListoptions>();
        public List<string> arrValues { get; } = new List<string>();
        public List<FlatListoptions> SelectedOptions { get; } = new List<FlatListoptions>();

        public string alias;
        public string DisplayName;
        public string Type;
        public string value;
        public string value2;
    }

    /// <summary>
    /// Key is the value that gets saved, and Value is the display text. IsSelectable is copied from
    /// the source option's selected flag.
    /// </summary>
    public class FlatListoptions
    {
        public string Key;
        public string Value;
        public bool IsSelectable;
        public bool IsChecked;
        public FilterOperationType OperationType;
    }

    public class RecordFilterTabViewModel
    {
        public string Tag;
        public delegate void OnApplyFilter();
        public OnApplyFilter ApplyFilterDelegate { get; set; }

        public bool IsClearAllEnabled = true;
        public string Title { get; set; } = "";
        public BaseCrumViewModel breadCrumTabViewModel { get; set; }
        /// <summary>
        /// SectionDataSource and DataSource are index-aligned: every row added to one has its
        /// section added to the other at the same position.
        /// </summary>
        public List<FiltersSectionList> SectionDataSource { get; set; } = new List<FiltersSectionList>();
        public List<RecordFilterModel> DataSource { get; set; }        = new List<RecordFilterModel>();

        public RecordFilterModel locationFilterModel;

        /// <summary>
        /// True when any row has a non-empty value or at least one checked option. This reads
        /// IsChecked on Options, not SelectedOptions.
        /// </summary>
        public bool IsClearAllButtonEnabled
        {
            get
            {
                return DataSource.FindAll((x =>
                        !string.IsNullOrEmpty(x.value) ||
                        x.Options.FindAll((y => y.IsChecked)).Count > 0)
                ).Count > 0;
            }
        }
        private string CardsTag;

        /// <summary>
        /// Order matters here. createDataSource clears both lists, and CreateCardsForFilter then
        /// appends, so the Cards row always comes last.
        /// </summary>
        public RecordFilterTabViewModel(string RecordTag, List<string> filterTabs, string cardsTag)
        {
            Tag = RecordTag;
            CardsTag = cardsTag;
            createDataSource(filterTabs);
            CreateCardsForFilter();
        }

        public void createDataSource(List<string> filterTabs)
        {
            // If no FilterListResponse is stored under Tag, both lists stay empty and only the
            // Cards row can be added.
            var appliedTabs = RealmManager.GetObject<FilterListResponse>(Tag);
            var SavedFilter = RealmManager.GetObject<SavedFilter>(Tag);

            SectionDataSource.Clear();
            DataSource.Clear();

            if (appliedTabs != null)
            {
                // Rows follow the order of filterTabs, not the stored fields. An alias with no
                // matching field, or with a null filter, is skipped. A repeated alias produces a
                // repeated row.
                foreach (var alias in filterTabs)
                {
                    var tab = appliedTabs.fields.ToList().Find(x => x.alias == alias);
                    if (tab != null && tab.filter != null)
                    {
                        
                        var FilterModel = new RecordFilterModel();
                        FilterModel.alias = tab.alias;
                        FilterModel.Type = tab.filter.type;
                        FilterModel.DisplayName = tab.displayName;


                        var appliedFilter = SavedFilter?.Filter?.ToList().Find(x => x.alias == alias);

                        // Only the first applied filter entry is read, and its value, value2 and
                        // arrValue seed the row.
                        if (appliedFilter != null && appliedFilter.filter != null && appliedFilter.filter.appliedFilter.Count > 0)
                        {
                            FilterModel.value = appliedFilter.filter.appliedFilter[0].value;
                            FilterModel.value2 = appliedFilter.filter.appliedFilter[0].value2;


                            if (appliedFilter.filter.appliedFilter[0].arrValue != null)
                            {
                                FilterModel.arrValues.AddRange(appliedFilter.filter.appliedFilter[0].arrValue.ToList());
                            }
                        }

                        if (FilterModel.Options != null)
                        {
                            FilterModel.Options.Clear();
                        }

                        if (FilterModel.SelectedOptions != null)
                        {
                            FilterModel.SelectedOptions.Clear();
                        }

                        // flatListOptions is read without a null check, so the stored field must
                        // supply a list.
                        if (tab.filter.flatListOptions.Count > 0)
                        {
                            foreach (var opt in tab.filter.flatListOptions)
                            {
                                var options = new FlatListoptions
                                {
                                    IsSelectable = opt.selected,
                                    Key = opt.key,
                                    Value = opt.value,
                                    OperationType = GetOperationType(FilterModel.Type),

                                    IsChecked = !string.IsNullOrEmpty(FilterModel.arrValues.Find((x => x == opt.key))) ? true : false
                                };

                                 if (options.IsChecked)
                                {
                                    FilterModel.SelectedOptions.Add(options);
                                }

                                FilterModel.Options.Add(options);
                            }
                        }

                        var section = new FiltersSectionList();
                        section.SectionTitle = tab.displayName;
                        SectionDataSource.Add(section);

                        DataSource.Add(FilterModel);
                    }
                }
            }
        }

        public void CreateCardsForFilter()
        {
            // Without a cards tag, or without stored header cards, no Cards row is added.
            if (!string.IsNullOrEmpty(CardsTag))
            {
                var Cards = RealmManager.GetObject<HeaderCardResponse>(CardsTag);

                if (Cards != null && Cards.headerCards.Count() > 0)
                {
                    var SavedFilter = RealmManager.GetObject<SavedFilter>(Tag);

                    var FilterModel = new RecordFilterModel();
                    FilterModel.alias = "Cards";
                    FilterModel.DisplayName = StringExtensionClass.Localised(Common.FilterQuick);
                    FilterModel.Type = "Cards";

                    if (SavedFilter != null)
                        FilterModel.value = SavedFilter.Card;

                    if (FilterModel.Options != null)
                    {
                        FilterModel.Options.Clear();
                    }
                    
                    foreach (var card in Cards.headerCards)
                    {
                        var options = new FlatListoptions
                        {
                            IsSelectable = false,
                            Key = card.cardName,
                            Value = card.displayName.Localised(),
                            OperationType = GetOperationType(FilterModel.Type),
                            IsChecked = SavedFilter != null && SavedFilter.Card == card.cardName ? true : false
                        };

                        if (options.IsChecked)
                        {
                            // Writes the matching card name back inside a Realm write.
                            RealmManager.Update(() => { SavedFilter.Card = card.cardName; });
                        }

                        FilterModel.Options.Add(options);
                    }
                    
                    var section = new FiltersSectionList();
                    section.SectionTitle = StringExtensionClass.Localised(Common.FilterQuick);
                    SectionDataSource.Add(section);

                    DataSource.Add(FilterModel);
                }
            }
        }

        public List<BreadCrumModel> GetOrganisationstructureValues(string nodeType, string alias)
        {
            var values = new List<BreadCrumModel>();

            var SavedFilter = RealmManager.GetObject<SavedFilter>(Tag);
            // This lookup model loads its tree from the store, because no response is passed in.
            var ViewModel = new OrganisationScopeBreadCrumViewModel(Audit.Location.Localised(), "LocationType", true);

            var FilterType = SavedFilter?.Filter?.ToList().Find(x => x.alias == alias);

            if (FilterType != null)
            {
                if (FilterType?.filter?.appliedFilter?.Count > 0 && FilterType.filter.appliedFilter[0].arrValue != null)
                {
                    foreach (var id in FilterType?.filter?.appliedFilter?[0].arrValue)
                    {
                        // Saved ids must be integer strings, since int.Parse throws otherwise. Ids
                        // with no matching location, or no convertible model, are skipped.
                        var location = ViewModel.GetLocationDetailById(int.Parse(id));
                        if (location != null)
                        {
                            var model = ViewModel.ConvertLocationFilterAPI_To_BreadCrumModel(location);
                            if (model != null)
                                values.Add(model);
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Only "flatList" maps to List. Every other type, including "Cards" and
        /// "hierarchicalList", maps to String.
        /// </summary>
        public FilterOperationType GetOperationType(string type)
        {
            if (type == FilterTypes.FilterTypeFlatList)
            {
                return FilterOperationType.List;
            }
            else
            {
                return FilterOperationType.String;
            }
        }

        /// <summary>
        /// Does nothing when no SavedFilter is stored. Otherwise it clears all saved filters first
        /// and re-saves only rows that still have a selection or a value, so an emptied row is
        /// dropped.
        /// </summary>
        public void SaveOptionsToSavedFilter()
        {
            var SavedFilter = RealmManager.GetObject<SavedFilter>(Tag);

            if (SavedFilter != null)
            {
                SavedFilter.ClearFilters();

                foreach (var filter in this.DataSource)
                {
                    if (filter.Type == FilterTypes.FilterTypeFlatList || filter.Type == "hierarchicalList")
                    {
                        if (filter.SelectedOptions.Count > 0)
                        {
                            filter.arrValues.Clear();
                            // Rebuilds arrValues from the distinct selected keys. For example,
                            // selected keys 3, 3 and 7 save as ["3","7"]. A list row with no
                            // selection is not saved.
                            filter.arrValues.AddRange(filter.SelectedOptions.Select(x => x.Key).Distinct().ToList());
                            SavedFilter.SaveAppliedFilter(filter.alias, null, null, filter.arrValues);
                        }
                    }
                    else if (filter.Type == "Cards")
                    {
                        // The card is always written inside a Realm write. An empty value is
                        // stored as "", which clears the quick filter.
                        if (!string.IsNullOrEmpty(filter.value))
                            RealmManager.Update(() => { SavedFilter.Card = filter.value; });
                        else
                            RealmManager.Update(() => { SavedFilter.Card = ""; });
                    }
                    else if (filter.Type == FilterTypes.FilterTypeString)
                    {
                        // String rows are saved only when value is non-empty, with value2 left
                        // null.
                        if (!string.IsNullOrEmpty(filter.value))
                            SavedFilter.SaveAppliedFilter(filter.alias, filter.value, null, filter.arrValues);
                    }
                }
            }
        }
    }
}
