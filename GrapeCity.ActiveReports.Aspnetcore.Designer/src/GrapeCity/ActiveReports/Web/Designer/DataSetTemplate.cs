using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using System.IO;

namespace GrapeCity.ActiveReports.Web.Designer
{
    /// <summary>
    /// Data template for a data set.
    /// </summary>
    public class DataSetTemplate
    {
        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>
        /// The data source.
        /// </value>
        public DataSource DataSource { get; set; }

        /// <summary>
        /// Gets or sets the data set.
        /// </summary>
        /// <value>
        /// The data set.
        /// </value>
        public DataSet DataSet { get; set; }
    }

    /// <summary>
    /// Adds JSON serialization to data set templates so the designer can send a data source and
    /// data set pair to the client as a stream.
    /// </summary>
    public static class DataSetTemplateExtensions
    {
        /// <summary>
        /// Convert this data set template to json stream.
        /// </summary>
        public static Stream ToJsonStream(this DataSetTemplate dataSetTemplate)
        {
            // Serialization is delegated to a shared helper that turns any object into a JSON
            // stream.
            return JsonStreamExtensions.ToJsonStream(dataSetTemplate);
        }
    }
}
