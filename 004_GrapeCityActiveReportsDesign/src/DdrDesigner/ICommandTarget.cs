using System.Collections;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
    /// <summary>
    /// Provides methods to control items in designer
    /// </summary>
    internal interface ICommandTarget
    {
        /// <summary>
        /// Checks status of command
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <returns>Status of command</returns>
        CommandStatus QueryStatus(CommandID command);

        /// <summary>
        /// Executes command
        /// </summary>
        /// <param name="command">Command identifier</param>
        /// <param name="paramsIn">Input parameters</param>
        /// <param name="paramsOut">Output parameters</param>
        /// <returns>Status of command</returns>
        CommandStatus Execute(CommandID command, ICollection paramsIn, out ICollection paramsOut);
    }
}
