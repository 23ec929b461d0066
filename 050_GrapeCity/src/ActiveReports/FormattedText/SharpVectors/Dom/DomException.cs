using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom
{

    /// <summary>
    /// DOM error that carries a DomExceptionType code in addition to the message.
    /// </summary>
    [Serializable]
    internal class DomException : Exception
    {
        #region Private Fields

        private DomExceptionType _code;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Constructs a DOM exception with an empty explanatory 
        /// message.
        /// </summary>
        /// <param name="code">
        /// The code describing the reason for the exception being thrown.
        /// </param>
        public DomException(DomExceptionType code) : this(code, string.Empty)
        {
        }

        /// <summary>
        /// Constructs a DOM exception with an explanatory message.
        /// </summary>
        /// <param name="code">
        /// The code describing the reason for the exception being thrown.
        /// </param>
        /// <param name="msg">Description of the exception being thrown.</param>
        public DomException(DomExceptionType code, string msg) : this(code, msg, null)
        {
        }

        /// <summary>
        /// Constructs a DOM exception with an explanatory message.
        /// </summary>
        /// <param name="code">
        /// The code describing the reason for the exception being thrown.
        /// </param>
        /// <param name="msg">Description of the exception being thrown.</param>
        /// <param name="innerException">Inner Exception for current exception.</param>
        public DomException(DomExceptionType code, string msg, Exception innerException) :
            base(msg, innerException)
        {
            _code = code;
        }

        /// <summary>
        /// The protected constructors do not set the code, so Code keeps the enum's default value.
        /// </summary>
        protected DomException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DomException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the code given at construction; it cannot be changed afterwards.
        /// </summary>
        public DomExceptionType Code
        {
            get
            {
                return _code;
            }
        }

        #endregion
    }
}
