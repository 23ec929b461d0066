/*
 * Label layout rules: whether a word can wrap at a size, automatic angle and overflow from an
 * optional angle, a layout count, and word-wrap separators.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisLabelLayoutPolicy : IQueryInterface
	{
		bool _canWordWrap(string word, double size, IRender render);
		double _autoChangeAngle(double? angle);
		double _layoutCount();
		TextOverflow? _autoOverflow(double? angle);
		List<string> _wordWrapSeparators();
	}
}
