/*
 * Computes each report slicer's starting selection from its default value. Both
 * EvaluateInitialState overloads build a function that evaluates expressions against a named data
 * set's records, then turn each slicer definition into a SlicerState keyed by the slicer's name.
 * Defaults come from a data set field or from constant values; multi-value slicers keep the
 * distinct values as an array, and single-value slicers take the first.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Resources;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Tools
{
	/// <summary>
	/// Class for slicers initialization.
	/// </summary>
	public class SlicersHelper
	{
		/// <summary>
		/// Evaluates initial data for all the slicers.
		/// </summary>
		public static SlicerState[] EvaluateInitialState(Report report, 
			ResourceLocator resourceLocator, DataTreeBuilderConfig dataConfig)
		{
			var reportSlicers = report.ReportSlicers;
			// The public overload derives the data set and record set lookups from the report and
			// resource locator; the internal overload receives them ready-made.
			var createGetDataSetFn = DataSetResolverExtensions.CreateGetDataSetFn(report, resourceLocator);
			var createGetRecordSetFn = EngineDataProcessor.CreateGetRecordSetFn(report, resourceLocator, dataConfig);
			var evalExpressions = DataTreeBuilder.EvalExpressionsInDataSetFn(createGetDataSetFn, createGetRecordSetFn);
			return reportSlicers.Select(slicerDef => new SlicerState((SlicerKey)slicerDef.Name, EvalSlicerDefValue(slicerDef, evalExpressions)))
				.ToArray();
		}

		/// <summary>
		/// Evaluates initial data for all the slicers.
		/// </summary>
		internal static SlicerState[] EvaluateInitialState(ReportSlicersCollection definitions, 
			Func<string, IDataSet> getDataSet, Func<IDataSet, IEnumerable<Record>> getRecordSet)
		{
			var evalExpressions = DataTreeBuilder.EvalExpressionsInDataSetFn(getDataSet, getRecordSet);
			return definitions.Select(slicerDef => new SlicerState((SlicerKey)slicerDef.Name, EvalSlicerDefValue(slicerDef, evalExpressions))).ToArray();
		}

		private static Variant EvalSlicerDefValue(ReportSlicer reportSlicer, Func<string, ExpressionInfo[], IEnumerable<object[]>> evalExpressionInDataSet)
		{
			var values = EvalDefValue(reportSlicer.DefaultValue, evalExpressionInDataSet);
			object val;
			// E.g. defaults 1, 1, 2 give {1, 2} for a multi-value slicer and 1 for a single-value
			// one; with no default the result is an empty array or null.
			if (reportSlicer.MultiValue)
				val = values?.Distinct().ToArray() ?? Array.Empty<object>();
			else
				val = values?.FirstOrDefault();
			return Variant.FromObject(val);
		}

		private static IEnumerable<object> EvalDefValue(DefaultValue defaultValue, Func<string, ExpressionInfo[], IEnumerable<object[]>> evalExpressionInDataSet)
		{
			var dataSetReference = defaultValue?.DataSetReference;
            // A data set reference that names a data set takes precedence over constant values;
            // its value field becomes a field expression, and the first column of each returned
            // row is taken.
            if ( dataSetReference != null && !string.IsNullOrEmpty(dataSetReference.DataSetName)) 
            {
                var result = evalExpressionInDataSet.Invoke(dataSetReference.DataSetName, new ExpressionInfo[] { dataSetReference.ValueField.ToFieldExpression() });
                return result.Select(x => x[0]);
            }

            var values = defaultValue?.Values;
            if (values != null)
				return values.Select(x => x.EvalConst());

			// Null means the slicer has neither a data set reference nor constant values.
			return null;
		}
	}
}
