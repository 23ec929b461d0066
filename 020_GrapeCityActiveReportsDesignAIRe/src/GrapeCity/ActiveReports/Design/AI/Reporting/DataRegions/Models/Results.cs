/*
 * Models the outcome of a generation request as one of three results sharing the BaseResult shape:
 * a success carries report items, an error carries a message, and a timeout carries neither.
 * Callers can read ReportItems and Message on any result without casting, because the non-success
 * cases return an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models
{
    public abstract class BaseResult
    {
        public abstract ResultType ResultType { get; }

        public abstract IEnumerable<ReportItemDescriptor> ReportItems { get; }

        public abstract string Message { get; }
    }

    public class ErrorResult : BaseResult
    {
        private string _message;

        public ErrorResult(string ErrorMessage)
        {
            this._message = ErrorMessage;
        }

        public override ResultType ResultType => ResultType.Error;
        public override IEnumerable<ReportItemDescriptor> ReportItems => Enumerable.Empty<ReportItemDescriptor>();
        /// <summary>
        /// Returned as given, so it may be null, unlike AIReportingException, which substitutes an
        /// empty string.
        /// </summary>
        public override string Message => _message;
    }

    public class SuccessResult : BaseResult
    {
        private IEnumerable<ReportItemDescriptor> _reportItems;

        public SuccessResult(IEnumerable<ReportItemDescriptor> CreatedReportItems)
        {
            this._reportItems = CreatedReportItems;
        }

        public override ResultType ResultType => ResultType.Success;
        /// <summary>
        /// Returns the sequence passed to the constructor, which may be null.
        /// </summary>
        public override IEnumerable<ReportItemDescriptor> ReportItems=> _reportItems;
        public override string Message => String.Empty;
    }

    public class TimeoutResult : BaseResult
    {
        public override ResultType ResultType => ResultType.Timeout;
        public override IEnumerable<ReportItemDescriptor> ReportItems=> Enumerable.Empty<ReportItemDescriptor>();
        public override string Message => string.Empty;
    }


}
