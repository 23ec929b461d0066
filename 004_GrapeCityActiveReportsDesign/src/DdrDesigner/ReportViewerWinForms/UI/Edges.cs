/*
 * Flag set of control edges with one bit for each; All = 0xF combines Left, Top, Right and Bottom.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    [Flags, EditorBrowsable(EditorBrowsableState.Never)]
    public enum Edges
    {
        Left    = 0x00000001,
        Top     = 0x00000002,
        Right   = 0x00000004,
        Bottom  = 0x00000008,
        All = Left | Top | Right | Bottom,
    }
}
