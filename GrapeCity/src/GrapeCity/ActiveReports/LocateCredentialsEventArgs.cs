/*
 * Event argument types that carry fixed lookup context to a handler; UserName, Password and Data
 * are the only settable members, so any result a handler supplies must come back through them.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports
{
    public sealed class LocateCredentialsEventArgs : EventArgs
    {
        public LocateCredentialsEventArgs(DataSource dataSource, string reportPath, string promptText)
        {
            DataSource = dataSource;
            ReportPath = reportPath;
            PromptText = promptText;
        }

        public DataSource DataSource { get; }

        public string ReportPath { get; }

        /// <summary>
        /// Starts null and stays null unless a handler assigns it.
        /// </summary>
        public string UserName { get; set; }

        public string Password { get; set; }

        public string PromptText { get; }
    }

    public sealed class LocateDataSourceEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor is internal, so only this assembly can create these arguments.
        /// </summary>
        internal LocateDataSourceEventArgs(Report report, IDataSet dataSet, IReadOnlyList<DataParameter> parameters)
        {
            DataSet = dataSet;
            Report = report;
            Parameters = parameters;
        }

        /// <summary>
        /// Typed as object, so data in any form can be assigned; it is null until set.
        /// </summary>
        public object Data { get; set; }

        public IDataSet DataSet { get; }

        public Report Report { get; }

        public IReadOnlyList<DataParameter> Parameters { get; }
    }
}
