/*
 * Builds a stroke-width option for the four sides. Only the sides passed as non-null are assigned,
 * and the rest keep whatever the new option holds. For example, _buildStrokeWidth(top: 2) sets
 * only top.
 */
using System.Text.Json;
using JsonClass = System.Text.Json.JsonElement;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public class _StrokeWidthUtility
	{
		public static _StrokeWidthOption _buildStrokeWidth(double? left = null, double? top = null, double? right = null, double? bottom = null)
		{
			var result = new _StrokeWidthOption(default(JsonClass?), false);
			if (left != null)
			{
				result.left = (double)left;
			}
			if (top != null)
			{
				result.top = (double)top;
			}
			if (right != null)
			{
				result.right = (double)right;
			}
			if (bottom != null)
			{
				result.bottom = (double)bottom;
			}
			return result;
		}
	}
}
