/*
 * Exception whose Message returns the text given to the constructor, or an empty string when that
 * text was null.
 */
using System;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Exceptions
{
    public class AIReportingException : Exception
    {
        private string _message;

        public AIReportingException(string MessageText)
        {
            this._message = MessageText;
        }

        public override string Message
        {
            get => _message??string.Empty;
        }
    }
}
