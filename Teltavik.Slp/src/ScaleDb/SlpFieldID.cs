using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.ScaleDb
{
    /// <summary>
    /// Field ids that the database server reads by name: the PLU's department (the category a
    /// user profile filters on) and the time of a sales transaction.
    /// </summary>
    public static class SlpFieldID
    {
        public const int CATEGORY_NO = (int)PLU_FIELDS.DEPT;
        public const int SALES_DATE_TIME = (int)SALES_TRANSACTION_DATA_FIELDS.STARTDATE;
    }
}
