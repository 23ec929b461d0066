/*
 * Scales a float rectangle and stores it with its component as integers, so (1.4, 2.6, 10.2, 3.7)
 * becomes (1, 3, 10, 4). A NaN width or height gives Rectangle.Empty.
 */
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal partial struct Area
  {
    public Area(RectangleF r, IComponent comp)
    {
      r = r.ScalingWithCurrentTwipsPerPx();
      this.Rectangle = float.IsNaN(r.Width) || float.IsNaN(r.Height) ? System.Drawing.Rectangle.Empty : System.Drawing.Rectangle.Round(r);
      this.Component = comp;
    }
  }
}
