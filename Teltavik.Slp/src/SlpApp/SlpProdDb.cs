/*
 * Builds the production-totals database on top of SlpDb. It reports schema version 472, decides
 * which stored versions it accepts, and uses AddTables to create seventeen table objects. Each one
 * is registered with the base class through AddTable and then linked to the server table that
 * AddTable returns. Callers construct the database with a definition and must call AddTables
 * before using any m_table field. Every registration passes CurrentVersion and -1 in the same
 * argument positions, so changing CurrentVersion affects all tables at once.
 */
using System.Runtime.Remoting;
using System.Security.Cryptography.X509Certificates;
using Teltavik.Slp;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Production-totals database. Every table field stays null until AddTables runs.
    /// </summary>
    public class SlpProdDb : SlpDb
    {
        /// <summary>
        /// The seventeen fields are public and writable, and AddTables assigns each of them once.
        /// Declaration order does not match id order: CouponPriceTotal and MinusPluTotal are
        /// declared before the void and drawer tables but are registered as ids 12 and 13.
        /// </summary>
        public PluProdTable                m_tablePluProd;
        public HourlyProdTable             m_tableHourlyProd;
        public OperatorProdTable           m_tableOperatorProd;
        public BatchProdTable              m_tableBatchProd;
        public TraceabiProdTable           m_tableTraceabilityProd;
        public TableTranProd               m_tableTranProd;
        public TableMarkdownPluTotal       m_tableMarkdownPlu;
        public TableReturnedPluTotal       m_tableReturnPlu;
        public TableDepositReturnedTotal   m_tableDepositReturned;
        public TableVatTotal               m_tableVat;
        public CouponPriceTotalTable       m_tableCouponPriceTotal;
        public MinusPluTotalTable		   m_tableMinusPluTotal;
        public OperatorVoidTotalTable      m_tableOperatorVoidTotal;
        public PluVoidTotalTable           m_tablePluVoidTotal;
        public DrawerReportTable           m_tableDrawerReport;
        public TablePaidInOut              m_tablePaidInOut;
        public IzTableTranProd             m_tableIzTranProd;
        /// <summary>
        /// Only hands dbDef to the base class and creates no tables, so a freshly constructed
        /// instance still has every m_table field null.
        /// </summary>
        public SlpProdDb( SlpDbDef dbDef )
            : base(dbDef)
        {

        }
        /// <summary>
        /// 472 is both the upper bound checked in IsCompatibleVersion and the version passed to
        /// every AddTable call. Raising it without widening the range check would make
        /// IsCompatibleVersion(473) return false for the new number.
        /// </summary>
        public override int CurrentVersion
        {
            get { return 472; }
        }
        public override bool IsCompatibleVersion(
            int nVersion
          )
        {
            // Version 400 is accepted on its own, then 451 through 472. Values 401 to 450 and
            // anything above 472 are rejected.
            if (nVersion == 400 || (nVersion >= 451 && nVersion <= 472))
                return true;

            // Reached for example by 399, 401, 450 or 473.
            return false;
        }
        /// <summary>
        /// Each step builds a table, registers it with AddTable under a numeric id, name, key field
        /// and date fields, then stores the returned server table back on it. A new table needs all
        /// three steps.
        /// </summary>
        public void AddTables()
        {
            // Reused for every registration, so each table's ServerTable must be assigned right
            // after its own AddTable call, before the next call overwrites this variable.
            SlpDbServerTable dbServerTable;
  
            // The same instance is created, cast to SlpDbTable for AddTable, and then given its
            // ServerTable, so the registered object and the field always refer to one table.
            m_tablePluProd = new PluProdTable();
            // If AddTable throws partway through this method, tables already registered keep their
            // fields set and every later field stays null.
            dbServerTable = AddTable(
                (SlpDbTable)m_tablePluProd, 
                1, 
                "PluProd", 
                "Record_No", 
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            // This method sets ServerTable only here. Leaving the line out would register the
            // table without linking its object to the returned server table.
            m_tablePluProd.ServerTable = dbServerTable;

            m_tableHourlyProd = new HourlyProdTable();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableHourlyProd, 
                2, 
                "HourlyProd", 
                "Record_No", 
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableHourlyProd.ServerTable = dbServerTable;

            m_tableOperatorProd = new OperatorProdTable();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableOperatorProd, 
                3, 
                "OperatorProd", 
                "Record_No", 
                new string[] { "ReadDate" },
                -1, 
                CurrentVersion);
            m_tableOperatorProd.ServerTable = dbServerTable;

            m_tableBatchProd = new BatchProdTable();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableBatchProd,
                4,
                "BatchProd", 
                "Record_No", 
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableBatchProd.ServerTable = dbServerTable;

            // The class name abbreviates the word, but the name registered with AddTable below is
            // the full "TraceabilityProd".
            m_tableTraceabilityProd = new TraceabiProdTable();
            // This table's key field is "RecordNo" without the underscore that most other tables
            // use.
            dbServerTable = AddTable(
                (SlpDbTable)m_tableTraceabilityProd,
                5,
                "TraceabilityProd",
                "RecordNo",
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableTraceabilityProd.ServerTable = dbServerTable;

             m_tableTranProd = new TableTranProd();
            // The registered name "TransactionProd" is passed as a string and is independent of
            // the class name TableTranProd. Renaming the class does not change it, but editing the
            // string does.
            dbServerTable = AddTable(
                (SlpDbTable)m_tableTranProd,
                6,
                 "TransactionProd",
                 "Record_No",
                new string[] { "ReadDate" },
                -1,
                 CurrentVersion);
            m_tableTranProd.ServerTable = dbServerTable;

            // Ids 7 to 10 continue the plain pattern: the same key field, ReadDate as the only
            // date field, -1 and CurrentVersion.
            m_tableMarkdownPlu = new TableMarkdownPluTotal();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableMarkdownPlu, 
                7,
                "MarkdownPlu", 
                "Record_No", 
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableMarkdownPlu.ServerTable = dbServerTable;

             // The field is named m_tableReturnPlu, while the registered name is "ReturnedPlu".
             m_tableReturnPlu = new TableReturnedPluTotal();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableReturnPlu,
                8,
                "ReturnedPlu",
                "Record_No",
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableReturnPlu.ServerTable = dbServerTable;

             m_tableDepositReturned = new TableDepositReturnedTotal();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableDepositReturned,
                9,
                "DepositReturned",
                "Record_No",
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableDepositReturned.ServerTable = dbServerTable;

            // This name is registered in upper case as "VAT", unlike the mixed-case names around
            // it.
            m_tableVat = new TableVatTotal();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableVat,
                10,
                "VAT",
                "Record_No",
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableVat.ServerTable = dbServerTable;

            // Ids 11 to 13 are registered further down, so the registration order is 1 to 10, then
            // 14 to 16, then 11 to 13, then 200. The ids are given explicitly, so moving a block
            // does not change its id.
            m_tableOperatorVoidTotal = new OperatorVoidTotalTable();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableOperatorVoidTotal,
                14,
                "OperatorVoid",
                "Record_No",
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableOperatorVoidTotal.ServerTable = dbServerTable;

            m_tablePluVoidTotal = new PluVoidTotalTable();
            dbServerTable = AddTable(
                (SlpDbTable)m_tablePluVoidTotal,
                15,
                "PluVoid",
                "Record_No",
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tablePluVoidTotal.ServerTable = dbServerTable;

            // Id 16 is the highest of the consecutive ids. The last registration jumps to 200.
            m_tableDrawerReport = new DrawerReportTable();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableDrawerReport,
                16,
                "DrawerReport",
                "Record_No",
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableDrawerReport.ServerTable = dbServerTable;

            m_tablePaidInOut = new TablePaidInOut();
            // This table is keyed by "Recod_No" and uses AccountDate as its date field instead of
            // ReadDate.
            dbServerTable = AddTable(
                (SlpDbTable)m_tablePaidInOut, 
                11,
                "PaidInOut", 
                "Recod_No", 
                new string[] { "AccountDate" }, 
                -1,
                CurrentVersion);
            m_tablePaidInOut.ServerTable = dbServerTable;

            // Although it is registered after PaidInOut, this table returns to the standard
            // "Record_No" key and ReadDate date field.
            m_tableCouponPriceTotal = new CouponPriceTotalTable();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableCouponPriceTotal,
                12,
                "CouponPrice",
                "Record_No",
                new string[] { "ReadDate" },
                -1,
                CurrentVersion);
            m_tableCouponPriceTotal.ServerTable = dbServerTable;

            // This is the last table in the 1 to 16 range, so after this call every id from 1 to
            // 16 has been registered exactly once.
            m_tableMinusPluTotal = new MinusPluTotalTable();
            dbServerTable = AddTable(
                (SlpDbTable)m_tableMinusPluTotal, 
                13, 
                "MinusPlu", 
                "Record_No", 
                new string[] { "ReadDate" },
                -1, 
                CurrentVersion);
            m_tableMinusPluTotal.ServerTable = dbServerTable;

            m_tableIzTranProd = new IzTableTranProd();
            // Id 200 stands apart from 1 to 16. This table uses ReadDate as its key field and has
            // two other date fields, ReadTime and IndicatorNo.
            dbServerTable = AddTable(
                (SlpDbTable)m_tableIzTranProd,
                200,
                "IzTransactionData",
                "ReadDate",
                new string[] { "ReadTime", "IndicatorNo" },
                -1,
                CurrentVersion);
            // When the method runs without an exception, all seventeen fields are non-null here
            // and each holds the server table returned by its own AddTable call.
            m_tableIzTranProd.ServerTable = dbServerTable;
        }
    }
}
