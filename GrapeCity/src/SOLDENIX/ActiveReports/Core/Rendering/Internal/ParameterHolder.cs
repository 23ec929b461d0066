/*
 * Wraps one Parameter given at construction and exposes it through a getter only; nothing in the
 * class replaces it afterward.
 */
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Holds one Parameter instance.
    /// </summary>
    class ParameterHolder
    {
        private Parameter _parameter;

        public ParameterHolder(Parameter parameter)
        {
            // A null argument is stored as given, without a check.
            this._parameter = parameter;
        }

        public Parameter Parameter { get => _parameter; }
    }
}
