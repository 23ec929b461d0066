namespace GrapeCity.ActiveReports.Rendering.Components.Barcode
{
    /// <summary>
    /// Specifies the QR code mask pattern.
    /// </summary>
    public enum Mask
    {
        /// <summary>
        /// The mask pattern is selected automatically.
        /// </summary>
        Auto = -1,
        /// <summary>
        /// Mask pattern 000.
        /// </summary>
        Mask000 = 0,
        /// <summary>
        /// Mask pattern 001.
        /// </summary>
        Mask001 = 1,
        /// <summary>
        /// Mask pattern 010.
        /// </summary>
        Mask010 = 2,
        /// <summary>
        /// Mask pattern 011.
        /// </summary>
        Mask011 = 3,
        /// <summary>
        /// Mask pattern 100.
        /// </summary>
        Mask100 = 4,
        /// <summary>
        /// Mask pattern 101.
        /// </summary>
        Mask101 = 5,
        /// <summary>
        /// Mask pattern 110.
        /// </summary>
        Mask110 = 6,
        /// <summary>
        /// Mask pattern 111.
        /// </summary>
        Mask111 = 7
    }
}
