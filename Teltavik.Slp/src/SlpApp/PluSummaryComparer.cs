/*
 * Orders PluSummary objects for a non-generic sort, picking the key from the sort-mode field and
 * reversing the result for descending order. Description mode compares the first description line
 * as text, and every other mode reduces each item to a long through GetValue. Both settings are
 * public fields, so they can be changed between sorts.
 */
using System;
using System.Collections;

namespace Teltavik.Slp.SlpApp
{
    public class PluSummaryComparer : IComparer
    {
        /// <summary>
        /// The parameterless constructor leaves this default, so items sort by PLU number,
        /// ascending.
        /// </summary>
        public PluListSortMode m_nPluListSortMode = PluListSortMode.Plu;
        public bool m_bSortAscending = true;

        public PluSummaryComparer()
        {
        }
        public PluSummaryComparer(PluListSortMode nPluListSortMode, bool bSortAscending)
        {
            m_nPluListSortMode = nPluListSortMode;
            m_bSortAscending = bSortAscending;
        }

        public int Compare(Object x, Object y)
        {
            if (m_nPluListSortMode == PluListSortMode.Description)
            {
                if (m_bSortAscending)
                {
                    return (((PluSummary)x).m_sDescLine1.CompareTo(((PluSummary)y).m_sDescLine1));
                }
                else
                {
                    // Negating the string comparison reverses the order; a result of -1 becomes 1.
                    return (-1 * ((PluSummary)x).m_sDescLine1.CompareTo(((PluSummary)y).m_sDescLine1));
                }
            }
            else
            {
                long xValue = GetValue(x);
                long yValue = GetValue(y);

                // For example, prices 150 and 200 give -1 when ascending and 1 when descending.
                if (xValue < yValue)
                {
                    if (m_bSortAscending) return -1;
                    else return 1;
                }
                else if (xValue > yValue)
                {
                    if (m_bSortAscending) return 1;
                    else return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        private long GetValue(Object obj)
        {
            if (obj is PluSummary)
            {
                switch (m_nPluListSortMode)
                {
                    case PluListSortMode.Plu:
                        return ((PluSummary)obj).m_nPluNo;
                    case PluListSortMode.PosCode:
                        // An empty or null POS code counts as 0; any other value is parsed as a
                        // decimal integer.
                        if (String.IsNullOrEmpty(((PluSummary)obj).m_sPosCode)) return 0;
                        else return System.Convert.ToInt64(((PluSummary)obj).m_sPosCode);
                    case PluListSortMode.Department:
                        return ((PluSummary)obj).m_nDeptCode;
                    case PluListSortMode.Group:
                        return ((PluSummary)obj).m_nGroupCode;
                    case PluListSortMode.Price:
                        return ((PluSummary)obj).m_nPrice;
                    case PluListSortMode.SecondPrice:
                        return ((PluSummary)obj).m_nSecondPrice;
                    // A mode with no numeric key gives every item 0, so all items compare as
                    // equal.
                    default:
                        return 0;
                }
            }
            else
            {
                // An object that is not a PluSummary, such as a boxed number, is converted
                // straight to long and the sort mode is ignored.
                return System.Convert.ToInt64(obj);
            }
        }
    }
}
