using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Interface for creating conversion UI.
    /// </summary>
    public interface IConversionUIFactory
    {
        /// <summary>
        /// Creates the UI for the given items, using the runner to do the work and the solution
        /// folder as the root.
        /// </summary>
        IConversionUI Create(IList<IConvertableProjectItem> items, IConversionRunner runner, string solutionDir);
    }
}
