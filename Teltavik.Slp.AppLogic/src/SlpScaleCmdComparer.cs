// Written for the build: the order in which the text imports send their bitmap commands: by
// table, then by key code (the PLU and extra-message bitmap keys of DescBitmapUtil), then by
// record number.
using System;
using System.Collections.Generic;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.AppLogic
{
    public class SlpScaleCmdComparer : IComparer<SlpScaleCmd>
    {
        public int Compare(SlpScaleCmd x, SlpScaleCmd y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            int n = x.m_nTableId.CompareTo(y.m_nTableId);
            if (n == 0) n = String.CompareOrdinal(x.m_sStartCode, y.m_sStartCode);
            if (n == 0) n = x.m_nStartRecNo.CompareTo(y.m_nStartRecNo);
            return n;
        }
    }
}
