/*
 * Returns the context menu items for a given command id.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Tools
{
    internal interface ICommandBarManager
    {
        IList<CommandBarItem> GetContextMenu(CommandID commandId);
    }
}
