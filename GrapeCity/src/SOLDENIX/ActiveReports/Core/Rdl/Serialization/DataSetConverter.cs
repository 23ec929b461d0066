/*
 * Converts a data set definition between the page report model and the JSON design model. The
 * model-to-JSON direction reads Query without a null check. It copies query and shared data set
 * parameters index by index into arrays sized from the source counts. The JSON-to-model direction
 * checks each optional part for null and appends into the collections of a new model DataSet.
 * Fields pass through unchanged, while filters go through ReportModelConverter.ConvertFilters in
 * both directions.
 */
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class DataSetConverter
    {
        /// <summary>
        /// Requires romDataSet.Query and its QueryParameters to be non-null. Their Count sizes the
        /// parameter array inside the object initializer, before any other step runs.
        /// </summary>
        public static GrapeCity.ActiveReports.Rdl.Json.Design.DataSet ConvertDataSet(GrapeCity.ActiveReports.PageReportModel.DataSet romDataSet)
        {
            GrapeCity.ActiveReports.Rdl.Json.Design.DataSet dataSet = new GrapeCity.ActiveReports.Rdl.Json.Design.DataSet()
            {
                Query = new GrapeCity.ActiveReports.Rdl.Json.Design.Query()
                {
                    QueryParameters = new GrapeCity.ActiveReports.PageReportModel.QueryParameter[romDataSet.Query.QueryParameters.Count],
                    DataSourceName = romDataSet.Query.DataSourceName,
                    CommandType = romDataSet.Query.CommandType,
                    CommandText = romDataSet.Query.CommandText,
                    Timeout = romDataSet.Query.Timeout
                },
                AccentSensitivity = romDataSet.AccentSensitivity,
                CaseSensitivity = romDataSet.CaseSensitivity,
                Collation = romDataSet.Collation,
                KanatypeSensitivity = romDataSet.KanatypeSensitivity,
                Name = romDataSet.Name,
                WidthSensitivity = romDataSet.WidthSensitivity
            };
            // A shared data set is optional here. When the model has none, the JSON SharedDataSet
            // is not assigned, rather than being set to an empty object.
            if (romDataSet.SharedDataSet != null)
            {
                dataSet.SharedDataSet = new GrapeCity.ActiveReports.Rdl.Json.Design.SharedDataSet()
                {
                    SharedDataSetReference = romDataSet.SharedDataSet.SharedDataSetReference,
                    QueryParameters = new GrapeCity.ActiveReports.PageReportModel.QueryParameter[romDataSet.SharedDataSet.QueryParameters.Count]
                };
                for (int index = 0; index < romDataSet.SharedDataSet.QueryParameters.Count; ++index)
                {
                    dataSet.SharedDataSet.QueryParameters[index] = romDataSet.SharedDataSet.QueryParameters[index];
                }
            }

            // The array was created with exactly romDataSet.Query.QueryParameters.Count slots. For
            // two parameters, indices 0 and 1 are filled and no slot is left empty.
            for (int index = 0; index < romDataSet.Query.QueryParameters.Count; ++index)
            {
                dataSet.Query.QueryParameters[index] = romDataSet.Query.QueryParameters[index];
            }
            dataSet.Fields = System.Linq.Enumerable.ToArray(romDataSet.Fields);
            dataSet.Filters = ReportModelConverter.ConvertFilters(romDataSet.Filters);
            return dataSet;
        }

        /// <summary>
        /// Any part of the JSON data set may be missing. SharedDataSet, Query and each parameter
        /// list are checked for null, and absent Fields or Filters are replaced by empty arrays. So
        /// a JSON data set with only a Name and sensitivity settings still converts without a null
        /// dereference.
        /// </summary>
        public static GrapeCity.ActiveReports.PageReportModel.DataSet ConvertDataSet(GrapeCity.ActiveReports.Rdl.Json.Design.DataSet dataSet)
        {
            GrapeCity.ActiveReports.PageReportModel.DataSet dataSet1 = new GrapeCity.ActiveReports.PageReportModel.DataSet()
            {
                AccentSensitivity = dataSet.AccentSensitivity,
                CaseSensitivity = dataSet.CaseSensitivity,
                Collation = dataSet.Collation,
                KanatypeSensitivity = dataSet.KanatypeSensitivity,
                Name = dataSet.Name,
                WidthSensitivity = dataSet.WidthSensitivity
            };
            if (dataSet.SharedDataSet != null)
            {
                dataSet1.SharedDataSet = new GrapeCity.ActiveReports.PageReportModel.SharedDataSet()
                {
                    SharedDataSetReference = dataSet.SharedDataSet.SharedDataSetReference
                };
                if (dataSet.SharedDataSet.QueryParameters != null)
                {
                    foreach (GrapeCity.ActiveReports.PageReportModel.QueryParameter queryParameter in dataSet.SharedDataSet.QueryParameters)
                    {
                        dataSet1.SharedDataSet.QueryParameters.Add(queryParameter);
                    }
                }
            }
            if (dataSet.Query != null)
            {
                dataSet1.Query = new GrapeCity.ActiveReports.PageReportModel.Query()
                {
                    DataSourceName = dataSet.Query.DataSourceName,
                    CommandType = dataSet.Query.CommandType,
                    CommandText = dataSet.Query.CommandText,
                    Timeout = dataSet.Query.Timeout
                };
                if (dataSet.Query.QueryParameters != null)
                {
                    foreach (GrapeCity.ActiveReports.PageReportModel.QueryParameter queryParameter in dataSet.Query.QueryParameters)
                    {
                        dataSet1.Query.QueryParameters.Add(queryParameter);
                    }
                }
            }
            // AddRange appends to the collections of the new DataSet. The empty-array fallbacks
            // keep both AddRange and ConvertFilters from receiving null.
            dataSet1.Fields.AddRange(dataSet.Fields ?? new GrapeCity.ActiveReports.PageReportModel.Field[0]);
            dataSet1.Filters.AddRange(ReportModelConverter.ConvertFilters(dataSet.Filters ?? new GrapeCity.ActiveReports.Rdl.Json.Design.Filter[0]));
            return dataSet1;
        }
    }
}
