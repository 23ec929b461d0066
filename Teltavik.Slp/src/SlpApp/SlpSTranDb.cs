/*
 * Describes a sales transaction database built on SlpDb. AddTables registers one table through the
 * base AddTable and then stores the returned server table on that table object. The database
 * reports version 405 and accepts stored versions from 400 through 405.
 */
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    public class SlpSTranDb : SlpDb
    {
        public TableSalesTransactionData m_tableTableSalesTransactionData;

        private SlpDbServerTable serverTable;
        public SlpSTranDb( SlpDbDef dbDef)
            : base(dbDef)
        {

        }
        public override int CurrentVersion
        {
            get { return 405; }
        }
        public override bool IsCompatibleVersion(
            int nVersion
          )
        {
            // The range is inclusive, so 400 and 405 pass while 399 and 406 fail; CurrentVersion
            // is its top end.
            if (nVersion >= 400 && nVersion <= 405)
                return true;
            return false;
        }
        public void AddTables()
        {
            m_tableTableSalesTransactionData = new TableSalesTransactionData();
            serverTable = AddTable(
                (SlpDbTable)m_tableTableSalesTransactionData,
                1,
                "SaleTransactionData",
                "TransactionNo",
                new string[] { "StartDT", "EndDT" },
                -1,
                CurrentVersion
            );
            // This link to the server table exists only after AddTables has run.
            m_tableTableSalesTransactionData.ServerTable = serverTable;

        }
    }
}
