/*
 * Presents several fonts as one: each font property gives the shared value when every wrapped font
 * agrees and null when they differ. Merging another font wraps this one and the new font in a
 * fresh MergedFont, so a chain of merges resolves through the inner merged values. Equality and
 * hashing use only the four resolved properties, so a MergedFont can equal any IFont with the same
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class MergedFont : ItemDesignerBase, IFont, IMergeable
	{
		private readonly IEnumerable<IFont> _fonts;

		public MergedFont(IEnumerable<IFont> fonts)
		{
			// The list is a snapshot, so each property getter reads the same fonts even when the
			// caller passed a lazy query.
			_fonts = fonts.ToList();
		}

		public ExpressionInfo FontStyle
		{
			get
			{
				return MergeValues(_fonts, x => x.FontStyle);
			}
		}

		public ExpressionInfo FontFamily
		{
			get
			{
				return MergeValues(_fonts, x => x.FontFamily);
			}
		}

		public ExpressionInfo FontSize
		{
			get
			{
				return MergeValues(_fonts, x => x.FontSize);
			}
		}

		public ExpressionInfo FontWeight
		{
			get
			{
				return MergeValues(_fonts, x => x.FontWeight);
			}
		}

		object IMergeable.Merge(object item)
		{
			return new MergedFont(new[] { this, (IFont)item });
		}

		public override int GetHashCode()
		{
			return
				(FontStyle ?? "\"\"").GetHashCode() ^
				(FontFamily ?? "\"\"").GetHashCode() ^
				(FontSize ?? "\"\"").GetHashCode() ^
				(FontWeight ?? "\"\"").GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var item = obj as IFont;
			if (item == null)
			{
				return false;
			}
			return
				ValuesEquals(FontStyle, item.FontStyle) &&
				ValuesEquals(FontFamily, item.FontFamily) &&
				ValuesEquals(FontSize, item.FontSize) &&
				ValuesEquals(FontWeight, item.FontWeight);
		}

		/// <summary>
		/// Returns a value only when exactly one distinct value exists: "Arial", "Arial" gives
		/// "Arial"; "Arial", "Tahoma" gives null; an empty list has zero distinct values and also
		/// gives null.
		/// </summary>
		private static TValue MergeValues<TItem, TValue>(IEnumerable<TItem> items, Func<TItem, TValue> getter) where TValue : class
		{
			var result = items.Select(getter).ToArray();
			if (result.Distinct().Count() != 1)
			{
				return null;
			}
			return result[0];
		}

		/// <summary>
		/// Null equals only null; otherwise the first value's own Equals decides.
		/// </summary>
		private static bool ValuesEquals<TValue>(TValue value1, TValue value2) where TValue : class
		{
			if (value1 != null)
			{
				return value1.Equals(value2);
			}
			else
			{
				return value2 == null;
			}
		}
	}
}
