/*
 * A stateless policy that is also its own builder: _buildAxisLabelLayoutPolicy returns the same
 * shared instance for any axis and options. Its answers are fixed. Word wrap is always allowed,
 * the auto angle is -45 and the layout count is 2 whatever is passed, and no overflow mode or
 * separators are supplied.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultAxisLabelLayoutPolicy : IAxisLabelLayoutPolicy, IQueryInterface, IAxisLabelLayoutPolicyBuilder
	{
		public static readonly _DefaultAxisLabelLayoutPolicy defaultAxisLabelLayoutPolicy;

		static _DefaultAxisLabelLayoutPolicy()
		{
			defaultAxisLabelLayoutPolicy = new _DefaultAxisLabelLayoutPolicy();
		}

		public bool _canWordWrap(string word, double size, IRender render)
		{
			return true;
		}

		public double _autoChangeAngle(double? angle)
		{
			return -45;
		}

		public double _layoutCount()
		{
			return 2;
		}

		public TextOverflow? _autoOverflow(double? angle)
		{
			return null;
		}

		public List<string> _wordWrapSeparators()
		{
			return null;
		}

		public IAxisLabelLayoutPolicy _buildAxisLabelLayoutPolicy(IAxisView axisView, List<IConfigPluginOption> pluginOptions)
		{
			return this;
		}

		public IQueryInterface queryInterface(string name)
		{
			// Only these two interface names match, so any other name, including
			// "IQueryInterface", gives null.
			if (name == "IAxisLabelLayoutPolicy"
				|| name == "IAxisLabelLayoutPolicyBuilder")
			{
				return this;
			}

			return null;
		}
	}
}
