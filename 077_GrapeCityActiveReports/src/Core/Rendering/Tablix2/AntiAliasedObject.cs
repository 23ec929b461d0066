/*
 * Gives chart objects a settable anti-alias mode, kept in a protected field that derived classes
 * can also read or change without going through the property.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  internal abstract class AntiAliasedObject : ChartObjectBase
  {
    protected GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode antiAliasMode;

    public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode AAMode
    {
      get { return antiAliasMode; }
      set { antiAliasMode = value; }
    }
  }
}
