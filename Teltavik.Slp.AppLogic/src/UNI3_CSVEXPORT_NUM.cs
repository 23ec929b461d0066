// Written for the build: the CSV files of a Uni3 export, in the order ExportProgressShow walks
// them (0 to 10) and TextExportUni3Format.DoExport writes them.
namespace Teltavik.Slp.AppLogic
{
    public enum UNI3_CSVEXPORT_NUM
    {
        EXPORT_PLU = 0,
        EXPORT_STORE,
        EXPORT_EXMSG1,
        EXPORT_EXMSG2,
        EXPORT_EXMSG3,
        EXPORT_COUPON,
        EXPORT_SCROLLMSG,
        EXPORT_CAMPAIGN,
        EXPORT_CAMPAIGNITEM,
        EXPORT_UNI3PRESET,
        EXPORT_NUTRITION
    }
}
