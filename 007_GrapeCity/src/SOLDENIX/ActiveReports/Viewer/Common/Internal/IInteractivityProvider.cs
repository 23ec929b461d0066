using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components;

namespace SOLDENIX.ActiveReports.Viewer.Common.Internal
{
    internal interface IInteractivityProvider
    {
        IEnumerable<InteractiveArea> HitTest(PointF point);
    }
}
