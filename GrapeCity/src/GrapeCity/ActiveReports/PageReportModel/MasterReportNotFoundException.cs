using System;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
    /// <summary>
    /// The exception that is thrown when the master report can not be found.
    /// </summary>
    [Serializable]
    public sealed class MasterReportNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MasterReportNotFoundException"/> class.
        /// </summary>
        public MasterReportNotFoundException() : base(Resources.ErrorMasterNotFound)
        {
        }

        /// <summary>
        /// Deserialization constructor required for a [Serializable] exception.
        /// </summary>
        private MasterReportNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Keeps the same message and attaches the underlying cause.
        /// </summary>
        internal MasterReportNotFoundException(Exception innerException) : base(Resources.ErrorMasterNotFound, innerException)
        {
        }
    }
}
