using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports {
    /// <summary>
    /// Represents the errors that occur during service unavailability.
    /// </summary>
    [Serializable]
    internal sealed class ServiceUnavailableException : Exception {
        /// <summary>
        /// Initializes a new instance of the ActiveReports.ServiceUnavailableException class with 
        /// serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds 
        /// the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains 
        /// contextual information about the source or destination.</param>
        public ServiceUnavailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
