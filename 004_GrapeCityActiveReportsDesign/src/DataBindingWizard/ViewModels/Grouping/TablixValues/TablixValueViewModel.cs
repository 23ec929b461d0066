/*
 * Edits one tablix value: its source field plus a format, an aggregate function and a display
 * mode. Each choice is stored as an enum and shown to the view as a localized name through the
 * matching type mapper. The Get…Type methods return the raw enums for building settings. Picking a
 * source field resets the aggregate to a default for the field's data type, and picking a
 * percentage display mode switches the format to Percent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues
{
    internal class TablixValueViewModel: GroupingBaseViewModel
    {
        /// <summary>
        /// These are the backing enums. The string properties convert to and from them through the
        /// mappers, so an unknown name ends up as the mapper's fallback value.
        /// </summary>
        private FormatType _formatType;
        private AggregateType _aggregateType;
        private DisplayType _displayType;

        public TablixValueViewModel(IEnumerable<ISchemaField> selectedFields) : base(selectedFields)
        {
            InitializeDefaultValues();
        }

        private void InitializeDefaultValues()
        {
            // Assigning through the string properties raises change notifications. _aggregateType
            // keeps its default value until a source field is set.
            FormatType = FormatTypeMapper.GetFormatName(Columns.FormatType.General);
            DisplayType = DisplayTypeMapper.GetDisplayName(TypeMappers.DisplayType.Default);
        }

        /// <summary>
        /// Returns an aggregate type based on the data type of the current field.
        /// </summary>
        public string GetDefaultAggregateType()
        {
            // The order of checks decides the result: numeric fields get Sum, date fields get Min,
            // and all other fields get Count.
            if(IsNumericFieldType)
            {
                return AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Sum);
            }
            if(IsDateFieldType)
			{
                return AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Min);
			}
            return AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Count);
        }

        public FormatType GetFormatType()
        {
            return _formatType;
        }

        public override string SourceFieldName
        {
            get => base.SourceFieldName;
            set
            {
                base.SourceFieldName = value;
                // This runs after the base setter. Any aggregate chosen earlier is replaced by the
                // default for the new field.
                AggregateType = GetDefaultAggregateType();
            }
        }
        public string FormatType
        {
            get => FormatTypeMapper.GetFormatName(_formatType);
            set
            {
                // An unknown name becomes General. The notification is raised even when the value
                // did not change.
                _formatType = FormatTypeMapper.GetFormatType(value);
                RaisePropertyChanged();
            }
        }

        public AggregateType GetAggregateType()
        {
            return _aggregateType;
        }

        public string AggregateType
        {
            get => AggregateTypeMapper.GetAggregateName(_aggregateType);
            set
            {
                // An unknown name falls back to Sum, which may not be offered in AggregateNames
                // for a non-numeric field.
                _aggregateType = AggregateTypeMapper.GetAggregateType(value);
                RaisePropertyChanged();
            }
        }
        public DisplayType GetDisplayType()
        {
            return _displayType;
        }

        public string DisplayType
        {
            get => DisplayTypeMapper.GetDisplayName(_displayType);
            set
            {
                _displayType = DisplayTypeMapper.GetDisplayType(value);
                // The format update runs before this property's own notification, so any
                // FormatType change is raised first.
                UpdateFormatType();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Updates the format type according to the percentage display type.
        /// </summary>
        private void UpdateFormatType()
        {
            // Only percentage modes force a format. Switching back to a non-percentage mode keeps
            // whatever format is already set.
            if(!IsPercentDisplayType(_displayType))
			{
                return;
			}
            var formatTypeByDisplayType = GetFormatTypeByDisplayType(_displayType);
            if(formatTypeByDisplayType == _formatType)
			{
                // When the format already matches, the setter and its notification are skipped.
                return;
			}
            // Goes through the FormatType string property so the view is notified. The value makes
            // a round trip from enum to name and back.
            FormatType = FormatTypeMapper.GetFormatName(formatTypeByDisplayType);
		}

        private FormatType GetFormatTypeByDisplayType(DisplayType displayType)
		{
            // The only caller has already passed the percentage check, so in that path this
            // returns Percent.
            if(IsPercentDisplayType(displayType))
			{
                return Columns.FormatType.Percent;
			}
            return Columns.FormatType.General;
		}

        private bool IsPercentDisplayType(DisplayType displayType)
		{
            // This compares the underlying enum values, so any DisplayType declared between
            // GrandTotal and ParentColumnTotal counts as a percentage mode.
            if((TypeMappers.DisplayType.GrandTotal <= displayType) && (displayType <= TypeMappers.DisplayType.ParentColumnTotal))
            {
                return true;
            }
            return false;
		}

        public string[] FormatNames
        {
            // Every value gets the same list, unlike AggregateNames.
            get => FormatTypeMapper.GetFormatNames();
        }
        public string[] AggregateNames
        {
            get
            {
                // Built fresh on each read. Count is always included. For example, a text field
                // yields only Count, while a numeric field yields Count, Sum, Average, Min and
                // Max.
                var aggregateNames = new List<string>();
                aggregateNames.Add(AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Count));
                if(IsNumericFieldType)
                {
                    aggregateNames.Add(AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Sum));
                    aggregateNames.Add(AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Average));
                }
                // Date fields get Min and Max but not Sum or Average.
                if(IsNumericFieldType || IsDateFieldType)
                {
                    aggregateNames.Add(AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Min));
                    aggregateNames.Add(AggregateTypeMapper.GetAggregateName(TypeMappers.AggregateType.Max));
                }
                return aggregateNames.ToArray();
            }
        }

        public string[] DisplayTypeNames
        {
            // Lists all six display modes, whatever the field type.
            get => DisplayTypeMapper.GetDisplayNames();
        }
    }
}
