/*
 * Base for brush descriptions that turn into a library Brush fitted to a target rectangle through
 * MapBrush.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.Documents.Drawing;
using Brush = GrapeCity.Documents.Drawing.Brush;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal
{
    internal abstract class BrushSpec : BrushEx
    {
        public abstract Brush MapBrush(RectangleF targetRect);
    }
}
