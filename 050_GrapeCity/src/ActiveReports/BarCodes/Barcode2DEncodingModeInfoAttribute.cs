using System;

namespace GrapeCity.ActiveReports.BarCodes
{
    /// <summary>
    /// Names the keyword that stands for an encoding mode (a DataMatrix ECC algorithm) in a
    /// barcode option string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class Barcode2DEncodingModeInfoAttribute : Attribute
    {
        public string Keyword { get; set; }
    }
}
