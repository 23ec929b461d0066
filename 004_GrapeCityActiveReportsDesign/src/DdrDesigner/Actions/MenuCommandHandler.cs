/*
 * Runs a menu command, taking input parameters and returning output parameters and a status.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    internal delegate CommandStatus MenuCommandHandler(ICollection paramsIn, out ICollection paramsOut);
}
