/*
 * Stores, receives and exports scale sales transactions as rows of a 191-column table;
 * AddTableFields fixes the column order, and SALESTRANSATIONFIELDSIDLIST and the numeric column
 * indices used throughout depend on it. Rows arrive either through SerializeScaleDataUni7, a
 * positional reader and writer for UNI7 and SR2000 scales, or through ProcessReceivedRecordNet4,
 * which maps field-id/value pairs onto columns. Record numbers come from m_nNextRecNo, which
 * GetReceiveRow and ProcessReceivedRecordNet4 advance under lock(this) and OnLoad rebuilds from
 * stored rows. Export filters rows by scale, CollectReceipts keeps receipts that have a LineType 1
 * row, GetTransactionFileName picks a path and file mode, and WriteTransactionFile writes CSV or
 * fixed-width lines.
 */
namespace Teltavik.Slp.SlpApp
{
    using Teltavik.Slp.ScaleDb;
    using Teltavik.Slp.Setup;
    using Teltavik.Slp.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Sales-transaction table with 191 columns (indices 0 to 0xbe) and a record-number counter.
    /// The column indices here, such as 1 LineType, 11 ScaleId, 12 ReciptNo, 70 StartDT and 0x47
    /// EndDT, must stay in step with AddTableFields, FieldCnt and SALESTRANSATIONFIELDSIDLIST.
    /// </summary>
    [Serializable]
    public class TableSalesTransactionData : SlpDbTable
    {
        /// <summary>
        /// Cancel lines built by CreateBIZERBAFormat for rows whose OperationFlag is 1.
        /// WriteTransactionFile clears the list when it starts a file and writes its contents after
        /// all of that file's rows, so cancel lines always come last in the file.
        /// </summary>
        private ArrayList m_aBIZERBACancelArray = new ArrayList();
        /// <summary>
        /// 0x800 (2048) is the same length that SerializeScaleDataUni7 passes for ExtraMsg1 (column
        /// 0x26); the column itself is declared with 0x804.
        /// </summary>
        public const int nMaxExtMsgLen = 0x800;
        /// <summary>
        /// 0xf5 (245) is the same length that SerializeScaleDataUni7 passes for FooterTitle (column
        /// 0x42).
        /// </summary>
        public const int nMaxFootLen = 0xf5;
        public const int nMaxHeadLen = 0xf5;
        /// <summary>
        /// Next record number to hand out, kept in 1..MaxRecNo. GetReceiveRow and
        /// ProcessReceivedRecordNet4 read and advance it under lock(this), and OnLoad resets it
        /// from stored rows; after 99,999,999 the next value is 1.
        /// </summary>
        public long m_nNextRecNo = 1L;
        /// <summary>
        /// 0x5f5e0ff is 99,999,999, the same limit that MaxRecNo returns.
        /// </summary>
        public const int nMaxUnitNo = 0x5f5e0ff;
        /// <summary>
        /// Position i holds the Net4 field-id string for table column i; GetFieldsIdNet4 turns an
        /// incoming id back into a column index by finding its position.
        /// </summary>
        public static string[] SALESTRANSATIONFIELDSIDLIST;

        /// <summary>
        /// Fills the id table once for the type, one entry per column, so the array length must
        /// equal FieldCnt. The order of entries matters, not their numeric order: entries 0xb3 to
        /// 0xbc follow ids that are already higher.
        /// </summary>
        static TableSalesTransactionData()
        {
            // 0xbf (191) entries, the same count as FieldCnt and as the columns AddTableFields
            // registers.
            string[] textArray1 = new string[0xbf];
            // Index 0 and index 11 both hold "0000". GetFieldsIdNet4 returns the first match, so
            // that id always lands in column 0, while column 11 (ScaleId) is set from the scale
            // instead.
            textArray1[0] = "0000";
            textArray1[1] = "0650";
            textArray1[2] = "0600";
            textArray1[3] = "0603";
            textArray1[4] = "0604";
            textArray1[5] = "2676";
            textArray1[6] = "2677";
            textArray1[7] = "2678";
            textArray1[8] = "0609";
            textArray1[9] = "0610";
            textArray1[10] = "0601";
            textArray1[11] = "0000";
            textArray1[12] = "0651";
            textArray1[13] = "0605";
            textArray1[14] = "0653";
            textArray1[15] = "0602";
            textArray1[0x10] = "2681";
            textArray1[0x11] = "2682";
            textArray1[0x12] = "0613";
            textArray1[0x13] = "2684";
            textArray1[20] = "0614";
            textArray1[0x15] = "0615";
            textArray1[0x16] = "0674";
            textArray1[0x17] = "0616";
            textArray1[0x18] = "0617";
            textArray1[0x19] = "0618";
            textArray1[0x1a] = "0619";
            textArray1[0x1b] = "0621";
            textArray1[0x1c] = "2693";
            textArray1[0x1d] = "2694";
            textArray1[30] = "0623";
            textArray1[0x1f] = "2696";
            textArray1[0x20] = "4224";
            textArray1[0x21] = "0620";
            textArray1[0x22] = "4440";
            textArray1[0x23] = "0648";
            textArray1[0x24] = "0649";
            textArray1[0x25] = "2704";
            textArray1[0x26] = "4225";
            textArray1[0x27] = "4426";
            textArray1[40] = "2705";
            textArray1[0x29] = "2706";
            textArray1[0x2a] = "2707";
            textArray1[0x2b] = "0652";
            textArray1[0x2c] = "2710";
            textArray1[0x2d] = "2711";
            textArray1[0x2e] = "4227";
            textArray1[0x2f] = "2713";
            textArray1[0x30] = "2714";
            textArray1[0x31] = "2715";
            textArray1[50] = "2716";
            textArray1[0x33] = "2717";
            textArray1[0x34] = "2719";
            textArray1[0x35] = "2720";
            textArray1[0x36] = "2721";
            textArray1[0x37] = "2722";
            textArray1[0x38] = "2723";
            textArray1[0x39] = "2724";
            textArray1[0x3a] = "2725";
            textArray1[0x3b] = "2726";
            textArray1[60] = "2727";
            textArray1[0x3d] = "2728";
            textArray1[0x3e] = "2729";
            textArray1[0x3f] = "2730";
            textArray1[0x40] = "2731";
            textArray1[0x41] = "2733";
            textArray1[0x42] = "2734";
            textArray1[0x43] = "2735";
            textArray1[0x44] = "2736";
            textArray1[0x45] = "2737";
            textArray1[0x46] = "2738";
            textArray1[0x47] = "2739";
            textArray1[0x48] = "2740";
            textArray1[0x49] = "2741";
            textArray1[0x4a] = "2742";
            textArray1[0x4b] = "4228";
            textArray1[0x4c] = "2845";
            textArray1[0x4d] = "2846";
            textArray1[0x4e] = "2847";
            textArray1[0x4f] = "2848";
            textArray1[80] = "2849";
            textArray1[0x51] = "2850";
            textArray1[0x52] = "2851";
            textArray1[0x53] = "2852";
            textArray1[0x54] = "2853";
            textArray1[0x55] = "3102";
            textArray1[0x56] = "3103";
            textArray1[0x57] = "3104";
            textArray1[0x58] = "3105";
            textArray1[0x59] = "3106";
            textArray1[90] = "3107";
            textArray1[0x5b] = "3108";
            textArray1[0x5c] = "3109";
            textArray1[0x5d] = "3110";
            textArray1[0x5e] = "3111";
            textArray1[0x5f] = "3112";
            textArray1[0x60] = "3113";
            textArray1[0x61] = "3114";
            textArray1[0x62] = "3115";
            textArray1[0x63] = "3116";
            textArray1[100] = "3117";
            textArray1[0x65] = "3118";
            textArray1[0x66] = "3119";
            textArray1[0x67] = "3120";
            textArray1[0x68] = "3121";
            textArray1[0x69] = "3122";
            textArray1[0x6a] = "3123";
            textArray1[0x6b] = "3125";
            textArray1[0x6c] = "3126";
            textArray1[0x6d] = "3127";
            textArray1[110] = "3129";
            textArray1[0x6f] = "3130";
            textArray1[0x70] = "3131";
            textArray1[0x71] = "3133";
            textArray1[0x72] = "3134";
            textArray1[0x73] = "3135";
            textArray1[0x74] = "3137";
            textArray1[0x75] = "3138";
            textArray1[0x76] = "3139";
            textArray1[0x77] = "3141";
            textArray1[120] = "3142";
            textArray1[0x79] = "3143";
            textArray1[0x7a] = "3145";
            textArray1[0x7b] = "3146";
            textArray1[0x7c] = "3147";
            textArray1[0x7d] = "3149";
            textArray1[0x7e] = "3150";
            textArray1[0x7f] = "3151";
            textArray1[0x80] = "3153";
            textArray1[0x81] = "3154";
            textArray1[130] = "3155";
            textArray1[0x83] = "3157";
            textArray1[0x84] = "3158";
            textArray1[0x85] = "3159";
            textArray1[0x86] = "3161";
            textArray1[0x87] = "3162";
            textArray1[0x88] = "3163";
            textArray1[0x89] = "3164";
            textArray1[0x8a] = "4229";
            textArray1[0x8b] = "4230";
            textArray1[140] = "4231";
            textArray1[0x8d] = "4232";
            textArray1[0x8e] = "4233";
            textArray1[0x8f] = "4234";
            textArray1[0x90] = "4235";
            textArray1[0x91] = "4236";
            textArray1[0x92] = "4237";
            textArray1[0x93] = "4238";
            textArray1[0x94] = "4239";
            textArray1[0x95] = "4240";
            textArray1[150] = "4241";
            textArray1[0x97] = "4242";
            textArray1[0x98] = "4243";
            textArray1[0x99] = "4244";
            textArray1[0x9a] = "4245";
            textArray1[0x9b] = "4246";
            textArray1[0x9c] = "4247";
            textArray1[0x9d] = "4248";
            textArray1[0x9e] = "4249";
            textArray1[0x9f] = "4250";
            textArray1[160] = "4251";
            textArray1[0xa1] = "4252";
            textArray1[0xa2] = "4253";
            textArray1[0xa3] = "4254";
            textArray1[0xa4] = "4255";
            textArray1[0xa5] = "4256";
            textArray1[0xa6] = "4257";
            textArray1[0xa7] = "4258";
            textArray1[0xa8] = "4259";
            textArray1[0xa9] = "4260";
            textArray1[170] = "4261";
            textArray1[0xab] = "4262";
            textArray1[0xac] = "4263";
            textArray1[0xad] = "4264";
            textArray1[0xae] = "4265";
            textArray1[0xaf] = "4266";
            textArray1[0xb0] = "4267";
            textArray1[0xb1] = "4268";
            textArray1[0xb2] = "4269";
            // Entries 0xb3 to 0xbc belong to the TaxNoNetPrice0 to TaxNoNetPrice9 columns, whose
            // ids sit between those of the TaxNo groups, so a lookup by position is required
            // rather than any numeric ordering.
            textArray1[0xb3] = "3124";
            textArray1[180] = "3128";
            textArray1[0xb5] = "3132";
            textArray1[0xb6] = "3136";
            textArray1[0xb7] = "3140";
            textArray1[0xb8] = "3144";
            textArray1[0xb9] = "3148";
            textArray1[0xba] = "3152";
            textArray1[0xbb] = "3156";
            textArray1[0xbc] = "3160";
            // The last two entries belong to Account (0xbd) and Deposit (190), the last columns
            // AddTableFields registers.
            textArray1[0xbd] = "4652";
            textArray1[190] = "4653";
            // Published only after every slot is set, so readers of the static field see the full
            // table.
            SALESTRANSATIONFIELDSIDLIST = textArray1;
        }

        public TableSalesTransactionData()
        {
        }

        /// <summary>
        /// 191 columns, indices 0 to 190. This must agree with AddTableFields and with the length
        /// of SALESTRANSATIONFIELDSIDLIST.
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return 0xbf;
            }
        }

        /// <summary>
        /// 99,999,999. GetReceiveRow, ProcessReceivedRecordNet4 and OnLoad all wrap the counter
        /// back to 1 once it reaches this value.
        /// </summary>
        public override long MaxRecNo
        {
            get
            {
                return 0x5f5e0ffL;
            }
        }

        /// <summary>
        /// Registers every column with its name, type, column index (third argument) and, for text
        /// or binary columns, a maximum length. The indices run 0 to 190 with no gap, and the rest
        /// of the class reads columns by these numbers, so changing one index means changing every
        /// numeric access to it.
        /// </summary>
        public override void AddTableFields()
        {
            // Column 0 is the sort key ExportToTextNet4 orders rows by before grouping them into
            // receipts.
            base.AddField("TransactionNo", dbType.dbInteger, 0);
            // Column 1: value 1 marks the row that CollectReceipts and CheckForDuplicates treat as
            // a payment line, and value 2 makes CreateBIZERBAFormat emit nothing.
            // SerializeScaleDataUni7 uses a nonzero value to read the totals blocks.
            base.AddField("LineType", dbType.dbByte, 1);
            base.AddField("MachineNo", dbType.dbShortInt, 2);
            base.AddField("ItemCode", dbType.dbInteger, 3);
            base.AddField("StoreNo", dbType.dbShortInt, 4);
            // 0x23 (35) is the declared length; SerializeScaleDataUni7 exchanges this column with
            // a length of 0x1f (31).
            base.AddField("OperatorName", dbType.dbLongBinary, 5, 0x23);
            base.AddField("DType", dbType.dbByte, 6);
            base.AddField("OperationFlag", dbType.dbByte, 7);
            base.AddField("ProdcDate", dbType.dbDate, 8);
            base.AddField("ProdcTime", dbType.dbDate, 9);
            base.AddField("Dept", dbType.dbShortInt, 10);
            // Column 11 ties a row to a scale: both receive paths write the scale id here, and
            // both exports filter on it.
            base.AddField("ScaleId", dbType.dbInteger, 11);
            // Column 12 groups rows into receipts and is part of the default export file name.
            base.AddField("ReciptNo", dbType.dbInteger, 12);
            base.AddField("OperatorNo", dbType.dbShortInt, 13);
            base.AddField("TotalPrice1", dbType.dbInteger, 14);
            base.AddField("PLUNo", dbType.dbInteger, 15);
            base.AddField("PrimCurrency", dbType.dbText, 0x10, 8);
            base.AddField("SecCurrency", dbType.dbText, 0x11, 8);
            base.AddField("SalesMode", dbType.dbByte, 0x12);
            base.AddField("WeigtUnit", dbType.dbText, 0x13, 6);
            base.AddField("Weight1", dbType.dbInteger, 20);
            base.AddField("UnitPrice", dbType.dbInteger, 0x15);
            base.AddField("FixedPrice", dbType.dbInteger, 0x16);
            base.AddField("Price1", dbType.dbInteger, 0x17);
            base.AddField("MarkDPrice", dbType.dbInteger, 0x18);
            base.AddField("MarkDFlag", dbType.dbByte, 0x19);
            base.AddField("MarkDAmount", dbType.dbInteger, 0x1a);
            base.AddField("SalesQuan", dbType.dbInteger, 0x1b);
            base.AddField("PackQuan", dbType.dbShortInt, 0x1c);
            base.AddField("Units1", dbType.dbText, 0x1d, 12);
            base.AddField("FixedWeight", dbType.dbInteger, 30);
            base.AddField("DiscountPrice", dbType.dbInteger, 0x1f);
            base.AddField("PointByItem", dbType.dbInteger, 0x20);
            base.AddField("NoOfMult", dbType.dbShortInt, 0x21);
            base.AddField("Cost1", dbType.dbInteger, 0x22);
            base.AddField("TaxRatio", dbType.dbInteger, 0x23);
            base.AddField("TaxType", dbType.dbByte, 0x24);
            // Both message columns are declared with 0x804 (2052), a little larger than the 0x801
            // and 0x800 lengths SerializeScaleDataUni7 passes for them.
            base.AddField("CommdName", dbType.dbLongBinary, 0x25, 0x804);
            base.AddField("ExtraMsg1", dbType.dbLongBinary, 0x26, 0x804);
            base.AddField("PopMsg", dbType.dbText, 0x27, 100);
            base.AddField("PointFlag", dbType.dbByte, 40);
            base.AddField("PointType", dbType.dbByte, 0x29);
            base.AddField("Points1", dbType.dbInteger, 0x2a);
            base.AddField("NoOfTotalIM", dbType.dbShortInt, 0x2b);
            base.AddField("TotalPriceAfter", dbType.dbInteger, 0x2c);
            base.AddField("SubTotalPrice", dbType.dbInteger, 0x2d);
            base.AddField("TotalTaxAmount", dbType.dbInteger, 0x2e);
            base.AddField("TotalPriceOfNo", dbType.dbInteger, 0x2f);
            base.AddField("TotalPriceTaxExcl", dbType.dbInteger, 0x30);
            base.AddField("TotalTaxExcl", dbType.dbInteger, 0x31);
            base.AddField("TotalPriceTaxIncl", dbType.dbInteger, 50);
            base.AddField("TotalTaxIncl", dbType.dbInteger, 0x33);
            base.AddField("Cash1", dbType.dbInteger, 0x34);
            base.AddField("CashAfter1", dbType.dbInteger, 0x35);
            base.AddField("CponAmount", dbType.dbInteger, 0x36);
            base.AddField("CponAmountAfter", dbType.dbInteger, 0x37);
            base.AddField("CreditSale", dbType.dbInteger, 0x38);
            base.AddField("CreditSaleAfter", dbType.dbInteger, 0x39);
            base.AddField("OtherThanCash", dbType.dbInteger, 0x3a);
            base.AddField("OtherThanCashAfter", dbType.dbInteger, 0x3b);
            base.AddField("PointTotal", dbType.dbInteger, 60);
            base.AddField("AmtTendered", dbType.dbInteger, 0x3d);
            base.AddField("AmtTenderedAfter", dbType.dbInteger, 0x3e);
            base.AddField("Change1", dbType.dbInteger, 0x3f);
            base.AddField("ChangeAfter", dbType.dbInteger, 0x40);
            // Header and footer allow 250 here; the serializer moves at most 0xf5 (245).
            base.AddField("HeaderTitle", dbType.dbLongBinary, 0x41, 250);
            base.AddField("FooterTitle", dbType.dbLongBinary, 0x42, 250);
            base.AddField("BarcodeType", dbType.dbShortInt, 0x43);
            // Column 0x44 is one of the keys CheckForDuplicates compares between payment rows.
            base.AddField("BarcodeOCR", dbType.dbLongBinary, 0x44, 0x36);
            base.AddField("CurrMode", dbType.dbByte, 0x45);
            // StartDT (70) and EndDT (0x47) are copied onto every row of the same receipt by both
            // receive paths; EndDT also feeds the date subfolder, the fixed-width line and
            // duplicate detection.
            base.AddField("StartDT", dbType.dbDate, 70);
            base.AddField("EndDT", dbType.dbDate, 0x47);
            base.AddField("ExchangeRate", dbType.dbInteger, 0x48);
            base.AddField("DeclPosExChange", dbType.dbByte, 0x49);
            base.AddField("RecordNo", dbType.dbInteger, 0x4a);
            base.AddField("SubTotalCharge", dbType.dbInteger, 0x4b);
            base.AddField("ServiceCharge", dbType.dbInteger, 0x4c);
            base.AddField("ServiceChargeFlag", dbType.dbInteger, 0x4d);
            base.AddField("SubTotalDiscountPrice", dbType.dbInteger, 0x4e);
            base.AddField("SubTotalDiscountValue", dbType.dbInteger, 0x4f);
            base.AddField("SubTotalDiscountFlag", dbType.dbInteger, 80);
            base.AddField("TraceabilityFlag", dbType.dbInteger, 0x51);
            base.AddField("TraceabilityLotNo", dbType.dbText, 0x52, 30);
            base.AddField("TraceabilityBomTitle", dbType.dbText, 0x53, 0x20);
            base.AddField("TraceabilityBomCountry", dbType.dbText, 0x54, 0x20);
            base.AddField("TraceabilityBomFactory", dbType.dbText, 0x55, 0x20);
            base.AddField("TraceabilityBreedTitle", dbType.dbText, 0x56, 0x20);
            base.AddField("TraceabilityBreedCountry", dbType.dbText, 0x57, 0x20);
            base.AddField("TraceabilityBreedFactory", dbType.dbText, 0x58, 0x20);
            base.AddField("TraceabilityBread2Title", dbType.dbText, 0x59, 0x20);
            base.AddField("TraceabilityBread2Country", dbType.dbText, 90, 0x20);
            base.AddField("TraceabilityBread2Factory", dbType.dbText, 0x5b, 0x20);
            base.AddField("TraceabilitySlaugTitle", dbType.dbText, 0x5c, 0x20);
            base.AddField("TraceabilitySlaugCountry", dbType.dbText, 0x5d, 0x20);
            base.AddField("TraceabilitySlaugFactory", dbType.dbText, 0x5e, 0x20);
            base.AddField("TraceabilityCutupTitle", dbType.dbText, 0x5f, 0x20);
            base.AddField("TraceabilityCutupCountry", dbType.dbText, 0x60, 0x20);
            base.AddField("TraceabilityCutupFactory", dbType.dbText, 0x61, 0x20);
            base.AddField("SalesMachineNo", dbType.dbInteger, 0x62);
            base.AddField("SalesDepartNo", dbType.dbInteger, 0x63);
            base.AddField("SalesProductionDate", dbType.dbDate, 100);
            base.AddField("SalesProductionTime", dbType.dbDate, 0x65);
            base.AddField("SalesReceiptNo", dbType.dbInteger, 0x66);
            base.AddField("SalesOperatorNo", dbType.dbInteger, 0x67);
            base.AddField("TaxPrice", dbType.dbInteger, 0x68);
            base.AddField("TaxNo", dbType.dbInteger, 0x69);
            base.AddField("TaxPrintFlag", dbType.dbInteger, 0x6a);
            base.AddField("TaxNo0Ratio", dbType.dbInteger, 0x6b);
            base.AddField("TaxNo0Flag", dbType.dbInteger, 0x6c);
            base.AddField("TaxNo0TotalPrice", dbType.dbInteger, 0x6d);
            base.AddField("TaxNo1Ratio", dbType.dbInteger, 110);
            base.AddField("TaxNo1Flag", dbType.dbInteger, 0x6f);
            base.AddField("TaxNo1TotalPrice", dbType.dbInteger, 0x70);
            base.AddField("TaxNo2Ratio", dbType.dbInteger, 0x71);
            base.AddField("TaxNo2Flag", dbType.dbInteger, 0x72);
            base.AddField("TaxNo2TotalPrice", dbType.dbInteger, 0x73);
            base.AddField("TaxNo3Ratio", dbType.dbInteger, 0x74);
            base.AddField("TaxNo3Flag", dbType.dbInteger, 0x75);
            base.AddField("TaxNo3TotalPrice", dbType.dbInteger, 0x76);
            base.AddField("TaxNo4Ratio", dbType.dbInteger, 0x77);
            base.AddField("TaxNo4Flag", dbType.dbInteger, 120);
            base.AddField("TaxNo4TotalPrice", dbType.dbInteger, 0x79);
            base.AddField("TaxNo5Ratio", dbType.dbInteger, 0x7a);
            base.AddField("TaxNo5Flag", dbType.dbInteger, 0x7b);
            base.AddField("TaxNo5TotalPrice", dbType.dbInteger, 0x7c);
            base.AddField("TaxNo6Ratio", dbType.dbInteger, 0x7d);
            base.AddField("TaxNo6Flag", dbType.dbInteger, 0x7e);
            base.AddField("TaxNo6TotalPrice", dbType.dbInteger, 0x7f);
            base.AddField("TaxNo7Ratio", dbType.dbInteger, 0x80);
            base.AddField("TaxNo7Flag", dbType.dbInteger, 0x81);
            base.AddField("TaxNo7TotalPrice", dbType.dbInteger, 130);
            base.AddField("TaxNo8Ratio", dbType.dbInteger, 0x83);
            base.AddField("TaxNo8Flag", dbType.dbInteger, 0x84);
            base.AddField("TaxNo8TotalPrice", dbType.dbInteger, 0x85);
            base.AddField("TaxNo9Ratio", dbType.dbInteger, 0x86);
            base.AddField("TaxNo9Flag", dbType.dbInteger, 0x87);
            base.AddField("TaxNo9TotalPrice", dbType.dbInteger, 0x88);
            base.AddField("ReceiptBarcodePrint", dbType.dbInteger, 0x89);
            base.AddField("PaidCurrency", dbType.dbInteger, 0x8a);
            base.AddField("Promotion1Weight", dbType.dbInteger, 0x8b);
            base.AddField("Promotion1UnitPrice", dbType.dbInteger, 140);
            base.AddField("Promotion1PCS", dbType.dbInteger, 0x8d);
            base.AddField("Promotion1FixPrice", dbType.dbInteger, 0x8e);
            base.AddField("Promotion1Price", dbType.dbInteger, 0x8f);
            base.AddField("Promotion2Weight", dbType.dbInteger, 0x90);
            base.AddField("Promotion2UnitPrice", dbType.dbInteger, 0x91);
            base.AddField("Promotion2PCS", dbType.dbInteger, 0x92);
            base.AddField("Promotion2FixPrice", dbType.dbInteger, 0x93);
            base.AddField("Promotion2Price", dbType.dbInteger, 0x94);
            base.AddField("Promotion3Weight", dbType.dbInteger, 0x95);
            base.AddField("Promotion3UnitPrice", dbType.dbInteger, 150);
            base.AddField("Promotion3PCS", dbType.dbInteger, 0x97);
            base.AddField("Promotion3FixPrice", dbType.dbInteger, 0x98);
            base.AddField("Promotion3Price", dbType.dbInteger, 0x99);
            base.AddField("Promotion4Weight", dbType.dbInteger, 0x9a);
            base.AddField("Promotion4UnitPrice", dbType.dbInteger, 0x9b);
            base.AddField("Promotion4PCS", dbType.dbInteger, 0x9c);
            base.AddField("Promotion4FixPrice", dbType.dbInteger, 0x9d);
            base.AddField("Promotion4Price", dbType.dbInteger, 0x9e);
            base.AddField("Promotion5Weight", dbType.dbInteger, 0x9f);
            base.AddField("Promotion5UnitPrice", dbType.dbInteger, 160);
            base.AddField("Promotion5PCS", dbType.dbInteger, 0xa1);
            base.AddField("Promotion5FixPrice", dbType.dbInteger, 0xa2);
            base.AddField("Promotion5Price", dbType.dbInteger, 0xa3);
            base.AddField("CampGroupNo", dbType.dbByte, 0xa4);
            base.AddField("CampNo", dbType.dbInteger, 0xa5);
            base.AddField("LinkPluNo", dbType.dbInteger, 0xa6);
            base.AddField("DepositFlag", dbType.dbByte, 0xa7);
            base.AddField("StampPriceNo", dbType.dbByte, 0xa8);
            base.AddField("StampPriceQuant", dbType.dbInteger, 0xa9);
            base.AddField("StampPricePrice", dbType.dbInteger, 170);
            base.AddField("CustomerNo", dbType.dbInteger, 0xab);
            base.AddField("ProrateAmount", dbType.dbInteger, 0xac);
            base.AddField("ProratePrice", dbType.dbInteger, 0xad);
            base.AddField("TotalPcs", dbType.dbInteger, 0xae);
            base.AddField("Tare", dbType.dbInteger, 0xaf);
            base.AddField("BagNo", dbType.dbInteger, 0xb0);
            base.AddField("TareFlag", dbType.dbByte, 0xb1);
            base.AddField("PriceGroup", dbType.dbByte, 0xb2);
            base.AddField("TaxNoNetPrice0", dbType.dbInteger, 0xb3);
            base.AddField("TaxNoNetPrice1", dbType.dbInteger, 180);
            base.AddField("TaxNoNetPrice2", dbType.dbInteger, 0xb5);
            base.AddField("TaxNoNetPrice3", dbType.dbInteger, 0xb6);
            base.AddField("TaxNoNetPrice4", dbType.dbInteger, 0xb7);
            base.AddField("TaxNoNetPrice5", dbType.dbInteger, 0xb8);
            base.AddField("TaxNoNetPrice6", dbType.dbInteger, 0xb9);
            base.AddField("TaxNoNetPrice7", dbType.dbInteger, 0xba);
            base.AddField("TaxNoNetPrice8", dbType.dbInteger, 0xbb);
            base.AddField("TaxNoNetPrice9", dbType.dbInteger, 0xbc);
            // Account and Deposit (0xbd, 190) are not exchanged by SerializeScaleDataUni7, so on
            // that path they keep the values set by SetDefaults.
            base.AddField("Account", dbType.dbInteger, 0xbd);
            base.AddField("Deposit", dbType.dbInteger, 190);
        }

        /// <summary>
        /// Removes newly added payment rows that repeat an already stored payment, together with
        /// the added non-payment rows that follow them. Two payment rows (LineType 1) match when
        /// MachineNo (2), BarcodeOCR (0x44), StartDT (70) and EndDT (0x47) are all equal. Example,
        /// added rows in table order: payment P1 matching a stored row, item, item, payment P2 with
        /// no match, item. P1 and the two items after it are removed; P2 and the last item stay.
        /// Non-payment rows before the first added payment are always kept.
        /// </summary>
        public SlpErrCode CheckForDuplicates(SlpScale scale, DataTable dataTable)
        {
            SlpErrCode oK = SlpErrCode.OK;
            try
            {
                // The rows are copied into separate lists first, because the second loop removes
                // rows from dataTable.Rows, which cannot change while it is being enumerated.
                ArrayList aAddedRows = new ArrayList();
                bool bIsDuplicate = false;
                ArrayList aSavedPayments = new ArrayList();
                foreach (DataRow row in dataTable.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        aAddedRows.Add(row);
                    }
                    // Only rows already saved (Unchanged) with LineType 1 are candidates to match
                    // against.
                    if ((row.RowState == DataRowState.Unchanged) && (base.GetNumericValue(row, 1) == 1L))
                    {
                        aSavedPayments.Add(row);
                    }
                }
                foreach (DataRow addedRow in aAddedRows)
                {
                    // Each added payment row resets the flag, so removal of following rows lasts
                    // only until the next payment row.
                    if (base.GetNumericValue(addedRow, 1) == 1L)
                    {
                        bIsDuplicate = false;
                        foreach (DataRow savedRow in aSavedPayments)
                        {
                            // The state and LineType tests repeat the filter that built
                            // aSavedPayments; the remaining four comparisons are the duplicate
                            // key. Any single difference, for example another EndDT, keeps the
                            // row.
                            if ((((savedRow.RowState == DataRowState.Unchanged) && (base.GetNumericValue(savedRow, 1) == 1L)) && (((base.GetNumericValue(addedRow, 2) == base.GetNumericValue(savedRow, 2)) && (base.GetStringValue(addedRow, 0x44) == base.GetStringValue(savedRow, 0x44))) && (base.GetDateValue(addedRow, 70) == base.GetDateValue(savedRow, 70)))) && (base.GetDateValue(addedRow, 0x47) == base.GetDateValue(savedRow, 0x47)))
                            {
                                // Removing an Added row discards it entirely, so it is never
                                // saved; the break stops at the first match.
                                dataTable.Rows.Remove(addedRow);
                                bIsDuplicate = true;
                                break;
                            }
                        }
                    }
                    else if (bIsDuplicate)
                    {
                        // A non-payment row after a duplicate payment row is dropped with it.
                        dataTable.Rows.Remove(addedRow);
                    }
                }
            }
            catch (Exception exception)
            {
                // Rows removed before the exception stay removed; the caller only sees
                // InternalSoftError.
                theApp.m_EventLog.LogException(exception);
                return SlpErrCode.InternalSoftError;
            }
            return oK;
        }

        /// <summary>
        /// Chooses the line type for one row in the fixed-width export. OperationFlag (7) becomes
        /// nType1, and DType (6) becomes nType2 only when the flag is 0. Rows with LineType 2
        /// produce an empty string, which WriteTransactionFile skips. A row with OperationFlag 1
        /// gives two lines: the one returned now and a cancel line queued for the end of the file.
        /// </summary>
        private string CreateBIZERBAFormat(DataRow row, SlpScale scale, SlpDbServerTable plutable)
        {
            // Both flag columns are converted before the LineType test, so they are read for every
            // row, including rows that end up producing nothing.
            int nOperationFlag = Convert.ToInt32(row.ItemArray[7]);
            int nSubType = 0;
            if (nOperationFlag == 0)
            {
                nSubType = Convert.ToInt32(row.ItemArray[6]);
            }
            if (base.GetNumericValue(row, 1) == 2L)
            {
                return string.Empty;
            }
            // With OperationFlag 1, nSubType is still 0, so this line carries type digit "1" and
            // the normal, non-reversed values.
            string sLine = this.CreateBIZERBAFormat(row, nOperationFlag, nSubType, scale, plutable);
            if (nOperationFlag == 1)
            {
                // The queued copy uses nType2 = 1, which gives type digit "2" and the negative
                // quantity and amount fields described in the overload.
                this.m_aBIZERBACancelArray.Add(this.CreateBIZERBAFormat(row, nOperationFlag, 1, scale, plutable));
            }
            return sLine;
        }

        /// <summary>
        /// Renders a value as "-" followed by its absolute value zero-padded to nWidth, so the
        /// result is nWidth + 1 characters. Example: -125 with width 9 gives "-000000125", ten
        /// characters, the same width as the ten-digit positive amount field; width 4 gives five
        /// characters, matching the "00000" quantity field.
        /// </summary>
        private static string GetNegativeText(object value, int nWidth)
        {
            long nAbsValue = Math.Abs(Convert.ToInt64(value));
            return "-" + nAbsValue.ToString().PadLeft(nWidth, '0');
        }

        /// <summary>
        /// Builds one fixed-width line. The layout is receipt 6, dept 4, operator 3, machine 2,
        /// "00", type digit 1, PLU 6, price 8, quantity 5, unit price 8, weight 8, markdown price
        /// 10, zeros 8, cancel amount 10, EndDT 11, name 20, then a value from the PLU table,
        /// ending in CRLF. PadLeft never truncates, so a value longer than its width shifts every
        /// later field. When nType1 is neither 0 nor 1, the price, quantity, unit price, weight and
        /// both amount fields are left out.
        /// </summary>
        private string CreateBIZERBAFormat(DataRow row, int nType1, int nType2, SlpScale scale, SlpDbServerTable plutable)
        {
            // ReciptNo (12), Dept (10), OperatorNo (13) and MachineNo (2) are padded with zeros to
            // 6, 4, 3 and 2 characters. Example: receipt 42 gives "000042".
            string text = row.ItemArray[12].ToString().PadLeft(6, '0');
            text = text + row.ItemArray[10].ToString().PadLeft(4, '0');
            text = text + row.ItemArray[13].ToString().PadLeft(3, '0');
            text = text + row.ItemArray[2].ToString().PadLeft(2, '0');
            // Fixed two-character filler that follows the machine number.
            text = text + "00";
            // Type digit: "0" for OperationFlag 0, "1" for the main line of OperationFlag 1, and
            // "2" for its queued cancel line.
            if (nType1 == 1)
            {
                if (nType2 == 1)
                {
                    text = text + "2";
                }
                else
                {
                    text = text + "1";
                }
            }
            else
            {
                text = text + "0";
            }
            text = text + row.ItemArray[15].ToString().PadLeft(6, '0');
            // The PLU number is kept as an int for the PLU-table lookup near the end of the line.
            int nPluNo = Convert.ToInt32(row.ItemArray[15]);
            // Only OperationFlag 0 or 1 produces the numeric middle section of the line.
            bool bKnownType = (nType1 == 0) || (nType1 == 1);
            // "Reversed" rows are OperationFlag 0 with DType 4 or 7, and the cancel line (1, 1).
            // They print zero unit price and weight and a negative markdown amount.
            bool bReversed = ((nType1 == 0) && ((nType2 == 4) || (nType2 == 7))) || ((nType1 == 1) && (nType2 == 1));

            if (bKnownType)
            {
                // Normal rows print FixedPrice (0x16). Reversed flag-0 rows print the absolute
                // MarkDPrice (0x18). The cancel line prints FixedPrice when it is nonzero and
                // UnitPrice (0x15) otherwise. Example: a cancel line with FixedPrice 0 and
                // UnitPrice 1250 gives "00001250".
                if (!bReversed)
                {
                    text = text + row.ItemArray[0x16].ToString().PadLeft(8, '0');
                }
                else if (nType1 == 0)
                {
                    text = text + Math.Abs(Convert.ToInt64(row.ItemArray[0x18])).ToString().PadLeft(8, '0');
                }
                else if (Convert.ToInt32(row.ItemArray[0x16].ToString()) != 0)
                {
                    text = text + row.ItemArray[0x16].ToString().PadLeft(8, '0');
                }
                else
                {
                    text = text + row.ItemArray[0x15].ToString().PadLeft(8, '0');
                }
            }

            string sSalesMode = row.ItemArray[0x12].ToString();
            if (bKnownType)
            {
                // Reversed rows other than DType 7 print a negative five-character SalesQuan
                // (0x1b). Example: SalesQuan 3 gives "-0003".
                if (bReversed && (nType2 != 7))
                {
                    text = text + GetNegativeText(row.ItemArray[0x1b], 4);
                }
                else if (bReversed || (sSalesMode != "0"))
                {
                    // Reached for DType 7 reversed rows or any row whose SalesMode (0x12) is not
                    // "0"; it prints SalesQuan as five positive digits.
                    text = text + row.ItemArray[0x1b].ToString().PadLeft(5, '0');
                }
                else
                {
                    // A non-reversed row with SalesMode "0" prints no quantity, only "00000".
                    text = text + "00000";
                }
            }

            if (bKnownType)
            {
                // Unit price (0x15), or eight zeros on reversed rows.
                text = text + (bReversed ? "0".PadLeft(8, '0') : row.ItemArray[0x15].ToString().PadLeft(8, '0'));
            }

            if (bKnownType)
            {
                // Weight1 (column 20), or eight zeros on reversed rows.
                text = text + (bReversed ? "0".PadLeft(8, '0') : row.ItemArray[20].ToString().PadLeft(8, '0'));
            }

            if (bKnownType)
            {
                // Markdown price (0x18): ten positive digits, or "-" and nine digits on reversed
                // rows, so the field stays ten characters either way when the value fits.
                text = text + (bReversed ? GetNegativeText(row.ItemArray[0x18], 9) : row.ItemArray[0x18].ToString().PadLeft(10, '0'));
            }

            // Fixed eight-zero field.
            text = text + "00000000";

            if (bKnownType)
            {
                // Only the cancel line fills this ten-character field, with the negated
                // MarkDPrice; every other known type prints ten zeros.
                if ((nType1 == 1) && (nType2 == 1))
                {
                    text = text + GetNegativeText(row.ItemArray[0x18], 9);
                }
                else
                {
                    text = text + "0".PadLeft(10, '0');
                }
            }

            // EndDT (0x47), not ProdcDate, supplies the line's date and time.
            DateTime time = base.GetDateValue(row, 0x47);
            // Eleven characters, day-month-year then hour:minute. In a .NET custom format ':' is
            // replaced by the current culture's time separator.
            text = text + time.ToString("ddMMyyHH:mm");
            // The commodity name is converted by SlpDescTextUtils.GetAsText, stripped of CRLF
            // pairs, then padded or cut to exactly 20 characters.
            string ss = SlpDescTextUtils.GetAsText(row.ItemArray[0x25].ToString());
            text = text + ss.Replace("\r\n", "").PadRight(20, ' ').Substring(0, 20);
            // The final field is column 0x30 of this row's PLU record, or "0" when there is no PLU
            // table, no data table, or no row for the PLU number. That value is written as text
            // and may be longer than one character.
            if (plutable == null)
            {
                text = text + "0";
            }
            else
            {
                string str3 = "0";
                DataTable dataTable = plutable.GetDataTable();
                if (dataTable != null)
                {
                    DataRow row2 = plutable.FindRow(dataTable, (long)nPluNo);
                    if (row2 != null)
                    {
                        str3 = row2.ItemArray[0x30].ToString();
                    }
                }
                text = text + str3;
            }
            // The line carries its own CRLF, so WriteTransactionFile uses Write for these lines
            // rather than WriteLine.
            return (text + "\r\n");
        }

        /// <summary>
        /// Appends every input row to aRows and groups consecutive rows with the same ReciptNo
        /// (12). A group is kept in aReceipts only if a LineType 1 row for that receipt number
        /// appeared at or before the group's end. Example: receipts 5, 5 (LineType 1), 6 gives one
        /// receipt [5, 5]; receipt 6 is dropped, but aRows still holds all three rows. The same
        /// number appearing again later, after other receipts, forms a separate group.
        /// </summary>
        private void CollectReceipts(IEnumerable<DataRow> rows, ArrayList aRows, ArrayList aReceipts)
        {
            // Starting at 0 means a first row with receipt 0 does not count as a change; the
            // else-if branch below creates its group instead.
            int nLastReceiptNo = 0;
            ArrayList aReceipt = null;
            // Paid state per receipt number over the whole input, not per group. Once true it is
            // never reset, because later rows only add a false entry when the key is missing.
            Dictionary<int, bool> paid = new Dictionary<int, bool>();
            foreach (DataRow row in rows)
            {
                int nLineType = base.GetNumericValue(row, 1);
                int nReceiptNo = base.GetNumericValue(row, 12);
                // Every row counts, paid or not, so callers testing aRows.Count are testing
                // whether any row matched, not whether any receipt was complete.
                aRows.Add(row);
                if (nLineType == 1)
                {
                    paid[nReceiptNo] = true;
                }
                else if (!paid.ContainsKey(nReceiptNo))
                {
                    paid.Add(nReceiptNo, false);
                }
                // A new receipt number closes the previous group. The row that triggers this has a
                // different number, so it cannot change whether the closed group counts as paid.
                if (nLastReceiptNo != nReceiptNo)
                {
                    if ((aReceipt != null) && paid.ContainsKey(nLastReceiptNo) && paid[nLastReceiptNo])
                    {
                        aReceipts.Add(aReceipt);
                    }
                    aReceipt = new ArrayList();
                    nLastReceiptNo = nReceiptNo;
                }
                else if (aReceipt == null)
                {
                    // Covers only the first row when its receipt number is 0.
                    aReceipt = new ArrayList();
                }
                aReceipt.Add(row);
            }
            // The last group is checked here because no following row closes it.
            if (((aReceipt != null) && (aReceipt.Count > 0)) && paid.ContainsKey(nLastReceiptNo) && paid[nLastReceiptNo])
            {
                aReceipts.Add(aReceipt);
            }
        }

        /// <summary>
        /// Builds two parallel lists, the table fields and their setup descriptions, holding only
        /// fields whose setup marks them for printing, sorted by m_nPrintSeqNo in ascending order.
        /// The loop moves past entries with an equal sequence number, so ties keep table order.
        /// Example: print sequences 3, 1, 3 for fields A, B, C give B, A, C. Index i of aDbFields
        /// always matches index i of aSlpFields, which CSV rows and the header rely on.
        /// </summary>
        private void GetPrintFields(ArrayList aDbFields, ArrayList aSlpFields)
        {
            foreach (SlpDbField field in base.m_aFields)
            {
                // The setup is looked up by the field id, and m_bIsPrint is read from the result
                // without a null check.
                SlpField slpField = theApp.theSetup.m_aSalesTransDataFields.GetSlpField(field.m_nFieldId);
                if (!slpField.m_bIsPrint)
                {
                    continue;
                }
                int index = 0;
                while ((index < aSlpFields.Count) && (slpField.m_nPrintSeqNo >= ((SlpField)aSlpFields[index]).m_nPrintSeqNo))
                {
                    index++;
                }
                // Both inserts use the same index so the lists stay aligned.
                aDbFields.Insert(index, field);
                aSlpFields.Insert(index, slpField);
            }
        }

        /// <summary>
        /// Returns the export path for one receipt and sets mode to Create, or to Append for
        /// receipt numbers too long for the chosen name format. The directory is
        /// WorkDirectory\TransactionData\, with a yyyyMMdd subfolder taken from EndDT when general
        /// setting 63 is on; it is created if missing. The receipt number comes from column 12 and
        /// the date from ProdcDate (8) of the receipt's first row.
        /// </summary>
        private string GetTransactionFileName(SlpScale scale, DataRow firstRow, int nDept, out FileMode mode)
        {
            int nReceiptNo = base.GetNumericValue(firstRow, 12);
            DateTime prodDate = base.GetDateValue(firstRow, 8);
            string sFileName = theApp.m_sWorkDirectory + "\\TransactionData\\";
            // The subfolder uses EndDT (0x47), while the file names below use ProdcDate; a receipt
            // can therefore land in a folder whose date differs from the one in its name.
            if (theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(63))
            {
                DateTime endDate = base.GetDateValue(firstRow, 0x47);
                // "{0,4}" right-aligns the year in four characters with spaces, not zeros; month
                // and day are two digits.
                sFileName = sFileName + string.Format("{0,4}{1:00}{2:00}", endDate.Year, endDate.Month, endDate.Day) + "\\";
            }
            if (!Directory.Exists(sFileName))
            {
                Directory.CreateDirectory(sFileName);
            }
            // Create is the default; ExportToText and ExportToTextNet4 skip a receipt when the
            // file already exists and the mode is still Create, so existing files are not
            // overwritten.
            mode = FileMode.Create;
            SlpTranFileNameFormat format = theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat;
            // The default format names the file after scale id, host name, production day, month,
            // year and a six-digit receipt number, for example receipt 42 ending in "000042.csv".
            // The explicit cast requires an SlpStreamScale.
            if (format == default(SlpTranFileNameFormat))
            {
                return sFileName + string.Format("Scale{0}({1})STran{2:00}{3:00}{4,4}{5:D6}.csv", scale.m_nId, ((SlpStreamScale)scale).m_sHostName, prodDate.Day, prodDate.Month, prodDate.Year, nReceiptNo);
            }
            int nNo = nReceiptNo;
            // A department number of more than one character, including any negative value,
            // becomes 0 so the name keeps a single department digit.
            if (nDept.ToString().Length > 1)
            {
                nDept = 0;
            }
            switch (format)
            {
                // A receipt number longer than four digits becomes 0 with Append, so all such
                // receipts collect in one shared file. Example: dept 3 and receipt 42 give
                // "Scon30042.dat" (Create); receipt 12345 gives "Scon30000.dat" (Append).
                case SlpTranFileNameFormat.SconNxxxx_dat:
                    if (nNo.ToString().Length > 4)
                    {
                        nNo = 0;
                        mode = FileMode.Append;
                    }
                    sFileName = sFileName + string.Format("Scon{0}{1:D4}.dat", nDept, nNo);
                    break;

                case SlpTranFileNameFormat.ScoNxxxx_dat:
                    if (nNo.ToString().Length > 4)
                    {
                        nNo = 0;
                        mode = FileMode.Append;
                    }
                    sFileName = sFileName + string.Format("Sco{0}{1:D4}.dat", nDept, nNo);
                    break;

                case SlpTranFileNameFormat.SconNxxx_dat:
                    if (nNo.ToString().Length > 3)
                    {
                        nNo = 0;
                        mode = FileMode.Append;
                    }
                    sFileName = sFileName + string.Format("Scon{0}{1:D3}.dat", nDept, nNo);
                    break;

                // Six-digit variant: production date as yyMMdd, department digit, machine number
                // as two digits, then the receipt as six digits; receipts over six digits go to
                // the shared 000000 file in Append mode.
                case SlpTranFileNameFormat.YYMMDDNSSxxxxxx_sco:
                    if (nNo.ToString().Length > 6)
                    {
                        nNo = 0;
                        mode = FileMode.Append;
                    }
                    sFileName = sFileName + string.Format("{0}{1}{2:D2}{3:D6}.sco", prodDate.ToString("yyMMdd"), nDept, scale.m_nMachineNo, nNo);
                    break;
            }
            // A format value not matched above returns the directory path itself with mode Create.
            return sFileName;
        }

        /// <summary>
        /// Writes one receipt's rows to a file. In CSV mode a header of the print-field names is
        /// written only when the file did not exist, and each row becomes the printed columns in
        /// print order, joined by commas. In fixed-width mode each row goes through
        /// CreateBIZERBAFormat and the queued cancel lines follow the rows.
        /// </summary>
        private void WriteTransactionFile(SlpScale scale, ArrayList aRows, string sFileName, FileMode mode, bool bExists, ArrayList aDbFields, ArrayList aSlpFields, SlpDbServerTable plutable)
        {
            // The lock on the shared cancel list covers the whole file, so two concurrent writers
            // cannot mix or clear each other's cancel lines. FileShare.None also stops a second
            // writer opening the same file.
            lock (this.m_aBIZERBACancelArray)
            using (FileStream stream = new FileStream(sFileName, mode, FileAccess.Write, FileShare.None))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // Append-mode files that already exist, and all fixed-width files, get no
                    // header.
                    if (!this.IsBIZERBA(scale) && !bExists)
                    {
                        string header = "";
                        foreach (SlpField field in aSlpFields)
                        {
                            // Header names come from m_sDbName in the same order as the values in
                            // each line.
                            header = (header == "") ? field.m_sDbName : (header + "," + field.m_sDbName);
                        }
                        writer.WriteLine(header);
                    }
                    // Cleared at the start of each file so only cancel lines of this file's rows
                    // are written at its end.
                    this.m_aBIZERBACancelArray.Clear();
                    foreach (DataRow row in aRows)
                    {
                        string line = "";
                        if (this.IsBIZERBA(scale))
                        {
                            line = this.CreateBIZERBAFormat(row, scale, plutable);
                        }
                        else
                        {
                            foreach (SlpDbField field in aDbFields)
                            {
                                string prefix = (line != "") ? "," : "";
                                string suffix = "";
                                // Text and binary columns are wrapped in double quotes; numeric
                                // and date columns are written with their default ToString().
                                if ((field.m_nType == dbType.dbLongBinary) || (field.m_nType == dbType.dbText))
                                {
                                    prefix = prefix + "\"";
                                    suffix = "\"";
                                }
                                line = line + prefix + row.ItemArray[field.m_nColumnIdx].ToString() + suffix;
                            }
                        }
                        // With this setting on, each exported row is marked deleted after its line
                        // is built. The order matters because a deleted row's current values can
                        // no longer be read through ItemArray.
                        if (SlpUtils.GetSetting(SlpSettingId.ExportSalesTranWidthoutSaveDB))
                        {
                            row.Delete();
                        }
                        if (this.IsBIZERBA(scale))
                        {
                            // Empty results, from LineType 2 rows, are skipped so no blank line
                            // appears in the fixed-width file.
                            if (!string.IsNullOrEmpty(line))
                            {
                                writer.Write(line);
                            }
                        }
                        else
                        {
                            writer.WriteLine(line);
                        }
                    }
                    // Cancel lines go after every sale line of the file, in the order their rows
                    // were processed.
                    if (this.IsBIZERBA(scale))
                    {
                        foreach (string cancelLine in this.m_aBIZERBACancelArray)
                        {
                            writer.Write(cancelLine);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports every paid receipt of one scale to its own file. Rows are filtered by ScaleId
        /// (11) and grouped by CollectReceipts in table order without sorting. The department
        /// passed for the file name is always 0. Returns OK with no files when nothing matched, and
        /// InternalSoftError if grouping or writing throws; files already written before a failure
        /// stay on disk.
        /// </summary>
        public override Teltavik.Slp.Setup.SlpErrCode ExportToText(Teltavik.Slp.ScaleDb.SlpScale scale, System.Data.DataTable dataTable, Teltavik.Slp.ScaleDb.SlpDbServerTable dbServerPlu)
        {
            SlpErrCode oK = SlpErrCode.OK;
            ArrayList aRows = new ArrayList();
            ArrayList aReceipts = new ArrayList();
            try
            {
                // The Where query runs lazily inside CollectReceipts, so a conversion error in the
                // filter is raised and caught within this try.
                this.CollectReceipts(dataTable.Rows.Cast<DataRow>().Where(r => this.GetNumericValue(r, 11) == scale.m_nId), aRows, aReceipts);
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                oK = SlpErrCode.InternalSoftError;
            }
            // When no row belongs to the scale, it returns before any directory is created.
            if ((oK != SlpErrCode.OK) || (aRows.Count == 0))
            {
                return oK;
            }
            try
            {
                if (!Directory.Exists(theApp.m_sWorkDirectory + "\\TransactionData"))
                {
                    Directory.CreateDirectory(theApp.m_sWorkDirectory + "\\TransactionData");
                }
                ArrayList aDbFields = new ArrayList();
                ArrayList aSlpFields = new ArrayList();
                // The print-field order is computed once and shared by every receipt written in
                // this call.
                this.GetPrintFields(aDbFields, aSlpFields);
                foreach (ArrayList receipt in aReceipts)
                {
                    if (receipt.Count == 0)
                    {
                        continue;
                    }
                    FileMode mode;
                    // The first row of the receipt supplies receipt number and dates; the
                    // department is fixed at 0 here.
                    string sFileName = this.GetTransactionFileName(scale, (DataRow)receipt[0], 0, out mode);
                    bool bExists = File.Exists(sFileName);
                    // A receipt is written when its file is new, or when the mode is Append so it
                    // joins the shared overflow file; an existing Create-mode file is left
                    // untouched.
                    if (!bExists || (mode != FileMode.Create))
                    {
                        this.WriteTransactionFile(scale, receipt, sFileName, mode, bExists, aDbFields, aSlpFields, dbServerPlu);
                    }
                }
            }
            catch (Exception exception2)
            {
                theApp.m_EventLog.LogException(exception2);
                oK = SlpErrCode.InternalSoftError;
            }
            return oK;
        }

        /// <summary>
        /// Net4 variant of ExportToText. Rows are filtered by ScaleId and, unless rows are exported
        /// without being saved, by the receipt number just received, then sorted by TransactionNo
        /// (0) before grouping. Each skip and write is logged with the scale's host name, and the
        /// department in the file name comes from column 10 of the receipt's first row.
        /// </summary>
        public override SlpErrCode ExportToTextNet4(SlpScale scale, DataTable dataTable, SlpDbServerTable dbServerSub, int nRecvReceiptNo)
        {
            SlpErrCode oK = SlpErrCode.OK;
            ArrayList aRows = new ArrayList();
            ArrayList aReceipts = new ArrayList();
            try
            {
                IEnumerable<DataRow> rows;
                // In the export-without-save mode the table holds only rows not yet exported,
                // since WriteTransactionFile deletes them, so every receipt of the scale is taken.
                if (SlpUtils.GetSetting(SlpSettingId.ExportSalesTranWidthoutSaveDB))
                {
                    // OrderBy sorts by the boxed column-0 values, so grouping follows transaction
                    // order rather than table order; the query runs inside CollectReceipts within
                    // this try.
                    rows = dataTable.AsEnumerable().Where(x => Convert.ToInt32(x[11]) == scale.m_nId).OrderBy(x => x[0]);
                }
                else
                {
                    rows = dataTable.AsEnumerable().Where(x => (Convert.ToInt32(x[11]) == scale.m_nId) && (nRecvReceiptNo == Convert.ToInt32(x[12]))).OrderBy(x => x[0]);
                }
                this.CollectReceipts(rows, aRows, aReceipts);
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                oK = SlpErrCode.InternalSoftError;
            }
            // The host name is used only in log messages; the cast expects an SlpStreamScale.
            string sHostName = ((SlpStreamScale)scale).m_sHostName;
            if ((oK != SlpErrCode.OK) || (aRows.Count == 0))
            {
                theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sHostName + "  ScalesTran Export Skip: Not found Sales transaction data.");
                return oK;
            }
            // Rows exist but no receipt has a LineType 1 row yet. The message is logged, the loop
            // below finds nothing, and the result stays OK.
            if (aReceipts.Count == 0)
            {
                theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sHostName + "  ScalesTran Export Skip: Payment data line have not yet been received.");
            }
            try
            {
                if (!Directory.Exists(theApp.m_sWorkDirectory + "\\TransactionData"))
                {
                    Directory.CreateDirectory(theApp.m_sWorkDirectory + "\\TransactionData");
                }
                ArrayList aDbFields = new ArrayList();
                ArrayList aSlpFields = new ArrayList();
                this.GetPrintFields(aDbFields, aSlpFields);
                foreach (ArrayList receipt in aReceipts)
                {
                    if (receipt.Count == 0)
                    {
                        continue;
                    }
                    DataRow firstRow = (DataRow)receipt[0];
                    FileMode mode;
                    // Unlike ExportToText, the department comes from column 10 of the receipt's
                    // first row; GetTransactionFileName reduces a value with more than one
                    // character to 0.
                    string sFileName = this.GetTransactionFileName(scale, firstRow, base.GetNumericValue(firstRow, 10), out mode);
                    bool bExists = File.Exists(sFileName);
                    // Same skip rule as ExportToText: an existing file in Create mode is never
                    // overwritten, only logged.
                    if (bExists && (mode == FileMode.Create))
                    {
                        theApp.m_EventLog.LogMessage(string.Format("<Receive Sales Transaction Data> [IP]={0}  SalesTran Export Skip: LastReceiptNo={1}", sHostName, nRecvReceiptNo));
                    }
                    else
                    {
                        theApp.m_EventLog.LogMessage(string.Format("<Receive Sales Transaction Data> [IP]={0}  SalesTran Export: LastReceiptNo={1}, FileName={2}", sHostName, nRecvReceiptNo, sFileName));
                        this.WriteTransactionFile(scale, receipt, sFileName, mode, bExists, aDbFields, aSlpFields, dbServerSub);
                    }
                }
            }
            catch (Exception exception2)
            {
                theApp.m_EventLog.LogException(exception2);
                oK = SlpErrCode.InternalSoftError;
            }
            return oK;
        }

        /// <summary>
        /// Chooses the fixed-width export. It is true only when general setting 64 is on and the
        /// scale model is one of SR2000, UNI7, WMAI, UNI9, UNI8, UNI10 or WMMICRO; every other case
        /// writes CSV with a header.
        /// </summary>
        private bool IsBIZERBA(Teltavik.Slp.ScaleDb.SlpScale scale)
        {
            if (theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(64))
            {
                if ((scale.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.SR2000) || (scale.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI7))
                {
                    return true;
                }
                if (scale.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMAI)
                {
                    return true;
                }
                if (scale.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI9)
                {
                    return true;
                }
                if (scale.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI8)
                {
                    return true;
                }
                if (scale.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI10)
                {
                    return true;
                }
                if (scale.m_nModel == Teltavik.Slp.Setup.SlpScaleModel.WMMICRO)
                {
                    return true;
                }
            }
            // Setting 64 off gives CSV for every model.
            return false;
        }

        /// <summary>
        /// True for the column indices declared as dbText or dbLongBinary in AddTableFields: 5,
        /// 0x10, 0x11, 0x13, 0x1d, 0x25 to 0x27, 0x41, 0x42, 0x44 and 0x52 to 0x61.
        /// ProcessReceivedRecordNet4 sends these values through SlpConvert.ReadNet4Description
        /// instead of stripping quotes. A new text column needs adding here to be handled the same
        /// way.
        /// </summary>
        private bool IsStringValue(int nfieldId)
        {
            switch (nfieldId)
            {
                case 5:
                case 0x10:
                case 0x11:
                case 0x13:
                case 0x1d:
                case 0x25:
                case 0x26:
                case 0x27:
                case 0x41:
                case 0x42:
                case 0x44:
                case 0x52:
                case 0x53:
                case 0x54:
                case 0x55:
                case 0x56:
                case 0x57:
                case 0x58:
                case 0x59:
                case 90:
                case 0x5b:
                case 0x5c:
                case 0x5d:
                case 0x5e:
                case 0x5f:
                case 0x60:
                case 0x61:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the request that asks a scale for its sales data and returns whether one was
        /// written. nMsgNo is 0x801 for SR2000 and UNI7, and 0x31 for the WMAI, WMMICRO and UNI8 to
        /// UNI10 group; any other model, or an SR2000 outside a European country version, writes
        /// nothing and returns false.
        /// </summary>
        public override bool GetCommandRequestData(Teltavik.Slp.Utils.SlpCommsSerialize ar, Teltavik.Slp.Setup.SlpScaleCmd cmd, out int nMsgNo)
        {
            bool bRequested = false;
            nMsgNo = 0;
            // The request is refused only when the satellite-receive setting is off and the scale
            // type is not 1; either condition alone is enough to continue.
            if (!SlpUtils.GetSetting(SlpSettingId.ReceiveSalesTransFromSatellite) && (ar.m_Scale.m_nScaleType != 1))
            {
                return bRequested;
            }
            switch (ar.Model)
            {
                case Teltavik.Slp.Setup.SlpScaleModel.SR2000:
                    if (SlpUtils.IsEuropeCountry(ar.m_nCountryVersion))
                    {
                        nMsgNo = 0x801;
                        ar.WriteValue("0,");
                        bRequested = true;
                    }
                    break;

                case Teltavik.Slp.Setup.SlpScaleModel.UNI7:
                    nMsgNo = 0x801;
                    ar.WriteValue("0,");
                    bRequested = true;
                    break;

                case Teltavik.Slp.Setup.SlpScaleModel.WMAI:
                case Teltavik.Slp.Setup.SlpScaleModel.WMMICRO:
                case Teltavik.Slp.Setup.SlpScaleModel.UNI8:
                case Teltavik.Slp.Setup.SlpScaleModel.UNI9:
                case Teltavik.Slp.Setup.SlpScaleModel.UNI10:
                    // Writes two CRLF-terminated lines, ":4222," followed by ":4223", then "0,"
                    // followed by "1"; bytes 13 and 10 are CR and LF.
                    nMsgNo = 0x31;
                    ar.WriteValue(":4222,");
                    ar.WriteValue(":4223");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    ar.WriteValue("0,");
                    ar.WriteValue("1");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    bRequested = true;
                    break;
            }
            return bRequested;
        }

        /// <summary>
        /// Only SR2000 scales are sent rows, as message 0x419, through SerializeScaleDataUni7 in
        /// its writing direction; true means serialization returned OK. Every other model gets
        /// nothing and false.
        /// </summary>
        public override bool GetScaleSendData(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == Teltavik.Slp.Setup.SlpScaleModel.SR2000)
            {
                nMsgNo = 0x419;
                return (this.SerializeScaleDataUni7(ar, row) == SlpErrCode.OK);
            }
            return false;
        }

        /// <summary>
        /// Reserves the next record number under lock(this) and returns a new, detached row filled
        /// by SetDefaults. Example: with the counter at 99,999,999 the row gets that number and the
        /// counter wraps to 1. The row is not added to the table here, and bNew is always true.
        /// </summary>
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
        {
            SlpErrCode oK = SlpErrCode.OK;
            DataTable dataTable = table.GetDataTable();
            // The same lock and wrap rule as ProcessReceivedRecordNet4, so the two receive paths
            // never hand out the same number from one counter value.
            lock (this)
            {
                nRecNo = this.m_nNextRecNo;
                if (this.m_nNextRecNo >= 0x5f5e0ffL)
                {
                    this.m_nNextRecNo = 1L;
                }
                else
                {
                    this.m_nNextRecNo += 1L;
                }
            }
            // NewRow only creates the row with the table's schema; the caller decides whether to
            // add it.
            row = dataTable.NewRow();
            base.SetDefaults(row, nRecNo);
            bNew = true;
            return oK;
        }

        /// <summary>
        /// Rebuilds the record counter after loading. It scans every row for the highest record
        /// number, taking it only if above 1, and sets the counter to that value plus one. Example:
        /// records 5, 17 and 9 give 18, while a highest value of 99,999,999 or more resets it to 1.
        /// A null or empty table also gives 1. The method always returns false.
        /// </summary>
        public override bool OnLoad(DataTable dataTable)
        {
            long numericValue = 0L;
            DataRow row = null;
            if ((dataTable != null) && (dataTable.Rows.Count != 0))
            {
                this.m_nNextRecNo = 1L;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    row = dataTable.Rows[i];
                    // GetRecordNo reads each row's stored record number; any value of 1 or less
                    // leaves the running maximum at 1.
                    numericValue = base.GetRecordNo(row);
                    if (numericValue > this.m_nNextRecNo)
                    {
                        this.m_nNextRecNo = numericValue;
                    }
                }
                if (this.m_nNextRecNo >= 0x5f5e0ffL)
                {
                    this.m_nNextRecNo = 1L;
                }
                else
                {
                    this.m_nNextRecNo += 1L;
                }
            }
            else
            {
                this.m_nNextRecNo = 1L;
            }
            return false;
        }

        /// <summary>
        /// Runs after a receive finishes. In export-without-save mode it returns
        /// OperationNotSupported and checks nothing. With satellite receiving on, it removes
        /// duplicated payment data through CheckForDuplicates. Otherwise it returns OK.
        /// </summary>
        public override SlpErrCode OnReceiveComplete(SlpScale scale, DataTable dataTable)
        {
            if (SlpUtils.GetSetting(SlpSettingId.ExportSalesTranWidthoutSaveDB))
            {
                return SlpErrCode.OperationNotSupported;
            }
            if (SlpUtils.GetSetting(SlpSettingId.ReceiveSalesTransFromSatellite))
            {
                return this.CheckForDuplicates(scale, dataTable);
            }
            return SlpErrCode.OK;
        }

        /// <summary>
        /// Receives one positional record. ScaleId (11) is set before the model test, so the row
        /// carries the scale id even when the model is not UNI7 or SR2000 and OperationNotSupported
        /// is returned.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(Teltavik.Slp.Utils.SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            base.SetValue(row, 11, ar.m_Scale.m_nId);
            Teltavik.Slp.Setup.SlpScaleModel model = ar.Model;
            if ((model == Teltavik.Slp.Setup.SlpScaleModel.UNI7) || (model == Teltavik.Slp.Setup.SlpScaleModel.SR2000))
            {
                return this.SerializeScaleDataUni7(ar, row);
            }
            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// Builds and adds one row from parallel lists of Net4 field ids and values. It reserves a
        /// record number like GetReceiveRow, then maps each id to a column and stores the value.
        /// Date and time parts are buffered and combined at the end. When an end time is present it
        /// is copied onto earlier rows of the same receipt. Any parsing failure, such as a missing
        /// or short ProdcDate, is logged and returned as ScaleReceiveDataInvalid; a row that fails
        /// is never added.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecordNet4(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode oK = SlpErrCode.OK;
            nRecNo = 0L;
            row = null;
            // bIsNew stays true, so the row is always appended at the end; bCompare is not
            // consulted.
            bIsNew = true;
            try
            {
                theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + ((SlpStreamScale)ar.m_Scale).m_sHostName + "  [Message]= 6.Lock Sales Transaction Data object.");
                lock (this)
                {
                    nRecNo = this.m_nNextRecNo;
                    if (this.m_nNextRecNo >= 0x5f5e0ffL)
                    {
                        this.m_nNextRecNo = 1L;
                    }
                    else
                    {
                        this.m_nNextRecNo += 1L;
                    }
                }
                theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + ((SlpStreamScale)ar.m_Scale).m_sHostName + "  [Message]= 7.Unlock Sales Transaction Data object.");
                // The row is created from dt but is not in dt.Rows until the end, so the
                // receipt-wide Select below does not return it.
                row = dt.NewRow();
                base.SetDefaults(row, nRecNo);
                base.SetValue(row, 11, ar.m_Scale.m_nId);
                string sProdDate = "";
                string sProdTime = "";
                string sStartTime = "";
                string sEndTime = "";
                string sSalesDate = "";
                string sSalesTime = "";
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    // Ids missing from SALESTRANSATIONFIELDSIDLIST give -1 and are ignored; values
                    // are taken by the same index i as their ids.
                    int fieldsIdNet = this.GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (fieldsIdNet != -1)
                    {
                        if (this.IsStringValue(fieldsIdNet))
                        {
                            string newValue = aValueList[i].ToString();
                            newValue = SlpConvert.ReadNet4Description(newValue);
                            base.SetValue(row, fieldsIdNet, newValue);
                        }
                        else
                        {
                            // Columns 8, 9, 70, 0x47, 100 and 0x65 are held as text because a date
                            // and its time arrive as separate values and must be combined first.
                            if (fieldsIdNet == 8)
                            {
                                sProdDate = aValueList[i].ToString();
                            }
                            else if (fieldsIdNet == 9)
                            {
                                // Times are padded to four digits, HHmm. Example: "930" becomes
                                // "0930", that is 09:30.
                                sProdTime = aValueList[i].ToString().PadLeft(4, '0');
                            }
                            else if (fieldsIdNet == 70)
                            {
                                sStartTime = aValueList[i].ToString();
                            }
                            else if (fieldsIdNet == 0x47)
                            {
                                sEndTime = aValueList[i].ToString();
                            }
                            else if (fieldsIdNet == 100)
                            {
                                sSalesDate = aValueList[i].ToString();
                            }
                            else if (fieldsIdNet == 0x65)
                            {
                                sSalesTime = aValueList[i].ToString().PadLeft(4, '0');
                            }
                            else
                            {
                                string sValue = aValueList[i].ToString();
                                // Removes backslash-quote pairs first, then any remaining quote
                                // characters. Example: a value received as "150" with surrounding
                                // quotes becomes 150.
                                sValue = sValue.Replace(@"\""", "");
                                sValue = sValue.Replace("\"", "");
                                base.SetValue(row, fieldsIdNet, sValue);
                            }
                        }
                    }
                }
                // ProdcDate must be yyyyMMdd and ProdcTime HHmm. When either is absent, Substring
                // throws and the whole record is rejected through the catch below.
                DateTime prodTime = new DateTime(Convert.ToInt32(sProdDate.Substring(0, 4)), Convert.ToInt32(sProdDate.Substring(4, 2)), Convert.ToInt32(sProdDate.Substring(6, 2)), Convert.ToInt32(sProdTime.Substring(0, 2)), Convert.ToInt32(sProdTime.Substring(2, 2)), 0);
                // Start and end times use the 12-digit yyyyMMddHHmm form; a blank value falls back
                // to the current local time instead of failing.
                DateTime startTime = (sStartTime.Trim() == "") ? DateTime.Now : new DateTime(Convert.ToInt32(sStartTime.Substring(0, 4)), Convert.ToInt32(sStartTime.Substring(4, 2)), Convert.ToInt32(sStartTime.Substring(6, 2)), Convert.ToInt32(sStartTime.Substring(8, 2)), Convert.ToInt32(sStartTime.Substring(10, 2)), 0);
                DateTime endTime = (sEndTime.Trim() == "") ? DateTime.Now : new DateTime(Convert.ToInt32(sEndTime.Substring(0, 4)), Convert.ToInt32(sEndTime.Substring(4, 2)), Convert.ToInt32(sEndTime.Substring(6, 2)), Convert.ToInt32(sEndTime.Substring(8, 2)), Convert.ToInt32(sEndTime.Substring(10, 2)), 0);
                // Only a record that carries an end time updates the other rows of its receipt; a
                // blank end time leaves them as they are.
                if (sEndTime.Trim() != "")
                {
                    int numericValue = base.GetNumericValue(row, 12);
                    // Matches rows of the same receipt number from the same scale already in dt,
                    // and gives them this record's start and end times so the whole receipt shares
                    // one pair.
                    foreach (DataRow row2 in dt.Select("ReciptNo = " + numericValue.ToString() + " AND ScaleId = " + ar.m_Scale.m_nId.ToString(), ""))
                    {
                        base.SetValue(row2, 70, startTime);
                        base.SetValue(row2, 0x47, endTime);
                    }
                }
                // A real sales date and time are parsed only when both are present and neither is
                // "0"; otherwise the current time is stored.
                DateTime salesTime = ((((!(sSalesDate == "0") && !(sSalesTime == "0")) && (sSalesDate.Trim() != "")) && (sSalesTime.Trim() != "")) ? new DateTime(Convert.ToInt32(sSalesDate.Substring(0, 4)), Convert.ToInt32(sSalesDate.Substring(4, 2)), Convert.ToInt32(sSalesDate.Substring(6, 2)), Convert.ToInt32(sSalesTime.Substring(0, 2)), Convert.ToInt32(sSalesTime.Substring(2, 2)), 0) : DateTime.Now);
                // Columns 8 and 9 both receive the full production date and time, and columns 100
                // and 0x65 both receive the sales date and time.
                base.SetValue(row, 8, prodTime);
                base.SetValue(row, 9, prodTime);
                base.SetValue(row, 70, startTime);
                base.SetValue(row, 0x47, endTime);
                base.SetValue(row, 100, salesTime);
                base.SetValue(row, 0x65, salesTime);
                if (bIsNew)
                {
                    dt.Rows.Add(row);
                }
                // Always false: this path never asks for child records to be updated.
                bUpdateChildren = false;
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                return SlpErrCode.ScaleReceiveDataInvalid;
            }
            return oK;
        }

        /// <summary>
        /// Finds the column index for a Net4 field id by a linear scan and returns the first
        /// position that matches, or -1 when none does. Because the first match wins, "0000" always
        /// returns 0.
        /// </summary>
        private int GetFieldsIdNet4(string sFieldId)
        {
            int nIndex = -1;
            for (int i = 0; i < SALESTRANSATIONFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == SALESTRANSATIONFIELDSIDLIST[i].ToString())
                {
                    nIndex = i;
                    break;
                }
            }
            return nIndex;
        }

        /// <summary>
        /// UNI7 and SR2000 scales read the record number from the received data through the base
        /// class. For every other model nRecNo stays 0, and the result depends only on whether
        /// IsValidRecNo accepts 0.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            nRecNo = 0L;
            Teltavik.Slp.Setup.SlpScaleModel nModel = scale.m_nModel;
            if ((nModel == Teltavik.Slp.Setup.SlpScaleModel.UNI7) || (nModel == Teltavik.Slp.Setup.SlpScaleModel.SR2000))
            {
                return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
            }
            if (IsValidRecNo(nRecNo))
            {
                return SlpErrCode.OK;
            }
            return SlpErrCode.ScaleReceiveDataInvalid;
        }

        /// <summary>
        /// Reads or writes one UNI7/SR2000 record, depending on ar.IsReading, as a fixed sequence
        /// of values. The call order is the wire layout, and each skip keeps later fields in place.
        /// When LineType is 0, the totals blocks are skipped with counts equal to what they would
        /// read: 0x22 (34), 1, 0x16 (22), 0x2b (43) and 4. Changing a block means changing its
        /// matching skip. Errors map to ScaleReceiveDataInvalid when reading and InternalSoftError
        /// when writing.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(Teltavik.Slp.Utils.SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode oK = SlpErrCode.OK;
            try
            {
                int val = 0;
                base.SerializeEmzValue(ar, row, 1);
                // Read right after LineType is serialized, so when reading it holds the value just
                // parsed; a nonzero value turns on the totals and payment blocks.
                val = Convert.ToInt32(row.ItemArray[1].ToString());
                base.SerializeEmzValue(ar, row, 2);
                base.SerializeEmzValue(ar, row, 10);
                base.SerializeEmzValue(ar, row, 15);
                base.SerializeEmzValue(ar, row, 3);
                base.SerializeEmzValue(ar, row, 4);
                base.SerializeEmzValue(ar, row, 13);
                // The operator name is exchanged with length 0x1f (31) against a declared column
                // length of 0x23.
                base.SerializeSr2000Description(ar, row, 5, 0x1f);
                base.SerializeEmzValue(ar, row, 6);
                base.SerializeEmzValue(ar, row, 7);
                base.SerializeEmzNumDateValue(ar, row, 8);
                // The year, month and day default to today and are replaced when reading; they are
                // used only to rebuild the production time below.
                int year = DateTime.Now.Year;
                int month = DateTime.Now.Month;
                int day = DateTime.Now.Day;
                if (ar.IsReading)
                {
                    DateTime time5 = base.GetDateValue(row, 8);
                    year = time5.Year;
                    month = time5.Month;
                    day = time5.Day;
                }
                base.SerializeEmzNumTimeValue(ar, row, 9);
                // The time field is read on its own, so it is rebuilt with ProdcDate's year, month
                // and day. Without this, column 9 would carry a date unrelated to the production
                // date.
                if (ar.IsReading)
                {
                    DateTime time2 = base.GetDateValue(row, 9);
                    int hour = time2.Hour;
                    int minute = time2.Minute;
                    int second = time2.Second;
                    base.SetValue(row, 9, new DateTime(year, month, day, hour, minute, second));
                }
                base.SerializeEmzStringValue(ar, row, 0x10, 4);
                base.SerializeEmzStringValue(ar, row, 0x11, 4);
                base.SerializeEmzValue(ar, row, 0x12);
                base.SerializeEmzStringValue(ar, row, 0x13, 3);
                base.SerializeEmzValue(ar, row, 20);
                base.SerializeEmzValue(ar, row, 0x15);
                base.SerializeEmzValue(ar, row, 0x16);
                base.SerializeEmzValue(ar, row, 0x17);
                base.SerializeEmzValue(ar, row, 0x18);
                base.SerializeEmzValue(ar, row, 0x19);
                base.SerializeEmzValue(ar, row, 0x1a);
                base.SerializeEmzValue(ar, row, 0x1b);
                base.SerializeEmzValue(ar, row, 0x1c);
                base.SerializeEmzStringValue(ar, row, 0x1d, 10);
                base.SerializeEmzValue(ar, row, 30);
                base.SerializeEmzValue(ar, row, 0x1f);
                base.SerializeEmzValue(ar, row, 0x20);
                base.SerializeEmzValue(ar, row, 0x21);
                // UNI7 records hold an unused value where SR2000 records carry Cost1 (0x22); both
                // layouts then skip one more value.
                if (ar.Model == Teltavik.Slp.Setup.SlpScaleModel.UNI7)
                {
                    this.SkipEmzValue(ar, 1);
                }
                else
                {
                    base.SerializeEmzValue(ar, row, 0x22);
                }
                // One value is skipped for every model before TaxRatio.
                this.SkipEmzValue(ar, 1);
                base.SerializeEmzValue(ar, row, 0x23);
                base.SerializeEmzValue(ar, row, 0x24);
                base.SerializeEmzValue(ar, row, 12);
                base.SerializeSr2000Description(ar, row, 0x25, 0x801);
                base.SerializeSr2000Description(ar, row, 0x26, 0x800);
                base.SerializeEmzStringValue(ar, row, 0x27, 0x50);
                base.SerializeEmzValue(ar, row, 40);
                base.SerializeEmzValue(ar, row, 0x29);
                base.SerializeEmzValue(ar, row, 0x2a);
                if (val != 0)
                {
                    base.SerializeEmzValue(ar, row, 0x2b);
                    base.SerializeEmzValue(ar, row, 14);
                    base.SerializeEmzValue(ar, row, 0x2c);
                    base.SerializeEmzValue(ar, row, 0x2d);
                    base.SerializeEmzValue(ar, row, 0x2e);
                    base.SerializeEmzValue(ar, row, 0x2f);
                    base.SerializeEmzValue(ar, row, 0x30);
                    base.SerializeEmzValue(ar, row, 0x31);
                    base.SerializeEmzValue(ar, row, 50);
                    base.SerializeEmzValue(ar, row, 0x33);
                    this.SkipEmzValue(ar, 1);
                    base.SerializeEmzValue(ar, row, 0x34);
                    base.SerializeEmzValue(ar, row, 0x35);
                    base.SerializeEmzValue(ar, row, 0x36);
                    base.SerializeEmzValue(ar, row, 0x37);
                    base.SerializeEmzValue(ar, row, 0x38);
                    base.SerializeEmzValue(ar, row, 0x39);
                    base.SerializeEmzValue(ar, row, 0x3a);
                    base.SerializeEmzValue(ar, row, 0x3b);
                    base.SerializeEmzValue(ar, row, 60);
                    base.SerializeEmzValue(ar, row, 0x3d);
                    base.SerializeEmzValue(ar, row, 0x3e);
                    base.SerializeEmzValue(ar, row, 0x3f);
                    base.SerializeEmzValue(ar, row, 0x40);
                    this.SkipEmzValue(ar, 1);
                    base.SerializeSr2000Description(ar, row, 0x41, 0xf5);
                    base.SerializeSr2000Description(ar, row, 0x42, 0xf5);
                    base.SerializeEmzValue(ar, row, 0x43);
                    base.SerializeEmzStringValue(ar, row, 0x44, 50);
                    base.SerializeEmzValue(ar, row, 0x45);
                    this.SerializeSelfDateTimeValue(ar, row, 70);
                    this.SerializeSelfDateTimeValue(ar, row, 0x47);
                    base.SerializeEmzValue(ar, row, 0x48);
                    base.SerializeEmzValue(ar, row, 0x49);
                    // Runs in either direction: every row of the server table with this receipt
                    // number gets this record's StartDT and EndDT, regardless of scale.
                    DataTable dataTable = base.m_serverTable.GetDataTable();
                    int numericValue = base.GetNumericValue(row, 12);
                    DateTime dateValue = base.GetDateValue(row, 70);
                    DateTime time3 = base.GetDateValue(row, 0x47);
                    foreach (DataRow row2 in dataTable.Select("ReciptNo = " + numericValue.ToString(), ""))
                    {
                        base.SetValue(row2, 70, dateValue);
                        base.SetValue(row2, 0x47, time3);
                    }
                }
                else
                {
                    // 34 values, exactly as many as the payment block above reads or skips, so
                    // TransactionNo's position stays the same for both line types.
                    this.SkipEmzValue(ar, 0x22);
                }
                // Column 0x4a (RecordNo) is exchanged for every line type.
                base.SerializeEmzValue(ar, row, 0x4a);
                if (val != 0)
                {
                    base.SerializeEmzValue(ar, row, 0x4b);
                }
                else
                {
                    this.SkipEmzValue(ar, 1);
                }
                // Non-UNI7 models carry ten extra values here that are skipped.
                if (ar.Model != Teltavik.Slp.Setup.SlpScaleModel.UNI7)
                {
                    this.SkipEmzValue(ar, 10);
                }
                // Records may end here; the optional sections are read only while unread data
                // remains, so a shorter record leaves those columns at their defaults.
                if (ar.m_nOffset < ar.m_nDataSize)
                {
                    // The service-charge, subtotal-discount and traceability block; when LineType
                    // is 0 the same 22 positions are skipped.
                    if (val != 0)
                    {
                        base.SerializeEmzValue(ar, row, 0x4c);
                        ar.SkipValue(1);
                        base.SerializeEmzValue(ar, row, 0x4e);
                        base.SerializeEmzValue(ar, row, 0x4f);
                        base.SerializeEmzValue(ar, row, 80);
                        base.SerializeEmzValue(ar, row, 0x51);
                        base.SerializeEmzStringValue(ar, row, 0x52, 30);
                        base.SerializeEmzStringValue(ar, row, 0x53, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x54, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x55, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x56, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x57, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x58, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x59, 0x20);
                        base.SerializeEmzStringValue(ar, row, 90, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x5b, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x5c, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x5d, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x5e, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x5f, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x60, 0x20);
                        base.SerializeEmzStringValue(ar, row, 0x61, 0x20);
                    }
                    else
                    {
                        this.SkipEmzValue(ar, 0x16);
                    }
                    // These three SkipValue calls pass over positions between SalesDepartNo (0x63)
                    // and TaxPrice (0x68); columns 0x62, 100, 0x65, 0x66, 0x67 and 0x69 are not
                    // exchanged here.
                    ar.SkipValue(1);
                    base.SerializeEmzValue(ar, row, 0x63);
                    ar.SkipValue(4);
                    base.SerializeEmzValue(ar, row, 0x68);
                    ar.SkipValue(1);
                    // Tax block: TaxPrintFlag, then ten groups of ratio, flag and total price
                    // separated by single skips, then ReceiptBarcodePrint and PaidCurrency; 43
                    // values in all, matching the skip for LineType 0.
                    if (val != 0)
                    {
                        base.SerializeEmzValue(ar, row, 0x6a);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 0x6b);
                        base.SerializeEmzValue(ar, row, 0x6c);
                        base.SerializeEmzValue(ar, row, 0x6d);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 110);
                        base.SerializeEmzValue(ar, row, 0x6f);
                        base.SerializeEmzValue(ar, row, 0x70);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 0x71);
                        base.SerializeEmzValue(ar, row, 0x72);
                        base.SerializeEmzValue(ar, row, 0x73);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 0x74);
                        base.SerializeEmzValue(ar, row, 0x75);
                        base.SerializeEmzValue(ar, row, 0x76);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 0x77);
                        base.SerializeEmzValue(ar, row, 120);
                        base.SerializeEmzValue(ar, row, 0x79);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 0x7a);
                        base.SerializeEmzValue(ar, row, 0x7b);
                        base.SerializeEmzValue(ar, row, 0x7c);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 0x7d);
                        base.SerializeEmzValue(ar, row, 0x7e);
                        base.SerializeEmzValue(ar, row, 0x7f);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 0x80);
                        base.SerializeEmzValue(ar, row, 0x81);
                        base.SerializeEmzValue(ar, row, 130);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 0x83);
                        base.SerializeEmzValue(ar, row, 0x84);
                        base.SerializeEmzValue(ar, row, 0x85);
                        this.SkipEmzValue(ar, 1);
                        base.SerializeEmzValue(ar, row, 0x86);
                        base.SerializeEmzValue(ar, row, 0x87);
                        base.SerializeEmzValue(ar, row, 0x88);
                        base.SerializeEmzValue(ar, row, 0x89);
                        base.SerializeEmzValue(ar, row, 0x8a);
                    }
                    else
                    {
                        this.SkipEmzValue(ar, 0x2b);
                    }
                    // A second optional section for the promotion, campaign, link, stamp, prorate,
                    // tare and price-group columns.
                    if (ar.m_nOffset < ar.m_nDataSize)
                    {
                        base.SerializeEmzValue(ar, row, 0x8b);
                        base.SerializeEmzValue(ar, row, 140);
                        base.SerializeEmzValue(ar, row, 0x8d);
                        base.SerializeEmzValue(ar, row, 0x8e);
                        base.SerializeEmzValue(ar, row, 0x8f);
                        base.SerializeEmzValue(ar, row, 0x90);
                        base.SerializeEmzValue(ar, row, 0x91);
                        base.SerializeEmzValue(ar, row, 0x92);
                        base.SerializeEmzValue(ar, row, 0x93);
                        base.SerializeEmzValue(ar, row, 0x94);
                        base.SerializeEmzValue(ar, row, 0x95);
                        base.SerializeEmzValue(ar, row, 150);
                        base.SerializeEmzValue(ar, row, 0x97);
                        base.SerializeEmzValue(ar, row, 0x98);
                        base.SerializeEmzValue(ar, row, 0x99);
                        base.SerializeEmzValue(ar, row, 0x9a);
                        base.SerializeEmzValue(ar, row, 0x9b);
                        base.SerializeEmzValue(ar, row, 0x9c);
                        base.SerializeEmzValue(ar, row, 0x9d);
                        base.SerializeEmzValue(ar, row, 0x9e);
                        base.SerializeEmzValue(ar, row, 0x9f);
                        base.SerializeEmzValue(ar, row, 160);
                        base.SerializeEmzValue(ar, row, 0xa1);
                        base.SerializeEmzValue(ar, row, 0xa2);
                        base.SerializeEmzValue(ar, row, 0xa3);
                        base.SerializeEmzValue(ar, row, 0xa4);
                        base.SerializeEmzValue(ar, row, 0xa5);
                        base.SerializeEmzValue(ar, row, 0xa6);
                        base.SerializeEmzValue(ar, row, 0xa7);
                        // The stamp price and customer values are exchanged only on totals lines;
                        // otherwise four positions are skipped.
                        if (val != 0)
                        {
                            base.SerializeEmzValue(ar, row, 0xa8);
                            base.SerializeEmzValue(ar, row, 0xa9);
                            base.SerializeEmzValue(ar, row, 170);
                            base.SerializeEmzValue(ar, row, 0xab);
                        }
                        else
                        {
                            this.SkipEmzValue(ar, 4);
                        }
                        base.SerializeEmzValue(ar, row, 0xac);
                        base.SerializeEmzValue(ar, row, 0xad);
                        // 25 values between ProratePrice and TotalPcs are skipped for every line
                        // type.
                        this.SkipEmzValue(ar, 0x19);
                        base.SerializeEmzValue(ar, row, 0xae);
                        base.SerializeEmzValue(ar, row, 0xaf);
                        base.SerializeEmzValue(ar, row, 0xb0);
                        base.SerializeEmzValue(ar, row, 0xb1);
                        base.SerializeEmzValue(ar, row, 0xb2);
                    }
                }
            }
            catch (Exception exception)
            {
                // Fields serialized before the failure keep their new values in the row.
                theApp.m_EventLog.LogException(exception);
                if (ar.IsReading)
                {
                    return SlpErrCode.ScaleReceiveDataInvalid;
                }
                return SlpErrCode.InternalSoftError;
            }
            return oK;
        }

        /// <summary>
        /// Handles StartDT and EndDT as 12-digit yyyyMMddHHmm values. Writing sends the digits
        /// followed by a comma; reading parses them with seconds fixed at 0.
        /// </summary>
        private void SerializeSelfDateTimeValue(Teltavik.Slp.Utils.SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
        {
            if (ar.IsWriting)
            {
                // The trailing comma is the field separator for the next value.
                string sDateTime = string.Format("{0},", base.GetDateValue(dataRow, nFieldId).ToString("yyyyMMddHHmm"));
                ar.WriteValue(sDateTime);
            }
            else
            {
                string sDateTime = "";
                // When ReadNumStringValue returns false, the field keeps its current value; a
                // string shorter than 12 characters makes Substring throw, and the caller's catch
                // handles it.
                if (ar.ReadNumStringValue(ref sDateTime))
                {
                    DateTime newValue = new DateTime(Convert.ToInt32(sDateTime.Substring(0, 4)), Convert.ToInt32(sDateTime.Substring(4, 2)), Convert.ToInt32(sDateTime.Substring(6, 2)), Convert.ToInt32(sDateTime.Substring(8, 2)), Convert.ToInt32(sDateTime.Substring(10, 2)), 0);
                    // The parsed time is passed as the text from DateTime.ToString(), which
                    // follows the current culture's format, so storing it in the date column
                    // relies on SetValue converting that text back.
                    base.SetValue(dataRow, nFieldId, newValue.ToString());
                }
            }
        }
    }
}
