/*
 * Pairs a designer component with its on-screen rectangle, built from a float rectangle passed
 * through ScalingWithCurrentTwipsPerPx and rounded to whole pixels.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal struct Area
    {
        public Rectangle Rectangle;
        public IComponent Component;

        public Area(RectangleF rect, IComponent component)
        {
            var rectangleF = rect.ScalingWithCurrentTwipsPerPx();
            // A NaN width or height gives Rectangle.Empty instead of being rounded.
            Rectangle = float.IsNaN(rectangleF.Width) || float.IsNaN(rectangleF.Height) ? Rectangle.Empty : Rectangle.Round(rectangleF);
            Component = component;
        }
    }
}
