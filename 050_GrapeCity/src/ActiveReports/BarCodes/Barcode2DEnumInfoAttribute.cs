using System;

namespace GrapeCity.ActiveReports.BarCodes
{
    /// <summary>
    /// Names the keyword that stands for an enum value (a DataMatrix symbol size or encoding) in a
    /// barcode option string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class Barcode2DEnumInfoAttribute : Attribute
    {
        public string Keyword { get; set; }
    }
}
