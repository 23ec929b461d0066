namespace GrapeCity.SpreadBuilder.Style
{
    /// <summary>
    /// Superscript or subscript of a BIFF8 FONT record.
    /// </summary>
    internal enum BiffFont_ScriptStyles : ushort
    {
        None = 0,
        Superscript = 1,
        Subscript = 2
    }
}
