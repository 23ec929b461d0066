/*
 * Mirror XY Cartesian view that reuses the base XY Cartesian view but uses a mirror-specific
 * default layout policy and reports "MirrorXy" as its layout type. When asked for the axis views
 * attached to a definition, it narrows the base result by direction through the nested filter.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

#nullable disable
namespace GrapeCity.DataVisualization.Chart;

public class _MirrorXyCartesianCoordinateSystemView : _XyCartesianCoordinateSystemView
{
	public _MirrorXyCartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition)
		: base(ownerView, coordinateSystemDefinition)
	{
	}

	protected override ICoordinateSystemViewLayoutPolicy _createDefaultLayoutPolicy()
	{
		return new _DefaultMirrorXyCartesianCoordinateSystemViewLayoutPolicy();
	}

	protected override List<IAxisView> _getAttachedAxisViews(IAxisDefinition axisDefinition, bool? isForwardDirection)
	{
		ForwardDirectionFilter filter = new ForwardDirectionFilter();
		filter.ForwardDirection = isForwardDirection;
		// The base list is filtered again here, so an axis the base returns for this direction is
		// still dropped if its own direction disagrees.
		return base._getAttachedAxisViews(axisDefinition, filter.ForwardDirection).filter(filter.Matches);
	}

	public override string _getLayoutType()
	{
		return "MirrorXy";
	}

	private sealed class ForwardDirectionFilter
	{
		public bool? ForwardDirection;

		internal bool Matches(IAxisView axisView)
		{
			bool? axisDirection = axisView._getIsForwardDirection();
			// An axis with no direction passes for any request. Otherwise the directions must be
			// equal, so a request for true drops an axis set to false, and a null request keeps
			// only axes with no direction.
			if (!axisDirection.HasValue)
			{
				return true;
			}
			return axisView._getIsForwardDirection().Value == ForwardDirection;
		}
	}
}
