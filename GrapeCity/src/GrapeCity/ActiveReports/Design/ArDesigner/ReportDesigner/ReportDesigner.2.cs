/*
 * Declares the event-handler delegates and small enums used by the report designer: margin kinds,
 * measurement units and hit-test areas. The delegates follow the sender-plus-arguments event
 * pattern, and each pairs with its own event-arguments type. CornerHitEventHandler alone takes
 * plain EventArgs.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Layout;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.Viewer.Common.Model;
using WeakEvent;
using EnvDTE;
using GrapeCity.ActiveReports.Design.Properties;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
  internal delegate void BandSizeEndEventHandler(object sender, BandSizeEndEventArgs e);
  internal delegate void CornerHitEventHandler(object sender, EventArgs e);
  internal delegate void SizeBandEventHandler(object sender, SizeBandEventArgs e);
  internal delegate void MarginChangedEventHandler(object sender, MarginChangedEventArgs e);

  internal enum MarginType
  {
    /// <summary>
    /// None is the zero value, so a default MarginType means no margin.
    /// </summary>
    None,
    First,
    Second
  }

  internal enum Units
  {
    Centimeters,
    Inches,
    Document,
    Pixels
  }

  internal enum HitArea
  {
    /// <summary>
    /// Nothing is the zero value, so a default HitArea means no hit.
    /// </summary>
    Nothing,
    Inside,
    Size,
    Button,
    Corner,
    MarginIndicator
  }
}
