/*
 * Forwards every shown member of Range to one inner Range given at construction, so a subclass
 * only overrides what it wants to change. Getters return the inner range's results, setters write
 * straight through to it, and methods such as Merge and Group act on it. Results that are
 * themselves ranges, such as Cells or MergeArea, come back unwrapped. Equality, hashing and text
 * also come from the inner range.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal abstract class RangeWrapper : Range
    {
        /// <summary>
        /// Set once by the constructor and never reassigned in this class. Every member reads it,
        /// so a null range makes each call fail with NullReferenceException.
        /// </summary>
        private Range range;

        public RangeWrapper(Range range)
        {
            this.range = range;
        }

        /// <summary>
        /// All five arguments pass through unchanged, so the address text is exactly what the inner
        /// range produces for the same style and anchor.
        /// </summary>
        public override string Address(bool rowAbsolute, bool columnAbsolute, GrapeCity.SharpCells.ReferenceStyle ReferenceStyle, bool External, Range RelativeTo)
        {
            return range.Address(rowAbsolute, columnAbsolute, ReferenceStyle, External, RelativeTo);
        }

        public override bool AllowEdit
        {
            get
            {
                return range.AllowEdit;
            }
        }

        /// <summary>
        /// Returns whatever list the inner range gives; its entries are not wrapped.
        /// </summary>
        public override IList Areas
        {
            get
            {
                return range.Areas;
            }
        }

        public override IBorders Borders
        {
            get
            {
                return range.Borders;
            }
        }

        /// <summary>
        /// Internal members are forwarded too, so code in the assembly that reads the cell range
        /// sees the inner range's bounds.
        /// </summary>
        internal override CellRange4 CellRangeOfRange
        {
            get
            {
                return range.CellRangeOfRange;
            }
        }

        /// <summary>
        /// Cells, Columns, Rows, CurrentRegion and MergeArea return the inner range's objects, so
        /// anything done through them bypasses overrides in a subclass of this wrapper.
        /// </summary>
        public override Range Cells
        {
            get
            {
                return range.Cells;
            }
        }

        public override int Column
        {
            get
            {
                return range.Column;
            }
        }

        public override Range Columns
        {
            get
            {
                return range.Columns;
            }
        }

        public override double ColumnWidth
        {
            get
            {
                return range.ColumnWidth;
            }
            // A width set here changes the inner range and is visible through any other reference
            // to it.
            set
            {
                range.ColumnWidth = value;
            }
        }

        public override int Count
        {
            get
            {
                return range.Count;
            }
        }

        public override Range CurrentRegion
        {
            get
            {
                return range.CurrentRegion;
            }
        }

        public override IFontFormat Font
        {
            get
            {
                return range.Font;
            }
        }

        public override FormatConditionCollection FormatConditions
        {
            get
            {
                return range.FormatConditions;
            }
        }

        /// <summary>
        /// Formula, FormulaHidden and FormulaR1C1 read and write the inner range, so a formula set
        /// here is what the inner range reports back.
        /// </summary>
        public override string Formula
        {
            get
            {
                return range.Formula;
            }
            set
            {
                range.Formula = value;
            }
        }

        public override NullableBool FormulaHidden
        {
            get
            {
                return range.FormulaHidden;
            }
            set
            {
                range.FormulaHidden = value;
            }
        }

        public override string FormulaR1C1
        {
            get
            {
                return range.FormulaR1C1;
            }
            set
            {
                range.FormulaR1C1 = value;
            }
        }

        /// <summary>
        /// Grouping acts on the inner range, and Ungroup below reverses it through the same range.
        /// </summary>
        public override void Group()
        {
            range.Group();
        }

        /// <summary>
        /// Enumeration yields exactly what the inner range yields, with no wrapping of items.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            return range.GetEnumerator();
        }

        public override NullableBool HasFormula
        {
            get
            {
                return range.HasFormula;
            }
        }

        /// <summary>
        /// Height and Width are read-only here, while RowHeight and ColumnWidth can be set.
        /// </summary>
        public override int Height
        {
            get
            {
                return range.Height;
            }
        }

        public override NullableBool Hidden
        {
            get
            {
                return range.Hidden;
            }
            set
            {
                range.Hidden = value;
            }
        }

        internal override GrapeCity.SharpCells.HAlign HorizontalAlignment
        {
            get
            {
                return range.HorizontalAlignment;
            }
            set
            {
                range.HorizontalAlignment = value;
            }
        }

        public override IList Hyperlinks
        {
            get
            {
                return range.Hyperlinks;
            }
        }

        public override int IndentLevel
        {
            get
            {
                return range.IndentLevel;
            }
            set
            {
                range.IndentLevel = value;
            }
        }

        public override IInteriorFormat Interior
        {
            get
            {
                return range.Interior;
            }
        }

        public override int ListHeaderRows
        {
            get
            {
                return range.ListHeaderRows;
            }
        }

        /// <summary>
        /// Equality is decided by the inner range's Equals with obj passed unchanged, and
        /// GetHashCode below uses the same inner object.
        /// </summary>
        public override bool Equals(object obj)
        {
            return range.Equals(obj);
        }

        public override int GetHashCode()
        {
            return range.GetHashCode();
        }

        public override NullableBool Locked
        {
            get
            {
                return range.Locked;
            }
            set
            {
                range.Locked = value;
            }
        }

        /// <summary>
        /// The across flag is passed straight on. Unmerge and MergeCells below also act on the
        /// inner range.
        /// </summary>
        public override void Merge(bool across)
        {
            range.Merge(across);
        }

        /// <summary>
        /// The indices go unchanged to the inner range, which applies its own base and bounds
        /// checks.
        /// </summary>
        public override Range this[int rowIndex, int columnIndex]
        {
            get
            {
                return range[rowIndex, columnIndex];
            }
        }

        public override void Unmerge()
        {
            range.Unmerge();
        }

        public override void Ungroup()
        {
            range.Ungroup();
        }

        public override Range MergeArea
        {
            get
            {
                return range.MergeArea;
            }
        }

        public override NullableBool MergeCells
        {
            get
            {
                return range.MergeCells;
            }
            set
            {
                range.MergeCells = value;
            }
        }

        /// <summary>
        /// Returns the inner range's DefinedName2; the wrapper holds no name of its own.
        /// </summary>
        public override DefinedName2 Name
        {
            get
            {
                return range.Name;
            }
        }

        public override string NumberFormat
        {
            get
            {
                return range.NumberFormat;
            }
            set
            {
                range.NumberFormat = value;
            }
        }

        /// <summary>
        /// The IntegerWrapper is passed through as-is in both directions.
        /// </summary>
        internal override IntegerWrapper TextOrientationValue
        {
            get
            {
                return range.TextOrientationValue;
            }
            set
            {
                range.TextOrientationValue = value;
            }
        }

        public override int OutlineLevel
        {
            get
            {
                return range.OutlineLevel;
            }
            set
            {
                range.OutlineLevel = value;
            }
        }

        /// <summary>
        /// The page break, reading order and alignment members are internal, but they are forwarded
        /// like the public ones.
        /// </summary>
        internal override GrapeCity.SharpCells.PageBreak PageBreak
        {
            get
            {
                return range.PageBreak;
            }
            set
            {
                range.PageBreak = value;
            }
        }

        internal override GrapeCity.SharpCells.ReadingOrder ReadingOrderUniform
        {
            get
            {
                return range.ReadingOrderUniform;
            }
            set
            {
                range.ReadingOrderUniform = value;
            }
        }

        public override int Row
        {
            get
            {
                return range.Row;
            }
        }

        public override double RowHeight
        {
            get
            {
                return range.RowHeight;
            }
            set
            {
                range.RowHeight = value;
            }
        }

        public override Range Rows
        {
            get
            {
                return range.Rows;
            }
        }

        public override bool ShowDetail
        {
            get
            {
                return range.ShowDetail;
            }
            set
            {
                range.ShowDetail = value;
            }
        }

        public override NullableBool ShrinkToFit
        {
            get
            {
                return range.ShrinkToFit;
            }
            set
            {
                range.ShrinkToFit = value;
            }
        }

        /// <summary>
        /// Read-only: the shared style belongs to the inner range and has no setter on the wrapper.
        /// </summary>
        internal override StyleBase SharedStyle
        {
            get
            {
                return range.SharedStyle;
            }
        }

        public override NullableBool Summary
        {
            get
            {
                return range.Summary;
            }
        }

        public override string Text
        {
            get
            {
                return range.Text;
            }
        }

        public override NullableBool UseStandardHeight
        {
            get
            {
                return range.UseStandardHeight;
            }
            set
            {
                range.UseStandardHeight = value;
            }
        }

        public override NullableBool UseStandardWidth
        {
            get
            {
                return range.UseStandardWidth;
            }
            set
            {
                range.UseStandardWidth = value;
            }
        }

        /// <summary>
        /// Cell values are stored on the inner range; the wrapper keeps no value of its own.
        /// </summary>
        public override object Value
        {
            get
            {
                return range.Value;
            }
            set
            {
                range.Value = value;
            }
        }

        internal override GrapeCity.SharpCells.VAlign VerticalAlignment
        {
            get
            {
                return range.VerticalAlignment;
            }
            set
            {
                range.VerticalAlignment = value;
            }
        }

        public override int Width
        {
            get
            {
                return range.Width;
            }
        }

        public override NullableBool WrapText
        {
            get
            {
                return range.WrapText;
            }
            set
            {
                range.WrapText = value;
            }
        }

        /// <summary>
        /// Returns the inner range's sheet, so a wrapper reports the same location as the range it
        /// wraps.
        /// </summary>
        public override Worksheet4 Worksheet
        {
            get
            {
                return range.Worksheet;
            }
        }
        /// <summary>
        /// The text form comes from the inner range, so a wrapper prints the same as what it wraps.
        /// </summary>
        public override string ToString()
        {
            return range.ToString();
        }
    }
}
