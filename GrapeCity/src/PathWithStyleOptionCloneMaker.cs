/*
 * Copies a path-with-style option into a fresh empty option. The style is cloned through the style
 * clone maker, while the option value and content are carried over as they are.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

internal class PathWithStyleOptionCloneMaker : ICloneMaker<IPathWithStyleOption>
{
	public static readonly PathWithStyleOptionCloneMaker Instance = new PathWithStyleOptionCloneMaker();

	public IPathWithStyleOption _cloneOf(IPathWithStyleOption source)
	{
		_PathWithStyleOption clone = _PathWithStyleOption._buildEmptyPathWithStyleOption();
		clone._setOption(source.option());
		// A null style stays null instead of being passed to the style clone maker.
		clone.style = source.style != null ? _StyleOptionCloneMaker._styleOptionCloneMaker._cloneOf(source.style) : null;
		clone.content = source.content;
		return clone;
	}
}
