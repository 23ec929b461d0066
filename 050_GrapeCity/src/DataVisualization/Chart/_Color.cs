/*
 * Provides colors held as CSS strings, with lazily created shared instances for a none color and
 * two default colors. Each of these getters is synchronized, so concurrent first calls still
 * create only one instance.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ColorEqualityComparer : _ObjectEqualityComparer<IColor>
	{
		public static readonly _ColorEqualityComparer _colorEqualityComparer = new _ColorEqualityComparer();
	}

	public class _CssColor : ICssColor, IEquatable<IColor>
	{
		private static IColor noneColor = null;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static IColor _none()
		{
			if (noneColor == null)
			{
				noneColor = new _CssColor("none");
			}
			return noneColor;
		}

		private static IColor defaultStyleColor = null;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static IColor _defaultStyleColor()
		{
			if (defaultStyleColor == null)
			{
				defaultStyleColor = new _CssColor("#666666");
			}
			return defaultStyleColor;
		}

		private static IColor defaultBarLineStroke = null;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static IColor _defaultBarLineStroke()
		{
			if (defaultBarLineStroke == null)
			{
				defaultBarLineStroke = new _CssColor("#000000");
			}
			return defaultBarLineStroke;
		}

		public _CssColor(string color)
		{
			type = ColorType.CssColor;

			// A null string is stored as "none", so color is never null after construction.
			this.color = color ?? "none";
		}

		public string color { get; private set; }
		public ColorType type { get; private set; }

		/// <summary>
		/// Only another _CssColor can be equal, and only when its color string matches exactly. Any
		/// other IColor returns false, and so does null. The comparison is case-sensitive, so
		/// "#FFFFFF" and "#ffffff" differ.
		/// </summary>
		public bool equalsWith(IColor other)
		{
			if (!(other is _CssColor))
			{
				return false;
			}

			if (object.ReferenceEquals(this, other))
			{
				return true;
			}

			if (other == null)
			{
				return false;
			}

			return color == (other as _CssColor).color;
		}
	}
}
