/*
 * Carries the parameters collected for a query together with the data source and data set the
 * query belongs to, as immutable event data. The constructor takes data source, data set and
 * parameters in that order, and each is exposed unchanged through a read-only property.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class QueryParametersEventArgs : System.EventArgs
    {
        /// <summary>
        /// The collection reference itself is stored as given, so a handler that adds or removes
        /// items changes the same collection the raiser holds.
        /// </summary>
        private readonly System.Collections.Generic.ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> _parameters;
        private readonly GrapeCity.ActiveReports.PageReportModel.IDataSet _dataSet;
        private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;

        /// <summary>
        /// Returns the stored collection reference rather than a snapshot, so changes made through
        /// it are visible to the code that raised the event.
        /// </summary>
        public System.Collections.Generic.ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> Parameters
        {
            get
            {
                return this._parameters;
            }
        }

        public GrapeCity.ActiveReports.PageReportModel.IDataSet DataSet
        {
            get
            {
                return this._dataSet;
            }
        }

        public GrapeCity.ActiveReports.PageReportModel.DataSource DataSource
        {
            get
            {
                return this._dataSource;
            }
        }

        /// <summary>
        /// Argument order differs from field declaration order; each argument lands in its matching
        /// field.
        /// </summary>
        public QueryParametersEventArgs(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, System.Collections.Generic.ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> parameters)
        {
            this._dataSource = dataSource;
            this._dataSet = dataSet;
            this._parameters = parameters;
        }
    }
}
