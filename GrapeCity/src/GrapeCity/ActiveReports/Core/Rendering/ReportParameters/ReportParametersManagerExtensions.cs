namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	using System;
	using System.Collections.Generic;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.Enterprise.Data.DataEngine;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Core.Rendering.Internal;

	/// <summary>
	/// Extension methods for ReportParametersManager
	/// </summary>
	public static class ReportParametersManagerExtensions
	{
		/// <summary>
		/// Gets the data a parameter valid values.
		/// </summary>
		/// <param name="parametersManager"></param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="expressions">Expressions to evaluate.</param>
		public static IEnumerable<object[]> GetData(this ReportParametersManager parametersManager, Parameter parameter, ExpressionInfo[] expressions)
		{
			// Check valid values exist and they have a data source reference
			if (parameter.RdlParameter.ValidValues == null)
			{
				throw new Exception("The parameter has no valid values defined.");
			}

			if (parameter.RdlParameter.ValidValues.DataSetReference == null ||
				string.IsNullOrEmpty(parameter.RdlParameter.ValidValues.DataSetReference.DataSetName))
			{
				throw new Exception("There is no data set defined for the parameter valid values.");
			}

			// Dependency names are matched case-insensitively; two dependencies whose names differ
			// only in case make Add throw.
			var dependencies = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (Parameter d in parameter.MyDependencies)
			{
				dependencies.Add(d.Name, d.CurrentValue);
			}


			var dataSetName = parameter.RdlParameter.ValidValues.DataSetReference.DataSetName;
			var dataSet = parametersManager.GetDataSet(dataSetName);

			var records = parametersManager.GetRecordSet(dataSet );

			// The result is evaluated using the data set's filters and the current values of the
			// dependencies.
			return ExpressionEvaluator2.EvalExpressions(records, dataSet.Filters, expressions, dependencies);
		}
	}
}
