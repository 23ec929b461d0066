using System;

namespace GrapeCity.SpreadBuilder
{
	/// <summary>
	/// Represents a specific row within a <see cref="DDSheet" />.  
	/// </summary>
	public class DDRow
    {
        /// <summary>
        /// Constructs a <see cref="DDRow" />.
        /// </summary>
        /// <include file='Cells.xml' path='Class[@name="DDRow"]/Constructor[@name="Full"]/docs/*' />
        public DDRow(DDSheet parentSheet, Int32 row)
        {
            if (parentSheet == null) throw new ArgumentNullException("parentSheet", Resources.ParentSheetCannotBeNull);
            // Only the arguments are checked here. The row does not have to exist in the sheet
            // yet.
            if (row < 0) throw new ArgumentOutOfRangeException("row", row, Resources.RowRange);

            m_parentSheet = parentSheet;
            m_row = row;
        }

        /// <summary>
        /// Gets or sets the height of the <see cref="DDRow" /> (255 is the default)
        /// </summary>
        /// <include file='Cells.xml' path='Class[@name="DDRow"]/Property[@name="Height"]/docs/*' />
        public Int32 Height
        {
            get { return m_parentSheet.GetRowHeight(m_row); }
            // The value is cast to Int16, so heights above 32767 wrap without raising an error.
            set { m_parentSheet.SetRowHeight(m_row, (Int16)value); }
        }

        /// <summary>
        /// Gets or sets whether to autosize the <see cref="DDRow" />.
        /// </summary>
        /// <include file='Cells.xml' path='Class[@name="DDRow"]/Property[@name="AutoSize"]/docs/*' />
        public Boolean AutoSize
        {
            get { return m_parentSheet.GetRowAutoSize(m_row); }
            set { m_parentSheet.SetRowAutoSize(m_row, value); }
        }

        private DDSheet m_parentSheet;
        private Int32 m_row;
    }
}
