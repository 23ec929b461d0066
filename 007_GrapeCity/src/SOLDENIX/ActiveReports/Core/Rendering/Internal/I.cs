using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    static class DoubleComparisonExtensions
    {
        public static bool Equal(this double a, double b)
        {
            return Math.Abs(a - b) < double.Epsilon;
        }

        public static bool LesserEqual(this double a, double b)
        {
            return a.Equal(b) || a < b;
        }

        public static bool GreaterEqual(this double a, double b)
        {
            return a.Equal(b) || a > b;
        }

        public static bool NotEqual(this double a, double b)
        {
            return !a.Equal(b);
        }

        public static bool LesserThan(this double a, double b)
        {
            // Pairs that Equal treats as equal are excluded, so LesserThan is always the negation
            // of GreaterEqual. A NaN operand makes every comparison here false except NotEqual.
            return a.NotEqual(b) && a < b;
        }

        public static bool GreaterThan(this double a, double b)
        {
            return a.NotEqual(b) && a > b;
        }

    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.DataEngine;
    using GrapeCity.Enterprise.Data.Expressions;
    using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
    using Filter = GrapeCity.ActiveReports.PageReportModel.Filter;
    using G = GrapeCity.Enterprise.Data.DataEngine.Definitions;
    using D = GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
    static class ExpressionEvaluator2
    {
        public static IEnumerable<object[]> EvalExpressions(this IEnumerable<Record> sourceData, IList<Filter> filters,
            ExpressionInfo[] expressions, IDictionary<string, object> parameters)
        {
            // This builds a one-region report whose single list applies the converted filters and
            // evaluates the expressions.
            var model = new G.Report("Parameter",
                new G.Content(null,
                    new G.Region[] { CreateList(string.Empty, filters.ConvertFilters(parameters), expressions, null) }));
            // The records are registered under the name "dataset".
            var sourceDataSets = new Dictionary<string, IEnumerable<Record>>
                { { "dataset", sourceData } };
            // The cast relies on region 0 being the list built above. The result is one value
            // array per group of that list.
            return ((DataTree<object>.List)D.DataProcessor.Run(model, sourceDataSets).Scope.Regions[0]).Groups.Select(x => x.Values);
        }

        private static G.List CreateList(string expression, IEnumerable<G.Filter> queryFilters,
            IEnumerable<ExpressionInfo> expressions, IEnumerable<G.Sort> sortList = null)
        {
            return new G.List(
                expression,
                G.Content.Empty,
                queryFilters,
                new G.Group(null, null, null, null),
                sortList,
                new G.Content(expressions, null),
                false);
        }

        private static IEnumerable<G.Filter> ConvertFilters(this IList<GrapeCity.ActiveReports.PageReportModel.Filter> filters,
            IDictionary<string, object> parameters)
        {
            var queryFilters = new List<G.Filter>();
            foreach (var filter in filters)
            {
                var queryFilter = TryParseFilter(parameters, filter);

                if (queryFilter != null)
                {
                    queryFilters.Add(queryFilter);
                }
            }

            return queryFilters.ToArray();
        }

        private static G.Filter TryParseFilter(IDictionary<string, object> parameters, GrapeCity.ActiveReports.PageReportModel.Filter filter)
        {
            // The conversion is done by name, so every report operator must exist under the same
            // name in the data engine enum. Otherwise Enum.Parse throws.
            var filterOperator = (G.FilterOperator)Enum.Parse(typeof(G.FilterOperator), filter.Operator.ToString());
            List<ExpressionInfo> values = new List<ExpressionInfo>();
            // When the only value of an In filter is a Parameters reference whose supplied value
            // is an object[], each non-null element becomes its own filter value. Elements are
            // parsed as they are, without the quoting that ParseFilterValue adds.
            if (filter.Operator == GrapeCity.ActiveReports.PageReportModel.FilterOperator.In
                && filter.FilterValues.Count == 1
                && filter.FilterValues[0] is IdentifierExpressionInfo identifierExpression
                && identifierExpression.Qualifier is FunctionExpressionInfo expressionInfo
                && expressionInfo.Arguments.Length == 1
                && expressionInfo.Qualifier is IdentifierExpressionInfo { Identifier: "Parameters" }
                && parameters.TryGetValue(expressionInfo.Arguments[0].ToString(), out var dsArrayParameter)
                && dsArrayParameter is object[] parameterArray)
            {
                values.AddRange(parameterArray.Where(x => x != null).Select(x => ExpressionInfo.Parse(x.ToString())));
            }
            else
            {
                foreach (var filterValue in filter.FilterValues)
                {
                    var parsedValue = ParseFilterValue(filterValue, parameters);

                    // Values that become empty after substitution are dropped. If every value is
                    // dropped, the caller skips the whole filter instead of filtering on nothing.
                    if (!string.IsNullOrEmpty(parsedValue.Expression))
                    {
                        values.Add(parsedValue);
                    }
                }
            }

            // Returning null tells ConvertFilters to leave this filter out.
            if (!values.Any())
            {
                return null;
            }

            return new G.Filter(filter.FilterExpression, filterOperator, values.ToArray());
        }

        private static ExpressionInfo ParseFilterValue(ExpressionInfo filterValue, IDictionary<string, object> parameters)
        {
            var value = (string)filterValue;
            foreach (var parameter in parameters)
            {
                var val = parameter.Value?.ToString();
                if (!string.IsNullOrEmpty(val))
                {
                    val = $"\"{val}\"";
                }
                // The trailing ".Value" keeps a key from matching a longer key that starts with
                // it. A null or empty parameter value removes the reference entirely. For example,
                // Region = North turns Parameters!Region.Value into "North" with the quotes.
                value = value.Replace("Parameters!" + parameter.Key + ".Value", val);
            }

            return (ExpressionInfo)value;

        }
    }
}
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using GrapeCity.ActiveReports.Core.Rendering.Internal;
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.FormattedText;
    using GrapeCity.ActiveReports.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Components.Barcode;
    using GrapeCity.ActiveReports.Rendering.Components.Bullet;
    using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
    using GrapeCity.ActiveReports.Rendering.Components.Table;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.InputField;
    using BandedList = GrapeCity.ActiveReports.Rendering.Components.BandedList;

    /// <summary>
    /// Factory for report item renderer.
    /// </summary>
    public sealed class RenderersFactory : Extensibility.Rendering.IRenderersFactory
    {
        public static readonly RenderersFactory Instance = new RenderersFactory();
        /// <summary>
        /// These two shared instances are wrapped so that a failure in the chart renderer is
        /// contained by ErrorBoundaryRenderer.
        /// </summary>
        private static readonly IGraphicsRenderer BulletGraphicalRenderer = new ErrorBoundaryRenderer(() => new BulletChartRenderer());
        private static readonly IGraphicsRenderer SparklineGraphicalRenderer = new ErrorBoundaryRenderer(
            () => new SparklineRenderer());

        private RenderersFactory()
        {
        }

        /// <summary>
        /// Returns renderer for specified report item. 
        /// </summary>
        /// <typeparam name="T"> Getting renderer type. </typeparam>
        /// <param name="item">specific <see cref="IReportItem" />. </param>
        /// <returns>Renderer for specific report item. </returns>
        public T GetRenderer<T>(IReportItem item) where T : class, IRenderer
        {
            // Wrappers are unwrapped first, so the type switches below see the underlying item. An
            // item that supplies its own renderer takes precedence. A null from it falls through
            // to the built-in mapping.
            switch (item)
            {
                case TextboxProxy textboxProxy:
                    return GetRenderer<T>(textboxProxy.Prototype);
                case CustomReportItemWrapper customReportItemWrapper:
                    return GetRenderer<T>(customReportItemWrapper.OriginalReportItem);
                case ReportItemWrapper reportItemWrapper:
                    return GetRenderer<T>(reportItemWrapper.Original);
                case IReportItemRenderersFactory reportItemRenderersFactory:
                    {
                        T renderer = reportItemRenderersFactory.GetRenderer<T>();
                        if (renderer != null)
                        {
                            return renderer;
                        }

                        break;
                    }
            }

            // This is an exact type comparison. A request for any other renderer type, including a
            // base or derived interface, gets null.
            if (typeof(T) == typeof(IGraphicsRenderer))
            {
                // The first matching case wins. An item that matches several cases gets the
                // renderer of the earliest one.
                switch (item)
                {
                    case FormattedTextReportItem _:
                        return (T)(object)ContentRangeRenderer.Instance;
                    case Barcode _:
                        return (T)(object)BarcodeGraphicalRenderer.Instance;
                    case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMap _:
                        return (T)(object)MapAreaRenderer.Instance;
                    case IBulletChart _:
                        return (T)(object)BulletGraphicalRenderer;
                    case ISparklineChart _:
                        return (T)(object)SparklineGraphicalRenderer;
                    case InputFieldBase _:
                        return (T)(object)InputFieldRenderer.Instance;
                    case BandedList.Band _:
                    case BandedList.BandedList _:
                    case CheckBox _:
                    case TextBox _:
                    case ContentPlaceHolder _:
                    case Image _:
                    case GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix _:
                    case Table _:
                    case GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix _:
                    case GrapeCity.ActiveReports.Rendering.Components.List _:
                    case ListContent _:
                    case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart _:
                    case GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IChart _:
                    case ITocList _:
                    case ILine _:
                    case FixedPage _:
                    case ShapeRenderComponent _:
                    case Subreport _:
                    case MemoryImage _:
                    case IRectangle _:
                        return (T)(object)GraphicalRenderer.Instance;
                }
            }
            else if (typeof(T) == typeof(ITextRenderer))
            {
                if (item is ITextItem)
                {
                    return (T)(object)TextRenderer.Instance;
                }
            }

            return null;
        }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using GrapeCity.ActiveReports.PageReportModel;
    using Report = GrapeCity.ActiveReports.PageReportModel.Report;

    static class DataSetProvider
    {
        public static Func<string, IDataSet> CreateGetDataSetFn(this Report report, GrapeCity.ActiveReports.ResourceLocator resourceLocator)
        {
            // The map is built once, when the function is created. Later changes to
            // report.DataSets are not seen. Duplicate names make ToDictionary throw.
            Dictionary<string, IDataSet> dataSets = report.DataSets.ToDictionary<IDataSet, string, IDataSet>(d => d.Name, d => d);
            // An unknown name yields null. Shared data sets are resolved again on every call;
            // nothing is cached.
            return name => dataSets.TryGetValue(name, out IDataSet dataSet) ? dataSet.SharedDataSet == null ? dataSet : DataSetResolver.ResolveSharedDataSet(dataSet, resourceLocator) : null;
        }
    }
}
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using Rdl.Validation;
    using PageReportModel;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.ActiveReports.Rdl.Tools;
    using System.Collections.Generic;
    using System.Linq;
    using Rendering.Subreports;

    public static class ReportStoreValidationExtensions
    {
        sealed class Context
        {
            public readonly ReportStore ReportStore;
            public readonly SubreportService SubreportService;
            public readonly ValidationMode ValidationMode;
            public readonly List<ValidationEntry> Errors = new List<ValidationEntry>();

            public Context(ReportStore store, ValidationMode validationMode)
            {
                ReportStore = store;
                // One service is shared across the whole recursion.
                SubreportService = new SubreportService(store, (SubreportsInfo)null);
                ValidationMode = validationMode;
            }
        }

        public static ValidationEntry[] ValidateReport(this ReportStore store, ValidationMode mode)
        {
            var context = new Context(store, mode);

            ValidateReport(context, store.RootReport, 0);

            return context.Errors.ToArray();
        }

        private static void ValidateReport(Context context, Report report, int recursionLevel)
        {
            var validator = Validator.Create(context.ValidationMode);
            // The root is level 0, so at most 255 nested levels are accepted. Deeper nesting is
            // treated as a cycle and aborts validation.
            if (recursionLevel > 255)
            {
                throw new System.InvalidOperationException($"Exceeded the allowable number of subreports. Suspicion of cyclic dependence.");
            }

            validator.Validate(report);

            // Entries accumulate depth-first: a report's own entries come before those of its
            // subreports.
            context.Errors.AddRange(validator.ValidationEntries);
            foreach (var subreport in report.GetAllReportItems().OfType<Subreport>())
            {
                // Subreports the store already returns are not validated again. Only ones resolved
                // through the service are recursed into.
                if (context.ReportStore.GetSubReport(subreport) == null)
                {
                    var reportToValidate = context.SubreportService.ResolveSubreport(subreport, context.ReportStore.ResourceLocator);
                    // A subreport that cannot be resolved stops validation with an exception, even
                    // though earlier entries were already collected.
                    if (reportToValidate == null)
                        throw ValidationReportException.SubreportNotFound(subreport.Name);

                    ValidateReport(context, reportToValidate, recursionLevel + 1);
                }
            }
        }
    }
}
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using System.IO;
    using GrapeCity.ActiveReports.Core.Rendering.Internal;

}
