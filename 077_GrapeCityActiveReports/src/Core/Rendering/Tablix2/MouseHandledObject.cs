/*
 * Anti-aliased chart object that can carry a mouse handler; the handler starts null and is only
 * stored and returned here.
 */
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  internal abstract class MouseHandledObject : AntiAliasedObject
  {
    private GrapeCity.ActiveReports.Core.Rendering.Tablix2.MouseHandler m_mouseHandler = null;

    public GrapeCity.ActiveReports.Core.Rendering.Tablix2.MouseHandler ControlMouseHandler
    {
      get { return m_mouseHandler; }
      set { m_mouseHandler = value; }
    }
  }
}
