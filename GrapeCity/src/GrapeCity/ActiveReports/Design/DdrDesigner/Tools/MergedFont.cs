/*
 * Presents several IFont sources as one font for multi-selection editing. Each font property
 * reports the value shared by every source, or null when the sources differ or there are none.
 * Merging another font wraps this instance and the other font in a new two-element MergedFont, so
 * repeated merges build a tree that is read through the same agreement rule.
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
			// The sequence is copied into a list once, so later changes to the caller's sequence
			// are not seen.
			_fonts = fonts.ToList();
		}

		public ExpressionInfo FontStyle => MergeValues(_fonts, (IFont a) => a.FontStyle);

		public ExpressionInfo FontFamily => MergeValues(_fonts, (IFont a) => a.FontFamily);

		public ExpressionInfo FontSize => MergeValues(_fonts, (IFont a) => a.FontSize);

		public ExpressionInfo FontWeight => MergeValues(_fonts, (IFont a) => a.FontWeight);

		object IMergeable.Merge(object value)
		{
			return new MergedFont(new IFont[2] { this, (IFont)value });
		}

		public override int GetHashCode()
		{
			return (FontStyle ?? (ExpressionInfo)"\"\"").GetHashCode() ^ (FontFamily ?? (ExpressionInfo)"\"\"").GetHashCode() ^ (FontSize ?? (ExpressionInfo)"\"\"").GetHashCode() ^ (FontWeight ?? (ExpressionInfo)"\"\"").GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is IFont font))
			{
				return false;
			}
			if (ValuesEquals(FontStyle, font.FontStyle) && ValuesEquals(FontFamily, font.FontFamily) && ValuesEquals(FontSize, font.FontSize))
			{
				return ValuesEquals(FontWeight, font.FontWeight);
			}
			return false;
		}

		private static TValue MergeValues<TItem, TValue>(IEnumerable<TItem> items, Func<TItem, TValue> getValue) where TValue : class
		{
			TValue[] array = items.Select(getValue).ToArray();
			// Distinct compares with the values' Equals; for example sizes 10pt and 10pt give
			// 10pt, 10pt and 12pt give null, and an empty source also gives null because the count
			// is zero.
			if (array.Distinct().Count() != 1)
			{
				return null;
			}
			return array[0];
		}

		private static bool ValuesEquals<TValue>(TValue value1, TValue value2) where TValue : class
		{
			if (value1 != null)
			{
				return value1.Equals(value2);
			}
			return value2 == null;
		}
	}
}
