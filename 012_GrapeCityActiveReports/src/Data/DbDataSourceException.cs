/*
 * Defines the exception thrown when a named data provider cannot be resolved. Its error code is
 * kept as a string under the "ErrorCode" key of Data, so it survives runtime serialization. The
 * DataProviderNotFound factory builds it with a formatted message and the provider name, and
 * ErrorCode parses the stored string back into the enum.
 */
using System;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;

namespace GrapeCity.ActiveReports.Data
{
    /// <summary>
    /// Represents errors that occur during report generation of database data source.
    /// </summary>
    [Serializable]
    public sealed class DbDataSourceException : Exception
    {
        /// <summary>
        /// Error codes
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>
            /// Dataprovider with identified name couldn't be found.
            /// </summary>
            DataProviderNotfound = 0
        }

        /// <summary>
        /// Also stores the requested name under the "DataProvider" key of Data, beside the error
        /// code, so handlers can read it without parsing the message.
        /// </summary>
        internal static DbDataSourceException DataProviderNotFound(string dataProvider)
        {
            return new DbDataSourceException(ErrorCodes.DataProviderNotfound, string.Format(CommonResources.DataProviderNotFound, dataProvider)) { Data = { { "DataProvider", dataProvider } } };
        }

        public DbDataSourceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads back the code that GetObjectData wrote, so ErrorCode also works on a
            // deserialized copy.
            Data["ErrorCode"] = info.GetString("ErrorCode");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("ErrorCode", Data["ErrorCode"]);
            base.GetObjectData(info, context);
        }

        private DbDataSourceException(ErrorCodes errorCode, string message) : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// Gets error code
        /// </summary>
        public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"]?.ToString() ?? "");
    }
}
