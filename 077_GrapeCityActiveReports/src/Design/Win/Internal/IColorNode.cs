/*
 * Exposes a color as an Int32, with a string default color and palette.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IColorNode
    {
        string[] DefaultPalette { get; }
        string DefaultColor { get; }
        Int32 Color { get; set; }
    }
}
