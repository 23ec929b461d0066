using GrapeCity.ActiveReports.SpreadBuilder.Internal;
using System;

namespace GrapeCity.SpreadBuilder
{
    /// <summary>
    /// Represents a specific column within a <see cref="DDSheet" />.  
    /// </summary>
    public class DDColumn
    {
        /// <summary>
        /// Constructs a <see cref="DDColumn" />.  Only used internally.
        /// </summary>
        /// <remarks>
        /// </remarks>
        /// <include file='Cells.xml' path='Class[@name="DDColumn"]/Constructor[@name="Full"]/docs/*' />
        internal DDColumn(DDSheet ownerSheet, Int16 column)
        {
            m_ownerSheet = ownerSheet;
            m_column = column;
        }

        /// <summary>
        /// Gets the column number of this column
        /// </summary>
        /// <include file='Cells.xml' path='Class[@name="DDColumn"]/Property[@name="Column"]/docs/*' />
        public Int16 Column
        {
            get { return m_column; }
        }

        /// <summary>
        /// Gets the parent <see cref="DDSheet" />.
        /// </summary>
        /// <include file='Cells.xml' path='Class[@name="DDColumn"]/Property[@name="OwnerSheet"]/docs/*' />
        public DDSheet OwnerSheet
        {
            get { return m_ownerSheet; }
        }

        /// <summary>
        /// Gets or sets the width of the <see cref="DDColumn" />.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">The width set is greater than 65535 * <see cref="ColumnInfoCollection.EXCELTWIPSPERCHARACTERWIDTH" /> / 256.</exception>
        /// <include file='Cells.xml' path='Class[@name="DDColumn"]/Property[@name="Width"]/docs/*' />
        public Int32 Width
        {
            get
            {
                return (Int32)Math.Round((double)OwnerSheet.ColInfos.GetColumnWidth(m_column) * (double)ColumnInfoCollection.EXCELTWIPSPERCHARACTERWIDTH / ColumnInfoCollection.EXCEL_VERTICAL_PLACEMENT_RATIO);
            }
            set
            {
                // This is the inverse of the getter. A width of 375 is stored as 375 * 256 / 100 =
                // 960, and fractions are dropped by the ushort cast.
                double newValue = value * (double)ColumnInfoCollection.EXCEL_VERTICAL_PLACEMENT_RATIO / (double)ColumnInfoCollection.EXCELTWIPSPERCHARACTERWIDTH;

                // The largest width accepted is about 25599, since anything above that would
                // exceed ushort.MaxValue once scaled.
                if (newValue > ushort.MaxValue)
                {
                    throw new ArgumentOutOfRangeException("Width", value, Resources.WidthTooLarge);
                }

                UInt16 val = (UInt16)newValue;
                OwnerSheet.ColInfos.SetColumnWidth(m_column, val);
            }
        }

        internal Int16 m_column;
        internal DDSheet m_ownerSheet;
        internal Int32 m_iWidth;
    }
}
