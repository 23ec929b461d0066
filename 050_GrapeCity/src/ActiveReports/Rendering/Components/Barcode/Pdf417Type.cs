namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
    /// <summary>
    /// Specifies the PDF417 barcode type.
    /// </summary>
    public enum Pdf417Type
    {
        /// <summary>
        /// Normal PDF417 barcode.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Simple PDF417 barcode.
        /// </summary>
        Simple = 1
    }
}
