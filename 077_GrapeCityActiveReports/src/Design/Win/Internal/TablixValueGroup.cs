/*
 * View model for one tablix value column. It stores the format, aggregate and display choices as
 * enums, but exposes them to the UI as localized strings converted through the name-mapper
 * classes. Picking a source field resets the aggregate to a default for that field's kind, and
 * picking a percentage-style display type switches the format to Percent. AggregateNames narrows
 * the offered aggregates by field kind, while the Get methods return the stored enums.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FormatTypes = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType;
using AggregateTypes = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.AggregateType;
using DisplayTypes = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers.DisplayType;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixValueGroup : GroupingViewModel
	{
		public TablixValueGroup(IEnumerable<ISchemaField> a) : base(a)
		{
			InitializeDefaultValues();
		}

		private void InitializeDefaultValues()
		{
			// Both values are set through the string properties, so each stored enum is parsed
			// from its name. Default is not a percentage type, so no format change follows.
			FormatType = FormatNameConverter.GetFormatName(FormatTypes.General);
			DisplayType = Internal.DisplayTypeNames.GetDisplayName(DisplayTypes.Default);
		}

		public string GetDefaultAggregateType()
		{
			// Numeric fields default to Sum, date fields to Min, and all other fields to Count.
			if (IsNumericFieldType)
			{
				return AggregateTypeNames.GetAggregateName(AggregateTypes.Sum);
			}

			if (IsDateFieldType)
			{
				return AggregateTypeNames.GetAggregateName(AggregateTypes.Min);
			}

			return AggregateTypeNames.GetAggregateName(AggregateTypes.Count);
		}

		private FormatType _formatType;

		public FormatType GetFormatType()
		{
			return _formatType;
		}

		public override string SourceFieldName
		{
			get
			{
				return base.SourceFieldName;
			}
			set
			{
				// The base setter runs first, so the default aggregate is chosen after the new
				// name is stored. Any aggregate picked earlier is overwritten.
				base.SourceFieldName = value;
				AggregateType = GetDefaultAggregateType();
			}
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
				RaisePropertyChanged("FormatType");
			}
		}

		private AggregateType _aggregateType;

		public AggregateType GetAggregateType()
		{
			return _aggregateType;
		}

		public string AggregateType
		{
			get
			{
				return AggregateTypeNames.GetAggregateName(_aggregateType);
			}

			set
			{
				_aggregateType = AggregateTypeNames.GetAggregateType(value);
				RaisePropertyChanged("AggregateType");
			}
		}

		private DisplayType _displayType;

		public DisplayType GetDisplayType()
		{
			return _displayType;
		}

		public string DisplayType
		{
			get
			{
				return Internal.DisplayTypeNames.GetDisplayName(_displayType);
			}

			set
			{
				// An unknown name becomes Default. The format is updated before this change is
				// raised, so listeners see FormatType change first.
				_displayType = Internal.DisplayTypeNames.GetDisplayType(value);
				UpdateFormatType();
				RaisePropertyChanged("DisplayType");
			}
		}

		private void UpdateFormatType()
		{
			// Only percentage displays force a format. Returning to Default keeps the current
			// format, so Percent stays after a GrandTotal choice is undone.
			if (!IsPercentDisplayType(_displayType))
			{
				return;
			}

			var formatType = GetFormatTypeByDisplayType(_displayType);
			// Skipping an equal format avoids raising another FormatType change.
			if (formatType == _formatType)
			{
				return;
			}

			FormatType = FormatNameConverter.GetFormatName(formatType);
		}

		private FormatType GetFormatTypeByDisplayType(DisplayType displayType)
		{
			if (IsPercentDisplayType(displayType))
			{
				return FormatTypes.Percent;
			}

			return FormatTypes.General;
		}

		private bool IsPercentDisplayType(DisplayType displayType)
		{
			switch (displayType)
			{
				case DisplayTypes.RowTotal:
				case DisplayTypes.ColumnTotal:
				case DisplayTypes.ParentRowTotal:
				case DisplayTypes.ParentColumnTotal:
				case DisplayTypes.GrandTotal:
					return true;

				default:
					return false;
			}
		}

		public string[] FormatNames
		{
			get
			{
				return FormatNameConverter.GetFormatNames();
			}
		}

		public string[] AggregateNames
		{
			get
			{
				// Count is always offered first. A numeric field gives Count, Sum, Average, Min
				// and Max, a date field gives Count, Min and Max, and any other field gives only
				// Count.
				var names = new List<string>
				{
					AggregateTypeNames.GetAggregateName(AggregateTypes.Count)
				};

				if (IsNumericFieldType)
				{
					names.Add(AggregateTypeNames.GetAggregateName(AggregateTypes.Sum));
					names.Add(AggregateTypeNames.GetAggregateName(AggregateTypes.Average));
				}

				if (IsNumericFieldType || IsDateFieldType)
				{
					names.Add(AggregateTypeNames.GetAggregateName(AggregateTypes.Min));
					names.Add(AggregateTypeNames.GetAggregateName(AggregateTypes.Max));
				}

				return names.ToArray();
			}
		}

		public string[] DisplayTypeNames
		{
			get
			{
				return Internal.DisplayTypeNames.GetDisplayNames();
			}
		}
	}
}
