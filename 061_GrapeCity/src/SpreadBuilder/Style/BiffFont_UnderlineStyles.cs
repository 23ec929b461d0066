namespace GrapeCity.SpreadBuilder.Style
{
    /// <summary>
    /// Underline of a BIFF8 FONT record; the same codes as FontUnderlineStyles.
    /// </summary>
    internal enum BiffFont_UnderlineStyles : byte
    {
        None = 0,
        Single = 1,
        Double = 2,
        SingleAccounting = 0x21,
        DoubleAccounting = 0x22
    }
}
