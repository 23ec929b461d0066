using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    /// <summary>
    /// Represents a dockable map subitem.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class MapDockableSubItem : MapSubItem, IMapDockableSubItem
    {
        /// <summary>
        /// Each setting is evaluated on first read and then cached, so an expression runs at most
        /// once per instance and not at all if its property is never read.
        /// </summary>
        private readonly Lazy<IAction> _action;
        private readonly Lazy<bool> _dockOutsideViewport;
        private readonly Lazy<MapPosition> _position;
        private readonly Lazy<bool> _hidden;
        private readonly Lazy<string> _toolTip;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapDockableSubItem" /> class.
        /// </summary>
        /// <param name="subItem">The dockable subitem.</param>
        /// <param name="evaluator">The expression evaluator.</param>
        /// <param name="styleFactory">The style factory.</param>
        /// <param name="actionFactory">The action factory.</param>
        /// <param name="shadowIntensity">The shadow intensity.</param>
        protected MapDockableSubItem(PageReportModel.MapDockableSubItem subItem, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory,
            IActionFactory actionFactory, Lazy<double> shadowIntensity)
            : base(subItem, evaluator, styleFactory, shadowIntensity)
        {
            // The action factory is checked only when Action is first read, so a null factory
            // throws there rather than in the constructor.
            _action = new Lazy<IAction>(() => CreateAction(actionFactory, subItem.ActionInfo, evaluator));
            _dockOutsideViewport = new Lazy<bool>(() => evaluator.Evaluate(subItem.DockOutsideViewport, false));
            // When the position expression yields no value, the subitem falls back to TopCenter;
            // DockOutsideViewport and Hidden fall back to false.
            _position = new Lazy<MapPosition>(() => evaluator.Evaluate(subItem.Position, MapPosition.TopCenter));
            _hidden = new Lazy<bool>(() => evaluator.Evaluate(subItem.Hidden, false));
            _toolTip = new Lazy<string>(() => evaluator.Evaluate<string>(subItem.ToolTip));
        }

        /// <summary>
        /// Builds the action from the first entry of the action list only; any later entries are
        /// ignored.
        /// </summary>
        private static IAction CreateAction(IActionFactory actionFactory, PageReportModel.ActionInfo actionInfo, IExpressionEvaluatorService evaluator)
        {
            if (actionFactory == null)
                throw new ArgumentNullException(nameof(actionFactory));
            // A missing ActionInfo, a null list or an empty list all mean no action, and Action
            // returns null instead of throwing.
            if (actionInfo == null || actionInfo.Actions == null || actionInfo.Actions.Count <= 0)
                return null;
            return actionFactory.CreateAction(actionInfo.Actions[0], evaluator);
        }

        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>Returns <see cref="IAction"/> object.</value>
        public IAction Action { get { return _action.Value; } }

        /// <summary>
        /// Gets the value determines whether to dock outside viewport.
        /// </summary>
        /// <value>Returns true if dock outside viewport; otherwise return false.</value>
        public bool DockOutsideViewport { get { return _dockOutsideViewport.Value; } }
        /// <summary>
        /// Gets the value represents position of map subitem.
        /// </summary>
        /// <value>Returns <see cref="MapPosition"/>.</value>
        public MapPosition Position { get { return _position.Value; } }
        /// <summary>
        /// Gets the value determines whether to hide the map subitem.
        /// </summary>
        /// <value>Returns true if map subitem hidden; otherwise return false.</value>
        public bool Hidden { get { return _hidden.Value; } }
        /// <summary>
        /// Gets the tooltip of map subitem.
        /// </summary>
        /// <value>Returns tooltip of the subitem.</value>
        public string ToolTip { get { return _toolTip.Value; } }
    }
}
