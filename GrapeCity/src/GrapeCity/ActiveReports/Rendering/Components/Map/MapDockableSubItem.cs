using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	/// <summary>
	/// Provides a common implementation of a map dockable subitem.
	/// </summary>
	/// <remarks>
	/// For the list of classes and their members you should use on Section Report, see <see cref="ActiveReports.Export.Rdlx.Section.Extensibility"/>.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class MapDockableSubItem :
		MapSubItem,
		IMapDockableSubItem
	{
		/// <summary>
		/// Each property is evaluated once, on first read, and then cached for the life of this
		/// instance, so later changes to the layout or evaluator state are not seen.
		/// </summary>
		private readonly Lazy<IAction> _action;

		private readonly Lazy<bool> _dockOutsideViewport;

		private readonly Lazy<MapPosition> _position;

		private readonly Lazy<bool> _hidden;

		private readonly Lazy<string> _toolTip;

		/// <summary>
		/// Initializes a new instance of the <see cref="MapDockableSubItem"/> class.
		/// </summary>
		/// <param name="subItem">The page layout data contract.</param>
		/// <param name="evaluator">The expression evaluator.</param>
		/// <param name="styleFactory">The style factory.</param>
		/// <param name="actionFactory">The action factory.</param>
		/// <param name="shadowIntensity">Style effective parameter.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="subItem"/> cannot be null.</para>
		/// <para><paramref name="evaluator"/> cannot be null.</para>
		/// <para><paramref name="styleFactory"/> cannot be null.</para>
		/// <para><paramref name="actionFactory"/> cannot be null.</para>
		/// </exception>
		protected MapDockableSubItem(PageReportModel.MapDockableSubItem subItem, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory, IActionFactory actionFactory, Lazy<double> shadowIntensity)
			: base(subItem, evaluator, styleFactory, shadowIntensity)
		{
			// A null action factory surfaces only when Action is first read, not when the
			// constructor runs, because the check lives inside the lazy factory.
			_action = new Lazy<IAction>(() => CreateAction(actionFactory, subItem.ActionInfo, evaluator));
			// Defaults apply when the layout gives no value: docking inside the viewport,
			// TopCenter position, and shown rather than hidden.
			_dockOutsideViewport = new Lazy<bool>(() => evaluator.Evaluate(subItem.DockOutsideViewport, false));
			_position = new Lazy<MapPosition>(() => evaluator.Evaluate(subItem.Position, MapPosition.TopCenter));
			_hidden = new Lazy<bool>(() => evaluator.Evaluate(subItem.Hidden, false));
			// No default is given, so the tooltip may be null.
			_toolTip = new Lazy<string>(() => evaluator.Evaluate<string>(subItem.ToolTip));
		}

		private static IAction CreateAction(IActionFactory actionFactory, ActionInfo actionInfo, IExpressionEvaluatorService evaluator)
		{
			if (actionFactory == null)
				throw new ArgumentNullException(nameof(actionFactory));

			// A missing ActionInfo, a null list or an empty list all mean no action, so Action
			// returns null.
			if (!(actionInfo != null && actionInfo.Actions != null && actionInfo.Actions.Count > 0))
				return null;

			// Only the first action is used; any further entries in the list are ignored.
			return actionFactory.CreateAction(actionInfo.Actions[0], evaluator);
		}

		/// <summary>
		/// Gets an IAction interface that is used to navigation action hyperlink of the map.
		/// </summary>
		public IAction Action => _action.Value;

		/// <summary>
		/// Gets a value indicating whether points will not dock around border of Viewport even if it falls outside of that area, making it invisible for Viewport.
		/// </summary>
		public bool DockOutsideViewport => _dockOutsideViewport.Value;

		/// <summary>
		/// Gets the position of the dockable subitem relative to the map viewport.
		/// </summary>
		public MapPosition Position => _position.Value;

		/// <summary>
		/// Gets a value indicating whether the dockable subitem is hidden.
		/// </summary>
		public bool Hidden => _hidden.Value;

		/// <summary>
		/// Gets the tooltip text for the dockable subitem.
		/// </summary>
		public string ToolTip => _toolTip.Value;
	}
}
