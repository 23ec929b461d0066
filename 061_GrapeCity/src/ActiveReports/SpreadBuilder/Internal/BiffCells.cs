/*
 * Holds a spreadsheet builder's cell model in three parts. Internal BIFF cell classes each store a
 * column, an XF (format record) index and one typed value. The public DDCell addresses a cell by
 * row and column and passes every read and write to its DDSheet and to that row's BiffCells
 * collection. DDCells applies a property to a whole rectangle by looking it up by name.
 * BiffMergedCells and MergeArea keep the merged regions that DDCell.MergeArea scans. Values go in
 * through DDCell.SetValue, which picks the cell kind, and come back out through GetValue, which
 * switches on CellValueType to cast to the matching class.
 */
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal {
    /// <summary>
    /// Base class for every internal cell. Each subclass gives two classifications. The boolean and
    /// error classes share CellType.BoolErr but differ in CellValueType, so code that must tell
    /// them apart, such as DDCell.GetValue, has to switch on CellValueType and not on CellType.
    /// </summary>
    internal abstract class BiffCellBase {
        private SheetRow m_parentRow;
        public const int DEFAULT_CELL_XF = 15;
        /// <summary>
        /// The record-level kind of the cell, fixed by each subclass and never stored.
        /// </summary>
        public abstract GrapeCity.SpreadBuilder.Cells.CellTypes CellType {
            get;
        }
        /// <summary>
        /// The kind of value the cell holds. DDCell.GetValue relies on it to choose which subclass
        /// to cast to, so each subclass must report the value type that matches its own class.
        /// </summary>
        public abstract GrapeCity.SpreadBuilder.Cells.CellValueTypes CellValueType {
            get;
        }
        /// <summary>
        /// The -1 initializer is always overwritten, because the only constructor assigns the
        /// caller's column.
        /// </summary>
        private int m_column = -1;
        //
        // Summary:
        //     XF record index for cell
        private int m_xfIndex = -1;
        /// <summary>
        /// Stores the parent row, column and XF index exactly as given, with no range or null
        /// check. BiffLabelCell reaches the workbook through ParentRow, so a label cell needs a
        /// real parent before its text is read or written.
        /// </summary>
        public BiffCellBase(SheetRow parent, int iColumn, int iXFIndex) {
            m_parentRow = parent;
            m_column = iColumn;
            m_xfIndex = iXFIndex;
        }
        public SheetRow ParentRow {
            get {
                return m_parentRow;
            }
            set {
                m_parentRow = value;
            }
        }
        public int Column {
            get {
                return m_column;
            }
            set {
                m_column = value;
            }
        }
        public int XFIndex {
            get {
                return m_xfIndex;
            }
            set {
                m_xfIndex = value;
            }
        }
        /// <summary>
        /// Text form of the cell's value. The base class returns an empty string, which blank cells
        /// keep, and each valued subclass overrides it.
        /// </summary>
        public virtual string Value {
            get {
                return string.Empty;
            }
        }
    }
    /// <summary>
    /// Cell holding a double. Its text form does not depend on the current culture.
    /// </summary>
    internal class BiffNumberCell : BiffCellBase {
        private double m_value;
        public BiffNumberCell(SheetRow parent, int iColumn, int iXFIndex) : base(parent, iColumn, iXFIndex) {
        }
        /// <summary>
        /// Formats with the invariant culture, so 1234.5 always becomes "1234.5", even where the
        /// thread's culture would write "1234,5".
        /// </summary>
        public override string Value {
            get {
                return m_value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        public override GrapeCity.SpreadBuilder.Cells.CellTypes CellType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellTypes.Number;
            }
        }
        public override GrapeCity.SpreadBuilder.Cells.CellValueTypes CellValueType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellValueTypes.Number;
            }
        }
        public double ValueNumber {
            get {
                return m_value;
            }
            set {
                m_value = value;
            }
        }
    }
    /// <summary>
    /// Text cell that stores only an index into the owning workbook's SharedStrings table, never
    /// the string itself. -1 means no string has been assigned yet.
    /// </summary>
    internal class BiffLabelCell : BiffCellBase {
        private int m_sharedStringIndex = -1;
        public BiffLabelCell(SheetRow parentRow, int iColumn, int iXFIndex) : base(parentRow, iColumn, iXFIndex) {
        }
        public override GrapeCity.SpreadBuilder.Cells.CellTypes CellType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellTypes.Label;
            }
        }
        public override GrapeCity.SpreadBuilder.Cells.CellValueTypes CellValueType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellValueTypes.SharedString;
            }
        }
        /// <summary>
        /// Returns the shared-string index as text, not the string. Index 7 gives "7", and the
        /// unassigned -1 gives an empty string. Use ValueText to read the characters.
        /// </summary>
        public override string Value {
            get {
                if (m_sharedStringIndex <= -1) {
                    return string.Empty;
                }
                return m_sharedStringIndex.ToString();
            }
        }
        /// <summary>
        /// Looks the string up through the workbook on each read, so it reflects whatever the table
        /// holds at that index.
        /// </summary>
        public string ValueText {
            get {
                if (m_sharedStringIndex != -1) {
                    return ParentWorkbook.SharedStrings[m_sharedStringIndex];
                }
                return string.Empty;
            }
            // Releases the old index before adding the new text, and it does so on every
            // assignment, even when the text is unchanged. The cell's index is then whatever
            // SharedStrings.Add returns, which may differ from the previous one.
            set {
                if (m_sharedStringIndex != -1) {
                    ParentWorkbook.SharedStrings.Release(m_sharedStringIndex);
                }
                m_sharedStringIndex = ParentWorkbook.SharedStrings.Add(value);
            }
        }
        /// <summary>
        /// Read-only view of the raw index, -1 when no text has been set.
        /// </summary>
        internal int SharedStringIndex {
            get {
                return m_sharedStringIndex;
            }
        }
        /// <summary>
        /// Walks ParentRow.Sheet.ParentSheets.OwnerBook on every access. A null link anywhere in
        /// that chain fails here and therefore in both ValueText accessors.
        /// </summary>
        public GrapeCity.SpreadBuilder.Workbook ParentWorkbook {
            get {
                return ParentRow.Sheet.ParentSheets.OwnerBook;
            }
        }
    }
    /// <summary>
    /// Blank cell with no value field. It keeps the base class's empty Value.
    /// </summary>
    internal class BiffBlankCell : BiffCellBase {
        public BiffBlankCell(SheetRow parentRow, int iColumn, int iXFIndex) : base(parentRow, iColumn, iXFIndex) {
        }
        public override GrapeCity.SpreadBuilder.Cells.CellTypes CellType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellTypes.Blank;
            }
        }
        public override GrapeCity.SpreadBuilder.Cells.CellValueTypes CellValueType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellValueTypes.Blank;
            }
        }
    }
    /// <summary>
    /// Error cell. It shares CellType.BoolErr with BiffBoolCell but reports CellValueType.Error.
    /// </summary>
    internal class BiffBoolErrCell : BiffCellBase {
        private GrapeCity.SpreadBuilder.Cells.BiffCellBoolErrValues m_errorValue;
        public BiffBoolErrCell(SheetRow parentRow, int iColumn, int iXFIndex) : base(parentRow, iColumn, iXFIndex) {
        }
        public override GrapeCity.SpreadBuilder.Cells.CellTypes CellType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellTypes.BoolErr;
            }
        }
        public override GrapeCity.SpreadBuilder.Cells.CellValueTypes CellValueType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellValueTypes.Error;
            }
        }
        public GrapeCity.SpreadBuilder.Cells.BiffCellBoolErrValues ValueError {
            get {
                return m_errorValue;
            }
            // The enumeration also holds True and False, but this class rejects both with
            // ArgumentException, because booleans are stored in BiffBoolCell. Every other member
            // is accepted as an error code.
            set {
                if (value == GrapeCity.SpreadBuilder.Cells.BiffCellBoolErrValues.False || value == GrapeCity.SpreadBuilder.Cells.BiffCellBoolErrValues.True) {
                    throw new System.ArgumentException("Cannot set to a bool value.");
                }
                m_errorValue = value;
            }
        }
        /// <summary>
        /// Text comes from SheetConversions.ErrorValueText for the stored error code.
        /// </summary>
        public override string Value {
            get {
                return SheetConversions.ErrorValueText(m_errorValue);
            }
        }
    }
    /// <summary>
    /// Boolean cell. Its CellType is BoolErr, like the error cell's, but its CellValueType is
    /// Boolean.
    /// </summary>
    internal class BiffBoolCell : BiffCellBase {
        private bool m_value;
        public BiffBoolCell(SheetRow parentRow, int iColumn, int iXFIndex) : base(parentRow, iColumn, iXFIndex) {
        }
        public override GrapeCity.SpreadBuilder.Cells.CellTypes CellType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellTypes.BoolErr;
            }
        }
        public override GrapeCity.SpreadBuilder.Cells.CellValueTypes CellValueType {
            get {
                return GrapeCity.SpreadBuilder.Cells.CellValueTypes.Boolean;
            }
        }
        public bool ValueBool {
            get {
                return m_value;
            }
            set {
                m_value = value;
            }
        }
        /// <summary>
        /// Writes the flag as "1" for true and "0" for false.
        /// </summary>
        public override string Value {
            get {
                if (!m_value) {
                    return "0";
                }
                return "1";
            }
        }
    }
}
namespace GrapeCity.SpreadBuilder.Cells {
    /// <summary>
    /// Public handle to one position on a sheet. Row and column are fixed at construction, and the
    /// object keeps no value or format of its own. Every member reads or writes through
    /// ParentSheet, so two DDCell objects at the same position on the same sheet see and change the
    /// same data.
    /// </summary>
    public class DDCell {
        private readonly int m_row;
        private readonly int m_column;
        private DDSheet m_parentSheet;
        internal DDCell(DDSheet parentSheet, int row, int column) {
            m_parentSheet = parentSheet;
            m_row = row;
            m_column = column;
        }
        /// <summary>
        /// The setter rejects null with ArgumentNullException. The internal constructor accepts its
        /// sheet argument without that check.
        /// </summary>
        internal DDSheet ParentSheet {
            get {
                return m_parentSheet;
            }
            set {
                if (value == null) {
                    throw new System.ArgumentNullException("ParentSheet", Resources.ParentSheetCannotBeNull);
                }
                m_parentSheet = value;
            }
        }
        internal int Row {
            get {
                return m_row;
            }
        }
        internal int Column {
            get {
                return m_column;
            }
        }
        /// <summary>
        /// Reports the CellType of the BIFF cell that the sheet returns for this position.
        /// </summary>
        public CellTypes Type {
            get {
                return ParentSheet.GetBiffCell(m_row, m_column, true).CellType;
            }
        }
        /// <summary>
        /// Hands the number to the row's BiffCells collection, obtained through BiffRows with the
        /// flag set to true.
        /// </summary>
        public void SetValue(double dblValue) {
            ParentSheet.BiffRows[m_row, true].BiffCells.SetNumberCell(m_column, dblValue);
        }
        /// <summary>
        /// A null or empty string never becomes a text cell. For example, SetValue("") takes the
        /// GetOrCreateBlank path, while SetValue(" ") stores a one-space text cell.
        /// </summary>
        public void SetValue(string sValue) {
            if (sValue == null || sValue.Length < 1) {
                ParentSheet.BiffRows[m_row, true].BiffCells.GetOrCreateBlank(m_column);
                return;
            }
            ParentSheet.BiffRows[m_row, true].BiffCells.SetTextCell(m_column, sValue);
        }
        /// <summary>
        /// False and True become a boolean cell with that flag. Any other member becomes an error
        /// cell. This matches BiffBoolErrCell.ValueError, which refuses the two boolean members.
        /// </summary>
        public void SetValue(BiffCellBoolErrValues boolerrValue) {
            if (boolerrValue != BiffCellBoolErrValues.False) {
                if (boolerrValue == BiffCellBoolErrValues.True) {
                    ParentSheet.BiffRows[m_row, true].BiffCells.SetBoolCell(m_column, true);
                    return;
                }
            } else {
                ParentSheet.BiffRows[m_row, true].BiffCells.SetBoolCell(m_column, false);
                return;
            }
            ParentSheet.BiffRows[m_row, true].BiffCells.SetErrorCell(m_column, boolerrValue);
        }
        /// <summary>
        /// Takes the same GetOrCreateBlank path that SetValue uses for a null or empty string.
        /// </summary>
        public void SetValueBlank() {
            ParentSheet.BiffRows[m_row, true].BiffCells.GetOrCreateBlank(m_column);
        }
        /// <summary>
        /// Returns null for a blank cell, a string for text and a double for a number. Both error
        /// and boolean cells come back as BiffCellBoolErrValues, and a boolean true becomes
        /// BiffCellBoolErrValues.True. Any such result can therefore be passed straight back to
        /// SetValue(BiffCellBoolErrValues) to reproduce the cell. Any unhandled value type also
        /// yields null.
        /// </summary>
        public object GetValue() {
            GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffCellBase cell = ParentSheet.GetBiffCell(m_row, m_column, true);
            switch (cell.CellValueType) {
            case CellValueTypes.Blank:
                return null;
            case CellValueTypes.Error:
                return ((GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffBoolErrCell)cell).ValueError;
            case CellValueTypes.Boolean:
                return ((GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffBoolCell)cell).ValueBool ? BiffCellBoolErrValues.True : BiffCellBoolErrValues.False;
            case CellValueTypes.SharedString:
                return ((GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffLabelCell)cell).ValueText;
            case CellValueTypes.Number:
                return ((GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffNumberCell)cell).ValueNumber;
            default:
                return null;
            }
        }
        /// <summary>
        /// The getter casts the raw short XF property into the enumeration without checking its
        /// range.
        /// </summary>
        public GrapeCity.SpreadBuilder.Style.HorzAlignments Alignment {
            get {
                return (GrapeCity.SpreadBuilder.Style.HorzAlignments)ParentSheet.GetXFProp(m_row, m_column, GrapeCity.SpreadBuilder.Style.XFPropID.ALIGNMENT);
            }
            set {
                // Only 0 through 6 are accepted. For example, a cast value of 7 throws before the
                // sheet is touched.
                if ((short)value < 0 || (short)value > 6) {
                    throw new System.ArgumentOutOfRangeException("Alignment", (object)value, Resources.HorizontalAlignmentRange);
                }
                m_parentSheet.SetXFProp(m_row, m_column, GrapeCity.SpreadBuilder.Style.XFPropID.ALIGNMENT, (short)value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.VertAlignments VertAlignment {
            get {
                return (GrapeCity.SpreadBuilder.Style.VertAlignments)ParentSheet.GetXFProp(m_row, m_column, GrapeCity.SpreadBuilder.Style.XFPropID.VERTALIGNMENT);
            }
            set {
                // Only 0 through 3 are accepted for vertical alignment.
                if ((short)value < 0 || (short)value > 3) {
                    throw new System.ArgumentOutOfRangeException("VertAlignment", (object)value, Resources.VerticalAlignmentRange);
                }
                ParentSheet.SetXFProp(m_row, m_column, GrapeCity.SpreadBuilder.Style.XFPropID.VERTALIGNMENT, (short)value);
            }
        }
        public short TextAngle {
            get {
                return ParentSheet.GetXFProp(m_row, m_column, GrapeCity.SpreadBuilder.Style.XFPropID.TEXTROTATION);
            }
            set {
                // Accepts 0 through 255 and stores the short unchanged. For example, 90 is stored
                // as is, while 300 or -1 throws.
                if (value < 0 || value > 255) {
                    throw new System.ArgumentOutOfRangeException("TextAngle", (object)value, Resources.TextAngleRange);
                }
                ParentSheet.SetXFProp(m_row, m_column, GrapeCity.SpreadBuilder.Style.XFPropID.TEXTROTATION, value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderBottomStyle {
            get {
                return ParentSheet.GetCellXF(m_row, m_column).BottomBorderStyle;
            }
            // Border style setters follow the same pattern. They read the cell's current XF
            // record, stop if the style already matches, and otherwise register an edited copy and
            // point the cell at the index that comes back.
            set {
                // Casting through ushort turns a negative style such as -1 into 65535, so the
                // upper bound of 13 alone rejects it. Accepted styles are 0 through 13.
                if ((ushort)(short)value < 0 || (ushort)(short)value > 13) {
                    throw new System.ArgumentOutOfRangeException("BorderBottomStyle", (object)value, Resources.BorderBottomStyleRange);
                }
                // The cell is fetched first because its XFIndex is both the source record and the
                // field that receives the new index.
                GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffCellBase cell = ParentSheet.GetBiffCell(m_row, m_column, true);
                ushort xfIndex = (ushort)cell.XFIndex;
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord currentXf = ParentSheet.ParentSheets.OwnerBook.XFRecords.GetRecord(xfIndex);
                // Leaving early when the style is unchanged avoids registering another XF record
                // for a no-op assignment.
                if (value == currentXf.BottomBorderStyle) {
                    return;
                }
                // Changes are made on a clone, never on currentXf. AddCellFormat decides the
                // resulting index, which then replaces the cell's old XFIndex.
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord newXf = currentXf.Clone();
                newXf.BottomBorderStyle = value;
                cell.XFIndex = ParentSheet.ParentSheets.OwnerBook.XFRecords.AddCellFormat(newXf);
            }
        }
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderDiagonalStyle {
            get {
                // The diagonal style is kept as a ushort in the XF record, so the getter converts
                // it back through short into the enumeration.
                return (GrapeCity.SpreadBuilder.Style.BorderLineStyle)(short)ParentSheet.GetCellXF(m_row, m_column).DiagonalBorderStyle;
            }
            set {
                if ((ushort)(short)value < 0 || (ushort)(short)value > 13) {
                    throw new System.ArgumentOutOfRangeException("BorderDiagonalStyle", (object)value, Resources.BorderDiagonalStyleRange);
                }
                GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffCellBase cell = ParentSheet.GetBiffCell(m_row, m_column, true);
                ushort xfIndex = (ushort)cell.XFIndex;
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord currentXf = ParentSheet.ParentSheets.OwnerBook.XFRecords.GetRecord(xfIndex);
                // The comparison happens in the ushort form the record uses, with the same double
                // cast as the range check.
                if ((ushort)(short)value == currentXf.DiagonalBorderStyle) {
                    return;
                }
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord newXf = currentXf.Clone();
                newXf.DiagonalBorderStyle = (ushort)(short)value;
                cell.XFIndex = ParentSheet.ParentSheets.OwnerBook.XFRecords.AddCellFormat(newXf);
            }
        }
        /// <summary>
        /// Diagonal direction is read and written entirely by the sheet, with no range check here.
        /// </summary>
        public GrapeCity.SpreadBuilder.Style.BorderDiagonalStyles BorderDiagonalEnum {
            get {
                return ParentSheet.GetBorderDiagonalEnum(m_row, m_column);
            }
            set {
                ParentSheet.SetBorderDiagonalEnum(m_row, m_column, value);
            }
        }
        /// <summary>
        /// Same copy-on-change steps as BorderBottomStyle, applied to the left border. Left, right
        /// and top share the BorderStyleRange message.
        /// </summary>
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderLeftStyle {
            get {
                return ParentSheet.GetCellXF(m_row, m_column).LeftBorderStyle;
            }
            set {
                if ((ushort)(short)value < 0 || (ushort)(short)value > 13) {
                    throw new System.ArgumentOutOfRangeException("BorderLeftStyle", (object)value, Resources.BorderStyleRange);
                }
                GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffCellBase cell = ParentSheet.GetBiffCell(m_row, m_column, true);
                ushort xfIndex = (ushort)cell.XFIndex;
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord currentXf = ParentSheet.ParentSheets.OwnerBook.XFRecords.GetRecord(xfIndex);
                if (value == currentXf.LeftBorderStyle) {
                    return;
                }
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord newXf = currentXf.Clone();
                newXf.LeftBorderStyle = value;
                cell.XFIndex = ParentSheet.ParentSheets.OwnerBook.XFRecords.AddCellFormat(newXf);
            }
        }
        /// <summary>
        /// Same copy-on-change steps as BorderBottomStyle, applied to the right border.
        /// </summary>
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderRightStyle {
            get {
                return ParentSheet.GetCellXF(m_row, m_column).RightBorderStyle;
            }
            set {
                if ((ushort)(short)value < 0 || (ushort)(short)value > 13) {
                    throw new System.ArgumentOutOfRangeException("BorderRightStyle", (object)value, Resources.BorderStyleRange);
                }
                GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffCellBase cell = ParentSheet.GetBiffCell(m_row, m_column, true);
                ushort xfIndex = (ushort)cell.XFIndex;
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord currentXf = ParentSheet.ParentSheets.OwnerBook.XFRecords.GetRecord(xfIndex);
                if (value == currentXf.RightBorderStyle) {
                    return;
                }
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord newXf = currentXf.Clone();
                newXf.RightBorderStyle = value;
                cell.XFIndex = ParentSheet.ParentSheets.OwnerBook.XFRecords.AddCellFormat(newXf);
            }
        }
        /// <summary>
        /// Same copy-on-change steps as BorderBottomStyle, applied to the top border.
        /// </summary>
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderTopStyle {
            get {
                return ParentSheet.GetCellXF(m_row, m_column).TopBorderStyle;
            }
            set {
                if ((ushort)(short)value < 0 || (ushort)(short)value > 13) {
                    throw new System.ArgumentOutOfRangeException("BorderTopStyle", (object)value, Resources.BorderStyleRange);
                }
                GrapeCity.ActiveReports.SpreadBuilder.Internal.BiffCellBase cell = ParentSheet.GetBiffCell(m_row, m_column, true);
                ushort xfIndex = (ushort)cell.XFIndex;
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord currentXf = ParentSheet.ParentSheets.OwnerBook.XFRecords.GetRecord(xfIndex);
                if (value == currentXf.TopBorderStyle) {
                    return;
                }
                GrapeCity.ActiveReports.SpreadBuilder.Internal.XfRecord newXf = currentXf.Clone();
                newXf.TopBorderStyle = value;
                cell.XFIndex = ParentSheet.ParentSheets.OwnerBook.XFRecords.AddCellFormat(newXf);
            }
        }
        /// <summary>
        /// Border colors cross an explicit PaletteColor conversion in both directions. The setter
        /// converts the Color before the sheet sees it, and the getter converts the sheet's palette
        /// color back to a Color.
        /// </summary>
        public System.Drawing.Color BorderBottomColor {
            get {
                return (System.Drawing.Color)ParentSheet.GetBorderColor(m_row, m_column, WhichBorder.Bottom);
            }
            set {
                // The explicit conversion to PaletteColor happens here, before SetBorderColor is
                // called.
                GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor color = (GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor)value;
                ParentSheet.SetBorderColor(m_row, m_column, color, WhichBorder.Bottom);
            }
        }
        public System.Drawing.Color BorderDiagonalColor {
            get {
                return (System.Drawing.Color)ParentSheet.GetBorderColor(m_row, m_column, WhichBorder.Diagonal);
            }
            set {
                GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor color = (GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor)value;
                ParentSheet.SetBorderColor(m_row, m_column, color, WhichBorder.Diagonal);
            }
        }
        public System.Drawing.Color BorderLeftColor {
            get {
                return (System.Drawing.Color)ParentSheet.GetBorderColor(m_row, m_column, WhichBorder.Left);
            }
            set {
                GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor color = (GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor)value;
                ParentSheet.SetBorderColor(m_row, m_column, color, WhichBorder.Left);
            }
        }
        public System.Drawing.Color BorderRightColor {
            get {
                return (System.Drawing.Color)ParentSheet.GetBorderColor(m_row, m_column, WhichBorder.Right);
            }
            set {
                GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor color = (GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor)value;
                ParentSheet.SetBorderColor(m_row, m_column, color, WhichBorder.Right);
            }
        }
        public System.Drawing.Color BorderTopColor {
            get {
                return (System.Drawing.Color)ParentSheet.GetBorderColor(m_row, m_column, WhichBorder.Top);
            }
            set {
                GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor color = (GrapeCity.ActiveReports.SpreadBuilder.Internal.PaletteColor)value;
                ParentSheet.SetBorderColor(m_row, m_column, color, WhichBorder.Top);
            }
        }
        /// <summary>
        /// Fill and text colors, unlike border colors, are passed to and from the sheet as Color
        /// with no palette conversion in this class.
        /// </summary>
        public System.Drawing.Color FillColor {
            get {
                return ParentSheet.GetFillColor(m_row, m_column);
            }
            set {
                ParentSheet.SetFillColor(m_row, m_column, value);
            }
        }
        public System.Drawing.Color ForeColor {
            get {
                return ParentSheet.GetTextColor(m_row, m_column);
            }
            set {
                ParentSheet.SetTextColor(m_row, m_column, value);
            }
        }
        public string FontName {
            get {
                return ParentSheet.GetFontName(m_row, m_column);
            }
            set {
                // Null is refused, and so are names longer than 240 characters. A 240-character
                // name is still accepted.
                if (value == null) {
                    throw new System.ArgumentNullException("FontName", Resources.FontNameNotNull);
                }
                if (value.Length > 240) {
                    throw new System.ArgumentException(Resources.FontNameLength, "FontName");
                }
                ParentSheet.SetFontName(m_row, m_column, value);
            }
        }
        /// <summary>
        /// Bold, italic and strike-out flags are plain pass-throughs to the sheet, with no
        /// validation.
        /// </summary>
        public bool FontBold {
            get {
                return ParentSheet.GetFontBold(m_row, m_column);
            }
            set {
                ParentSheet.SetFontBold(m_row, m_column, value);
            }
        }
        public bool FontItalic {
            get {
                return ParentSheet.GetFontItalic(m_row, m_column);
            }
            set {
                ParentSheet.SetFontItalic(m_row, m_column, value);
            }
        }
        public double FontSize {
            get {
                return ParentSheet.GetFontSize(m_row, m_column);
            }
            set {
                // The size must be greater than 0 and at most 1.728e+08. After MathUtil.RoundToMultiple
                // with 0.5, any result below 1 is raised to 1. For example, an input of 0.2 is
                // accepted but ends up as 1.
                if (value <= 0d) {
                    throw new System.ArgumentOutOfRangeException("FontSize", (object)value, Resources.FontSizeCannotBeLessOrEqualToZero);
                }
                if (value > 1.728e+08) {
                    throw new System.ArgumentOutOfRangeException("FontSize", (object)value, Resources.FontSizeTooLarge);
                }
                // Both range checks run on the raw input before rounding to a multiple of 0.5. The
                // upper limit of 1.728e+08 itself therefore passes.
                value = GrapeCity.ActiveReports.SpreadBuilder.Internal.MathUtil.RoundToMultiple(value, 0.5);
                value = System.Math.Max(1d, value);
                ParentSheet.SetFontSize(m_row, m_column, value, true);
            }
        }
        public GrapeCity.SpreadBuilder.Style.FontUnderlineStyles FontUnderlineStyle {
            get {
                return ParentSheet.GetFontUnderlineStyle(m_row, m_column);
            }
            set {
                // Only the five listed underline styles reach the sheet. Any other value throws
                // ArgumentOutOfRangeException and leaves the cell unchanged.
                switch (value) {
                case GrapeCity.SpreadBuilder.Style.FontUnderlineStyles.None:
                    break;
                case GrapeCity.SpreadBuilder.Style.FontUnderlineStyles.Single:
                    break;
                case GrapeCity.SpreadBuilder.Style.FontUnderlineStyles.Double:
                    break;
                default:
                    if (value != GrapeCity.SpreadBuilder.Style.FontUnderlineStyles.SingleAcc) {
                        if (value != GrapeCity.SpreadBuilder.Style.FontUnderlineStyles.DoubleAcc) {
                            throw new System.ArgumentOutOfRangeException("FontUnderlineStyle", (object)value, Resources.FontUnderlineStyleRange);
                        }
                    }
                    break;
                }
                ParentSheet.SetFontUnderlineStyle(m_row, m_column, value);
            }
        }
        public string NumberFormat {
            get {
                return ParentSheet.GetFormat(m_row, m_column);
            }
            // The format string is handed to SetFormat as given, with no null or content check
            // here.
            set {
                ParentSheet.SetFormat(m_row, m_column, value);
            }
        }
        public bool WrapText {
            get {
                return ParentSheet.GetWrapText(m_row, m_column);
            }
            set {
                ParentSheet.SetWrapText(m_row, m_column, value);
            }
        }
        public string Hyperlink {
            get {
                return ParentSheet.GetHyperlink(m_row, m_column);
            }
            set {
                // Null is turned into an empty string and surrounding whitespace is trimmed. For
                // example, "  page2 " is stored as "page2", and a string of only spaces becomes
                // empty.
                if (value == null) {
                    value = "";
                }
                value = value.Trim();
                ParentSheet.SetHyperlink(m_row, m_column, value);
            }
        }
        /// <summary>
        /// Passes this cell's row and column, narrowed to ushort, together with the two counts
        /// straight to DDSheet.MergeCells. How the counts map to the region's extent is decided
        /// there.
        /// </summary>
        [System.CLSCompliant(false)]
        public void Merge(ushort numberOfRowsToMerge, ushort numberOfColumnsToMerge) {
            if (numberOfColumnsToMerge < 0) {
                throw new System.ArgumentOutOfRangeException("numberOfColumnsToMerge", (object)numberOfColumnsToMerge, Resources.ArgumentCannotBeLessThanZero);
            }
            if (numberOfRowsToMerge < 0) {
                throw new System.ArgumentOutOfRangeException("numberOfRowsToMerge", (object)numberOfRowsToMerge, Resources.ArgumentCannotBeLessThanZero);
            }
            m_parentSheet.MergeCells((ushort)m_row, (ushort)m_column, numberOfRowsToMerge, numberOfColumnsToMerge);
        }
        /// <summary>
        /// Membership in a merged region is answered entirely by the sheet.
        /// </summary>
        public bool IsMerged {
            get {
                return ParentSheet.IsMerged(m_row, m_column);
            }
        }
        /// <summary>
        /// A cell that is not merged is left alone, so calling UnMerge repeatedly is harmless.
        /// </summary>
        public void UnMerge() {
            if (!IsMerged) {
                return;
            }
            ParentSheet.UnMergeCells(m_row, m_column);
        }
        /// <summary>
        /// Finds the region containing this cell by scanning MergeAreasRecord in order and
        /// returning the first area whose inclusive bounds contain the position.
        /// </summary>
        [System.CLSCompliant(false)]
        public MergeArea MergeArea {
            get {
                if (!IsMerged) {
                    // MergeArea.Empty has all bounds at zero, so it has the same bounds as a real
                    // one-cell region at row 0, column 0, and ContainsCell(0, 0) is true for it.
                    // Compare IsMerged rather than the returned bounds to tell the two apart.
                    return GrapeCity.SpreadBuilder.Cells.MergeArea.Empty;
                }
                foreach (MergeArea area in ParentSheet.MergeAreasRecord) {
                    if (area.ContainsCell(m_row, m_column)) {
                        return area;
                    }
                }
                // Reached when IsMerged says true but no listed area contains the cell. The caller
                // still gets Empty.
                return GrapeCity.SpreadBuilder.Cells.MergeArea.Empty;
            }
        }
        public bool FontStrikeOut {
            get {
                return ParentSheet.GetFontStrikeOut(m_row, m_column);
            }
            set {
                ParentSheet.SetFontStrikeOut(m_row, m_column, value);
            }
        }
    }
    /// <summary>
    /// Fixed rectangle of DDCell handles taken when it is built. Its write-only properties set the
    /// same-named DDCell property on every cell in turn.
    /// </summary>
    public class DDCells : System.Collections.Generic.IEnumerable<DDCell>, System.Collections.IEnumerable {
        private readonly System.Collections.Generic.List<DDCell> _cells = new System.Collections.Generic.List<DDCell>();
        /// <summary>
        /// The corners may be given in any order because Min and Max normalise them. For example,
        /// start (3,5) and end (1,2) give rows 1 through 3 and columns 2 through 5, which is 12
        /// cells listed row by row: (1,2), (1,3) and so on up to (3,5).
        /// </summary>
        internal DDCells(DDSheet sheet, DDCell start, DDCell end) {
            int rowFrom = System.Math.Min(start.Row, end.Row);
            int rowTo = System.Math.Max(start.Row, end.Row);
            int columnFrom = System.Math.Min(start.Column, end.Column);
            int columnTo = System.Math.Max(start.Column, end.Column);
            int row = rowFrom;
            while (row <= rowTo) {
                for (int i = columnFrom; i <= columnTo; i++) {
                    // Each handle comes from DDSheet.Cell, and the list is filled once. Later
                    // changes to the sheet do not change which positions this set covers.
                    _cells.Add(sheet.Cell(row, i));
                }
                row++;
            }
        }
        /// <summary>
        /// Each setter passes its own name as a string to UpdateProperty. The string must match a
        /// DDCell property name exactly, or the assignment silently does nothing.
        /// </summary>
        public GrapeCity.SpreadBuilder.Style.HorzAlignments Alignment {
            set {
                UpdateProperty("Alignment", (object)value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.VertAlignments VertAlignment {
            set {
                UpdateProperty("VertAlignment", (object)value);
            }
        }
        public short TextAngle {
            set {
                UpdateProperty("TextAngle", (object)value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderBottomStyle {
            set {
                UpdateProperty("BorderBottomStyle", (object)value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderDiagonalStyle {
            set {
                UpdateProperty("BorderDiagonalStyle", (object)value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.BorderDiagonalStyles BorderDiagonalEnum {
            set {
                UpdateProperty("BorderDiagonalEnum", (object)value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderLeftStyle {
            set {
                UpdateProperty("BorderLeftStyle", (object)value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderRightStyle {
            set {
                UpdateProperty("BorderRightStyle", (object)value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.BorderLineStyle BorderTopStyle {
            set {
                UpdateProperty("BorderTopStyle", (object)value);
            }
        }
        public System.Drawing.Color BorderBottomColor {
            set {
                UpdateProperty("BorderBottomColor", (object)value);
            }
        }
        public System.Drawing.Color BorderDiagonalColor {
            set {
                UpdateProperty("BorderDiagonalColor", (object)value);
            }
        }
        public System.Drawing.Color BorderLeftColor {
            set {
                UpdateProperty("BorderLeftColor", (object)value);
            }
        }
        public System.Drawing.Color BorderRightColor {
            set {
                UpdateProperty("BorderRightColor", (object)value);
            }
        }
        public System.Drawing.Color BorderTopColor {
            set {
                UpdateProperty("BorderTopColor", (object)value);
            }
        }
        public System.Drawing.Color FillColor {
            set {
                UpdateProperty("FillColor", (object)value);
            }
        }
        public System.Drawing.Color ForeColor {
            set {
                UpdateProperty("ForeColor", (object)value);
            }
        }
        public string FontName {
            set {
                UpdateProperty("FontName", value);
            }
        }
        public bool FontBold {
            set {
                UpdateProperty("FontBold", (object)value);
            }
        }
        public bool FontItalic {
            set {
                UpdateProperty("FontItalic", (object)value);
            }
        }
        public bool FontStrikeOut {
            set {
                UpdateProperty("FontStrikeOut", (object)value);
            }
        }
        public double FontSize {
            set {
                UpdateProperty("FontSize", (object)value);
            }
        }
        public GrapeCity.SpreadBuilder.Style.FontUnderlineStyles FontUnderlineStyle {
            set {
                UpdateProperty("FontUnderlineStyle", (object)value);
            }
        }
        public string NumberFormat {
            set {
                UpdateProperty("NumberFormat", value);
            }
        }
        public bool WrapText {
            set {
                UpdateProperty("WrapText", (object)value);
            }
        }
        /// <summary>
        /// Equals rows times columns of the normalised rectangle, so a single-cell range gives 1.
        /// </summary>
        public int Count {
            get {
                return _cells.Count;
            }
        }
        /// <summary>
        /// Enumerates in the row-major order the constructor built.
        /// </summary>
        System.Collections.Generic.IEnumerator<DDCell> System.Collections.Generic.IEnumerable<DDCell>.GetEnumerator() {
            return _cells.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return ((System.Collections.Generic.IEnumerable<DDCell>)this).GetEnumerator();
        }
        /// <summary>
        /// Applies a named property to every cell through System.ComponentModel. DDCell's own
        /// setter runs for each cell, with its validation. If it throws partway through, the loop
        /// stops and cells already visited keep the new value.
        /// </summary>
        private void UpdateProperty(string propName, object value) {
            if (propName == null) {
                throw new System.ArgumentNullException("propName");
            }
            foreach (DDCell cell in (System.Collections.Generic.IEnumerable<DDCell>)this) {
                // TypeDescriptor finds public properties by exact name. A name with no match
                // returns null, and that cell is skipped without error.
                System.ComponentModel.PropertyDescriptor property = System.ComponentModel.TypeDescriptor.GetProperties(cell)[propName];
                if (property != null) {
                    property.SetValue(cell, value);
                }
            }
        }
    }
}
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal {
    /// <summary>
    /// Ordered list of merged regions for one sheet, with a text dump labelled as a MERGEDCELLS
    /// record.
    /// </summary>
    internal class BiffMergedCells : System.Collections.IEnumerable {
        /// <summary>
        /// Record identifier. ToString prints the same number as a literal.
        /// </summary>
        private const short sid = 229;
        //
        // Summary:
        //     An array of MergeArea structs
        private System.Collections.Generic.IList<GrapeCity.SpreadBuilder.Cells.MergeArea> m_areas;
        /// <summary>
        /// The list always exists after construction.
        /// </summary>
        public BiffMergedCells() {
            m_areas = new System.Collections.Generic.List<GrapeCity.SpreadBuilder.Cells.MergeArea>();
        }
        //
        // Summary:
        //     Number of merge areas this array contains
        public int Count {
            // Number of regions currently held, 0 for a new instance.
            get {
                return m_areas.Count;
            }
        }
        //
        // Summary:
        //     Adds a new merge area to the end of this array
        //
        // Parameters:
        //   rowFrom:
        //     "from" row index (inclusive)
        //
        //   rowTo:
        //     "to" row index (inclusive)
        //
        //   columnFrom:
        //     "from" column index (inclusive)
        //
        //   columnTo:
        //     "to" column index (inclusive)
        //
        // Returns:
        //     Index of the new item
        public int AddNew(ushort rowFrom, ushort rowTo, ushort columnFrom, ushort columnTo) {
            // Builds the MergeArea before adding it, so bounds in the wrong order throw from the
            // MergeArea constructor and nothing is appended. No check is made for overlap with, or
            // duplication of, existing regions.
            if (m_areas == null) {
                m_areas = new System.Collections.Generic.List<GrapeCity.SpreadBuilder.Cells.MergeArea>();
            }
            GrapeCity.SpreadBuilder.Cells.MergeArea area = new GrapeCity.SpreadBuilder.Cells.MergeArea(rowFrom, rowTo, columnFrom, columnTo);
            m_areas.Add(area);
            // The new region is always last, so its index is Count - 1. The third region added
            // returns 2.
            return m_areas.Count - 1;
        }
        //
        // Summary:
        //     Gets a MergeArea struct
        //
        // Parameters:
        //   index:
        //     index into the array
        //
        // Returns:
        //     a MergeArea struct
        public GrapeCity.SpreadBuilder.Cells.MergeArea this[int index] {
            // Out-of-range indexes throw from the underlying List.
            get {
                return m_areas[index];
            }
        }
        //
        // Summary:
        //     Removes a MergeArea from this array
        //
        // Parameters:
        //   index:
        //     index into the array
        public void RemoveAt(int index) {
            // Later regions shift down by one, so indexes returned earlier by AddNew no longer
            // point to the same regions.
            m_areas.RemoveAt(index);
        }
        //
        // Summary:
        //     Serializes the current MERGEDCELLS record to string. Primarily used for debugging
        //     purposes
        //
        // Returns:
        //     a string representing the serialized MERGEDCELLS record
        public override string ToString() {
            // Fields are printed in the order row from, column from, row to, column to, which
            // differs from the constructor's argument order. For each region, the row and column
            // values come from its inclusive bounds.
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("[MERGEDCELLS]").Append('\n');
            builder.Append("\t.sid=").Append((short)229).Append('\n');
            builder.Append("\t.numregions=").Append(m_areas.Count).Append('\n');
            for (int i = 0; i < m_areas.Count; i++) {
                GrapeCity.SpreadBuilder.Cells.MergeArea area = m_areas[i];
                builder.Append("\t.rowfrom = ").Append(area.RowFrom).Append("\n");
                builder.Append("\t.colfrom = ").Append(area.ColumnFrom).Append("\n");
                builder.Append("\t.rowto = ").Append(area.RowTo).Append("\n");
                builder.Append("\t.colto = ").Append(area.ColumnTo).Append("\n");
            }
            builder.Append("[MERGEDCELLS]").Append("\n");
            return builder.ToString();
        }
        /// <summary>
        /// Yields MergeArea values in insertion order, each boxed because the enumerator is
        /// non-generic.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator() {
            return m_areas.GetEnumerator();
        }
    }
}
namespace GrapeCity.SpreadBuilder.Cells {
    /// <summary>
    /// Immutable rectangle of inclusive row and column bounds. The non-default constructor
    /// guarantees from ≤ to on both axes, though default(MergeArea) skips that check and has all
    /// bounds at zero.
    /// </summary>
    [System.CLSCompliant(false)]
    public struct MergeArea {
        private readonly ushort _rowFrom;
        private readonly ushort _rowTo;
        private readonly ushort _columnFrom;
        private readonly ushort _columnTo;
        /// <summary>
        /// Four ushort fields of two bytes each give 8.
        /// </summary>
        public const short SizeOf = 8;
        /// <summary>
        /// A one-row or one-column region with equal from and to values is allowed. Only from &gt;
        /// to throws, checking rows before columns.
        /// </summary>
        public MergeArea(ushort rowFrom, ushort rowTo, ushort columnFrom, ushort columnTo) {
            if (rowFrom > rowTo) {
                throw new System.ArgumentException(Resources.RowFromRange, "rowFrom");
            }
            if (columnFrom > columnTo) {
                throw new System.ArgumentException(Resources.ColumnFromRange, "columnFrom");
            }
            _rowFrom = rowFrom;
            _rowTo = rowTo;
            _columnFrom = columnFrom;
            _columnTo = columnTo;
        }
        //
        // Summary:
        //     "from" row index (inclusive)
        public ushort RowFrom {
            get {
                return _rowFrom;
            }
        }
        //
        // Summary:
        //     "to" row index (inclusive)
        public ushort RowTo {
            get {
                return _rowTo;
            }
        }
        //
        // Summary:
        //     "from" column index (inclusive)
        public ushort ColumnFrom {
            get {
                return _columnFrom;
            }
        }
        //
        // Summary:
        //     "to" column index (inclusive)
        public ushort ColumnTo {
            get {
                return _columnTo;
            }
        }
        //
        // Summary:
        //     Test whether this merge area contains a given cell
        //
        // Parameters:
        //   row:
        //     row index of the cell
        //
        //   column:
        //     column index of the cell
        //
        // Returns:
        //     true, if this range contains the given cell, otherwise false
        public bool ContainsCell(int row, int column) {
            // All four bounds are inclusive. For rows 2–4 and columns 1–3, (4,3) is inside and
            // (5,3) is not. A negative row or column is always outside, because the ushort bounds
            // are never below zero.
            if (_rowFrom <= row) {
                if (_rowTo >= row) {
                    if (_columnFrom <= column) {
                        if (ColumnTo >= column) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        //
        // Summary:
        //     An empty merged cell region.
        public static readonly MergeArea Empty = new MergeArea(0, 0, 0, 0);
    }
}
