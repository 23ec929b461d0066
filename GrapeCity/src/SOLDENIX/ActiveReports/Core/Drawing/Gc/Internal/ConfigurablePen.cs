/*
 * Carries every pen attribute as a plain settable property with no validation, so a caller builds
 * a pen by assigning values one at a time; Clone copies each of them into a new instance.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using PenEx = GrapeCity.ActiveReports.Drawing.PenEx;

#nullable enable

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal
{
    internal sealed class ConfigurablePen : PenEx
    {
        public override Color Color { get; set; }

        public override float Width { get; set; }

        public override PenStyleEx DashStyle { get; set; }

        public override float[] DashPattern { get; set; }

        public override PenAlignment Alignment { get; set; }

        public override LineCap StartCap { get; set; }

        public override LineCap EndCap { get; set; }

        public override DashCap DashCap { get; set; }

        public override LineJoin LineJoin { get; set; }

        public override object Clone()
        {
            // Every property is copied, but DashPattern is an array, so the clone and the original
            // refer to the same array and element changes made through one show in the other.
            var result = new ConfigurablePen
            {
                Color = Color,
                Width = Width,
                DashStyle = DashStyle,
                Alignment = Alignment,
                StartCap = StartCap,
                EndCap = EndCap,
                DashCap = DashCap,
                LineJoin = LineJoin,
                DashPattern = DashPattern
            };
            return result;
        }
    }
}
