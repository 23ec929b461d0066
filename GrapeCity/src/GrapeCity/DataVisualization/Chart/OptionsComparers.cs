/*
 * Provides a query-builder plugin and equality comparers for chart option objects. The plugin is
 * one shared instance built by its private constructor, which fixes its name, type and priority.
 * It hands out itself as its query interface and turns data slices into item queries. Each
 * comparer checks reference identity, then nulls, then compares fields, passing nested options to
 * other comparers through their static instances.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Query builder plugin of Items
	/// </summary>
	public class _ItemsQueryPlugin : IQueryBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// Private, so _defaultPlugin is the only instance; the private setters mean these three
		/// values stay as set here.
		/// </summary>
		private _ItemsQueryPlugin()
		{
			this.PluginName = "ItemsQuery";
			this.PluginType = "Query";
			this.priority = 0;
		}

		public static readonly _ItemsQueryPlugin _defaultPlugin = new _ItemsQueryPlugin();

		/// <summary>
		/// Only the concrete _DataSlices type is accepted; any other IDataSlices implementation
		/// yields null rather than an exception.
		/// </summary>
		public IQuery _buildQuery(IDataSlices dataSlices)
		{
			if (dataSlices is _DataSlices)
			{
				return new _ItemsQuery(dataSlices as _DataSlices);
			}
			return null;
		}

		string pluginName;
		public string PluginName {
			get 
			{ 
				return pluginName;
			}
			private set 
			{
				pluginName = value; 
			} 
		}

		string pluginType;
		public string PluginType {
			get 
			{
				return pluginType;
			}
			private set { pluginType = value; } 
		}

		double priorityValue;
		public double priority {
			get 
			{
				return priorityValue;
			}
			private set { priorityValue = value; } 
		}
		/// <summary>
		/// The match is an exact, case-sensitive string switch; any other name, including
		/// "IQueryInterface", returns null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IPlugin":
					return this;
				case "IQueryBuilder":
					return this;
			}
			return null;
		}
	}


	public class _ColorOptionEqualityComparer : IEqualityComparer<GrapeCity.DataVisualization.Options.IColorOption>
	{
		public static readonly _ColorOptionEqualityComparer _colorOptionEqualityComparer = new _ColorOptionEqualityComparer();
		public static readonly _ArrayEqualityComparer<GrapeCity.DataVisualization.Options.IColorOption> _colorOptionArrayEqualityComparer = new _ArrayEqualityComparer<GrapeCity.DataVisualization.Options.IColorOption>(_colorOptionEqualityComparer);

		/// <summary>
		/// Both arguments must be the same color kind, tried in this order: pattern, CSS color,
		/// linear gradient, radial gradient. An object implementing several of these interfaces is
		/// compared by the first branch that matches both. A pattern compared with a CSS color
		/// falls through to false.
		/// </summary>
		public bool _equalsWith(GrapeCity.DataVisualization.Options.IColorOption a, GrapeCity.DataVisualization.Options.IColorOption b)
		{
			if (a == b)
			{
				return true;
			}
			if (a == null || b == null)
			{
				return false;
			}
			if (a is GrapeCity.DataVisualization.Options.IPatternOption && b is GrapeCity.DataVisualization.Options.IPatternOption)
			{
				return PatternOptionComparer.Instance._equalsWith(a as GrapeCity.DataVisualization.Options.IPatternOption, b as GrapeCity.DataVisualization.Options.IPatternOption);
			}
			if (a is GrapeCity.DataVisualization.Options.ICssColorOption && b is GrapeCity.DataVisualization.Options.ICssColorOption)
			{
				return CssColorOptionComparer.Instance._equalsWith(a as GrapeCity.DataVisualization.Options.ICssColorOption, b as GrapeCity.DataVisualization.Options.ICssColorOption);
			}
			if (a is GrapeCity.DataVisualization.Options.ILinearGradientOption && b is GrapeCity.DataVisualization.Options.ILinearGradientOption)
			{
				return LinearGradientOptionComparer.Instance._equalsWith(a as GrapeCity.DataVisualization.Options.ILinearGradientOption, b as GrapeCity.DataVisualization.Options.ILinearGradientOption);
			}
			if (a is GrapeCity.DataVisualization.Options.IRadialGradientOption && b is GrapeCity.DataVisualization.Options.IRadialGradientOption)
			{
				return RadialGradientOptionComparer.Instance._equalsWith(a as GrapeCity.DataVisualization.Options.IRadialGradientOption, b as GrapeCity.DataVisualization.Options.IRadialGradientOption);
			}
			return false;
		}
	}

	public class _LegendsOptionEqualityComparer : IEqualityComparer<GrapeCity.DataVisualization.Options.ILegendsOption>
	{
		public static readonly _LegendsOptionEqualityComparer _legendsOptionEqualityComparer = new _LegendsOptionEqualityComparer();
		public bool _equalsWith(GrapeCity.DataVisualization.Options.ILegendsOption a, GrapeCity.DataVisualization.Options.ILegendsOption b)
		{
			if (a == b)
			{
				return true;
			}
			else if (a == null || b == null)
			{
				return false;
			}
			else
			{
				// Alignment only counts when the offset on a is absent. For example, if both left
				// values are 10, differing groupHAlign values still compare equal; if a.left has
				// no value, groupHAlign must match.
				return _NumberEqualityComparer._numberEqualityComparer._equalsWith(a.left, b.left)
					&& (a.left.HasValue || a.groupHAlign == b.groupHAlign)
					&& _NumberEqualityComparer._numberEqualityComparer._equalsWith(a.top, b.top)
					&& (a.top.HasValue || a.groupVAlign == b.groupVAlign)
					&& a.groupOrientation == b.groupOrientation
					&& _PaddingOptionEqualityComparer._paddingOptionEqualityComparer._equalsWith(a.groupPadding, b.groupPadding);
			}
		}
	}

	public class _PaddingOptionEqualityComparer : IEqualityComparer<GrapeCity.DataVisualization.Options.IPaddingOption>
	{
		public static readonly _PaddingOptionEqualityComparer _paddingOptionEqualityComparer = new _PaddingOptionEqualityComparer();
		public bool _equalsWith(GrapeCity.DataVisualization.Options.IPaddingOption a, GrapeCity.DataVisualization.Options.IPaddingOption b)
		{
			if (a == b)
			{
				return true;
			}
			else if (a == null || b == null)
			{
				return false;
			}
			// Because && binds tighter than ||, this reads as identity or all four sides equal,
			// each side compared by the shared value-option comparer.
			return a == b
				|| _ValueOptionEqualityComparer._defaultEqualityComparer._equalsWith(a.left, b.left)
				&& _ValueOptionEqualityComparer._defaultEqualityComparer._equalsWith(a.top, b.top)
				&& _ValueOptionEqualityComparer._defaultEqualityComparer._equalsWith(a.right, b.right)
				&& _ValueOptionEqualityComparer._defaultEqualityComparer._equalsWith(a.bottom, b.bottom)
				;
		}
	}

	public class _PaletteItemOptionEqualityComparer : IEqualityComparer<GrapeCity.DataVisualization.Options.IPaletteItemOption>
	{
		public static readonly _PaletteItemOptionEqualityComparer _paletteItemOptionEqualityComparer = new _PaletteItemOptionEqualityComparer();
		public static readonly _ArrayEqualityComparer<GrapeCity.DataVisualization.Options.IPaletteItemOption> _paletteItemOptionArrayEqualityComparer = new _ArrayEqualityComparer<GrapeCity.DataVisualization.Options.IPaletteItemOption>(_paletteItemOptionEqualityComparer);
		public bool _equalsWith(GrapeCity.DataVisualization.Options.IPaletteItemOption a, GrapeCity.DataVisualization.Options.IPaletteItemOption b)
		{
			if (a == b)
			{
				return true;
			}
			else if (a == null || b == null)
			{
				return false;
			}
			// Entries must agree on type, data and color; color goes through the color comparer,
			// so two gradients of different kinds are unequal.
			return a == b
				|| a.type == b.type
					&& _DataValueTypeEqualityComparer._dataValueTypeEqualityComparer._equalsWith(a.data, b.data)
					&& _ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.color, b.color)
				;
		}
	}
}
