/*
 * Models a matrix data region: one corner, column and row groupings, and the rows and columns of
 * cells, each wired back to the matrix as its Parent when added. Components and ReportItemsInScope
 * flatten these parts into single lists. ChildScopes exposes only the first row and column
 * grouping; ColumnGrouping reaches the next column grouping through the matrix's collection.
 * Validate checks that the static row and column counts agree with MatrixRows, MatrixColumns and
 * the cells, adds section and page-break notes, then runs the corner's and the base region's
 * checks. GetExpressions appends every grouping's dynamic expressions to the base list.
 */
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    [LocalizedDisplayName("MatrixDisplayName")]
    [ToolboxItem(false)]
    public sealed class Matrix : DataRegion, IReportComponentContainer
    {
        /// <summary>
        /// Initial value of _cellDataElementName, so a new matrix names its cell data element with
        /// this string until CellDataElementName is set.
        /// </summary>
        internal static readonly string CellDataElementNameDefault = "Cell";

        private LayoutDirection _layoutDirection;
        private int _groupsBeforeRowHeader;
        /// <summary>
        /// Starts non-null so a new matrix always has a corner, but the Corner setter accepts null,
        /// so every reader checks for null before using it.
        /// </summary>
        private Corner _corner = new Corner();
        /// <summary>
        /// The four collections are readonly and exposed only through getters, so the ItemAdded
        /// handlers attached in the constructor stay attached for the matrix's whole life.
        /// </summary>
        private readonly ColumnGroupingCollection _columnGroupings = new ColumnGroupingCollection();
        private readonly RowGroupingCollection _rowGroupings = new RowGroupingCollection();
        private readonly MatrixRowCollection _matrixRows = new MatrixRowCollection();
        private readonly MatrixColumnCollection _matrixColumns = new MatrixColumnCollection();
        private string _cellDataElementName = CellDataElementNameDefault;
        private DataElementOutput _cellDataElementOutput = DataElementOutput.Output;

        /// <summary>
        /// Initializes a new instance of the <see cref="Matrix" /> class.
        /// </summary>
        public Matrix()
        {
            // Set here rather than in the field initializer because an initializer cannot refer to
            // this; Components includes the corner only while its Parent is non-null.
            _corner.Parent = this;

            // if users set Collection property to a non-null object in designer,
            // we want to make sure the parent is still set properly
            MatrixRows.ItemAdded += new ItemChangedHandler<MatrixRow>(MatrixRows_ItemAdded);
            // Each added ColumnGrouping gets this matrix as Parent, which ColumnGrouping relies on
            // to find its parent scope and the grouping that follows it in ColumnGroupings.
            ColumnGroupings.ItemAdded += new ItemChangedHandler<ColumnGrouping>(ColumnGroupings_ItemAdded);
            RowGroupings.ItemAdded += new ItemChangedHandler<RowGrouping>(RowGroupings_ItemAdded);
        }
        private void MatrixRows_ItemAdded(object sender, ItemChangeEventArgs<MatrixRow> e)
        {
            e.Value.Parent = this;
        }

        private void ColumnGroupings_ItemAdded(object sender, ItemChangeEventArgs<ColumnGrouping> e)
        {
            e.Value.Parent = this;
        }

        private void RowGroupings_ItemAdded(object sender, ItemChangeEventArgs<RowGrouping> e)
        {
            e.Value.Parent = this;
        }

        /// <summary>
        /// Gets or sets the <see cref="PageReportModel.Corner" /> instance.
        /// </summary>
        /// <value>The <see cref="PageReportModel.Corner" /> instance.</value>
        public Corner Corner
        {
            get
            {
                return _corner;
            }
            set
            {
                // A null corner is allowed; Components, ChildScopes, ReportItemsInScope and
                // Validate then skip it. The previous corner's Parent is left unchanged.
                _corner = value;
                if (_corner != null)
                {
                    _corner.Parent = this;
                }
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="GrapeCity.ActiveReports.PageReportModel.ColumnGrouping" /> objects.
        /// </summary>
        public ColumnGroupingCollection ColumnGroupings
        {
            get
            {
                return _columnGroupings;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="GrapeCity.ActiveReports.PageReportModel.RowGrouping" /> objects.
        /// </summary>
        public RowGroupingCollection RowGroupings
        {
            get
            {
                return _rowGroupings;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="GrapeCity.ActiveReports.PageReportModel.MatrixRow" /> objects.
        /// </summary>
        public MatrixRowCollection MatrixRows
        {
            get
            {
                return _matrixRows;
            }
        }

        public MatrixColumnCollection MatrixColumns
        {
            get
            {
                return _matrixColumns;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="GrapeCity.ActiveReports.PageReportModel.LayoutDirection" /> enumeration value that returns the direction that columns flow.
        /// </summary>
        /// <value>The <see cref="GrapeCity.ActiveReports.PageReportModel.LayoutDirection" /> enumeration value that returns the direction that columns flow from left or right.</value>
        public LayoutDirection LayoutDirection
        {
            get
            {
                return _layoutDirection;
            }
            set
            {
                // The value is checked by ReportValidator before it is stored, so the field
                // changes only after that check returns.
                ReportValidator.ValidateEnum(value, typeof(LayoutDirection));
                _layoutDirection = value;
            }
        }

        /// <summary>
        /// Gets or sets the value that returns the number of row groups that occur before the columns.
        /// </summary>
        /// <value>The value that returns the number of row groups that occur before the columns.</value>
        public int GroupsBeforeRowHeaders
        {
            get
            {
                return _groupsBeforeRowHeader;
            }
            set
            {
                // Checked through ReportValidator before assignment, like the enum properties.
                ReportValidator.ValidateInteger(value);
                _groupsBeforeRowHeader = value;
            }
        }

        /// <summary>Gets or sets the name of the cell data element.</summary>
        /// <value>The name of the cell data element.</value>
        public string CellDataElementName
        {
            get
            {
                return _cellDataElementName;
            }
            set
            {
                // Null is stored as an empty string, so with the non-null default the getter never
                // returns null.
                if (value == null)
                {
                    value = "";
                }
                _cellDataElementName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates how the cell data should be output.
        /// </summary>
        /// <value>The value that indicates how the cell data should be output.</value>
        public DataElementOutput CellDataElementOutput
        {
            get
            {
                return _cellDataElementOutput;
            }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(DataElementOutput));
                _cellDataElementOutput = value;
            }
        }

        public ReportComponentCollection Components
        {
            get
            {
                // Order of the result is corner, matrix rows, row groupings, column groupings; the
                // corner is left out when null or when its Parent has been cleared.
                IEnumerable<IReportComponent> col1 = Array.Empty<IReportComponent>();
                IEnumerable<IReportComponent> col2;
                if (this.Corner != null && this.Corner.Parent != null)
                    col1 = new IReportComponent[] { this.Corner };
                col2 = col1.Concat(MatrixRows.Cast<IReportComponent>()).Concat(RowGroupings.Cast<IReportComponent>()).Concat(ColumnGroupings.Cast<IReportComponent>());
                return new ReportComponentCollection(col2.ToArray());
            }
        }

        /// <summary>
        /// Only the first row grouping and the first column grouping are direct children; the
        /// column groupings after the first are reached through each ColumnGrouping's own
        /// ChildScopes, which adds the next grouping in ColumnGroupings.
        /// </summary>
        public override IEnumerable ChildScopes
        {
            get
            {
                ArrayList scopes = new ArrayList();

                // Add scopes in the Corner
                if (this.Corner != null && this.Corner.ReportItems.Count > 0 && this.Corner.ReportItems[0] is IScopeDefinition)
                {
                    // Only the corner's first report item is considered, and only when it defines
                    // a scope itself.
                    scopes.Add(this.Corner.ReportItems[0]);
                }

                // Add row grouping
                if (RowGroupings.Count > 0)
                {
                    scopes.Add(RowGroupings[0]);
                }

                // Add column grouping
                if (ColumnGroupings.Count > 0)
                {
                    scopes.Add(ColumnGroupings[0]);
                }

                // Add all scope contained within report item in scope
                foreach (ReportItem ri in this.ReportItemsInScope)
                {
                    if (ri is IScopeDefinition)
                    {
                        scopes.Add(ri);
                    }
                }

                return scopes;
            }
        }

        /// <summary>
        /// Collects items in a fixed order: corner items, then every cell's items row by row, then
        /// each row grouping's scope items, then each column grouping's scope items.
        /// </summary>
        public override IEnumerable ReportItemsInScope
        {
            get
            {
                ArrayList reportItems = new ArrayList();
                // Add report items contained in Corner
                if (this.Corner != null)
                {
                    reportItems.AddRange(this.Corner.ReportItems);
                }

                //  Add report items contained in table cell
                foreach (MatrixRow row in MatrixRows)
                {
                    foreach (MatrixCell cell in row.MatrixCells)
                    {
                        reportItems.AddRange(cell.ReportItems);
                    }
                }

                // Add all authored report items
                foreach (RowGrouping rg in RowGroupings)
                {
                    // The cast to IScopeDefinition is needed because the groupings implement
                    // ReportItemsInScope explicitly.
                    foreach (ReportItem ri in ((IScopeDefinition)rg).ReportItemsInScope)
                    {
                        reportItems.Add(ri);
                    }
                }

                foreach (ColumnGrouping cg in ColumnGroupings)
                {
                    foreach (ReportItem ri in ((IScopeDefinition)cg).ReportItemsInScope)
                    {
                        reportItems.Add(ri);
                    }
                }

                return reportItems;
            }
        }

        /// <summary>
        /// Validates the structure of this <see cref="Matrix" />, its corner and its base data region.
        /// </summary>
        /// <param name="context"> <see cref="ValidationContext"/> for determining errors</param>
        /// <returns>The validation entries found.</returns>
        public override ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            var vtl = new List<ValidationEntry>();

            // Running totals for the static-count checks below; the "WithStatics" counters count
            // groupings that have any statics, not the statics themselves.
            int staticColumnsCount = 0;
            int staticRowsCount = 0;
            int columnsWithStaticsCount = 0;
            int rowsWithStaticsCount = 0;

            // Each missing required collection produces its own error, so an empty matrix gets
            // four entries here before the count checks run.
            if (ColumnGroupings.Count == 0)
            {
                var mre = ValidationReportException.MissingRequiredElement(nameof(Matrix), nameof(ColumnGroupings));
                vtl.Add(new ValidationEntry(Severity.Error, mre.Message, mre, this));
            }
            if (RowGroupings.Count == 0)
            {
                var mre = ValidationReportException.MissingRequiredElement(nameof(Matrix), nameof(RowGroupings));
                vtl.Add(new ValidationEntry(Severity.Error, mre.Message, mre, this));
            }
            if (MatrixRows.Count == 0)
            {
                var mre = ValidationReportException.MissingRequiredElement(nameof(Matrix), nameof(MatrixRows));
                vtl.Add(new ValidationEntry(Severity.Error, mre.Message, mre, this));
            }
            if (MatrixColumns.Count == 0)
            {
                var mre = ValidationReportException.MissingRequiredElement(nameof(Matrix), nameof(MatrixColumns));
                vtl.Add(new ValidationEntry(Severity.Error, mre.Message, mre, this));
            }

            // Count static columns
            bool already = false;
            // Only one column grouping may hold static columns. Example: static counts 2, 0, 3
            // give staticColumnsCount 5 and columnsWithStaticsCount 2; the error is added once, at
            // the third grouping, because already is then set.
            foreach (ColumnGrouping cg in ColumnGroupings)
            {
                staticColumnsCount += cg.StaticColumns.Count;
                if (cg.StaticColumns.Count > 0)
                    columnsWithStaticsCount++;

                if (!already && columnsWithStaticsCount > 1)
                {
                    string str = string.Format(
                        AssemblyResources.Resources.bprg,
                        this.Name);
                    vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
                    already = true;
                }
            }
            // With static columns, MatrixColumns must have at least as many entries as there are
            // static columns; e.g. 3 statics and 2 MatrixColumns gives an error. With no static
            // columns there must be exactly one MatrixColumn.
            if (staticColumnsCount > 0 && MatrixColumns.Count < staticColumnsCount)
            {
                string str = string.Format(
                    AssemblyResources.Resources.bpre, 
                    this.Name);
                vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
            }
            if (staticColumnsCount == 0 && MatrixColumns.Count != 1)
            {
                string str = string.Format(
                    AssemblyResources.Resources.bprj,
                    this.Name);
                vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
            }

            // Count static rows
            already = false;
            // Same single-grouping rule as for columns, with its own message and its own already
            // flag reset just above.
            foreach (RowGrouping rg in RowGroupings)
            {
                staticRowsCount += rg.StaticRows.Count;
                if (rg.StaticRows.Count > 0)
                    rowsWithStaticsCount++;
                if (rowsWithStaticsCount > 1 && !already)
                {
                    string str = string.Format(
                        AssemblyResources.Resources.bprh,
                        this.Name);
                    vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
                    already = true;
                }
            }
            // Rows are stricter than columns: with static rows, MatrixRows must equal the static
            // row count exactly, so 2 static rows need exactly 2 rows; without statics exactly one
            // row is required.
            if (staticRowsCount > 0 && MatrixRows.Count != staticRowsCount)
            {
                string str = string.Format(
                    AssemblyResources.Resources.bprf,
                    this.Name);
                vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
            }
            if (staticRowsCount == 0 && MatrixRows.Count != 1)
            {
                string str = string.Format(
                    AssemblyResources.Resources.bprk,
                    this.Name);
                vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
            }
            // Each matrix row with fewer cells than the static column count adds its own error, so
            // two short rows give two entries; with no static columns the cell counts are not
            // checked here.
            if (staticColumnsCount > 0)
            {
                foreach (MatrixRow mr in MatrixRows)
                {
                    if (mr.MatrixCells.Count < staticColumnsCount)
                    {
                        string str = string.Format(
                            AssemblyResources.Resources.bpri,
                            this.Name);
                        vtl.Add(new ValidationEntry(Severity.Error, str, new InvalidOperationException(str), this));
                    }
                }
            }

            // A matrix that starts a new section gets information entries: one naming the section
            // found by ReportComponentValidation when that name is non-empty, and one for each row
            // grouping that also starts a new section.
            if (this.NewSection)
            {
                string go = ReportComponentValidation.FindNewSectionName(this);
                if (!string.IsNullOrEmpty(go))
                {
                    var msg = string.Format(AssemblyResources.Resources.bpny,
                        this.Name, go);
                    vtl.Add(new ValidationEntry(Severity.Information, msg, this));
                }
                foreach (RowGrouping rgrp in _rowGroupings)
                {
                    var gp = rgrp.DynamicRows.Grouping;
                    if (gp.NewSection)
                    {
                        var msg = string.Format(AssemblyResources.Resources.bpnz,
                        this.Name, gp.Name);
                        vtl.Add(new ValidationEntry(Severity.Information, msg, this));
                    }
                }
            }
            else
            {
                // Data region without a section that has more than one group starting a new section
                int newSectRowGrps = 0;
                foreach (RowGrouping rgrp in _rowGroupings)
                {
                    if (rgrp.DynamicRows.Grouping.NewSection)
                        newSectRowGrps++;
                }
                if (newSectRowGrps > 1)
                {
                    var msg = string.Format(AssemblyResources.Resources.bpuy,
                    this.Name);
                    vtl.Add(new ValidationEntry(Severity.Information, msg, this));
                }
            }

            // Page breaks on a matrix inside a fixed page only yield an information entry, whose
            // message is formatted with the runtime type and the name.
            if (ReportComponentValidation.IsInFixedPage(this))
            {
                if (PageBreakAtEnd || PageBreakAtStart)
                {
                    var msg = string.Format(AssemblyResources.Resources.bpud,
                    this.GetType(), this.Name);
                    vtl.Add(new ValidationEntry(Severity.Information, msg, this));
                }
            }

            // The corner's check that it holds exactly one report item runs only when a corner is
            // present; the base data region's entries come last.
            if (_corner != null)
                vtl.AddRange(_corner.Validate(context));
            vtl.AddRange(base.Validate(context));
            return vtl.ToArray();
        }

        /// <summary>
        /// Gets all expression in this <see cref="Matrix" />.
        /// </summary>
        public override ExpressionInfo[] GetExpressions()
        {
            // Result order is base expressions, then each row grouping's DynamicRows expressions,
            // then each column grouping's DynamicColumns expressions, with every list flattened by
            // Aggregate into one List. DynamicColumnsRows supplies Visibility.Hidden or an
            // empty-string expression first, then sort, grouping and subtotal expressions.
            var exps = base.GetExpressions().Concat(
                this.RowGroupings.Cast<RowGrouping>().Select(t => t.DynamicRows.GetExpressions())
                    .Aggregate(new List<ExpressionInfo>(), (l, e) =>
                    {
                        l.AddRange(e);
                        return l;
                    })).Concat(this.ColumnGroupings.Cast<ColumnGrouping>().Select(t => t.DynamicColumns.GetExpressions())
                        .Aggregate(new List<ExpressionInfo>(), (l, e) =>
                        {
                            l.AddRange(e);
                            return l;
                        }));
            // Null entries, such as an unset sort expression, are dropped so callers get only real
            // expressions.
            return exps.Where(x => x != null).ToArray();
        }

    }
}
