/*
 * Presents several fonts as one font so that a multi-selection can be edited. Each font property
 * returns the shared value when every wrapped font agrees, and null when they differ. Merging with
 * another font wraps both into a new instance, so repeated merges build nested instances whose
 * properties resolve recursively. Equality and hashing compare only the four merged properties, so
 * any IFont with the same values counts as equal.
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
			// ToList copies the sequence into a list, so each property read enumerates the same
			// fonts.
			_fonts = fonts.ToList();
		}

		public ExpressionInfo FontStyle => MergeValues(_fonts, (IFont font) => font.FontStyle);

		public ExpressionInfo FontFamily => MergeValues(_fonts, (IFont font) => font.FontFamily);

		public ExpressionInfo FontSize => MergeValues(_fonts, (IFont font) => font.FontSize);

		public ExpressionInfo FontWeight => MergeValues(_fonts, (IFont font) => font.FontWeight);

		object IMergeable.Merge(object other)
		{
			return new MergedFont(new IFont[2] { this, (IFont)other });
		}

		public override int GetHashCode()
		{
			// A null property hashes as an empty-string expression, so fonts with mixed values
			// still get a stable hash.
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

		private static TValue MergeValues<TItem, TValue>(IEnumerable<TItem> items, Func<TItem, TValue> selector) where TValue : class
		{
			TValue[] array = items.Select(selector).ToArray();
			// Distinct uses the values' Equals. An empty list gives count 0, which returns null,
			// and so do two differing sizes such as 10pt and 12pt.
			if (array.Distinct().Count() != 1)
			{
				return null;
			}
			return array[0];
		}

		private static bool ValuesEquals<TValue>(TValue first, TValue second) where TValue : class
		{
			if (first == null)
			{
				return second == null;
			}
			return first.Equals(second);
		}
	}
}
