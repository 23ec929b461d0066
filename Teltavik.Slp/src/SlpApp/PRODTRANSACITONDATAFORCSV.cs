/*
 * Numbers the fields of a product-transaction record for CSV from 1 upward, with MAX set apart at
 * 100.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum PRODTRANSACITONDATAFORCSV : int
    {
        /// <summary>
        /// Setting DEPTNO to 1 shifts every later member up by one: RECORD_NO is 2 and TARGETCOUNT2
        /// is 35, not 34.
        /// </summary>
        DEPTNO=1,
        RECORD_NO, // INT64
        PLUNO,     // INT32
        DATATYPE,  // STRING
        ADDFLAG,
        WRAPPINGMODE,
        TRAYNO,
        SALESMODE,
        UNITPRICE,
        FIXEDPRICE,
        MARKFLAG,
        MARKAMOUNT,
        PACKQUANT,
        WEIGHT,
        PRICE,
        MARKPRICE,
        SCHEMENO,
        LOTNO,
        GTIN,
        CREATEDATA,
        CREATTIME,
        SEQUENCENO,
        OPERATORNO,
        MEATCUTTESTNO,
        MACHINENO,
        LABELSERIALNO,
        COSTPRICE,
        STATUS,
        TRANSACTIONDELETEFLAG,
        COOLLOTNO,
        COOLTEXT,
        DATACREATEDTIMEWITHSECOND,
        MTSERIALNO,
        TARGETCOUNT1,
        TARGETCOUNT2,
        /// <summary>
        /// MAX is pinned at 100 rather than following TARGETCOUNT2, so it is not the field count,
        /// and members added before it take 36 upward.
        /// </summary>
        MAX=100
    }
}
