/*
 * Paints a radial coordinate system's background and inner border as polygonal rings, one per
 * vertical axis view, with a fill pass and then a stroke pass. Each ring's outline comes from the
 * axis's angles at its outer and inner radii. A shared builder creates mirror polygonal views. A
 * plugin maps the type "MirrorCartesianRadial" to a mirror radial definition and answers interface
 * queries for its two roles.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PolygonalCartesianCoordinateSystemView : _RadialCartesianCoordinateSystemView
	{
		public _PolygonalCartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition)
			: base(ownerView, coordinateSystemDefinition)
		{
		}

		public override void _renderCartesianSystem(IRender render, IRenderContext context)
		{
			// Nothing is drawn during the label pass.
			if (context._renderLabel)
				return;
			render.beginTransform();
			// Width is zeroed first, so the stroke pass below runs only if the inner border style
			// sets a positive width.
			render.strokeWidth = 0;
			_applyBackgroundStyle(render);
			var axisViews = _getVerticalAxisViews().asArray<IPolygonalAxisView>();
			// The fill pass is skipped when the background leaves a transparent fill.
			if (!_ColorUtility._isTransparent(render.fill))
				foreach (var axisView in axisViews)
					DrawAxisPolygon(render, axisView);
			// Fill is cleared before stroking so the second pass draws outlines only.
			_StyleUtility._applyFill(render, _CssColor.NoneColor());
			_applyInnerBorderStyle(render);
			if (render.strokeWidth > 0)
				foreach (var axisView in axisViews)
					DrawAxisPolygon(render, axisView);
			render.restoreTransform();
		}

		private void DrawAxisPolygon(IRender render, IPolygonalAxisView axisView)
		{
			// _innerRadius is a fraction of _radius: 0.5 with a radius of 100 gives 50.
			var innerRadius = axisView._innerRadius * axisView._radius;
			var outerRadius = axisView._radius;
			var points = new List<IPoint>();
			var angles = axisView.__angles(axisView);
			int index;
			// With two or fewer angles no points are added, and drawPolygon receives empty arrays.
			if (angles.Count > 2)
			{
				for (index = 0; index < angles.Count; index++)
				{
					var angle = angles[index];
					var x = Math.cos(angle) * outerRadius + axisView._cx;
					var y = Math.sin(angle) * outerRadius + axisView._cy;
					points.push(new Point(x, y));
				}
				// Inner points are added in reverse, so the outline goes out along the outer edge
				// and back along the inner one; three angles give six vertices forming a closed
				// band.
				for (index = angles.Count - 1; index >= 0; --index)
				{
					var angle = angles[index];
					var x = Math.cos(angle) * innerRadius + axisView._cx;
					var y = Math.sin(angle) * innerRadius + axisView._cy;
					points.push(new Point(x, y));
				}
			}
			render.drawPolygon(points.map(p => p.x), points.map(p => p.y));
		}
	}

	public class _MirrorPolygonalCartesianCoordinateSystemViewBuilder
	: ICoordinateSystemViewBuilder
	{
		public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
		{
			return new _MirrorPolygonalCartesianCoordinateSystemView(layoutView, definition);
		}

		public static readonly _MirrorPolygonalCartesianCoordinateSystemViewBuilder _viewBuilder
		= new _MirrorPolygonalCartesianCoordinateSystemViewBuilder();
	}

	public class _MirrorRadialCartesianCoordinateSystemDefinitionPlugin
	: ICoordinateSystemDefinitionBuilder
	, IPlugin
	{
		public _MirrorRadialCartesianCoordinateSystemDefinitionPlugin()
		{
			PluginName = "MirrorCoordinateSystem";
			PluginType = "CoordinateSystem";
			priority = 2;
		}

		public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
		{
			// Any other type yields null.
			if (type == "MirrorCartesianRadial")
				return new _MirrorRadialCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
			return null;
		}

		public string PluginName { get; private set; }
		public string PluginType { get; private set; }

		public double priority { get; private set; }

		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				// Both names resolve to this object; any other name gives null.
				case "IPlugin":
				case "ICoordinateSystemDefinitionBuilder":
					return this;
			}
			return null;
		}

		public static readonly _MirrorRadialCartesianCoordinateSystemDefinitionPlugin _defaultPlugin
		= new _MirrorRadialCartesianCoordinateSystemDefinitionPlugin();
	}
}
