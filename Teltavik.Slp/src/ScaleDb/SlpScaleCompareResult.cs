/*
 * Collects, for one scale id, the record numbers gathered while comparing that scale's records
 * with the database. They are split into received, missing on the scale, missing in the database
 * and mismatched lists, and each Add method appends to exactly one of these lists.
 */
using Teltavik.Slp.Setup;
using System;

namespace Teltavik.Slp.ScaleDb
{
    [Serializable]
    public class SlpScaleCompareResult
    {
        // Constructor
        public SlpScaleCompareResult(int nScaleId)
        {
            m_nId = nScaleId;
        }

        public int m_nId;
        public SlpArrayList m_CompareRecList = new SlpArrayList();
        public SlpArrayList m_CompareNotOnScaleRecList = new SlpArrayList();
        public SlpArrayList m_CompareNotInDbRecList = new SlpArrayList();
        public SlpArrayList m_CompareNGRecList = new SlpArrayList();
        public SlpArrayList m_CompareDetails = new SlpArrayList();

        public bool IsDifferent
        {
            get
            {
                // Received records and m_CompareDetails are not counted; only the three
                // discrepancy lists can mark the result as different.
                return (m_CompareNotOnScaleRecList.Count > 0 || m_CompareNotInDbRecList.Count > 0 || m_CompareNGRecList.Count > 0);
            }
        }

        public void AddReceivedRec(long nRecNo)
        {
            m_CompareRecList.Add(nRecNo);
        }

        public void AddNotOnScaleRec(long nRecNo)
        {
            m_CompareNotOnScaleRecList.Add(nRecNo);
        }

        public void AddNotInDbRec(long nRecNo)
        {
            m_CompareNotInDbRecList.Add(nRecNo);
        }

        public void AddCompareNGRec(long nRecNo)
        {
            m_CompareNGRecList.Add(nRecNo);
        }
    }
}
