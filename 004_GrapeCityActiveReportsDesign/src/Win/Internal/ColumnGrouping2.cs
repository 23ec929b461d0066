/*
 * Holds the editable settings of one column in the wizard's column grouping step: its alignment,
 * its number format, its header text and which summaries (sum, count, min, average, max) to add.
 * Alignment and format are stored as enum values but shown to the UI as display names, converted
 * both ways through AlignmentTypeMapper and FormatTypeMapper. GetAlignmentType and GetFormatType
 * return the raw enums instead. The summary flags are stored as set, but their getters filter them
 * by the source field's type inherited from GroupingViewModel, so a flag that does not suit the
 * field reads as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using ColumnAlignmentType = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.AlignmentType;
using ColumnFormatType = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IAlertManager = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IAlertManager;
	internal class ColumnGrouping2 : GroupingViewModel
    {
        private ColumnAlignmentType _alignmentType;
        private ColumnFormatType _formatType;
        private bool _includeSum;
        private bool _includeCount;
        private bool _includeMin;
        private bool _includeAverage;
        private bool _includeMax;
        private string _headerText;
        private IAlertManager _alertManager;

        public ColumnGrouping2(IEnumerable<ISchemaField> selectedFields, IAlertManager alertManager) : base(selectedFields)
        {
            // Defaults are applied only after the base constructor has stored the selected fields,
            // and alertManager may not be null.
            _alertManager = alertManager ?? throw new ArgumentNullException(nameof(alertManager));
            InitializeDefaultValues();
        }

        private void InitializeDefaultValues()
        {
            // Every column starts left aligned, with General format and no sorting. The lookup by
            // SortingType.None cannot fail because SortingOptions.Values contains that entry.
            AlignmentType = AlignmentTypeMapper.GetAlignmentName(ColumnAlignmentType.Left);
            FormatType = FormatTypeMapper.GetFormatName(ColumnFormatType.General);
            SortingValue = SortingOptions.Values.First(v => v.SortingType == SortingType.None);
        }

        public bool IncludeMax
        {
            // Min and max suit numeric or date fields. The stored flag is kept, so a true value
            // set earlier shows again once SourceFieldName resolves to a suitable type.
            get => (IsNumericFieldType || IsDateFieldType) && _includeMax;
            set => SetProperty(() => IncludeMax, ref _includeMax, value);
        }

        public bool IncludeAverage
        {
            // Average needs a numeric field. Any other type reads false, including the string type
            // assumed for an unknown field.
            get => IsNumericFieldType && _includeAverage;
            set => SetProperty(() => IncludeAverage, ref _includeAverage, value);
        }

        public bool IncludeMin
        {
            get => (IsNumericFieldType || IsDateFieldType) && _includeMin;
            set => SetProperty(() => IncludeMin, ref _includeMin, value);
        }

        public string HeaderText
        {
            get => _headerText;
            set => SetProperty(() => HeaderText, ref _headerText, value);
        }

        public bool IncludeCount
        {
            // Count has no type check, so it stays available for every field.
            get => _includeCount;
            set => SetProperty(() => IncludeCount, ref _includeCount, value);
        }

        public bool IncludeSum
        {
            get => IsNumericFieldType && _includeSum;
            set => SetProperty(() => IncludeSum, ref _includeSum, value);
        }

        public ColumnAlignmentType GetAlignmentType()
        {
            return _alignmentType;
        }

        public string AlignmentType
        {
            get => AlignmentTypeMapper.GetAlignmentName(_alignmentType);
            set
            {
                // The name is turned into the enum at once, so the getter returns the mapper's
                // name for the stored value. The change event is raised even when the value is
                // unchanged.
                _alignmentType = AlignmentTypeMapper.GetAlignmentType(value);
                RaisePropertyChanged(nameof(AlignmentType));
            }
        }

        public ColumnFormatType GetFormatType()
        {
            return _formatType;
        }

        public string FormatType
        {
            get => FormatTypeMapper.GetFormatName(_formatType);
            set
            {
                _formatType = FormatTypeMapper.GetFormatType(value);
                RaisePropertyChanged(nameof(FormatType));
            }
        }

        /// <summary>
        /// Option lists for the UI, built by the mappers on each read.
        /// </summary>
        public string[] FormatNames => FormatTypeMapper.GetFormatNames();
        public string[] AlignmentNames => AlignmentTypeMapper.GetAlignmentNames();
    }
}
