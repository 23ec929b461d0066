/*
 * Plain data carriers for column settings: ColumnsSettings holds a sequence of ColumnSettings, and
 * each ColumnSettings records one column's sorting, alignment, format, chosen aggregates, header
 * text and source field name and type, with no behavior of its own.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class ColumnsSettings
    {
        internal IEnumerable<ColumnSettings> Columns { get; set; }
    }

    internal class ColumnSettings
    {
        internal SortingItem SortingItem;
        internal Columns.AlignmentType AlignmentType;
        internal Columns.FormatType FormatType;
        internal bool IncludeSum;
        internal bool IncludeCount;
        internal bool IncludeMin;
        internal bool IncludeAverage;
        internal bool IncludeMax;
        internal string HeaderText;
        internal string SourceFieldName;
        internal Type SourceFieldType;
    }
}
