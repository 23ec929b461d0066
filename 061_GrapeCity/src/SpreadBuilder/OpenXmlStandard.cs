namespace GrapeCity.SpreadBuilder
{
    /// <summary>
    /// Namespace set an Xlsx workbook is written with; Transitional output is patched after the
    /// package is written.
    /// </summary>
    public enum OpenXmlStandard
    {
        Strict,
        Transitional
    }
}
