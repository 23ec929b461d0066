/*
 * Builds runtime actions from a report action definition. The constructor picks one action kind,
 * then compiles the link, drillthrough name and per-slicer or per-parameter value expressions
 * once. Create later evaluates those compiled functions against a data scope and returns the
 * matching IAction. The slicer or parameter lists in Definition and the compiled value array are
 * paired by position, so both must keep the same order.
 */
namespace GrapeCity.ActiveReports.Rendering.Components
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Linq;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Core.Rendering.Expressions;
	using GrapeCity.ActiveReports.Core.Rendering.Internal;
	using GrapeCity.Enterprise.Data.DataEngine.Definitions;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.Enterprise.Data.Expressions.Evaluation;
	using Action = GrapeCity.ActiveReports.PageReportModel.Action;
	using ApplyParameterType = GrapeCity.ActiveReports.PageReportModel.ApplyParameterType;
	using ApplyParameterActionType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParameterType;

	[Obsolete("Have to be internal")]
	public sealed class ActionProgram : ProgramBase
	{
		public readonly Action Definition;
		public readonly ActionType ActionType;
		public readonly EvalFunc<string> BookmarkLink;
		public readonly EvalFunc<string> HyperLink;
		public readonly EvalFunc<string> DrillThroughReportName;

		private IAction _action;
		/// <summary>
		/// Holds one compiled function per slicer or parameter, in the order of the definition's
		/// list; it is left null for other action kinds.
		/// </summary>
		private readonly EvalFunc<object>[] _slicersOrParametersValues;

		public ActionProgram(IProgramServices services, PageReportModel.Action action, Content dataContent)
			: base(services, dataContent, false)
		{
			if (action == null)
				throw new ArgumentNullException(nameof(action));
			Definition = action;

			ActionType = TypeOfAction(action);

			// For ApplyParameters the target bookmark is compiled into BookmarkLink, which Create
			// evaluates as the target.
			var bookmarkExpression = ActionType == ActionType.ApplyParameters && action.ApplyParameters != null ? action.ApplyParameters.TargetBookmark : action.BookmarkLink;
			BookmarkLink = CompileExpression<string>(bookmarkExpression, string.Empty);
			HyperLink = CompileExpression<string>(action.Hyperlink, string.Empty);
			DrillThroughReportName = CompileExpression<string>(action.Drillthrough?.ReportName, string.Empty);
			if (ActionType == ActionType.Slice)
			{
				_slicersOrParametersValues = action.Slice.Slicers.Select(slicer => CompileExpression(slicer.Value, default(object))).ToArray();
			}
			else if (ActionType == ActionType.ApplyParameters)
			{
				// Report parameter data types from the root report decide how toggle values are
				// converted.
				var parameters = services.RenderingContext.ReportStore.RootReport.ReportParameters;
				_slicersOrParametersValues = action.ApplyParameters.Parameters
					.Select(parameter => CompileExpression(
						parameter.Value,
						default(object),
						suppressAggregate: true,
						valueConverter: GetApplyActionValueConverter(parameter, parameters)))
					.ToArray();
			}
		}

		public ActionProgram(ProgramBase item, Action action)
			: this(item.Services, action, item.DataContent)
		{
		}

		/// <summary>
		/// Kinds are checked in a fixed order and the first match wins. For example, an action with
		/// both a Hyperlink and slicers becomes HyperLink, and its slicers are ignored.
		/// </summary>
		private static ActionType TypeOfAction(Action action)
		{
			if (!action.BookmarkLink.IsNullOrEmpty())
				return ActionType.BookmarkLink;
			if (!action.Hyperlink.IsNullOrEmpty())
				return ActionType.HyperLink;

			if (action.Drillthrough != null && !action.Drillthrough.ReportName.IsNullOrEmpty())
				return ActionType.DrillThrough;

			var slicer = action.Slice;
			if (slicer != null && (slicer.Slicers?.Count ?? 0) > 0)
				return ActionType.Slice;

			var applyParameters = action.ApplyParameters;
			if (applyParameters != null && (applyParameters.Parameters?.Count ?? 0) > 0)
				return ActionType.ApplyParameters;

			return ActionType.None;
		}

		public IAction Create(IDataScopeInternal scope, IExpressionEvaluatorService evaluator = null)
		{
			switch (ActionType)
			{
				case ActionType.None:
					return NullAction.Instance;

				case ActionType.HyperLink:
					return CreateLink(scope, HyperLink, s => new HyperLinkAction2(s));

				case ActionType.BookmarkLink:
					return CreateLink(scope, BookmarkLink, s => new BookmarkAction(s));

				case ActionType.DrillThrough:
					{
						var reportName = DrillThroughReportName(scope);
						// A drillthrough whose name evaluates to empty yields no action.
						if (string.IsNullOrEmpty(reportName))
							return NullAction.Instance;

						return new DrillthroughActionItem(new DrillthroughData(
							reportName, Definition.Drillthrough.Parameters
								.Select(p => CreateParam(evaluator ?? scope ?? Services.ConstEvaluator, p))
								.ToArray()));
					}
				case ActionType.Slice:
					{
						// Zip pairs each slicer with its compiled value and stops at the shorter
						// sequence.
						var values = Definition.Slice.Slicers
							.Zip(_slicersOrParametersValues, (slicer, func) => new SlicerActionValue(slicer.Name, ConvertType(slicer.Type), func(scope)))
							.ToArray();

						return new SlicerAction(values);
					}
				case ActionType.ApplyParameters:
					{
						var values = Definition.ApplyParameters.Parameters
							.Zip(_slicersOrParametersValues, (parameter, func) => new ApplyParametersActionValue(parameter.Name, ConvertType(parameter.Type), func(scope)))
							.ToArray();
						var target = BookmarkLink(scope);
						return new ApplySlicersAction(values, target);
					}
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private SliceActionType ConvertType(SliceType slicerType)
		{
			switch (slicerType)
			{
				case SliceType.Reset:
					return SliceActionType.Reset;
				case SliceType.Set:
					return SliceActionType.Set;
				case SliceType.Toggle:
					return SliceActionType.Toggle;
				default:
					// An unrecognised slice type throws instead of mapping to a default.
					throw new ArgumentOutOfRangeException(nameof(slicerType), slicerType, null);
			}
		}

		private ApplyParameterActionType ConvertType(ApplyParameterType parameterType)
		{
			switch (parameterType)
			{
				case ApplyParameterType.Reset:
					return ApplyParameterActionType.Reset;
				case ApplyParameterType.Set:
					return ApplyParameterActionType.Set;
				case ApplyParameterType.Toggle:
					return ApplyParameterActionType.Toggle;
				default:
					throw new ArgumentOutOfRangeException(nameof(parameterType), parameterType, null);
			}
		}

		private IAction CreateLink(IDataScopeInternal scope, EvalFunc<string> link, Func<string, IAction> create)
		{
			// cache constant links
			if (link.IsConst)
				return _action ?? (_action = create(link(scope)));
			// don't cache links with expressions.
			return create(link(scope));
		}

		private static DrillthroughParameter CreateParam(IExpressionEvaluatorService eval, Parameter parameterDefinition)
		{
			// A null parameter definition still yields an entry, with an empty name, a null value
			// and omit set.
			if (parameterDefinition == null)
				return new DrillthroughParameter("", null, true);

			// Omit defaults to false when it is not given.
			var omit = eval.Evaluate(parameterDefinition.Omit, false);
			var name = parameterDefinition.Name;
			var value = eval.Evaluate(parameterDefinition.Value);
			return new DrillthroughParameter(name, value, omit);
		}

		private static Func<object, object> GetApplyActionValueConverter(ApplyParameter parameter, ReportParameterCollection reportParameters)
		{
			// Converters are made only for named Toggle parameters. Every other case, including a
			// name not found in the report, returns null.
			if (parameter.Type != ApplyParameterType.Toggle || string.IsNullOrEmpty(parameter.Name))
				return null;

			var reportParameter = reportParameters.FirstOrDefault(x => x.Name == parameter.Name);
			if (reportParameter is null)
				return null;

			switch (reportParameter.DataType)
			{
				case ReportParameterDataType.Boolean:
					return (object s) => Convert.ChangeType(s, typeof(bool));
				case ReportParameterDataType.DateTime:
					return (object s) => ParseDate(s);
				case ReportParameterDataType.Integer:
					return (object s) => Convert.ChangeType(s, typeof(int));
				case ReportParameterDataType.Float:
					// Float conversion uses the invariant culture, so "1.5" parses as one and a
					// half. Boolean and Integer conversion use the current-culture overload. Other
					// data types get no converter.
					return (object s) => Convert.ChangeType(s, typeof(double), CultureInfo.InvariantCulture);
			}
			return null;
		}

		private static DateTime ParseDate(object value)
		{
			switch (value)
			{
				case DateTime date:
					return date;
				// Strings are parsed with the invariant culture and RoundtripKind, which keeps the
				// UTC or local kind of an ISO-formatted value. Anything else goes to
				// Convert.ToDateTime, which throws on an unparseable string.
				case string s when DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date):
					return date;
				default:
					return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
			}
		}
	}
}
