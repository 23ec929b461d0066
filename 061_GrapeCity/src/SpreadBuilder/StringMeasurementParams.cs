namespace GrapeCity.SpreadBuilder
{
    /// <summary>
    /// Font and width limit a workbook hands to its text measuring function; a MaxWidth of 0 means
    /// no limit.
    /// </summary>
    public sealed class StringMeasurementParams
    {
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public bool FontBold { get; set; }
        public bool FontItalic { get; set; }
        public int MaxWidth { get; set; }
    }
}
