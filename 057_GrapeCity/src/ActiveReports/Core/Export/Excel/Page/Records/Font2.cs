/*
 * Wraps one entry of a FormatCache as a SharpCells font format. Its state is the cache plus the
 * current CachedFormat in impl. Each setter passes impl to a cache Change... method and keeps the
 * entry returned, and Color converts through the workbook palette. Construction interns the given
 * entry, and equality and hashing defer to impl, so two wrappers compare equal when their entries
 * do.
 */
using System;
using System.Drawing;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal sealed class Font2 : IFontFormat, System.ICloneable
	{
		private FormatCache cache;

		internal FormatCache.CachedFormat impl;

		public GrapeCity.SharpCells.Background Background
		{
			get
			{
				return impl.Background;
			}
			set
			{
				impl = cache.ChangeBackground(impl, value);
			}
		}

		public NullableBool Bold
		{
			get
			{
				return (NullableBool)impl.Bold;
			}
			// The NullableBool value is cast to bool for the cache call; the same conversion is
			// used by every NullableBool setter here.
			set
			{
				impl = cache.ChangeBold(impl, (bool)value);
			}
		}

		public Color Color
		{
			get
			{
				return cache.Workbook.Pictures[impl.ColorIndex];
			}
			set
			{
				ColorIndex = cache.Workbook.Pictures.GetColorIndex(value);
			}
		}

		public int ColorIndex
		{
			get
			{
				return impl.ColorIndex;
			}
			set
			{
				impl = cache.ChangeColorIndex(impl, value);
			}
		}

		public string FontStyle
		{
			get
			{
				return impl.FontStyle;
			}
			set
			{
				impl = cache.ChangeFontStyle(impl, value);
			}
		}

		public NullableBool Italic
		{
			get
			{
				return (NullableBool)impl.Italic;
			}
			set
			{
				impl = cache.ChangeItalic(impl, (bool)value);
			}
		}

		public NullableBool OutlineFont
		{
			get
			{
				return (NullableBool)impl.OutlineFont;
			}
			set
			{
				impl = cache.ChangeOutlineFont(impl, (bool)value);
			}
		}

		public NullableBool Shadow
		{
			get
			{
				return (NullableBool)impl.Shadow;
			}
			set
			{
				impl = cache.ChangeShadow(impl, (bool)value);
			}
		}

		public double Size
		{
			get
			{
				return impl.Size;
			}
			set
			{
				impl = cache.ChangeSize(impl, value);
			}
		}

		public NullableBool Strikethrough
		{
			get
			{
				return (NullableBool)impl.Strikethrough;
			}
			set
			{
				impl = cache.ChangeStrikethrough(impl, (bool)value);
			}
		}

		public NullableBool Subscript
		{
			get
			{
				return (NullableBool)impl.Subscript;
			}
			set
			{
				impl = cache.ChangeSubscript(impl, (bool)value);
			}
		}

		public NullableBool Superscript
		{
			get
			{
				return (NullableBool)impl.Superscript;
			}
			set
			{
				impl = cache.ChangeSuperscript(impl, (bool)value);
			}
		}

		public UnderlineStyle Underline
		{
			get
			{
				return impl.Underline;
			}
			set
			{
				impl = cache.ChangeUnderline(impl, value);
			}
		}

		public int Index
		{
			get
			{
				return impl.Index;
			}
		}

		public Font2(FormatCache fontTable, FormatCache.CachedFormat impl)
			: this(fontTable, impl, false)
		{
		}

		/// <summary>
		/// isReserve chooses InternPermanent over Intern. Either way the interned result replaces
		/// the entry passed in, so impl may not be the argument object.
		/// </summary>
		public Font2(FormatCache fontTable, FormatCache.CachedFormat impl, bool isReserve)
		{
			cache = fontTable;
			this.impl = impl;
			if (isReserve)
			{
				this.impl = fontTable.InternPermanent(this.impl);
			}
			else
			{
				this.impl = fontTable.Intern(this.impl);
			}
		}

		public object Clone()
		{
			// MemberwiseClone copies the fields shallowly, and then the clone's impl.Count is
			// incremented. Each CellFont setter calls this before changing the clone.
			Font2 clone = (Font2)MemberwiseClone();
			clone.impl.Count++;
			return clone;
		}

		public void Rebind(int index)
		{
			// Shifts the index down by four and clamps at zero before ChangeToFormat. Example:
			// Rebind(6) requests 2, while Rebind(4) and Rebind(1) both request 0.
			index -= 4;
			if (index < 0)
			{
				index = 0;
			}
			impl = cache.ChangeToFormat(impl, index);
		}

		public override bool Equals(object value)
		{
			// A null or non-Font2 argument is unequal. Otherwise equality is impl equality, which
			// keeps it consistent with GetHashCode.
			Font2 other = value as Font2;
			if ((object)other == null)
			{
				return false;
			}
			return impl.Equals(other.impl);
		}

		public override int GetHashCode()
		{
			return impl.GetHashCode();
		}

		public static bool operator ==(Font2 a, Font2 b)
		{
			// The object casts keep the null checks from recursing into this operator. Two nulls
			// are equal; a null on only one side is not.
			if ((object)a == null)
			{
				return (object)b == null;
			}
			return a.Equals(b);
		}

		public static bool operator !=(Font2 a, Font2 b)
		{
			return !(a == b);
		}
	}
}
