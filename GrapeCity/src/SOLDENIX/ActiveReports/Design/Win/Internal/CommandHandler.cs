/*
 * Declares two command delegates. The first runs a command on the selected items and returns a
 * CommandStatus, handing back a new selection through an out parameter. The second maps an int
 * style to a CommandState.
 */
using System.Collections;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal delegate CommandStatus CommandHandler(ICollection selected, out ICollection newSelection);
    internal delegate CommandState CommandStateProvider(int style);
}
