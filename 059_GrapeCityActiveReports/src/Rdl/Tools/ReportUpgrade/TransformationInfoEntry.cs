/*
 * Value types that report what happened to one transformed item: its name, source and result type
 * names, and any errors recorded as type names and messages.
 */
using System;

namespace GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade
{
    public struct TransformationInfoEntry
    {
        public string Name { get; set; }
        public string SourceType { get; set; }
        public string ResultType { get; set; }
        public TransformationError[] Errors { get; set; }
    }

    public struct TransformationError
    {
        /// <summary>
        /// Keeps only the exception's short type name and message; the stack trace and inner
        /// exceptions are dropped.
        /// </summary>
        public TransformationError(Exception ex)
        {
            if (ex == null)
                throw new ArgumentNullException(nameof(ex));

            ErrorType = ex.GetType().Name;
            Message = ex.Message;
        }

        public string ErrorType { get; set; }
        public string Message { get; set; }
    }
}
