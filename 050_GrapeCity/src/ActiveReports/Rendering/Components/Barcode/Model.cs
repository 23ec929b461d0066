namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
    /// <summary>
    /// Specifies the QR code model.
    /// </summary>
    public enum Model
    {
        /// <summary>
        /// QR code model 1.
        /// </summary>
        Model1 = 1,
        /// <summary>
        /// QR code model 2.
        /// </summary>
        Model2 = 2
    }
}
