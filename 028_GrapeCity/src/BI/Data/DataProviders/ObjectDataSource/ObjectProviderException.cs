/*
 * The exception type raised by the object data provider, carrying one of four error codes. Callers
 * get instances through the internal factory members, each of which builds a new exception whose
 * message comes from the provider's resource strings. The chosen code is recorded in the inherited
 * Data dictionary as the enum member's name under the key ErrorCode, and the ErrorCode property
 * parses that name back into the enum. For an invalid command, the offending text is also kept in
 * Data under CommandText. Only the private constructors write these entries; the public
 * parameterless one leaves Data without them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Resources;
using GrapeCity.ActiveReports.Core.DataProviders;

namespace GrapeCity.BI.Data.DataProviders.ObjectDataSource
{
    /// <summary>
    /// Exception thrown by the object data provider.
    /// </summary>
    [Serializable()]
    public sealed class ObjectProviderException : DataException
    {
        /// <summary>
        /// Defines the object provider error code.
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>No data and no LocateDataSource.</summary>
            ObjectProviderNoDataNoLocateDataSource,

            /// <summary>No data.</summary>
            ObjectProviderNoData,

            /// <summary>CommandText is invalid.</summary>
            ObjectProviderCommandTextInvalid,

            /// <summary>Object does not support IEnumerable.</summary>
            ObjectProviderDoesNotSupportIEnumerable
        }

        /// <summary>
        /// Gets the <see cref="GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException"/> error
        /// code, see <see cref="GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes"/>.
        /// </summary>
        public ObjectProviderException.ErrorCodes ErrorCode
        {
            get
            {
                // Reverses what the private constructor wrote. For example, the stored string
                // "ObjectProviderNoData" parses back to ErrorCodes.ObjectProviderNoData.
                // Enum.Parse throws if the stored text is not a member name.
                return (ObjectProviderException.ErrorCodes)Enum.Parse(typeof(ObjectProviderException.ErrorCodes), Data["ErrorCode"].ToString());
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException"/>.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ObjectProviderException() : base() { }

        #region Private Constructors

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        private ObjectProviderException(ObjectProviderException.ErrorCodes errorCode, string message)
            : base(message)
        {
            // Stored as the member's name; ErrorCode relies on this entry being present and
            // parsable.
            this.Data["ErrorCode"] = errorCode.ToString();
        }

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        private ObjectProviderException(ObjectProviderException.ErrorCodes errorCode, string message, string commandText)
            : this(errorCode, message)
        {
            // Chained after the two-argument constructor, so the instance carries both the
            // ErrorCode and CommandText entries.
            this.Data["CommandText"] = commandText;
        }

        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        private ObjectProviderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion Private Constructors

        #region GenericExceptions
        internal static Exception NoDataNoLocateDataSource
        {
            get
            {
                // Built on every access, so each throw gets its own instance and Data dictionary
                // rather than a shared one.
                return new ObjectProviderException(
                    ObjectProviderException.ErrorCodes.ObjectProviderNoDataNoLocateDataSource,
                    GrapeCity.ActiveReports.Core.DataProviders.Resources.NoDataNoLocateDataSource);
            }
        }

        internal static Exception NoData
        {
            get
            {
                return new ObjectProviderException(
                    ObjectProviderException.ErrorCodes.ObjectProviderNoData,
                    GrapeCity.ActiveReports.Core.DataProviders.Resources.ObjectProviderNoData);
            }
        }

        /// <summary>
        /// Takes the offending command text and passes it to string.Format with the resource text
        /// as the format. It also keeps the raw text in Data under CommandText through the
        /// three-argument constructor.
        /// </summary>
        internal static Exception CommandTextInvalid(string commandText)
        {
            return new ObjectProviderException(
                ObjectProviderException.ErrorCodes.ObjectProviderCommandTextInvalid,
                string.Format(GrapeCity.ActiveReports.Core.DataProviders.Resources.ObjectProviderCommandTextInvalid, commandText),
                commandText);
        }

        internal static Exception ObjectDoesNotSupportIEnumerable
        {
            get
            {
                return new ObjectProviderException(
                    ObjectProviderException.ErrorCodes.ObjectProviderDoesNotSupportIEnumerable,
                    GrapeCity.ActiveReports.Core.DataProviders.Resources.ObjectProviderDoesNotSupportIEnumerable);
            }
        }
        #endregion GenericExceptions
    }
}
