/*
 * Builds the dependency graph between report parameters by scanning every expression that feeds a
 * parameter's default or valid values for references to other parameters. For a data-bound list it
 * reads the data set's command text, query parameter values and filter values, plus the data
 * source's connect string when that string references parameters. For a literal list it reads each
 * value and label expression. Each resolved reference is recorded on both the referenced and the
 * referencing parameter. MarkQueryParameters separately flags parameters used in queries, and
 * CheckOnCyclicParameters walks the recorded dependencies to reject cycles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
	using Parameter = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter;
	using ParameterCollection = GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection;
	static class ParameterDependencies
	{
		public static void SetParameterDependencies(ParameterCollection allParameters, System.Func<string, IDataSet> getDataSet, System.Func<string, DataSource> getDataSource)
		{
			foreach (Parameter rdlParam in allParameters)
			{
				// iterate over default values list
				if (rdlParam.RdlParameter.DefaultValue != null)
				{
					if (rdlParam.RdlParameter.DefaultValue.DataSetReference != null
						&& !string.IsNullOrEmpty(rdlParam.RdlParameter.DefaultValue.DataSetReference.DataSetName))
					{
						// the default list is created from data set query
						var dataSource = getDataSet(rdlParam.RdlParameter.DefaultValue.DataSetReference.DataSetName);
						markQueryParameterReferences(rdlParam, allParameters, dataSource);
						// If getDataSet returned null, markQueryParameterReferences has already
						// returned early and getDataSource receives a null name; the connection is
						// null-checked before its connect string is read.
						var connection = getDataSource(dataSource?.Query?.DataSourceName);
						if ( (connection != null) 
							&& connection.ConnectionProperties.ConnectString.HasParamsRefs() )
						{
							markExpressionParameterReferences(rdlParam, allParameters, connection.ConnectionProperties.ConnectString);
						}
					}
					else if (rdlParam.RdlParameter.DefaultValue.Values.Count > 0)
					{
						// the default list is created from list of values
						foreach (ExpressionInfo expr in rdlParam.RdlParameter.DefaultValue.Values)
						{
							// Each literal default expression must be non-null, since
							// markExpressionParameterReferences rejects null.
							markExpressionParameterReferences(rdlParam, allParameters, expr);
						}
					}
				}
				// iterate over valid values list
				if (rdlParam.RdlParameter.ValidValues != null)
				{
					if (rdlParam.RdlParameter.ValidValues.DataSetReference != null
						&& !string.IsNullOrEmpty(rdlParam.RdlParameter.ValidValues.DataSetReference.DataSetName))
					{
						var dataSource = getDataSet(rdlParam.RdlParameter.ValidValues.DataSetReference.DataSetName);
						markQueryParameterReferences(rdlParam, allParameters, dataSource);
						var connection = getDataSource(dataSource?.Query?.DataSourceName);
						// the valid values list is created from data set query
						if ((connection != null)
							&& connection.ConnectionProperties.ConnectString.HasParamsRefs() )
						{
							markExpressionParameterReferences(rdlParam, allParameters, connection.ConnectionProperties.ConnectString);
						}
					}
					else if (rdlParam.RdlParameter.ValidValues.ParameterValues != null)
					{
						// the valid values list is created from list of values
						foreach (GrapeCity.ActiveReports.PageReportModel.ParameterValue paramValue in rdlParam.RdlParameter.ValidValues.ParameterValues)
						{
							// Entries, labels and values may each be null here; they are skipped
							// rather than passed to the null-rejecting scanner.
							if (paramValue != null)
							{
								if (paramValue.Label != null)
								{
									markExpressionParameterReferences(rdlParam, allParameters, paramValue.Label);
								}
								if (paramValue.Value != null)
								{
									markExpressionParameterReferences(rdlParam, allParameters, paramValue.Value);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans one data set's expressions for parameter references; a null data set adds nothing.
		/// </summary>
		private static void markQueryParameterReferences(Parameter parameter, ParameterCollection allParameters, IDataSet dataSet)
		{
			if (dataSet == null)
				return;
			if (dataSet.Query != null)
			{
				// Command text is scanned only when the query has a QueryParameters collection,
				// and it must then be non-null. Filter values are scanned whether or not there is
				// a query.
				if (dataSet.Query.QueryParameters != null)
				{
					markExpressionParameterReferences(parameter, allParameters, dataSet.Query.CommandText);
					foreach (QueryParameter queryPrm in dataSet.Query.QueryParameters)
					{
						if (queryPrm.Value != null)
						{
							markExpressionParameterReferences(parameter, allParameters, queryPrm.Value);
						}
					}
				}
			}
			if (dataSet.Filters == null)
				return;
			foreach (Filter filter in dataSet.Filters)
			{
				if (filter.FilterValues != null)
				{
					foreach (ExpressionInfo filterValue in filter.FilterValues)
					{
						markExpressionParameterReferences(parameter, allParameters, filterValue);
					}
				}
			}
		}

		/// <summary>
		/// Resolves each parameter name the expression references and links the pair in both
		/// directions: the referenced parameter records that parameter depends on it, and parameter
		/// records the referenced one. Names whose lookup yields null are skipped. An expression
		/// that names its own parameter links that parameter to itself, which
		/// CheckOnCyclicParameters later rejects.
		/// </summary>
		private static void markExpressionParameterReferences(Parameter parameter, ParameterCollection allParameters, ExpressionInfo expr)
		{
			if (parameter == null)
				throw new System.ArgumentNullException("parameter");

			if (expr == null)
				throw new System.ArgumentNullException("expr");

			string[] parameters = expr.GetReferencedParameters();
			foreach (var paramName in parameters)
			{
				Parameter param = allParameters[paramName];
				if (param != null)
				{
					param.SetDependentOnMeParameter(parameter);
					parameter.SetMyDependentParameter(param);
				}
			}
		}

		/// <summary>
		/// Flags every report parameter referenced by a query parameter's value as UsedInQuery. It
		/// adds no dependency links, and query parameters without a value are skipped.
		/// </summary>
		public static void MarkQueryParameters(ParameterCollection allParameters, IEnumerable<QueryParameter> queryParameters)
		{
			foreach (var queryParameter in queryParameters)
			{
				if (queryParameter.Value == null)
					continue;

				string[] parameters = queryParameter.Value.GetReferencedParameters();
				foreach (var paramName in parameters)
				{
					Parameter param = allParameters[paramName];
					if (param != null)
					{
						param.RdlParameter.UsedInQuery = ReportParameterUsedInQuery.True;
					}
				}
			}
		}

		/// <summary>
		/// Throws for the first parameter, in collection order, that can reach itself through its
		/// dependencies. Example: A depends on B and B depends on A; checking A visits B, finds A
		/// among B's dependencies, and throws with A's prompt or name in Data["Parameter"].
		/// </summary>
		public static void CheckOnCyclicParameters(ParameterCollection allParameters)
		{
			foreach (Parameter p in allParameters)
			{
				if (hasMyDependentParameterRecursive(p, p.MyDependencies))
				{
					var msg = Resources.CyclicParameter;
					var parameterName = string.IsNullOrEmpty(p.Prompt) ? p.Name : p.Prompt;
					var ex = new ReportParameterException(msg, ReportParameterException.ErrorCodes.CyclicParameter)
					{
						Data =
						{
							{ "Parameter", parameterName }
						}
					};
					throw ex;
				}
			}
		}

		private static bool hasMyDependentParameterRecursive(Parameter parameterToMatch, IEnumerable dependencies)
		{
			return hasMyDependentParameterRecursive(parameterToMatch, dependencies, new HashSet<Parameter>());
		}

		private static bool hasMyDependentParameterRecursive(Parameter parameterToMatch, IEnumerable dependencies, HashSet<Parameter> visited)
		{
			// A depth-first search that short-circuits through Any: a dependency equal to the
			// target ends it with true. Any other dependency is explored only on its first
			// insertion into visited. Shared branches and cycles that avoid the target are
			// therefore walked once, and the search always terminates.
			return dependencies.Cast<Parameter>().Any((dependency)=> dependency == parameterToMatch || (visited.Add(dependency) && hasMyDependentParameterRecursive(parameterToMatch, dependency.MyDependencies, visited)));
		}
	}
}
