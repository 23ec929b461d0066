/*
 * Comparers that order DataRow objects of an SlpDbTable for sorting through IComparer-based calls
 * such as ArrayList.Sort or Array.Sort. Each one reads cell values through the table's typed
 * getters. The field's dbType decides whether values are compared as strings, dates or numbers.
 * One comparer sorts on a single chosen column in either direction. One sorts on columns 0 and
 * then 1 as longs. One sorts on a caller-given list of field ids, where the first key that differs
 * decides.
 */
using System;
using System.Collections;
using System.Data;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    /// <summary>
    /// Orders rows by one column and a direction, both fixed at construction; the column's field
    /// type is read from the table again on each comparison rather than cached.
    /// </summary>
    public class DbRowComparerFreeCol2 : IComparer
    {
        public SlpDbTable m_DbTable;

        public int m_nCol;

        private bool m_bAscending;

        public DbRowComparerFreeCol2(SlpDbTable dbTable, int nCol, bool ascending)
        {
            this.m_DbTable = dbTable;
            this.m_nCol = nCol;
            this.m_bAscending = ascending;
        }

        public int Compare(object x, object y)
        {
            // Text and long-binary fields are both compared as strings; descending order is
            // produced by negating the ascending result.
            if(this.m_DbTable.GetField(this.m_nCol).m_nType == dbType.dbText || this.m_DbTable.GetField(this.m_nCol).m_nType == dbType.dbLongBinary)
            {
                int result3 = this.m_DbTable.GetStringValue((DataRow)x, this.m_nCol).CompareTo(this.m_DbTable.GetStringValue((DataRow)y, this.m_nCol));
                if(!this.m_bAscending)
                {
                    return -result3;
                }
                return result3;
            }
            if(this.m_DbTable.GetField(this.m_nCol).m_nType == dbType.dbDate)
            {
                int result2 = this.m_DbTable.GetDateValue((DataRow)x, this.m_nCol).CompareTo(this.m_DbTable.GetDateValue((DataRow)y, this.m_nCol));
                if(!this.m_bAscending)
                {
                    return -result2;
                }
                return result2;
            }
            // Every other type is compared as a 64-bit value; for example, 5 against 9 gives -1
            // ascending and 1 descending, and equal values give 0 in either direction.
            long l_left = this.m_DbTable.GetLongValue((DataRow)x, this.m_nCol);
            long l_right = this.m_DbTable.GetLongValue((DataRow)y, this.m_nCol);
            if(l_left < l_right)
            {
                if(!this.m_bAscending)
                {
                    return 1;
                }
                return -1;
            }
            if(l_left > l_right)
            {
                if(!this.m_bAscending)
                {
                    return -1;
                }
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Always ascending, on two fixed columns read as longs: column 0 decides and column 1 breaks
    /// ties.
    /// </summary>
    public class DbRowComparer2Col : IComparer
    {
        public SlpDbTable m_DbTable;

        public DbRowComparer2Col(SlpDbTable dbTable)
        {
            this.m_DbTable = dbTable;
        }

        public int Compare(object x, object y)
        {
            long lx0 = this.m_DbTable.GetLongValue((DataRow)x, 0);
            long ly0 = this.m_DbTable.GetLongValue((DataRow)y, 0);
            long lx1 = this.m_DbTable.GetLongValue((DataRow)x, 1);
            long ly1 = this.m_DbTable.GetLongValue((DataRow)y, 1);
            // Example: (3,5) against (3,7) fails this test, matches the next one and returns -1;
            // (4,0) against (3,9) reaches the last test and returns 1.
            if(lx0 < ly0)
            {
                return -1;
            }
            if(lx0 == ly0 && lx1 < ly1)
            {
                return -1;
            }
            if(lx0 == ly0 && lx1 > ly1)
            {
                return 1;
            }
            if(lx0 > ly0)
            {
                return 1;
            }
            return 0;
        }
    }

    public class DbRowComparerMultiCol : IComparer
    {
        private SlpDbTable m_DbTable;

        /// <summary>
        /// Field ids in key priority order; each element is unboxed to int, so anything other than
        /// a boxed int throws InvalidCastException.
        /// </summary>
        private ArrayList m_aKeyFieldids;

        public DbRowComparerMultiCol(SlpDbTable dbTable, ArrayList aSortFieldIds)
        {
            this.m_DbTable = dbTable;
            this.m_aKeyFieldids = aSortFieldIds;
        }

        public int Compare(object x, object y)
        {
            DataRow dataRow = (DataRow)x;
            DataRow dataRow2 = (DataRow)y;
            SlpDbField field = null;
            int nResult = 0;
            // Keys are tried in list order and the first nonzero result is returned, so an empty
            // list makes every pair equal; unlike the single-column comparer, the order is always
            // ascending and numeric fields use GetNumericValue.
            for(int i = 0; i < this.m_aKeyFieldids.Count; i++)
            {
                field = this.m_DbTable.GetField((int)this.m_aKeyFieldids[i]);
                switch(field.m_nType)
                {
                    case dbType.dbText:
                    case dbType.dbLongBinary:
                        // The list entry is used only to look up the field; the cell values are
                        // read by that field's own m_nFieldId.
                        nResult = this.m_DbTable.GetStringValue(dataRow, field.m_nFieldId).CompareTo(this.m_DbTable.GetStringValue(dataRow2, field.m_nFieldId));
                        break;
                    case dbType.dbDate:
                        nResult = this.m_DbTable.GetDateValue(dataRow, field.m_nFieldId).CompareTo(this.m_DbTable.GetDateValue(dataRow2, field.m_nFieldId));
                        break;
                    default:
                        nResult = this.m_DbTable.GetNumericValue(dataRow, field.m_nFieldId).CompareTo(this.m_DbTable.GetNumericValue(dataRow2, field.m_nFieldId));
                        break;
                }
                if(nResult != 0)
                {
                    return nResult;
                }
            }
            return 0;
        }
    }
}
