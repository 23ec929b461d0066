/*
 * Supplies a Guid for the user context; ICodeEditor and ICoreToolWindow extend this interface.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), Browsable(false)]
    public interface IContextSelector
    {
        Guid UserContext { get; }
    }
}
