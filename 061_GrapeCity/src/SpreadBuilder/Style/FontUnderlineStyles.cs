namespace GrapeCity.SpreadBuilder.Style
{
    /// <summary>
    /// Font underline; the values are the BIFF8 FONT record underline codes.
    /// </summary>
    public enum FontUnderlineStyles : byte
    {
        None = 0,
        Underline_None = 0,
        Single = 1,
        Double = 2,
        SingleAcc = 0x21,
        DoubleAcc = 0x22
    }
}
