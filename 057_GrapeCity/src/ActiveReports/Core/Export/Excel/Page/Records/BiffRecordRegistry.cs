/*
 * Builds the set of record serializers a BIFF8 session works with; Biff8Session hands a new
 * instance to RecordManager, and writers then emit records by RecordId, as BiffWorkbookWriter does
 * with WriteAccess, FileSharing, SupBook and ExternSheet. Each serializer is constructed with, or
 * fixes, its own RecordId, so one Register call adds one record kind to the group.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class BiffRecordRegistry : BiffRecordGroup
    {
        public BiffRecordRegistry()
        {
            // The BIFF8 (Unicode) FONT and FORMAT records and the BOF, DIMENSIONS, DBCELL, EXTSST,
            // FILESHARING, EXTERNSHEET and EXTERNNAME serializers the writers need (this list named
            // them by unreadable names only).
            Register(new UnicodeFontRecord());
            Register(new UnicodeNumberFormatRecord());
            Register(new BofRecord());
            Register(new SheetDimensionsRecord());
            Register(new DBCellRecord());
            Register(new SstIndexRecord());
            Register(new FileSharingRecord());
            Register(new ExternSheetListRecord());
            Register(new ExternNameRecord());
            Register(new WriteAccessRecord());
            // Xl9File gets a generic EmptyRecord built from the id alone rather than a dedicated
            // class.
            Register(new EmptyRecord(RecordId.Xl9File));
            Register(new SheetTabIdRecord());
            Register(new XfRecord());
            Register(new SheetViewRecord());
            Register(new SharedStringTableRecord());
            Register(new IndexRecord());
            Register(new ExternalBookRecord());
            Register(new LabelSstRecord());
            Register(new PaletteRecord());
            Register(new HorizontalPageBreaksRecord());
            Register(new VerticalPageBreaksRecord());
            Register(new HyperlinkRecord());
            Register(new ObjectRecord());
            Register(new MergedCellsRecord());
            Register(new DrawingGroupRecord());
            Register(new DrawingRecord());
            // Separate from HyperlinkRecord: this one handles the HyperlinkTooltip id and reads or
            // writes a hyperlink's screen tip.
            Register(new HyperlinkRecord2());
            Register(new SheetProtectionFeatRecord());
            Register(new DrawingDisplayRecord());
            Register(new NameRecord());
            Register(new WriteProtectRecord());
        }
    }
}
