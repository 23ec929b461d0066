/*
 * Turns a report Action definition into runtime IAction objects. The constructor works out which
 * single kind of action applies and compiles its expressions once, and Create evaluates them
 * against a data scope each time an action is needed. Hyperlink and bookmark links with a constant
 * expression are built once and reused; every other result is built fresh on each call. Slice and
 * ApplyParameters values are compiled into one array, whose order matches the definition's slicers
 * or parameters, so Create can pair them up again by position.
 */
using System;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using Parameter = GrapeCity.ActiveReports.PageReportModel.Parameter;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    [Obsolete("Have to be internal")]
    public sealed class ActionProgram : ProgramBase
    {
        /// <summary>
        /// The action definition this program was built from; Create reads drillthrough parameters,
        /// slicers and apply parameters from it.
        /// </summary>
        public readonly Action Definition;
        public readonly ActionType ActionType;
        public readonly EvalFunc<string> BookmarkLink, HyperLink;
        public readonly EvalFunc<string> DrillThroughReportName;

        /// <summary>
        /// One compiled value per slicer or apply parameter, in definition order; it stays null for
        /// the other action types.
        /// </summary>
        private readonly EvalFunc<object>[] _slicersOrParametersValues;
        /// <summary>
        /// Holds the link action built from a constant expression, so later Create calls return the
        /// same object.
        /// </summary>
        private IAction _action;

        public ActionProgram(IProgramServices services, Action action, Content dataContent)
            : base( services, dataContent )
        {
            if( action == null )
                throw new ArgumentNullException( "action" );

            Definition = action;
            // Decided once here, so Create only has to switch on it.
            ActionType = TypeOfAction( action );
            BookmarkLink = CompileExpression<string>( action.BookmarkLink, string.Empty );
            HyperLink = CompileExpression<string>( action.Hyperlink, string.Empty );
            DrillThroughReportName = CompileExpression<string>( action.Drillthrough.ReportName, string.Empty );

            if( ActionType == ActionType.Slice )
            {
                _slicersOrParametersValues = action.Slice.Slicers.Select( slicer => CompileExpression<object>( slicer.Value, null ) ).ToArray();
            }
            else if( ActionType == ActionType.ApplyParameters )
            {
                // The root report's parameters are looked up so Toggle apply parameters can
                // convert their values to the declared parameter type.
                var reportParameters = services.RenderingContext.ReportStore.RootReport.ReportParameters;
                _slicersOrParametersValues = action.ApplyParameters.Parameters
                    .Select( parameter => CompileExpression<object>( parameter.Value, null, convert: GetApplyActionValueConverter( parameter, reportParameters ) ) ).ToArray();
            }
        }

        /// <summary>
        /// Reuses the services and data content of an existing program.
        /// </summary>
        public ActionProgram(ProgramBase item, Action action)
            : this( item.Services, action, item.DataContent )
        { }

        /// <summary>
        /// Checks each kind in a fixed order and returns the first that is set: bookmark, then
        /// hyperlink, drillthrough, slice, apply parameters. For example, an action with both a
        /// bookmark and a hyperlink counts as BookmarkLink. Slice and ApplyParameters need at least
        /// one entry.
        /// </summary>
        private static ActionType TypeOfAction(Action action)
        {
            if( !action.BookmarkLink.IsNullOrEmpty() )
                return ActionType.BookmarkLink;

            if( !action.Hyperlink.IsNullOrEmpty() )
                return ActionType.HyperLink;

            if( action.Drillthrough != null &&
                !action.Drillthrough.ReportName.IsNullOrEmpty() )
            {
                return ActionType.DrillThrough;
            }

            if( action.Slice?.Slicers?.Count > 0 )
                return ActionType.Slice;

            if( action.ApplyParameters?.Parameters?.Count > 0 )
                return ActionType.ApplyParameters;

            return ActionType.None;
        }

        /// <summary>
        /// Evaluates the compiled expressions against the scope and wraps the results in the
        /// matching IAction implementation; None gives the shared empty action.
        /// </summary>
        public IAction Create(
            IDataScopeInternal scope,
            IExpressionEvaluatorService evaluator = null
            )
        {
            switch( ActionType )
            {
                case ActionType.None:
                    return EmptyAction.Instance;

                case ActionType.HyperLink:
                    return CreateLink( scope, HyperLink, link => new SimpleHyperLinkAction( link ) );

                case ActionType.BookmarkLink:
                    return CreateLink( scope, BookmarkLink, link => new SimpleBookmarkAction( link ) );

                case ActionType.DrillThrough:
                    return new DrillthroughActionImpl
                    (
                        new DrillthroughInfo
                        (
                            DrillThroughReportName.Invoke( scope ),
                            Definition.Drillthrough.Parameters
                               .Select(parameter => CreateParam(evaluator ?? scope ?? Services.ConstEvaluator, parameter))
                               .ToArray()
                        )
                    );

                case ActionType.Slice:
                    return new SlicerAction(
                        Definition.Slice.Slicers.Zip( _slicersOrParametersValues, ( slicer, value ) => new SlicerActionValue( slicer.Name, ConvertType( slicer.Type ), value.Invoke( scope ) ) )
                           .ToArray() );

                case ActionType.ApplyParameters:
                    return new ParameterizedAction(
                        Definition.ApplyParameters.Parameters.Zip(_slicersOrParametersValues,
                                (parameter, value) => new ApplyParametersActionValue(parameter.Name, ConvertType(parameter.Type), value.Invoke(scope)))
                           .ToArray()
                    );

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Maps the model's slice type to the rendering enum; a value outside the three known cases
        /// throws.
        /// </summary>
        private SliceActionType ConvertType(SliceType slicerType)
        {
            switch( slicerType )
            {
                case SliceType.Reset:
                    return SliceActionType.Reset;
                case SliceType.Set:
                    return SliceActionType.Set;
                case SliceType.Toggle:
                    return SliceActionType.Toggle;
                default:
                    throw new ArgumentOutOfRangeException( "slicerType", slicerType, null );
            }
        }

        /// <summary>
        /// Same mapping for apply-parameter types, between the two enums of that name.
        /// </summary>
        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParameterType ConvertType(GrapeCity.ActiveReports.PageReportModel.ApplyParameterType parameterType)
        {
            switch (parameterType)
            {
                case GrapeCity.ActiveReports.PageReportModel.ApplyParameterType.Reset:
                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParameterType.Reset;
                case GrapeCity.ActiveReports.PageReportModel.ApplyParameterType.Set:
                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParameterType.Set;
                case GrapeCity.ActiveReports.PageReportModel.ApplyParameterType.Toggle:
                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.ApplyParameterType.Toggle;
                default:
                    throw new ArgumentOutOfRangeException( "parameterType", parameterType, null );
            }
        }

        private IAction CreateLink(IDataScopeInternal scope, 
            EvalFunc<string> init, 
            Func<string, IAction> create
          )
        {
            // Only a constant expression is cached, because its result cannot differ between
            // scopes.
            if( init.IsConst )
                return _action ?? (_action = create( init.Invoke( scope ) ));

            return create( init.Invoke( scope ) );
        }

        /// <summary>
        /// A null parameter becomes an unnamed parameter marked as omitted. Otherwise Omit is
        /// evaluated with false as its default, so the parameter is sent unless Omit says
        /// otherwise.
        /// </summary>
        private static DrillthroughParameter CreateParam(IExpressionEvaluatorService evaluator, Parameter parameter)
        {
            if( parameter == null )
                return new DrillthroughParameter( "", null, true );
            
            bool omit = evaluator.Evaluate( parameter.Omit, false );
            return new DrillthroughParameter( parameter.Name, evaluator.Evaluate( parameter.Value ), omit );
        }

        /// <summary>
        /// Returns a converter only for Toggle parameters whose name matches a report parameter of
        /// a Boolean, DateTime, Integer or Float type; in every other case it returns null and no
        /// converter is supplied.
        /// </summary>
        private static Func<object, object> GetApplyActionValueConverter(ApplyParameter applyParameter, ReportParameterCollection dependencies)
        {
            var parameter = applyParameter;
            if (parameter.Type != GrapeCity.ActiveReports.PageReportModel.ApplyParameterType.Toggle || string.IsNullOrEmpty(parameter.Name))
                return null;
            // Names are compared exactly, so a difference in case finds no match.
            var parameterExpression = dependencies.FirstOrDefault(reportParameter => reportParameter.Name == parameter.Name);
            if (parameterExpression == null)
                return null;

            switch (parameterExpression.DataType)
            {
                case ReportParameterDataType.Boolean:
                    return value => Convert.ChangeType(value, typeof(bool));
                case ReportParameterDataType.DateTime:
                    // The invariant culture keeps parsing the same under any current culture; for
                    // a Float parameter the text "1.5" becomes the double 1.5.
                    return value => Convert.ChangeType(value, typeof(DateTime), CultureInfo.InvariantCulture);
                case ReportParameterDataType.Integer:
                    return value => Convert.ChangeType(value, typeof(int));
                case ReportParameterDataType.Float:
                    return value => Convert.ChangeType(value, typeof(double), CultureInfo.InvariantCulture);
                default:
                    return null;
            }
        }
    }
}
