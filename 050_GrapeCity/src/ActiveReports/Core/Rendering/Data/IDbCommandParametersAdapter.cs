using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// Provides the ability to set parameters to a data command.
    /// </summary>
    public interface IDbCommandParametersAdapter
    {
        /// <summary>
        /// Sets parameters to a data command.
        /// </summary>
        /// <param name="command">Data command.</param>
        /// <param name="commandParameters">Parameters to set.</param>
        void SetParameters(DbCommand command, IReadOnlyList<CommandParameter> commandParameters);
    }
}
