/*
 * Pairs a design-time component with its on-screen rectangle: the float rectangle is rescaled from
 * a 15-twips-per-pixel basis to the screen's DPI and rounded, and a NaN width or height yields an
 * empty rectangle.
 */
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal struct Area
    {
        public Area(RectangleF rectangle, IComponent component)
        {
            rectangle = rectangle.ScalingWithCurrentTwipsPerPx();

            this.Rectangle = float.IsNaN(rectangle.Width) || float.IsNaN(rectangle.Height) ? Rectangle.Empty : Rectangle.Round(rectangle);
            this.Component = component;
        }

        public Rectangle Rectangle;
        public IComponent Component;
    }
}
