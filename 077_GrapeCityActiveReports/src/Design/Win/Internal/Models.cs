/*
 * Holds the view models for the grouping step of the report wizard. Each selected schema field
 * becomes one grouping column, and a column stores its header, alignment, format and aggregate
 * choices. The aggregate flags are gated by the field's type when they are read. The collection
 * view model gives new groups a name taken from their first selected field and limits which editor
 * actions are offered. Alignment and format are kept as enums but exposed to the UI as display
 * names through converters.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ColumnsDefinition
    {
        internal IEnumerable<GroupingColumnSettings> Columns { get; set; }
    }

    /// <summary>
    /// Plain field bag that carries one column's grouping choices, from its sort option to its
    /// source field name.
    /// </summary>
    internal class GroupingColumnSettings
    {
        internal SortingOption SortingItem;
        internal AlignmentType AlignmentType;
        internal FormatType FormatType;
        internal bool IncludeSum;
        internal bool IncludeCount;
        internal bool IncludeMin;
        internal bool IncludeAverage;
        internal bool IncludeMax;
        internal string HeaderText;
        internal string SourceFieldName;
    }

    /// <summary>
    /// Collection editor for grouping items that builds new items through the supplied factory and
    /// names them so they do not clash with an existing group of the same source name.
    /// </summary>
    internal class GroupingCollectionViewModel<T0> : CollectionEditor2<T0>
       where T0 : GroupingViewModel
    {
        private readonly Func<T0> _createGroupFn;
        private readonly CollectionEditorAction _availableActions;

        /// <summary>
        /// Chains to the other constructor, which sets every action, and then replaces that default
        /// with the given actions.
        /// </summary>
        public GroupingCollectionViewModel(Func<T0> createGroupFn, CollectionEditorAction availableActions, IList<T0> items) : this(createGroupFn, items)
        {
            _availableActions = availableActions;
        }

        public override CollectionEditorAction AvailableActions => _availableActions;

        public GroupingCollectionViewModel(Func<T0> createGroupFn, IList<T0> items = null) : base(items)
        {
            // Hooks the base editor's item creation to this class's naming logic.
            this.CreateItem = CreateNewItem;
            _createGroupFn = createGroupFn;
            _availableActions = CollectionEditorAction.All;
        }

        /// <summary>
        /// Requires the factory to return a model with at least one selected field, because First
        /// throws on an empty list. For example, when one of three existing groups is already named
        /// "Price", the new group becomes "Price3".
        /// </summary>
        private T0 CreateNewItem()
        {
            var groupingModel = _createGroupFn();
            var sourceGroupName = groupingModel.SelectedFields.First().Name;
            var groupName = Items.Any(a => a.GroupName == sourceGroupName) ? sourceGroupName + Items.Count.ToString() : sourceGroupName;
            groupingModel.GroupName = groupName;
            groupingModel.SourceFieldName = sourceGroupName;
            return groupingModel;
        }
    }

    /// <summary>
    /// Exposes the grouping columns to the wizard model through the IGroupingsProvider interface.
    /// Items are only reordered here, because the collection is created with Move as its only
    /// action.
    /// </summary>
    internal class GroupingsViewModel : ActiveModel, WizardModel2.IGroupingsProvider
    {
        public GroupingCollectionViewModel<GroupingColumnViewModel> Groupings { get; }

        /// <summary>
        /// Yields null when Groupings is null.
        /// </summary>
        IEnumerable<IGroupItem> WizardModel2.IGroupingsProvider.Groupings => Groupings?.Items;

        public GroupingsViewModel(ICollection<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> selectedFields, AlertManager alertManager)
        {
            this.Groupings = new GroupingCollectionViewModel<GroupingColumnViewModel>(() => new GroupingColumnViewModel(selectedFields, alertManager), CollectionEditorAction.Move, this.ConvertFieldsToViewModels(selectedFields, alertManager));
        }

        /// <summary>
        /// Builds one grouping per selected field, in the collection's enumeration order. Each
        /// grouping uses the field name for both its group name and its source name, and a
        /// converted form of the name as its header.
        /// </summary>
        private IList<GroupingColumnViewModel> ConvertFieldsToViewModels(ICollection<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> selectedFields, AlertManager alertManager)
        {
            var groupings = new List<GroupingColumnViewModel>();

            for (int i = 0; i < selectedFields.Count; i++)
            {
                var field = selectedFields.ElementAt(i);
                var viewModel = new GroupingColumnViewModel(selectedFields, alertManager)
                {
                    HeaderText = (CaseSplitter.Convert(field.Name)),
                    GroupName = field.Name,
                    SourceFieldName = field.Name,
                };
                groupings.Add(viewModel);
            }

            return groupings;
        }
    }

    /// <summary>
    /// One grouping column, with its display options and aggregate choices. It requires an alert
    /// manager and applies the defaults during construction.
    /// </summary>
    internal class GroupingColumnViewModel : GroupingViewModel
    {
        private AlignmentType _alignmentType;
        private FormatType _formatType;
        private bool _includeSum;
        private bool _includeCount;
        private bool _includeMin;
        private bool _includeAverage;
        private bool _includeMax;
        private string _headerText;
        private AlertManager _alertManager;

        public GroupingColumnViewModel(IEnumerable<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> selectedFields, AlertManager alertManager) : base(selectedFields)
        {
            _alertManager = alertManager ?? throw new ArgumentNullException(nameof(alertManager));
            InitializeDefaultValues();
        }

        private void InitializeDefaultValues()
        {
            // Goes through the string properties, so the Left and General enum values are turned
            // into names and back, and change notifications are raised.
            this.AlignmentType = AlignmentNameConverter.GetAlignmentName(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.AlignmentType.Left);
            this.FormatType = FormatNameConverter.GetFormatName(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType.General);
            // Starts unsorted; First throws if no option has SortingType.None.
            this.SortingValue = SortingOptions.Values.First(a => a.SortingType == SortingType.None);
        }

        public bool IncludeMax
        {
            // The stored flag survives a change of field type, but it reads as false unless the
            // field is numeric or a date. Min follows the same rule, while Average and Sum need a
            // numeric field and Count is never gated.
            get { return (this.IsNumericFieldType || IsDateFieldType) && _includeMax; }
            set { SetProperty(() => IncludeMax, ref _includeMax, value); }
        }

        public bool IncludeAverage
        {
            get { return this.IsNumericFieldType && _includeAverage; }
            set { SetProperty(() => IncludeAverage, ref _includeAverage, value); }
        }

        public bool IncludeMin
        {
            get { return (this.IsNumericFieldType || IsDateFieldType) && _includeMin; }
            set { SetProperty(() => IncludeMin, ref _includeMin, value); }
        }

        public string HeaderText
        {
            get { return _headerText; }
            set { SetProperty(() => HeaderText, ref _headerText, value); }
        }

        public bool IncludeCount
        {
            get { return _includeCount; }
            set { SetProperty(() => IncludeCount, ref _includeCount, value); }
        }

        public bool IncludeSum
        {
            get { return this.IsNumericFieldType && _includeSum; }
            set { SetProperty(() => IncludeSum, ref _includeSum, value); }
        }

        /// <summary>
        /// Returns the raw enum, for code that needs it rather than the display name.
        /// </summary>
        public AlignmentType GetAlignmentType()
        {
            return _alignmentType;
        }

        public string AlignmentType
        {
            get
            {
                return AlignmentNameConverter.GetAlignmentName(_alignmentType);
            }
            set
            {
                // The converter turns the display name back into the enum, and the notification is
                // raised by name because the backing field is set directly, not through
                // SetProperty.
                _alignmentType = AlignmentNameConverter.GetAlignmentType(value);
                RaisePropertyChanged(nameof(this.AlignmentType));
            }
        }

        public FormatType GetFormatType()
        {
            return _formatType;
        }

        public string FormatType
        {
            get
            {
                return FormatNameConverter.GetFormatName(_formatType);
            }
            set
            {
                _formatType = FormatNameConverter.GetFormatType(value);
                RaisePropertyChanged(nameof(this.FormatType));
            }
        }

        /// <summary>
        /// Full lists of names offered to the UI; each one must round-trip through its converter's
        /// setter.
        /// </summary>
        public string[] FormatNames => FormatNameConverter.GetFormatNames();

        public string[] AlignmentNames => AlignmentNameConverter.GetAlignmentNames();
    }
}
