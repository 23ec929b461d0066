using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Marks property as CPL only.
    /// </summary>
    /// <remarks>Properties marked with this attribute will not be serialized to the persistent RPX layout.</remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CplOnlyAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CplOnlyAttribute"/> class.
        /// </summary>
        public CplOnlyAttribute()
        {

        }
    }

    /// <summary>
    /// Marks property as FPL only.
    /// </summary>
    /// <remarks>Properties marked with this attribute will not be serialized to the persistent RPX layout.</remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FplOnlyAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FplOnlyAttribute"/> class.
        /// </summary>
        public FplOnlyAttribute()
        {

        }
    }

    /// <summary>
    /// Lets code outside the assembly build LocateDataSourceEventArgs, for example when raising the
    /// event manually.
    /// </summary>
    public static class LocateDataSourceArgsFactory
    {
        /// <summary>
        /// Creates new <see cref="LocateDataSourceEventArgs"/> instance.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="dataSet">The data set.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns><see cref="LocateDataSourceEventArgs"/></returns>
        public static LocateDataSourceEventArgs Create(PageReportModel.Report report, PageReportModel.IDataSet dataSet, IReadOnlyList<DataParameter> parameters)
        {
            // The arguments are passed on unchanged; no null checks are made here.
            return new LocateDataSourceEventArgs(report, dataSet, parameters);
        }
    }
}
