/*
 * Immutable success or failure outcome. Instances come only from Ok, which carries no error, and
 * Fail, which carries the exception that caused the failure.
 */
using System;

namespace GrapeCity.ActiveReports.VisualStudio.Core
{
    public class OperationResult
    {
        public bool Success { get; }
        public Exception? Error { get; }

        public static OperationResult Ok() => new OperationResult(true, null);

        public static OperationResult Fail(Exception ex) => new OperationResult(false, ex);

        private OperationResult(bool success, Exception? error)
        {
            Success = success;
            Error = error;
        }
    }
}
