/*
 * Mutable answer model for tables. Each TableDefinition has body columns, each with a header,
 * format, alignment and summary flags, plus group fields. No constructor sets anything, so the
 * collections start null.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder
{
    public sealed class TableOutputModel
    {
        public IEnumerable<TableDefinition> Tables { get; set; }
    }

    public sealed class ColumnSettings
    {
        public FormatType FormatType { get; set; }
        public string HeaderText { get; set; }
        public Field Field { get; set; }
        /// <summary>
        /// The summary flags all start false.
        /// </summary>
        public bool IncludeSum { get; set; }
        public bool IncludeCount { get; set; }
        public bool IncludeMin { get; set; }
        public bool IncludeAverage { get; set; }
        public bool IncludeMax { get; set; }
        public AlignmentType AlignmentType { get; set; }
    }

    /// <summary>
    /// NotSet is -1, so an unset AlignmentType reads Left (0), not NotSet.
    /// </summary>
    public enum AlignmentType
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3,
        NotSet = -1
    }

    /// <summary>
    /// General is 0, so it is the default format.
    /// </summary>
    public enum FormatType
    {
        General = 0,
        Currency = 1,
        Number = 2,
        Percent = 3,
        Date = 4
    }


    public sealed class TableDefinition
    {
        public string Description { get; set; }

        public IEnumerable<ColumnSettings> Body {get;set;}
        public IEnumerable<TableGroup> TableGroups {get;set;}
    }

    public sealed class TableGroup
    {
        public Field Grouping { get; set; }
    }
}
