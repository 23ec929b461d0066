/*
 * Flags enum of rectangle corners with one bit per corner, so corners combine with bitwise OR and
 * All (0x0F) sets all four.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
  [FlagsAttribute]
  internal enum CornerType
  {
    /// <summary>
    /// None clears every bit; test a corner with (value &amp; TopLeft) != 0.
    /// </summary>
    None = 0,
    TopLeft = 0x01,
    TopRight = 0x02,
    BottomLeft = 0x4,
    BottomRight = 0x8,
    All = (TopLeft | TopRight | BottomLeft | BottomRight)
  };
}
