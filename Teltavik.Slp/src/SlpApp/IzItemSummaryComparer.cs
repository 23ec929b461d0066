using System;
using System.Collections;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Orders IzItemSummary entries by item number; a plain number may stand for an entry, so a
    /// sorted list can be searched by item number.
    /// </summary>
    public class IzItemSummaryComparer : IComparer
    {
        public int Compare(Object x, Object y)
        {
            return GetValue(x).CompareTo(GetValue(y));
        }

        private long GetValue(Object obj)
        {
            if (obj is IzItemSummary)
                return ((IzItemSummary)obj).m_nItemNo;
            return System.Convert.ToInt64(obj);
        }
    }
}
