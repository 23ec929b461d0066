/*
 * Wizard view models for table value fields. GroupingsViewModel owns a collection of
 * GroupingFieldViewModel items and exposes them to the wizard through IGroupingsProvider. Each
 * item stores its format, aggregate and display choices as enums but binds them as localized
 * strings through the mapper classes, with Get methods returning the enums. Changing the source
 * field resets the aggregate to a type-based default, and choosing a total display switches the
 * format to Percent.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using Enums = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using TypeMappers = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class GroupingsViewModel : ActiveModel, WizardManager.IGroupingsProvider
    {
        public GroupingCollection<GroupingFieldViewModel> Groupings { get; }

        IEnumerable<IGroupingItem> WizardManager.IGroupingsProvider.Groupings => Groupings?.Items;

        public GroupingsViewModel(IEnumerable<ISchemaField> selectedFields)
        {
            // The factory captures selectedFields, so every item the collection creates is given
            // the same field list.
            Groupings = new GroupingCollection<GroupingFieldViewModel>(() => new GroupingFieldViewModel(selectedFields), null);
        }
    }

    internal class GroupingFieldViewModel : GroupingViewModel
    {
        public GroupingFieldViewModel(IEnumerable<ISchemaField> selectedFields)
            : base(selectedFields)
        {
            InitializeDefaultValues();
        }

        private void InitializeDefaultValues()
        {
            // Set through the string properties, so the mappers are used and change notifications
            // are raised; the aggregate is not set here.
            FormatType = FormatTypeMapper.GetFormatName(Enums.FormatType.General);
            DisplayType = DisplayTypeMapper.GetDisplayName(TypeMappers.DisplayType.Default);
        }

        /// <summary>
        /// Numeric is tested first, so a numeric field gets Sum, otherwise a date field gets Min,
        /// and anything else gets Count; each result appears in AggregateNames for that field.
        /// </summary>
        public string GetDefaultAggregateType()
        {
            if (IsNumericFieldType)
            {
                return AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Sum);
            }

            if (IsDateFieldType)
            {
                return AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Min);
            }

            return AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Count);
        }

        private FormatType _formatType;

        public FormatType GetFormatType() => _formatType;

        public override string SourceFieldName
        {
            get => base.SourceFieldName;
            set
            {
                base.SourceFieldName = value;
                // Runs after the base setter, and it overwrites any aggregate chosen earlier, so
                // SourceFieldName must be assigned before AggregateType.
                AggregateType = GetDefaultAggregateType();
            }
        }

        public string FormatType
        {
            get => FormatTypeMapper.GetFormatName(_formatType);
            // The mapper turns unknown text into General, and the notification is raised even when
            // the value is unchanged.
            set { _formatType = FormatTypeMapper.GetFormatType(value); RaisePropertyChanged("FormatType"); }
        }

        private AggregateType _aggregateType;

        public AggregateType GetAggregateType() => _aggregateType;

        public string AggregateType
        {
            get => AggregateTypeMapper.GetAggregateName(_aggregateType);
            set { _aggregateType = AggregateTypeMapper.GetAggregateType(value); RaisePropertyChanged("AggregateType"); }
        }

        private DisplayType _displayType;

        public DisplayType GetDisplayType() => _displayType;

        public string DisplayType
        {
            get => DisplayTypeMapper.GetDisplayName(_displayType);
            // UpdateFormatType runs before the DisplayType notification, so a format change is
            // announced first.
            set
            {
                _displayType = DisplayTypeMapper.GetDisplayType(value);
                UpdateFormatType();
                RaisePropertyChanged("DisplayType");
            }
        }

        /// <summary>
        /// Only total displays force a format: for example Currency with RowTotal becomes Percent,
        /// while returning to Default leaves Percent in place.
        /// </summary>
        private void UpdateFormatType()
        {
            if (!IsPercentDisplayType(_displayType))
            {
                return;
            }

            var formatType = GetFormatTypeByDisplayType(_displayType);
            if (formatType == _formatType)
            {
                return;
            }

            FormatType = FormatTypeMapper.GetFormatName(formatType);
        }

        private Enums.FormatType GetFormatTypeByDisplayType(DisplayType displayType)
        {
            if (IsPercentDisplayType(displayType))
            {
                return Enums.FormatType.Percent;
            }

            return Enums.FormatType.General;
        }

        /// <summary>
        /// All five total kinds count as percentages; only Default does not.
        /// </summary>
        private bool IsPercentDisplayType(DisplayType displayType)
        {
            switch (displayType)
            {
                case TypeMappers.DisplayType.RowTotal:
                case TypeMappers.DisplayType.ParentRowTotal:
                case TypeMappers.DisplayType.ColumnTotal:
                case TypeMappers.DisplayType.ParentColumnTotal:
                case TypeMappers.DisplayType.GrandTotal:
                    return true;
            }

            return false;
        }

        public string[] FormatNames => FormatTypeMapper.GetFormatNames();

        /// <summary>
        /// Count is always offered; numeric fields add Sum, Average, Min and Max, and date fields
        /// add Min and Max, so a text field offers Count only.
        /// </summary>
        public string[] AggregateNames
        {
            get
            {
                var aggregates = new List<string>
                {
                    AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Count)
                };

                if (IsNumericFieldType)
                {
                    aggregates.Add(AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Sum));
                    aggregates.Add(AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Average));
                }

                if (IsNumericFieldType || IsDateFieldType)
                {
                    aggregates.Add(AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Min));
                    aggregates.Add(AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Max));
                }

                return aggregates.ToArray();
            }
        }

        public string[] DisplayTypeNames => DisplayTypeMapper.GetDisplayNames();
    }
}
