/*
 * Creates a margin option from up to four optional sides, leaving any side passed as null unset.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public class _MarginUtility
	{
		public static _MarginOption _buildMargin(double? left = default(double?), double? top = default(double?), double? right = default(double?), double? bottom = default(double?))
		{
			var ret = new _MarginOption { };
			// A null side keeps whatever default the new _MarginOption has.
			if (left != null)
			{
				ret.left = left.Value;
			}
			if (right != null)
			{
				ret.right = right.Value;
			}
			if (top != null)
			{
				ret.top = top.Value;
			}
			if (bottom != null)
			{
				ret.bottom = bottom.Value;
			}
			return ret;
		}
	}
}
