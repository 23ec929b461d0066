/*
 * Builds a context menu as a list of CommandBarItem entries for a given navigation CommandID.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IContextMenuProvider
    {
        IList<CommandBarItem> GetContextMenu(CommandID navCommand);
    }
}
