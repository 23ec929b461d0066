/*
 * Turns an optional minimum size option into an absolute size measured against an inner rectangle,
 * for layout policies of xy parallel coordinate system views.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.TypeScript;

	public abstract class _BaseXyParallelCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyParallelCoordinateSystemView>
	{
		protected ISize _calculateMinSizeValue(IRectangle innerRectangle, ISizeOption minSizeOption)
		{
			ISize size = null;
			// A null option gives null instead of a zero size, so callers can tell "no minimum"
			// apart from an empty one.
			if (minSizeOption == null)
			{
				return null;
			}

			size = new Size(0, 0);

			var height = minSizeOption.height;
			if (height != null)
			{
				if (height.type == ValueOptionType.Percentage && height.value > 0)
				{
					// Percentages are fractions capped at 1: with an inner height of 200, a value
					// of 0.25 gives 50 and a value of 1.5 gives 200.
					size.height = (height.value > 1 ? 1 : height.value) * innerRectangle.height;
				}
				else if (height.type == ValueOptionType.Pixel && height.value > 0)
				{
					// Pixel values go through Math.a together with the inner height; a zero,
					// negative or other-type value leaves this dimension at 0.
					size.height = Math.a(innerRectangle.height, height.value);
				}
			}

			var width = minSizeOption.width;
			if (width != null)
			{
				if (width.type == ValueOptionType.Percentage && width.value > 0)
				{
					size.width = (width.value > 1 ? 1 : width.value) * innerRectangle.width;
				}
				else if (width.type == ValueOptionType.Pixel && width.value > 0)
				{
					size.width = Math.a(innerRectangle.width, width.value);
				}
			}

			return size;
		}
	}
}
