/*
 * Gives the rendering engine fixed facts about one report run through IReportInformationService:
 * its name, folder and language, set once in the constructor, plus an execution time. The
 * execution time is the only value that can change after construction.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class ReportInformationProvider : IReportInformationService
    {
        private readonly string _userId;

        private readonly string _language;

        private readonly string _reportFolder;

        private readonly string _reportName;

        /// <summary>
        /// Set to the local time when the provider is created, not UTC. The ExecutionTime setter
        /// can overwrite it with a different moment.
        /// </summary>
        private DateTime _executionTime = DateTime.Now;

        /// <summary>
        /// The values are stored exactly as passed, with no null checks or trimming.
        /// </summary>
        public ReportInformationProvider(string reportName, string reportFolder, string language)
        {
            _reportName = reportName;
            _reportFolder = reportFolder;
            _language = language;
        }

        public DateTime ExecutionTime
        {
            get
            {
                return _executionTime;
            }
            set
            {
                _executionTime = value;
            }
        }

        public string UserID
        {
            get
            {
                return _userId;
            }
        }

        public string Language
        {
            get
            {
                return _language;
            }
        }

        public string ReportFolder
        {
            get
            {
                return _reportFolder;
            }
        }

        public string ReportName
        {
            get
            {
                return _reportName;
            }
        }
    }
}
