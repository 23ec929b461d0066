/*
 * Runs a common command on a set of items and returns success as bool.
 */
using System.Collections;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    internal interface ICommandHost
    {
        bool ExecuteCommonCommand(CommandID command, IEnumerable items);
    }
}
