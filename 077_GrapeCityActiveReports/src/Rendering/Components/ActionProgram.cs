/*
 * Turns one report action definition into runtime actions that can be evaluated for a given data
 * scope. The constructor picks the action kind once through TypeOfAction and compiles the link and
 * report-name expressions, plus one value expression per slicer or per apply-parameter entry.
 * Create is called later with a scope: it evaluates the compiled expressions for the chosen kind
 * and wraps the results in a hyperlink, bookmark, drill-through, slicing or apply-parameters
 * action. Link actions whose expression is constant are built once and cached. For Toggle
 * apply-parameters, a converter is attached so values are converted to the matching report
 * parameter's data type.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.Itr;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using ApplyParameterType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParameterType;
using ApplyParametersAction = GrapeCity.ActiveReports.Core.Rendering.Tablix2.ApplyParametersAction;
using Drillthrough = GrapeCity.ActiveReports.Core.Rendering.Tablix2.Drillthrough;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Has to be public for compilation into materializer
    /// </summary>
    [Obsolete("Have to be internal")]
    public sealed class ActionProgram:ProgramBase
    {
        public readonly Action Definition;
        /// <summary>
        /// Fixed at construction; Create switches on it, so it decides which of the compiled
        /// expressions are used.
        /// </summary>
        public readonly ActionType ActionType;
        public readonly EvalFunc<string> BookmarkLink;
        public readonly EvalFunc<string> HyperLink;
        public readonly EvalFunc<string> DrillThroughReportName;
        /// <summary>
        /// Constant actions corresponding to corresponding expression
        /// </summary>
        private IAction _action;
        /// <summary>
        /// Compiled value expressions in the same order as the slicers or parameters they belong
        /// to; left null unless the action is Slice or ApplyParameters.
        /// </summary>
        private readonly EvalFunc<object>[] _slicersOrParametersValues;

        public ActionProgram(IProgramServices services, Action action, Content dataContent)
            : base(services, dataContent)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            Definition = action;
            ActionType = TypeOfAction(action);
            // All three string expressions are compiled whatever the action kind, each with an
            // empty string as default.
            BookmarkLink = CompileExpression(action.BookmarkLink, string.Empty);
            HyperLink = CompileExpression(action.Hyperlink, string.Empty);
            DrillThroughReportName = CompileExpression(action.Drillthrough.ReportName, string.Empty);

            // Only one of these two branches can run, because ActionType holds a single kind.
            if (ActionType == ActionType.Slice)
            {
                _slicersOrParametersValues = action.Slice.Slicers.Select(slicer => CompileExpression<object>(slicer.Value)).ToArray();
            }
            if (ActionType == ActionType.ApplyParameters)
            {
                // The root report's parameter list is used to look up each applied parameter's
                // data type for the Toggle converter.
                var reportParameters = services.RenderingContext.ReportStore.RootReport.ReportParameters;
                _slicersOrParametersValues = action.ApplyParameters.Parameters.Select(
                    parameter => CompileExpression<object>(
                        parameter.Value,
                        converter: GetApplyActionValueConverter(parameter, reportParameters))).ToArray();
            }
        }

        public ActionProgram(ProgramBase item, Action action)
            : this(item.Services, action, item.DataContent)
        {
        }

        /// <summary>
        /// Kinds are checked in a fixed priority: bookmark, hyperlink, drill-through with a report
        /// name, slicers, then apply-parameters; for example an action with both a hyperlink and
        /// slicers is treated as a hyperlink.
        /// </summary>
        private static ActionType TypeOfAction(Action action)
        {
            if (!action.BookmarkLink.IsNullOrEmpty()) return ActionType.BookmarkLink;
            if (!action.Hyperlink.IsNullOrEmpty()) return ActionType.HyperLink;
            if (action.Drillthrough != null)
            {
                if (!action.Drillthrough.ReportName.IsNullOrEmpty())
                {
                    return ActionType.DrillThrough;
                }
            }

            // Empty slicer or parameter lists do not count, so such an action falls through to
            // None.
            if (action.Slice?.Slicers != null && action.Slice.Slicers.Count > 0)
            {
                return ActionType.Slice;
            }

            if (action.ApplyParameters?.Parameters != null && action.ApplyParameters.Parameters.Count > 0)
            {
                return ActionType.ApplyParameters;
            }

            return ActionType.None;
        }
        /// <summary>
        /// Each call evaluates against the given scope, except constant links, which are cached on
        /// the first call.
        /// </summary>
        public IAction Create(IDataScopeInternal scope, IExpressionEvaluatorService evaluator = null)
        {
            switch (ActionType)
            {
                case ActionType.None:
                    return NullAction.Instance;
                case ActionType.HyperLink:
                    return CreateLink(scope, HyperLink, s => new HyperLink(s));
                case ActionType.BookmarkLink:
                    return CreateLink(scope, BookmarkLink, s => new BookmarkLink(s));
                case ActionType.DrillThrough:
                    return new DrillThroughAction(new Drillthrough(
                        DrillThroughReportName.Invoke(scope),
                        Definition.Drillthrough.Parameters.Select(p => CreateParam(evaluator ?? scope ?? Services.ConstEvaluator, p)).ToArray()));
                case ActionType.Slice:
                    // Zip pairs each slicer with the value expression compiled at the same
                    // position in the constructor, so both sequences must keep the same order.
                    return new SlicingAction(Definition.Slice.Slicers.Zip(_slicersOrParametersValues,
                        (slicer, func) => new SlicerActionValue(slicer.Name, ConvertType(slicer.Type), func.Invoke(scope))).ToArray());
                case ActionType.ApplyParameters:
                    return new ApplyParametersAction(Definition.ApplyParameters.Parameters.Zip(_slicersOrParametersValues,
                        (parameter, func) => new ApplyParametersActionValue(parameter.Name, ConvertType(parameter.Type), func.Invoke(scope))).ToArray());
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Maps the report model's slice type to the runtime action type, throwing for any unmapped
        /// value.
        /// </summary>
        private SliceActionType ConvertType(SliceType slicerType)
        {
            switch (slicerType)
            {
                case SliceType.Reset: return SliceActionType.Reset;
                case SliceType.Set: return SliceActionType.Set;
                case SliceType.Toggle: return SliceActionType.Toggle;
                default: throw new ArgumentOutOfRangeException(nameof(slicerType), slicerType, null);
            }
        }
        /// <summary>
        /// Same one-to-one mapping for apply-parameter types, which share the Reset, Set and Toggle
        /// names across two namespaces.
        /// </summary>
        private ApplyParameterType ConvertType(PageReportModel.ApplyParameterType parameterType)
        {
            switch (parameterType)
            {
                case PageReportModel.ApplyParameterType.Reset: return ApplyParameterType.Reset;
                case PageReportModel.ApplyParameterType.Set: return ApplyParameterType.Set;
                case PageReportModel.ApplyParameterType.Toggle: return ApplyParameterType.Toggle;
                default: throw new ArgumentOutOfRangeException(nameof(parameterType), parameterType, null);
            }
        }
        private IAction CreateLink(IDataScopeInternal scope, EvalFunc<string> link, Func<string, IAction> create)
        {
            // A non-constant link is evaluated and built fresh for every scope.
            if (!link.IsConst) return create(link.Invoke(scope));
            // A constant link gives the same result for any scope, so the first action built is
            // stored in _action and returned on later calls.
            return _action ?? (_action = create(link.Invoke(scope)));
        }

        private static DrillthroughParameter CreateParam(IExpressionEvaluatorService eval, Parameter parameterDefinition)
        {
            // A missing parameter definition becomes an unnamed parameter with a null value,
            // marked as omitted.
            if (parameterDefinition == null)
                return new DrillthroughParameter("", null, true);
            // Omit is evaluated with false passed as the default argument.
            var omit = eval.Evaluate(parameterDefinition.Omit, false);
            var name = parameterDefinition.Name;
            var value = eval.Evaluate(parameterDefinition.Value);
            return new DrillthroughParameter(name, value, omit);
        }

        private static Func<object, object> GetApplyActionValueConverter(ApplyParameter parameter, ReportParameterCollection reportParameters)
        {
            ReportParameter matchedParameter;
            // No converter is returned unless the entry is a Toggle with a non-empty name that
            // matches a report parameter by exact name.
            if (parameter.Type != PageReportModel.ApplyParameterType.Toggle || string.IsNullOrEmpty(parameter.Name)
                || (matchedParameter = reportParameters.FirstOrDefault(x => x.Name == parameter.Name)) == null)
                return null;

            // For example, a Toggle on an Integer report parameter gets a converter that turns the
            // value "12" into the int 12; other data types return null.
            switch (matchedParameter.DataType)
            {
                case ReportParameterDataType.Boolean:
                    return s => Convert.ChangeType(s, typeof(bool));
                case ReportParameterDataType.DateTime:
                    return s => ParseDate(s);
                case ReportParameterDataType.Integer:
                    return s => Convert.ChangeType(s, typeof(int));
                case ReportParameterDataType.Float:
                    // Float uses the invariant culture so "1.5" reads the same under any current
                    // culture; the Boolean and Integer conversions pass no culture.
                    return s => Convert.ChangeType(s, typeof(double), System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return null;
            }
        }
        /// <summary>
        /// A DateTime passes through unchanged; a string is first tried with the invariant culture
        /// and RoundtripKind, so an ISO 8601 value ending in Z comes back with Utc kind.
        /// </summary>
        private static DateTime ParseDate(object value)
        {
            switch (value)
            {
                case DateTime dt:
                    return dt;
                default:
                    if (value is string str && DateTime.TryParse(str, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out DateTime dv))
                        return dv;
                    // Anything else, including strings that fail to parse, goes to
                    // Convert.ToDateTime, which throws if the value cannot be converted.
                    return Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
