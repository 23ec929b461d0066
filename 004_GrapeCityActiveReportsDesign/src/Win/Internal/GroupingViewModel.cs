/*
 * A shared base for the wizard's grouping items, plus the list that holds them. GroupingViewModel
 * stores a group's name, source field, sort option, and page-break and expand/collapse flags. It
 * works out the field's data type by looking the name up among the selected fields.
 * GroupingCollection<T0> builds new items through a supplied factory and names each after the
 * first selected field, adding a numeric suffix when that name is taken.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class GroupingViewModel: ActiveModel, IGroupingItem
    {
        private string _groupName;
        private string _sourceFieldName;
        private SortingOption _sortingValue;
        private IEnumerable<ISchemaField> _selectedFields;
		private bool _startGroupOnNewPage;
        private bool _expandCollapseGroup;

        /// <summary>
        /// Every instance exposes the same SortingOptions.Values array.
        /// </summary>
        public SortingOption[] SortingValues { get; } = SortingOptions.Values;

        public GroupingViewModel(IEnumerable<ISchemaField> selectedFields)
        {
            _selectedFields = selectedFields;
            StartEachGroupOnNewPage = true;
            // Both flags start true. Derived constructors in this code may reset them afterwards.
            IsExpandCollapse = true;
        }

        public string GroupName
        {
            get => _groupName;
            set => SetProperty(() => GroupName, ref _groupName, value);
        }

        public IEnumerable<ISchemaField> SelectedFields => _selectedFields;

        public virtual string SourceFieldName
        {
            get => _sourceFieldName;
            // Unlike the other properties, this setter is a plain assignment with no SetProperty
            // call.
            set => _sourceFieldName = value;
        }

        public bool IsExpandCollapse
        {
            get => _expandCollapseGroup;
            set => SetProperty(() => IsExpandCollapse, ref _expandCollapseGroup, value);
        }

        public bool StartEachGroupOnNewPage
        {
            get => _startGroupOnNewPage;
            set => SetProperty(() => StartEachGroupOnNewPage, ref _startGroupOnNewPage, value);
        }

        public SortingOption SortingValue
        {
            get => _sortingValue;
            set => SetProperty(ref _sortingValue, value);
        }

        #region Behavior

        public Type SourceFieldType
        {
            get
            {
                // Matches by exact name and takes the first hit. With no match or no name yet, the
                // type falls back to string, so the numeric and date checks below are decided for
                // string.
                var selectedField = SelectedFields
                                        .FirstOrDefault(x => x.Name == SourceFieldName);

                return selectedField?.DataType ?? typeof(string);
            }
        }

        public bool IsNumericFieldType => FieldTypeHelper.IsNumericFieldType(SourceFieldType);

        public bool IsDateFieldType => FieldTypeHelper.IsDateFieldType(SourceFieldType);


        #endregion
    }

    internal class GroupingCollection<T0> : ItemListModel<T0>
        where T0 : GroupingViewModel
    {
        private readonly Func<T0> _createGroupFn;
        private readonly CollectionEditorAction _availableActions;

        /// <summary>
        /// Chains to the main constructor first, then replaces its default of All with the given
        /// actions.
        /// </summary>
        public GroupingCollection(Func<T0> createGroup, CollectionEditorAction availableActions, IList<T0> items)
            : this(createGroup, items)
        {
            _availableActions = availableActions;
        }

        public override CollectionEditorAction AvailableActions => _availableActions;

        public GroupingCollection(Func<T0> createGroup, IList<T0> items = null) : base(items)
        {
            CreateItem = CreateNewItem;
            _createGroupFn = createGroup;
            _availableActions = CollectionEditorAction.All;
        }

        private T0 CreateNewItem()
        {
            var newItem = _createGroupFn();
            // At least one selected field is required, because First throws on an empty sequence.
            var sourceGroupName = newItem.SelectedFields.First().Name;
            // For example, with first field Country, if Country is already a group name among 2
            // items, the new name is Country2. Otherwise the plain name is used.
            var newItemName = Items.Any(x => x.GroupName == sourceGroupName) ? sourceGroupName + Items.Count : sourceGroupName;

            newItem.GroupName = newItemName;
            newItem.SourceFieldName = sourceGroupName;

            return newItem;
        }
	}
}
