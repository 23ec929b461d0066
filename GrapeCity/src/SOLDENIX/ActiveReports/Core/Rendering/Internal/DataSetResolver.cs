/*
 * Builds a standalone data set from a report data set that points at a shared data set. The shared
 * definition is loaded through the resource locator and then merged with the local one. Settings
 * left as Auto or empty take the shared value, and the query comes from the shared set. Query
 * parameters and fields come from the local set, while filters come from both.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Text;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DataSetResolver
	{
		public static IDataSet ResolveSharedDataSet(IDataSet source, ResourceLocator resourceLocator)
		{
			// The caller must pass a data set with a non-empty SharedDataSetReference; otherwise
			// an ArgumentException is thrown before anything is loaded.
			if (source.SharedDataSet == null || string.IsNullOrEmpty(source.SharedDataSet.SharedDataSetReference))
			{
				throw new ArgumentException("Unable to resolve shared data set reference");
			}
			var sharedDataSetReport = LoadHelper.LoadDataSet(resourceLocator, source.SharedDataSet.SharedDataSetReference);
			var result = ResolveDataSet(source, sharedDataSetReport);
			return result;
		}

		private static IDataSet ResolveDataSet(IDataSet source, IDataSet sharedDataSetReport)
		{
			// Local settings win unless they are unset. For example, if the source CaseSensitivity
			// is Auto and the shared one is True, the result is True; an empty source Collation
			// takes the shared collation.
			var result = new DataSet
			{
				Name = source.Name,
				CaseSensitivity = source.CaseSensitivity == CaseSensitivity.Auto ? sharedDataSetReport.CaseSensitivity : source.CaseSensitivity,
				Collation = string.IsNullOrEmpty(source.Collation) ? sharedDataSetReport.Collation : source.Collation,
				KanatypeSensitivity = source.KanatypeSensitivity == KanatypeSensitivity.Auto ? sharedDataSetReport.KanatypeSensitivity : source.KanatypeSensitivity,
				WidthSensitivity = source.WidthSensitivity == WidthSensitivity.Auto ? sharedDataSetReport.WidthSensitivity : source.WidthSensitivity,
				AccentSensitivity = source.AccentSensitivity == AccentSensitivity.Auto ? sharedDataSetReport.AccentSensitivity : source.AccentSensitivity,
				Query =
				{
					DataSourceName = sharedDataSetReport.Query.DataSourceName,
					CommandType = sharedDataSetReport.Query.CommandType,
					CommandText = sharedDataSetReport.Query.CommandText,
				},
			};

			// Parameter values come from the local SharedDataSet element, not the shared query.
			// Cast throws if any entry is not a QueryParameter.
			foreach (QueryParameter queryParameter in source.SharedDataSet.QueryParameters.Cast<QueryParameter>())
			{
				result.Query.QueryParameters.Add(queryParameter);
			}

			// Shared filters come first and local ones follow, so both apply. For example, one
			// shared filter plus two local filters gives three filters in that order.
			result.Filters.AddRange(sharedDataSetReport.Filters.Concat(source.Filters));
			// Only the local fields are added here; the shared data set's own fields are not
			// merged in.
			foreach (Field field in source.Fields)
			{
				result.Fields.Add(field);
			}

			return result;
		}
	}
}

#nullable disable
