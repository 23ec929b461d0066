/*
 * View model for one table column in the wizard, adding header text, alignment, format and
 * aggregate choices to the base grouping entry. Sum and Average are reported only for numeric
 * source fields, Min and Max for numeric or date fields, and Count for any type. The stored flags
 * are kept, so a check reappears if the source field changes back to a suitable type. Alignment
 * and format are held as enum values but exposed as display names through the mappers, and
 * GetAlignmentType and GetFormatType return the raw values.
 */
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class TableColumnViewModel : GroupingBaseViewModel
    {
        private AlignmentType _alignmentType;
        private FormatType _formatType;
        private bool _includeSum;
        private bool _includeCount;
        private bool _includeMin;
        private bool _includeAverage;
        private bool _includeMax;
        private string _headerText;

        private IAlertManager _alertManager;

        public TableColumnViewModel(IEnumerable<ISchemaField> selectedFields, IAlertManager alertManager) : base(selectedFields)
        {
            _alertManager = alertManager ?? throw new System.ArgumentNullException(nameof(alertManager));
            InitializeDefaultValues();
        }

        private void InitializeDefaultValues()
        {
            // Defaults go through the string properties, so Left is mapped to its name and the
            // setter maps it back, raising the change as any edit would.
            AlignmentType = AlignmentTypeMapper.GetAlignmentName(Columns.AlignmentType.Left);
            FormatType = FormatTypeMapper.GetFormatName(Columns.FormatType.General);
            SortingValue = SortingItems.Values.First(v => v.SortingType == SortingType.None);
        }

        public bool IncludeMax
        {
            get
            {
                // With a DateTime field and the flag set, this returns true. With a string field
                // it returns false, while _includeMax stays set.
                return (IsNumericFieldType || IsDateFieldType) && _includeMax;
            }

            set
            {
                SetProperty(() => IncludeMax, ref _includeMax, value);
            }
        }

        public bool IncludeAverage
        {
            get
            {
                // Dates are excluded here, unlike for Min and Max.
                return IsNumericFieldType && _includeAverage;
            }

            set
            {
                SetProperty(() => IncludeAverage, ref _includeAverage, value);
            }
        }

        public bool IncludeMin
        {
            get
            {
                return (IsNumericFieldType || IsDateFieldType) && _includeMin;
            }

            set
            {
                SetProperty(() => IncludeMin, ref _includeMin, value);
            }
        }

        public string HeaderText
        {
            get
            {
                return _headerText;
            }

            set
            {
                SetProperty(() => HeaderText, ref _headerText, value);
            }
        }

        public bool IncludeCount
        {
            get
            {
                // There is no type filter, so counting applies to any field type.
                return _includeCount;
            }

            set
            {
                SetProperty(() => IncludeCount, ref _includeCount, value);
            }
        }

        public bool IncludeSum
        {
            get
            {
                return IsNumericFieldType && _includeSum;
            }

            set
            {
                SetProperty(() => IncludeSum, ref _includeSum, value);
            }
        }

        /// <summary>
        /// Returns the stored enum, whereas AlignmentType yields its display name.
        /// </summary>
        public AlignmentType GetAlignmentType() => _alignmentType;

        public string AlignmentType
        {
            get => AlignmentTypeMapper.GetAlignmentName(_alignmentType);
            set
            {
                // The change is raised on every set, whether or not the mapped value differs.
                _alignmentType = AlignmentTypeMapper.GetAlignmentType(value);
                RaisePropertyChanged(nameof(AlignmentType));
            }
        }

        public FormatType GetFormatType() => _formatType;

        public string FormatType
        {
            get => FormatTypeMapper.GetFormatName(_formatType);
            set
            {
                _formatType = FormatTypeMapper.GetFormatType(value);
                RaisePropertyChanged(nameof(FormatType));
            }
        }

        public string[] FormatNames => FormatTypeMapper.GetFormatNames();

        public string[] AlignmentNames => AlignmentTypeMapper.GetAlignmentNames();
    }
}
