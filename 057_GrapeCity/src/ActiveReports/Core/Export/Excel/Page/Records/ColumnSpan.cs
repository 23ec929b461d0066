/*
 * Describes a run of rows in one column as three mutable integers. The single-argument constructor
 * spans rows 0 through WorksheetLimits.MaxRowNumber, and the parameterless one leaves everything
 * at zero.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal class ColumnSpan
    {
        #region Constructors

        /// <summary>
        /// Leaves the column and both row bounds at zero until they are set through the properties.
        /// </summary>
        public ColumnSpan()
        {}

        public ColumnSpan(int column, int firstRow, int lastRow)
        {
            this.m_column = column;
            this.m_firstRow = firstRow;
            this.m_lastRow = lastRow;
        }

        /// <summary>
        /// Chains to the three-argument constructor, so a column given alone covers rows 0 through
        /// WorksheetLimits.MaxRowNumber.
        /// </summary>
        public ColumnSpan(int column)
        	:this (column, 0, WorksheetLimits.MaxRowNumber)
        {
        }
        #endregion Constructors

        #region Properties

        public int Column
        {
            get
            {
                return m_column;
            }
            set
            {
            	m_column = value;
            }
        }

        /// <summary>
        /// The setters do not check values, so nothing keeps FirstRow at or below LastRow.
        /// </summary>
        public int FirstRow
        {
            get
            {
                return m_firstRow;
            }
            set
            {
            	m_firstRow = value;
            }
        }

        public int LastRow
        {
            get
            {
                return m_lastRow;
            }
            set
            {
            	m_lastRow = value;
            }
        }
        #endregion Properties

        #region Fields

        private int m_column;
        private int m_firstRow;
        private int m_lastRow;
        #endregion Fields
    }
}
