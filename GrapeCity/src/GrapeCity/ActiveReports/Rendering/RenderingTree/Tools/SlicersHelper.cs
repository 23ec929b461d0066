/*
 * Computes the starting state of each report slicer as one SlicerState per slicer, keyed by the
 * slicer's name. Its value comes from the slicer's default, either as constant values or as a
 * field read from a dataset. The public overload builds the dataset and record-set lookups from
 * the report, while the internal overload takes them ready-made. Both wrap the lookups into one
 * evaluator and pass it to EvalSlicerDefValue, which shapes the output of EvalDefValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Tools
{
    /// <summary>
    /// Helper class to calculate initial slicers state
    /// </summary>
    public class SlicersHelper
    {
        /// <summary>
        /// Calculates initial slicers state.
        /// </summary>
        /// <param name="report">Deserialized rdl</param>
        /// <param name="resourceLocator">ResourceLocator instance</param>
        /// <param name="dataConfig">DataProcessing configuration</param>
        /// <returns>Slicers initial states</returns>
        public static Enterprise.Data.DataEngine.DataProcessing.SlicerState[] EvaluateInitialState(Report report, ResourceLocator resourceLocator, DataTreeBuilderConfig dataConfig)
        {
            var getDataSetFn = GrapeCity.ActiveReports.Core.Rendering.Internal.DataSetProvider.CreateGetDataSetFn(report, resourceLocator);
            var getRecordSetFn = EngineDataProcessor.CreateGetRecordSetFn(report, resourceLocator, dataConfig);
            // evalFn takes a dataset name and expressions and yields a sequence of object arrays.
            // EvalDefValue passes a single expression and reads element 0 of each array.
            var evalFn = DataTreeBuilder.EvalExpressionsInDataSetFn(getDataSetFn, getRecordSetFn);
            return report.ReportSlicers.Select(a => new Enterprise.Data.DataEngine.DataProcessing.SlicerState((Enterprise.Data.DataEngine.DataProcessing.SlicerKey)a.Name, EvalSlicerDefValue(a, evalFn))).ToArray();
        }

        internal static Enterprise.Data.DataEngine.DataProcessing.SlicerState[] EvaluateInitialState(ReportSlicersCollection slicers, Func<string, IDataSet> getDataSetFn, Func<IDataSet, IEnumerable<Enterprise.Data.DataEngine.Record>> getRecordSetFn)
        {
            var evalFn = DataTreeBuilder.EvalExpressionsInDataSetFn(getDataSetFn, getRecordSetFn);
            return slicers.Select(a => new Enterprise.Data.DataEngine.DataProcessing.SlicerState((Enterprise.Data.DataEngine.DataProcessing.SlicerKey)a.Name, EvalSlicerDefValue(a, evalFn))).ToArray();
        }

        private static Enterprise.Data.Expressions.Evaluation.Variant EvalSlicerDefValue(ReportSlicer slicer, Func<string, Enterprise.Data.Expressions.ExpressionInfo[], IEnumerable<object[]>> evalFn)
        {
            var item = EvalDefValue(slicer.DefaultValue, evalFn);
            object value;

            // Multi-value slicers get the distinct values as an array, or an empty array when
            // there is no default. Single-value slicers take the first value, or null.
            if (slicer.MultiValue)
            {
                value = item?.Distinct()?.ToArray() ?? Array.Empty<object>();
            }
            else
            {
                value = item?.FirstOrDefault();
            }

            return Enterprise.Data.Expressions.Evaluation.Variant.FromObject(value);
        }

        private static IEnumerable<object> EvalDefValue(DefaultValue defValue, Func<string, Enterprise.Data.Expressions.ExpressionInfo[], IEnumerable<object[]>> evalFn)
        {
            // A null result means no default; EvalSlicerDefValue turns it into an empty array or
            // null.
            if (defValue == null) return null;
            var dataSetRef = defValue.DataSetReference;
            // A dataset reference with a name takes precedence over literal values. Its ValueField
            // becomes a field expression, and the first column of each returned row becomes a
            // value.
            if (!string.IsNullOrEmpty(dataSetRef?.DataSetName))
            {
                var dataSetName = dataSetRef.DataSetName;
                var exprList = new[] { GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionTreeExtensions.ToFieldExpression(dataSetRef.ValueField) };
                return evalFn.Invoke(dataSetName, exprList).Select(item => item[0]);
            }
            var valuesCollections = defValue.Values;
            // Otherwise each literal value is evaluated as a constant, and missing Values yields
            // null.
            return valuesCollections?.Select(a => a.EvalConst(false));
        }
    }
}
