/*
 * Subclasses Resources internally, adding nothing beyond an empty constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Internal
{
    internal class InternalResources : Resources
    {
        /// <summary>
        /// The empty body only runs the base Resources parameterless constructor.
        /// </summary>
        public InternalResources()
        {
        }
    }
}
