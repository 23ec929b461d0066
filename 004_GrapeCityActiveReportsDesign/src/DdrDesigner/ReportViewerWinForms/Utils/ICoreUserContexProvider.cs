/*
 * Returns a context bag, either by its Guid or through the overload without arguments.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
    internal interface ICoreUserContexProvider
    {
        ICoreContextBag GetContext(Guid contextID);
        ICoreContextBag GetContext();
    }
}
