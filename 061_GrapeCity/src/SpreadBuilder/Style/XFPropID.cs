namespace GrapeCity.SpreadBuilder.Style
{
    /// <summary>
    /// The XF properties a cell reads and sets one at a time. ALIGNMENT to TEXTROTATION is the
    /// alignment group, which the workbook flattens from the parent style before a change.
    /// </summary>
    public enum XFPropID
    {
        ALIGNMENT,
        VERTALIGNMENT,
        TEXTROTATION
    }
}
