/*
 * Exception thrown when a JSON record pattern yields no columns; the error code is kept as text in
 * the Data dictionary and parsed back into the enum when read.
 */
using System;
using GrapeCity.ActiveReports.AR;

namespace GrapeCity.ActiveReports.Data
{
    public sealed class JsonDataSourceException : Exception
    {
        public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());

        private JsonDataSourceException(ErrorCodes errorCode, string message)
            : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        internal static JsonDataSourceException IncorrectPattern(string jsonPath)
        {
            // The offending path is also kept in Data under the JsonPath key, beside the error
            // code.
            return new JsonDataSourceException(ErrorCodes.IncorrectRecordsetPattern, CommonResources.RecordsetPatternIncorrect) { Data = { ["JsonPath"] = jsonPath } };
        }

        public enum ErrorCodes
        {
            IncorrectRecordsetPattern = 1,
        }
    }
}
