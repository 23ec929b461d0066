/*
 * Holds per-report information for expressions: execution time, report name and folder, language
 * and user ID. Both constructors stamp ExecutionTime with the local time at construction. One
 * constructor copies values from another service and falls back to empty strings and the current
 * culture name; the other takes the folder and name directly. Every member is an explicit
 * interface implementation, so callers reach it only through IReportInformationService.
 */
#nullable enable

using System;
using System.Globalization;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering
{
    /// <summary>
    /// Defines information about report.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class ReportInformationService : IReportInformationService
    {
        private string _userID;
        private readonly string _language;
        private readonly string _reportFolder;
        private readonly string _reportName;

        /// <summary>Constructor.</summary>
        public ReportInformationService(IReportInformationService? service = null)
        {
            ((IReportInformationService)this).ExecutionTime = DateTime.Now;
            _reportName = service?.ReportName ?? "";
            _reportFolder = service?.ReportFolder ?? "";
            _language = service?.Language ?? CultureInfo.CurrentCulture.Name;
            _userID = service?.UserID ?? "";
        }

        /// <summary>
        /// Initializes a new instance of the ReportInformationService class
        /// </summary>
        public ReportInformationService(string reportFolder, string reportName)
        {
            ((IReportInformationService)this).ExecutionTime = DateTime.Now;
            _reportName = reportName;
            _reportFolder = reportFolder;
            _language = CultureInfo.CurrentCulture.Name;
        }

        #region IReportInformationService Members

        DateTime IReportInformationService.ExecutionTime { get; set; }

        string IReportInformationService.UserID
        {
            get
            {
                // The user ID is fetched on first read and then cached. The second constructor
                // leaves it null. An empty result is fetched again on the next read.
                if (string.IsNullOrEmpty(_userID))
                {
                    _userID = GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.User.GetUserID();
                }
                return _userID;
            }
        }

        string IReportInformationService.Language => _language;

        string IReportInformationService.ReportFolder => _reportFolder;

        string IReportInformationService.ReportName => _reportName;
        #endregion
    }
}
