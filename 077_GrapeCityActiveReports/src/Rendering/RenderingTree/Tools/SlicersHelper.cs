using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Tools
{
	public class SlicersHelper
	{
		/// <summary>
		/// Compiles and then evaluates expressions of default values for each item of the <see cref="ReportSlicersCollection"/>.
		/// </summary>
		/// <param name="report">The Report object.</param>
		/// <returns>SlicerState array, consists of data of evaluated expressions.</returns>
		public static SlicerState[] EvaluateInitialState(Report report, ResourceLocator resourceLocator, DataTreeBuilderConfig dataConfig)
		{
			Func<string, IDataSet> getDataSet = jlv.CreateGetDataSetFn(report, resourceLocator);
			Func<IDataSet, IEnumerable<Record>> getRecordSet = EngineDataProcessor.CreateGetRecordSetFn(report, resourceLocator, dataConfig);
			Func<string, ExpressionInfo[], IEnumerable<object[]>> evalFn = DataTreeBuilder.EvalExpressionsInDataSetFn(getDataSet, getRecordSet);
		
			return report.ReportSlicers
				.Select(slicerDef => new SlicerState((SlicerKey)slicerDef.Name, EvalSlicerDefValue(slicerDef, evalFn)))
				.ToArray();
		}

		/// <summary>
		/// Compiles and then evaluates expressions of default values for each item of the <see cref="ReportSlicersCollection"/>.
		/// </summary>
		/// <param name="definitions">Slicers collection.</param>
		/// <param name="getDataSet">Function which fetches dataset data.</param>
		/// <param name="getRecordSet">Function which gets <see cref="Record"/> for given <see cref="IDataSet"/>.</param>
		/// <returns>SlicerState array, consists of data of evaluated expressions.</returns>
		internal static SlicerState[] EvaluateInitialState(ReportSlicersCollection definitions, Func<string, IDataSet> getDataSet, Func<IDataSet, IEnumerable<Record>> getRecordSet)
		{
			Func<string, ExpressionInfo[], IEnumerable<object[]>> evalFn = DataTreeBuilder.EvalExpressionsInDataSetFn(getDataSet, getRecordSet);

			return definitions
				.Select(slicerDef => new SlicerState((SlicerKey)slicerDef.Name, EvalSlicerDefValue(slicerDef, evalFn)))
				.ToArray();
		}

		private static Variant EvalSlicerDefValue(ReportSlicer reportSlicer, Func<string, ExpressionInfo[], IEnumerable<object[]>> evalExpressions)
		{
			var defVal = EvalDefValue(reportSlicer.DefaultValue, evalExpressions);
			// Multi-value slicers get distinct values, or an empty array when there is no default;
			// single-value slicers get the first value, or null.
			var result = reportSlicer.MultiValue
				? defVal?.Distinct().ToArray() ?? (object) Array.Empty<object>() 
				: defVal?.FirstOrDefault();
			return Variant.FromObject(result);
		}

		private static IEnumerable<object> EvalDefValue(DefaultValue defaultValue, Func<string, ExpressionInfo[], IEnumerable<object[]>> evalExpressionInDataSet)
		{
			// Without a data set reference, the default values are constant expressions; with no
			// values at all the result is null.
			if (defaultValue?.DataSetReference == null || string.IsNullOrEmpty(defaultValue.DataSetReference.DataSetName))
			{
				return defaultValue?.Values?.Select(x => x.EvalConst(false));
			}

			var dsRef = defaultValue.DataSetReference;
			var valueField = dsRef.ValueField.ToFieldExpression();

			// Only the value field is evaluated, and the first column of each row is taken.
			return evalExpressionInDataSet(dsRef.DataSetName, new[] { valueField })
				.Select(x => x[0]);
		}
	}
}
