namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Kind of a transaction production record (its data type and add flag columns) as the lot
    /// date filter of TextExportPluProd reads it: the first record of a lot, which may fall on
    /// the day before the range, and a correction, which the filter drops. A correction has the
    /// value of TRAN_ITEM_TYPE_CORRECTION.
    /// </summary>
    public enum enLotFlag : int
    {
        StartData = 1,
        CorrectionData = 2,
    }
}
