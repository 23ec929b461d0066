/*
 * Represents a finished page: its float size, paper orientation, read-only list of data items,
 * interactivity, and body background color as a string, plus rendering onto a Graphics for a
 * target device kind.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal interface IRenderedPage
    {
        SizeF Size { get; }

        Extensibility.Rendering.Components.PaperOrientation PaperOrientation { get; }

        IReadOnlyList<IPageDataItem> Items { get; }

        void Render(Graphics graphics, TargetDeviceKind targetDeviceKind);

        IInteractivityProvider Interactivity { get; }
        string BodyBgColor { get;  }
    }
}
