/*
 * A plain settings record for one report column: its sort option, alignment, format, five summary
 * flags, header text, and the source field's name and type.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ColumnSetting
    {
        internal SortingOption SortingItem;

        // Alignment and Format
        internal AlignmentType AlignmentType;
        internal FormatType FormatType;

        // Summaries
        internal bool IncludeSum;
        internal bool IncludeCount;
        internal bool IncludeMin;
        internal bool IncludeAverage;
        internal bool IncludeMax;

        // Field Properties
        internal string HeaderText;

        // Column props
        internal string SourceFieldName;
        /// <summary>
        /// Data type of the source field, kept beside its name.
        /// </summary>
        internal Type SourceFieldType;
    }
}
