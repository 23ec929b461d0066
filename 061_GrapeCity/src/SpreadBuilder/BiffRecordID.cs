namespace GrapeCity.SpreadBuilder
{
    /// <summary>
    /// Record numbers of the BIFF8 records that the writer and the encryptor name.
    /// </summary>
    internal enum BiffRecordID : ushort
    {
        VerticalPageBreaks = 0x1A,
        HorizontalPageBreaks = 0x1B,
        LeftMargin = 0x26,
        RightMargin = 0x27,
        TopMargin = 0x28,
        BottomMargin = 0x29,
        FilePass = 0x2F,
        Continue = 0x3C,
        Obj = 0x5D,
        BoundSheet = 0x85,
        InterfaceHdr = 0xE1,
        MsoDrawingGroup = 0xEB,
        MsoDrawing = 0xEC,
        BofBiff8 = 0x809
    }
}
