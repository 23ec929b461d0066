using System;
using System.Data;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// The few values of one PLU row that lists, logs and imports need without loading the whole
    /// row: built by the database server for each PLU and sorted with PluSummaryComparer.
    /// </summary>
    [Serializable]
    public class PluSummary
    {
        public long m_nPluNo;
        /// <summary>
        /// The whole description text, as stored (with its control codes).
        /// </summary>
        public string m_sDescLine;
        public string m_sDescLine1;
        public string m_sDescLine2;
        public int m_nPrice;
        public int m_nSecondPrice;
        public string m_sPosCode;
        public int m_nDeptCode;
        public int m_nGroupCode;
        public int m_nSalesMode;
        public int m_nDateFlg;
        public int m_nShelfLife;

        public PluSummary(DataRow row, SlpDbTable table)
        {
            Copy(row, table);
        }

        public void Copy(DataRow row, SlpDbTable table)
        {
            m_nPluNo = table.GetRecordNo(row);
            m_sDescLine = table.GetStringValue(row, (int)PLU_FIELDS.DESCRIPTION);
            char[] aDesc = m_sDescLine.ToCharArray();
            int nOffset = 0;
            m_sDescLine1 = SlpDescTextUtils.GetNextLineText(aDesc, ref nOffset);
            m_sDescLine2 = SlpDescTextUtils.GetNextLineText(aDesc, ref nOffset);
            m_nPrice = table.GetNumericValue(row, (int)PLU_FIELDS.UNITPRICE);
            m_nSecondPrice = table.GetNumericValue(row, (int)PLU_FIELDS.SECONDPRICE);
            m_sPosCode = table.GetStringValue(row, (int)PLU_FIELDS.POSCODE);
            m_nDeptCode = table.GetNumericValue(row, (int)PLU_FIELDS.DEPT);
            m_nGroupCode = table.GetNumericValue(row, (int)PLU_FIELDS.GROUP);
            m_nSalesMode = table.GetNumericValue(row, (int)PLU_FIELDS.SALEMODE);
            m_nDateFlg = table.GetNumericValue(row, (int)PLU_FIELDS.DATEFLG);
            m_nShelfLife = table.GetNumericValue(row, (int)PLU_FIELDS.SHELFLIFE);
        }
    }
}
