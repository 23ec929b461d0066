/*
 * Turns an exception into an ErrorInfo. An AggregateException with one inner exception is
 * unwrapped first, then its message, a code and its Data values are copied.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Web.Viewer
{
    /// <summary> Internal.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ExceptionExtension
    {
        /// <summary> Internal.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ErrorInfo GetErrorInfo(this Exception ex)
        {
            if (ex is AggregateException aex)
            {
                // Only a single inner exception is unwrapped; with two or more, the aggregate
                // itself is reported with its own message.
                if (aex.InnerExceptions.Count == 1)
                {
                    ex = aex.InnerExceptions[0];
                }
            }
            // ErrorData keeps every Data value except the one under an ErrorCode key, matched
            // ignoring case, because that value already goes to ErrorCode.
            return new ErrorInfo()
            {
                ErrorMessage = ex.Message,
                ErrorCode = GetErrorCode(ex),
                ErrorData = ex.Data.Cast<DictionaryEntry>().Where(v => string.Equals(v.Key as string, "ErrorCode", StringComparison.OrdinalIgnoreCase) == false).Select(e => e.Value.ToString()).ToList()
            };
        }

        /// <summary>
        /// Order of precedence: an explicit ErrorCode Data entry, then DataProviderError for any
        /// DbException, then a ReportStoreException's Code, else an empty string.
        /// </summary>
        private static string GetErrorCode(Exception ex)
        {
            if (ex.Data.Contains("ErrorCode"))
            {
                return ex.Data["ErrorCode"].ToString();
            }
            if (ex is DbException)
            {
                return "DataProviderError";
            }
            if (ex is ReportStoreException re)
            {
                return re.Code.ToString();
            }
            return string.Empty;
        }
    }
}
