namespace GrapeCity.SpreadBuilder
{
    /// <summary>
    /// File format a workbook is saved in. Biff8 is the record format of Xls97Plus and names the
    /// same value.
    /// </summary>
    public enum FileFormat
    {
        Xls97Plus = 0,
        Biff8 = Xls97Plus,
        Xlsx = 1
    }
}
