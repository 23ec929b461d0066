/*
 * Exception type carrying only a message, with no inner exception or extra data.
 */
using System;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    internal class FieldsException : Exception
    {
        public FieldsException(string message) : base(message)
        {
        }

    }
}
