using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Core.DataProviders;

namespace GrapeCity.BI.Data.DataProviders.DataSet
{
    /// <exclude/>
    [Serializable]
    public sealed class DataSetProviderException : DataException
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of this exception class.
        /// </summary>
        /// <remarks>
        /// Note that it is only meant to be used for V1 designer/compatibility purpose.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DataSetProviderException()
        {
        }

        /// <summary>
        /// The code is stored in Data as text, and ErrorCode parses it back from there. The
        /// parameterless constructor stores no code, so ErrorCode would fail on such an instance.
        /// </summary>
        private DataSetProviderException(ErrorCodes errorCode, string message)
            : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// This constructor lets the exception cross serialization boundaries, as Serializable
        /// requires. The code in Data travels with it.
        /// </summary>
        private DataSetProviderException(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
        }

        #endregion

        /// <summary>
        /// Gets the error code of this exception.
        /// </summary>
        public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());

        #region Well-known exception catalog

        /// <summary>
        /// Each access to one of these properties creates a new exception, so each throw gets its
        /// own stack trace.
        /// </summary>
        internal static Exception NoDataNoLocateDataSource => new DataSetProviderException(ErrorCodes.DataSetProviderNoDataNoLocateDataSource, Resources.NoDataNoLocateDataSource);

        internal static Exception NoData => new DataSetProviderException(ErrorCodes.DataSetProviderNoData, Resources.DataSetProviderNoData);

        internal static Exception NotSpecifiedMainTable => new DataSetProviderException(ErrorCodes.DataSetProviderNotSpecifiedMainTable, Resources.DataSetProviderNotSpecifiedMainTable);

        #endregion

        /// <exclude/>
        public enum ErrorCodes
        {
            /// <exclude/>
            DataSetProviderNoDataNoLocateDataSource,
            /// <exclude/>
            DataSetProviderNoData,
            /// <exclude/>
            DataSetProviderNotSpecifiedMainTable
        }
    }
}
