/*
 * Checks that a tablix body's grid of rows, columns and cells agrees with the column and row
 * hierarchies of its parent Tablix, and collects errors and warnings instead of throwing. Validate
 * uses GetLeafCount to count the leaf members of each hierarchy. It compares those counts with the
 * column count, the row count and the number of cells in each row. It then walks the grid, marking
 * positions covered by spans, so that each position is either covered or holds its own contents.
 * The rows and columns are owned collections created in the constructor and exposed through
 * read-only properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
    /// <summary>
    /// Body portion of the Tablix that contains the rows and columns of data.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class TablixBody : ReportComponent, IReportComponentContainer, IValidateable
    {
        #region Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="TablixBody"/>
        /// </summary>
        public TablixBody()
        {
            _tablixColumns = new List<TablixColumn>();
            // Rows live in a TablixItems tied to this body, while columns are a plain list;
            // Components exposes only the rows.
            _tablixRows = new TablixItems<TablixRow>(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// List of TablixColumn objects defining column width.
        /// </summary>
        public IList<TablixColumn> TablixColumns
        {
            get { return _tablixColumns; }
        }

        /// <summary>
        /// List of TablixRow objects defining row height.
        /// </summary>
        public TablixItems<TablixRow> TablixRows
        {
            get { return _tablixRows; }
        }
        #endregion

        #region Validation
        /// <summary>
        /// Validates report component and its properties
        /// </summary>
        /// <param name="context">Validation context</param>
        /// <returns>Array of <see cref='ValidationEntry'/> objects</returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            ArrayList validationEntryList = new ArrayList();

            // The hierarchies compared below are read from the parent Tablix.
            Tablix tablix = Parent as Tablix;

            // An empty row or column list is reported, but validation goes on, so the later checks
            // run on a zero-sized grid.
            int rowCount = TablixRows.Count;
            if (rowCount == 0)
            {
                var error = ValidationReportException.MissingRequiredElement(nameof(TablixBody), nameof(TablixRows));
                validationEntryList.Add(new ValidationEntry(Severity.Error, error.Message, error, this));
            }

            int colCount = TablixColumns.Count;
            if (colCount == 0)
            {
                var error = ValidationReportException.MissingRequiredElement(nameof(TablixBody), nameof(TablixColumns));
                validationEntryList.Add(new ValidationEntry(Severity.Error, error.Message, error, this));
            }

            // This is the leaf count of the column hierarchy, and each leaf needs a column and a
            // cell in every row. For example, 4 leaves with 3 columns gives an error here, plus a
            // cells-missing error for every row that holds fewer than 4 cells.
            var rowLeafCount = GetLeafCount(tablix.TablixColumnHierarchy, out bool rowDynamicGroups, out bool rowHasHeaders);
            if (colCount < rowLeafCount)
            {
                string message = String.Format(Resources.NumberLeafsRowsMustBeLessOrEqualToColumns);
                validationEntryList.Add(new ValidationEntry(Severity.Error, message, this));
            }

            foreach (TablixRow row in _tablixRows)
            {
                if (row.TablixCells.Count < rowLeafCount)
                {
                    string message = Resources.CellsMissingForColumns;
                    validationEntryList.Add(new ValidationEntry(Severity.Error, message, row));
                }
            }

            // The leaf count of the row hierarchy must not exceed the number of body rows.
            var colLeafCount = GetLeafCount(tablix.TablixRowHierarchy, out bool colDynamicGroups, out bool colHasHeaders);
            if (rowCount < colLeafCount)
            {
                string message = Resources.NumberLeafsColumnsMustBeLessOrEqualToRows;
                validationEntryList.Add(new ValidationEntry(Severity.Error, message, this));
            }

            // The page-break warnings below are raised only when isDynamic is set, and as written
            // it is true for any body with at least one column.
            var isDynamic = rowDynamicGroups || colHasHeaders || (colCount > 0);

            // Ensure that there is a single Cell that creates each cell.
            var cellCreatedAlready = new bool[rowCount, colCount];
            // The grid is sized by the declared rows and columns. Cells beyond colCount are never
            // examined, and a row with fewer cells stops early.
            for (var i = 0; i < rowCount; i++)
            {
                TablixRow row = _tablixRows[i];
                for (int k = 0; k < colCount && k < row.TablixCells.Count; k++)
                {
                    var cell = row.TablixCells[k];
                    // A position already covered by an earlier cell's span must have no contents
                    // of its own.
                    if (cellCreatedAlready[i, k])
                    {
                        if (cell.CellContents != null)
                        {
                            string message = Resources.SpannedCellHasCellContents;
                            validationEntryList.Add(new ValidationEntry(Severity.Error, message, cell));
                        }
                    }
                    else
                    {
                        // An uncovered position must hold CellContents, and this error is
                        // attributed to the body rather than to the cell.
                        if (cell.CellContents == null)
                        {
                            var error = ValidationReportException.MissingRequiredElement(nameof(TablixCell), nameof(CellContents));
                            validationEntryList.Add(new ValidationEntry(Severity.Error, error.Message, error, this));
                        }
                        else
                        {
                            // Spans mark positions below in the same column and to the right in
                            // the same row, clipped at the grid edge. For example, RowSpan 2 and
                            // ColSpan 3 at (0,0) in a 3x3 grid mark (1,0), (0,1) and (0,2); span
                            // values of 1 or less mark nothing.
                            for (int j = 1; j < cell.CellContents.RowSpan && i + j < rowCount; j++) cellCreatedAlready[i + j, k] = true;
                            for (int j = 1; j < cell.CellContents.ColSpan && k + j < colCount; j++) cellCreatedAlready[i, k + j] = true;
                            if (isDynamic && ReportComponentValidation.ContainsPageBreak(cell.CellContents))
                            {
                                string message = Resources.ContainerReportItemIsUsedForCellReportItem;
                                validationEntryList.Add(new ValidationEntry(Severity.Warning, message, cell));
                            }
                        }
                    }
                }
            }

            // The untyped list is converted to the typed array the interface returns.
            return (ValidationEntry[])validationEntryList.ToArray(typeof(ValidationEntry));
        }

        /// <summary>
        /// Counts leaf members with an explicit stack instead of recursion, and reports whether any
        /// visited member has a Grouping or a TablixHeader. For example, top members A and B, where
        /// B holds three childless members, give 1 + 3 = 4 leaves; B itself is not counted.
        /// </summary>
        private static int GetLeafCount(TablixHierarchy tablixHierarchy, out bool hasDynamicGrouping, out bool hasRowHeaders)
        {
            var count = 0;
            hasDynamicGrouping = false;
            hasRowHeaders = false;

            Stack<TablixMember> members = new();
            foreach (var m in tablixHierarchy.TablixMembers)
                members.Push(m);

            while (members.Count > 0)
            {
                var member = members.Pop();

                if (member.Grouping != null)
                    hasDynamicGrouping = true;
                if (member.TablixHeader != null)
                    hasRowHeaders = true;

                // A null child list is treated like an empty one, which makes the member a leaf.
                if (member.TablixMembers == null || member.TablixMembers.Count == 0)
                    count++; // This is a leaf!
                else
                    foreach (var child in member.TablixMembers)
                        members.Push(child);
            }

            return count;
        }
        #endregion

        #region IReportComponentContainer Members
        /// <summary>
        /// References to the components (typically report items) contained with the current container
        /// </summary>
        public ReportComponentCollection Components
        {
            get
            {
                // Columns are not included as child components.
                IReportComponent[] rptComponents = this.TablixRows.ToArray();
                return new ReportComponentCollection(rptComponents);
            }
        }
        #endregion
        #region Private

        private readonly IList<TablixColumn> _tablixColumns;
        private readonly TablixItems<TablixRow> _tablixRows;
        #endregion
    }
}
