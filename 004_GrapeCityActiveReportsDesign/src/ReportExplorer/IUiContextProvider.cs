/*
 * Exposes the Guid of a UI context.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    internal interface IUiContextProvider
    {
        Guid UiContextGuid { get; }
    }
}
