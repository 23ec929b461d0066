using System;
using System.Data;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Number, code and name of one item row, built by the database server for item lists and
    /// logs and sorted with IzItemSummaryComparer.
    /// </summary>
    [Serializable]
    public class IzItemSummary
    {
        public long m_nItemNo;
        public string m_sItemCode;
        public string m_sItemName;

        public IzItemSummary(DataRow row, SlpDbTable table)
        {
            m_nItemNo = table.GetRecordNo(row);
            m_sItemCode = table.GetStringValue(row, (int)IZ_ITEM_FIELDS.ITEMCODE);
            m_sItemName = table.GetStringValue(row, (int)IZ_ITEM_FIELDS.ITEMNAME);
        }
    }
}
