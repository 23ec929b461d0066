namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using GrapeCity.SharpCells.Implementation;
    using GrapeCity.SharpCells.Implementation.Biff;

    internal class BiffRecordRegistry : BiffRecordGroup
    {
        public BiffRecordRegistry()
        {
            dzz(new all());
            dzz(new WriteAccessRecord());
            dzz(new aek(RecordId.Xl9File));
            dzz(new SheetTabIdRecord());
            dzz(new XfRecord());
            dzz(new alm());
            dzz(new alq());
            dzz(new alr());
            dzz(new SheetViewRecord());
            dzz(new SharedStringTableRecord());
            dzz(new alu());
            dzz(new IndexRecord());
            dzz(new ExternalBookRecord());
            dzz(new LabelSstRecord());
            dzz(new alw());
            dzz(new alx());
            dzz(new PaletteRecord());
            dzz(new HorizontalPageBreaksRecord());
            dzz(new VerticalPageBreaksRecord());
            dzz(new HyperlinkRecord());
            dzz(new alr());
            dzz(new ObjectRecord());
            dzz(new alt());
            dzz(new MergedCellsRecord());
            dzz(new DrawingGroupRecord());
            dzz(new DrawingRecord());
            dzz(new alp());
            dzz(new aln());
            dzz(new HyperlinkRecord2());
            dzz(new SheetProtectionFeatRecord());
            dzz(new DrawingDisplayRecord());
            dzz(new NameRecord());
            dzz(new als());
            dzz(new alo());
            dzz(new WriteProtectRecord());
            dzz(new alv());
        }
    }
}
