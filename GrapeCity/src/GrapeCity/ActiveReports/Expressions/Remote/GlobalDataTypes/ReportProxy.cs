using System;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
    /// <summary>
    /// Provides access to report's object model.
    /// </summary>
    public sealed class ReportProxy : MarshalByRefObject
    {
        private readonly Lazy<Parameters> _parameters;

        internal ReportProxy(Func<Parameters> parameters)
        {
            // The factory runs only on the first read of Parameters, and at most once; later reads
            // reuse its result.
            _parameters = new Lazy<Parameters>(parameters);
        }

        /// <summary>
        /// Provides access to report parameters.
        /// </summary>
        public Parameters Parameters
        {
            get
            {
                var value = _parameters.Value;
                // Each read returns a new wrapper, so reassigning its AllParameters leaves the
                // cached instance unchanged.
                return new Parameters { AllParameters = value.AllParameters };
            }
        }
    }
}
