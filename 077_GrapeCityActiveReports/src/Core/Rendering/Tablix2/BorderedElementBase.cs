using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  /// <summary>
  /// Base for elements that reserve room for their own drawing inside the rectangle a region gives
  /// them.
  /// </summary>
  internal abstract class BorderedElementBase :
     ActiveReports.Core.Rendering.Tablix2.ChartElement
  {
    /// <summary>
    /// Модифицирует прямоугольник, присланный менеждером плоскости,
    /// чтобы освободить пространство для собственного рисования
    /// </summary>
    /// <param name="rect">Прямоугольник интересующей области.
    /// На входе - размер области, на выходе - измененный размер</param>
    /// <param name="bDeflate">True - уменьшить; false - увеличить (заранее такой, чтобы
    /// не пришлось изменять знак в вызывающем ф-ии)</param>
    public abstract void RecalcBoundRect(ref System.Drawing.RectangleF rect, bool bDeflate);

    /// <summary>
    /// Bordered elements need no layout preparation by default.
    /// </summary>
    public override void Prepare(GrapeCity.ActiveReports.Core.Rendering.Tablix2.LayoutDevice device)
    {}
  }
}
