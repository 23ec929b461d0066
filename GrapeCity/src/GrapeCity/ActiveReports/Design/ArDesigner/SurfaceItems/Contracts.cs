/*
 * Base contracts for designer surface elements. A surface item has settable bounds and a behavior,
 * and renders to Graphics. IReportItem exposes the underlying IComponent, and its generic form
 * adds a typed ReportItem constrained to IComponent.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{


  #region Base interfaces

  internal interface IDesignSurfaceItem
  {
    Rectangle Bounds { get; set; }
    IBehavior Behavior { get; }
    void Render(Graphics graphics);
  }

  /// <summary>
  /// Represent the primary view for element in ardesigner space.
  /// </summary>
  internal interface IReportItem<T>: IReportItem where T : IComponent
  {
    /// <summary>
    /// Shares its name with the base member, so a class implementing both provides two ReportItem
    /// properties, one typed and one returning IComponent.
    /// </summary>
    T ReportItem { get; }
  }

  /// <summary>
  /// Represent the element types providers for ardesigner.
  /// </summary>
  internal interface IReportItem
  {
    IComponent ReportItem { get; }
  }

  internal interface IRenderContext
  {
    Graphics Graphics { get; }
  }

  #endregion
}
