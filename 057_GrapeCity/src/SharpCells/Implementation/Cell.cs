/*
 * Holds one worksheet cell: its row and column, its formatting record and a swappable value object
 * whose kind (blank, label, number, boolean, error, formula, merged) follows whatever was last
 * assigned. The Value setter picks a private Set helper from the runtime type of the input. Each
 * helper either updates the current value object in place when its kind already matches, or
 * installs a new one. Every installation goes through the impl property, which also keeps the
 * worksheet's FormulaCells collection and the cached cell type in step. Formula text is parsed
 * relative to the cell's own row and column.
 */
namespace GrapeCity.SharpCells.Implementation
{
    using GrapeCity.SharpCells.MSApi;
    using System;
    using System.ComponentModel;
    using System.Globalization;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class Cell
    {
        /// <summary>
        /// Gates the '=' check in SetStringValue; while false, text starting with '=' is stored as
        /// a plain label.
        /// </summary>
        private bool parseFormulas;
        /// <summary>
        /// Current value object; assign it only through the impl property so FormulaCells and
        /// _cellType are updated with it.
        /// </summary>
        private GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.CellValueBase _impl;
        /// <summary>
        /// Cached copy of _impl.CellType, refreshed on every impl assignment and read by the
        /// CellType property.
        /// </summary>
        private CellType _cellType;
        private int row;
        private int column;
        private GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.XfRecord cellXf;
        private WorksheetData worksheet;

        internal Cell(WorksheetData worksheet, int row, int column, GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.XfRecord cellXf)
        {
            this.worksheet = worksheet;
            this.row = row;
            this.column = column;
            this.cellXf = cellXf;
            // Assigning through the property rather than the field also initialises _cellType, so
            // a new cell reports the blank kind.
            this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.BlankCellValue();
        }

        /// <summary>
        /// Builds a separate XfRecord from this cell's XfData in the workbook's XfTable instead of
        /// handing cellXf to the copy. The value is then copied through the Value setter, so it
        /// goes through the same type dispatch again.
        /// </summary>
        public Cell Clone()
        {
            GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.XfRecord xf = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.XfRecord(this.worksheet.Workbook.XfTable, this.cellXf.XfData);
            return new Cell(this.worksheet, this.row, this.column, xf) { 
                Value = this.Value
             };
        }

        /// <summary>
        /// Byte, SByte and Char are not in the list, so they fall through to the ToString branch of
        /// the Value setter; a byte 7 is stored as the label "7".
        /// </summary>
        private static bool IsNumericType(Type type)
        {
            if (type.IsArray)
            {
                return false;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The cell becomes a merged placeholder whose value object is built from the given cell.
        /// </summary>
        internal void Merge(Cell cell)
        {
            this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.MergedCellValue(cell);
        }

        /// <summary>
        /// Only merged placeholders are reset to blank; any other value is left as it is.
        /// </summary>
        internal void Unmerge()
        {
            if (this.impl.CellType == CellType.Merged)
            {
                this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.BlankCellValue();
            }
        }

        private void SetBlankValue()
        {
            this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.BlankCellValue();
        }

        /// <summary>
        /// Reuses the existing error object when the cell already holds an error, and replaces it
        /// otherwise.
        /// </summary>
        private void SetErrorValue(BoolErr value)
        {
            if (this.impl.CellType != CellType.Error)
            {
                this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ErrorCellValue(value);
            }
            else
            {
                this.impl.Value = value;
            }
        }

        private void SetFormulaValue(GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaExpression formula)
        {
            this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaCellValue(formula, this.BaseCell);
        }

        /// <summary>
        /// An empty string clears the cell instead of storing an empty label.
        /// </summary>
        private void SetStringValue(string value)
        {
            if (value.Length == 0)
            {
                this.SetBlankValue();
                return;
            }
            // If parsing throws FormatException, the text is kept and stored as an ordinary label
            // below. Other exceptions propagate.
            if (this.parseFormulas && (value[0] == '='))
            {
                try
                {
                    this.Formula = value;
                    return;
                }
                catch (FormatException)
                {
                }
            }
            // An existing label object is updated in place; any other kind is replaced by a new
            // label.
            if (this.impl.CellType != CellType.Label)
            {
                this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.LabelCellValue(value);
            }
            else
            {
                this.impl.Value = value;
            }
        }

        public object Value
        {
            get
            {
                return this.impl.Value;
            }
            // Dispatch order: null clears the cell, a merged cell forwards the value unchanged to
            // its merged object, and otherwise the exact runtime type picks the helper. Types not
            // matched fall back to their ToString text.
            set
            {
                if (value == null)
                {
                    this.SetBlankValue();
                }
                else if (this.CellType == CellType.Merged)
                {
                    // The type dispatch is skipped, so the merged value object receives the raw
                    // input.
                    this.impl.Value = value;
                }
                else
                {
                    Type type = value.GetType();
                    if (type == typeof(string))
                    {
                        this.SetStringValue((string) value);
                    }
                    else if (IsNumericType(type))
                    {
                        // The number goes through its string form before conversion; for example,
                        // the int 42 becomes "42" and then 42.0.
                        this.SetNumberValue(Convert.ToDouble(value.ToString()));
                    }
                    else if (type == typeof(GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaExpression))
                    {
                        this.SetFormulaValue((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaExpression) value);
                    }
                    else if (type == typeof(DateTime))
                    {
                        // Dates are stored as numbers in OLE Automation form: whole days plus a
                        // fractional time of day, so noon adds 0.5.
                        this.SetNumberValue(((DateTime) value).ToOADate());
                    }
                    else if (type == typeof(bool))
                    {
                        this.SetBooleanValue((bool) value);
                    }
                    else if (type == typeof(BoolErr))
                    {
                        this.SetErrorValue((BoolErr) value);
                    }
                    else
                    {
                        this.SetStringValue(value.ToString());
                    }
                }
            }
        }

        private void SetBooleanValue(bool value)
        {
            if (this.impl.CellType != CellType.Boolean)
            {
                this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.BooleanCellValue(value);
            }
            else
            {
                this.impl.Value = value;
            }
        }

        /// <summary>
        /// Reuses the existing number object when the kind already matches, as the boolean and
        /// error helpers do.
        /// </summary>
        private void SetNumberValue(double value)
        {
            if (this.impl.CellType != CellType.Number)
            {
                this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.NumberCellValue(value);
            }
            else
            {
                this.impl.Value = value;
            }
        }

        public int Row
        {
            get
            {
                return this.row;
            }
        }

        internal GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.XfRecord CellXf
        {
            get
            {
                return this.cellXf;
            }
            set
            {
                this.cellXf = value;
            }
        }

        /// <summary>
        /// The setter removes the cell from FormulaCells when a formula is replaced by a
        /// non-formula, and adds it when a formula is installed. It then caches the new kind in
        /// _cellType.
        /// </summary>
        private GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.CellValueBase impl
        {
            get
            {
                return this._impl;
            }
            set
            {
                if ((this._impl is GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaCellValue) && !(value is GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaCellValue))
                {
                    this.worksheet.FormulaCells.Remove(this);
                }
                else if (value is GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaCellValue)
                {
                    this.worksheet.FormulaCells.Add(this);
                }
                this._impl = value;
                this._cellType = this._impl.CellType;
            }
        }

        /// <summary>
        /// The reference is built with the column first and the row second.
        /// </summary>
        private GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ReferenceTypes.Cell BaseCell
        {
            get
            {
                return new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.ReferenceTypes.Cell(this.column, this.row);
            }
        }

        /// <summary>
        /// Empty text clears the cell. Otherwise the text is parsed in A1 style relative to this
        /// cell. A parse whose formula data has zero length leaves the cell blank, and a
        /// NotSupportedException while building the formula stores the original text as a label.
        /// </summary>
        public string Formula
        {
            get
            {
                return this.impl.Formula;
            }
            set
            {
                if (value.Length != 0)
                {
                    // Parsing happens outside the try, so parse errors reach the caller;
                    // SetStringValue relies on this to catch FormatException.
                    GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaExpression expression = GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaExpression.Parse(value, this.worksheet.Workbook, this.worksheet, ReferenceStyle.A1, this.row, this.column);
                    try
                    {
                        if (expression.Data.FormulaLength > 0)
                        {
                            this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaCellValue(expression, this.BaseCell);
                        }
                        else
                        {
                            this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.BlankCellValue();
                        }
                    }
                    catch (NotSupportedException)
                    {
                        this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.LabelCellValue(value);
                    }
                }
                else
                {
                    this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.BlankCellValue();
                }
            }
        }

        public string FormulaR1C1
        {
            get
            {
                return this.impl.FormulaR1C1;
            }
            set
            {
                // Unlike Formula, this setter does no empty-text or NotSupportedException
                // handling; it parses in R1C1 style and always installs a formula value.
                GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaExpression expression = GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaExpression.Parse(value, this.worksheet.Workbook, this.worksheet, ReferenceStyle.R1C1, this.row, this.column);
                this.impl = new GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaCellValue(expression, this.BaseCell);
            }
        }

        /// <summary>
        /// Returns the cached kind rather than asking _impl, so it is only current because every
        /// assignment goes through impl.
        /// </summary>
        internal CellType CellType
        {
            get
            {
                return this._cellType;
            }
        }

        public bool HasFormula
        {
            get
            {
                return (this.impl is GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaCellValue);
            }
        }

        /// <summary>
        /// Throws ApplicationException unless the cell currently holds a formula.
        /// </summary>
        internal GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaExpression FormulaInternal
        {
            get
            {
                if (this.impl.CellType == CellType.Formula)
                {
                    return ((GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.FormulaCellValue) this.impl).Expression;
                }
                throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal.StringResources.GetString("InvalidGet"), new object[] { "cell contains formula" }));
            }
        }

        /// <summary>
        /// Moves the cell in place and returns the same instance; later BaseCell and formula
        /// parsing use the new position.
        /// </summary>
        internal Cell Shift(int row, int column)
        {
            this.row = row;
            this.column = column;
            return this;
        }

        public int Column
        {
            get
            {
                return this.column;
            }
        }
    }
}
