/*
 * Keeps a workbook's formatting records in one indexed list, in which each record's Index is its
 * position. Cell records are treated as values. Most setters clone the current record, change one
 * attribute and pass the clone to Replace. Replace looks up an equal record in the uniqueXfs hash
 * table when reserved entries exist, adds a reference to whichever record it gets, and drops one
 * from the old record. Reference counts let RemoveAt drop unused records when RuntimeOptimization
 * is on, after which later records are renumbered. Style records are appended without
 * deduplication, and built-in styles are read from fixed positions.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.SharpCells.Implementation
{
	/// <summary>
	/// Holds a collection of detailed formatting information for cells in 
	/// a spreadsheet.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class XfTable
	{
		#region Internal Types
		/// <summary>
		/// Cell formatting record that serves as a key in uniqueXfs, so its Equals and GetHashCode
		/// decide when two cells can share one table entry.
		/// </summary>
		internal sealed class CellXfData : XfData
		{
			public bool Lotus123;
			/// <summary>
			/// Style this record inherits from. Equals compares it, but the hash leaves it out.
			/// </summary>
			public Style Parent;

			// hash
			private int hashCode;
			/// <summary>
			/// Cached hash, valid only while isHashCodeValid is true. InvalidateHash resets it, and
			/// the XfData flag properties and Clone call that. Assigning the public fields directly
			/// does not reset it.
			/// </summary>
			private bool isHashCodeValid;

			protected override void InvalidateHash()
			{
				isHashCodeValid = false;
			}
			// hash

		    public override bool Equals(Object value)
		    {
		        if (value == null)
		            return false;

		        // 'as' yields null for any other type, including StyleXfData, so those compare
		        // unequal.
		        CellXfData xfData = value as CellXfData;
                if ((object)xfData == null)
                    return false;

		        // Quick reject: when both hashes are cached and differ, the records cannot be
		        // equal, because every field mixed into the hash is also compared below.
		        if (xfData.isHashCodeValid && isHashCodeValid && xfData.hashCode != hashCode)
		            return false;

				// Border arrays are compared element by element, so separate arrays with the same
				// contents count as equal.
				return Font == xfData.Font
					&& HAlign == xfData.HAlign
					&& VAlign == xfData.VAlign
					&& Indent == xfData.Indent
					&& JustLast == xfData.JustLast
					&& MergeCells == xfData.MergeCells
					&& NumberFormat.Equals(xfData.NumberFormat)
					&& Orientation == xfData.Orientation
					&& Parent.Equals(xfData.Parent)
					&& Protection == xfData.Protection
					&& ShrinkToFit == xfData.ShrinkToFit
					&& UsedAttrib == xfData.UsedAttrib
					&& WrapText == xfData.WrapText
					&& Pattern == xfData.Pattern
					&& PatternBgColorIndex == xfData.PatternBgColorIndex
					&& PatternFgColorIndex == xfData.PatternFgColorIndex
					&& Lotus123 == xfData.Lotus123
					&& ReadingOrder == xfData.ReadingOrder
					&& ArraysEqual(BorderColors, xfData.BorderColors)
					&& ArraysEqual(BorderLineStyles, xfData.BorderLineStyles)
					&& ArraysEqual(BorderWeights, xfData.BorderWeights);
			}

			// hash
			private void CalculateHash()
			{
				// XORs the hashes of a subset of the fields that Equals compares, shifting flags
				// and enums to different bit offsets. Example: MergeCells and WrapText both true
				// contribute 1<<1 ^ 1<<3 = 10. Parent and the border arrays are omitted, so equal
				// records still hash equally and only collide more often.
				hashCode = Font.GetHashCode()
					^ NumberFormat.GetHashCode()
					^ JustLast.GetHashCode()
					^ MergeCells.GetHashCode() << 1
					^ ShrinkToFit.GetHashCode() << 2
					^ WrapText.GetHashCode() << 3
					^ Lotus123.GetHashCode() << 4
					^ HAlign.GetHashCode() << 5
					^ VAlign.GetHashCode() << 9
					^ ((byte)Protection).GetHashCode() << 12
					^ ((byte)UsedAttrib).GetHashCode() << 15
					^ Pattern.GetHashCode() << 21
					^ ReadingOrder.GetHashCode() << 26
					^ Indent.GetHashCode()
					^ Orientation.GetHashCode()
					^ PatternBgColorIndex.GetHashCode()
					^ PatternFgColorIndex.GetHashCode();

				isHashCodeValid = true;
			}

			private static int ArrayHashCode(Array a)
			{
				int hashCode = 0;

				long lengthPerDimensionY = a.Length;
				for (long i = 0; i < lengthPerDimensionY; i++)
				{
					int itemHashCode = a.GetValue(i).GetHashCode();
					int shift = (int)(i % 32);
					hashCode ^= (itemHashCode << shift)
						| (itemHashCode >> (32 - shift));
				}

				return hashCode;
			}
			// hash
			public static bool operator ==(CellXfData a, CellXfData b)
			{
				// The same reference, including both being null, is equal; anything else goes to
				// Equals.
				if ((object)a == (object)b)
					return true;
				return a.Equals(b);
			}

			public static bool operator !=(CellXfData a, CellXfData b)
			{
				return !(a == b);
			}

			#region ICloneable Members
			public override Object Clone()
			{
				// MemberwiseClone copies every field. Font, NumberFormat and the border arrays are
				// then replaced with copies, so edits to the clone never reach the original or the
				// shared default arrays.
				CellXfData cloned = (CellXfData) MemberwiseClone();
				cloned.Font = (FormatFont)Font.Clone();
				cloned.NumberFormat = NumberFormat.Clone();

				cloned.BorderColors = (int[]) BorderColors.Clone();
				cloned.BorderLineStyles = (BorderLineStyle[]) BorderLineStyles.Clone();
				cloned.BorderWeights = (BorderWeight[]) BorderWeights.Clone();

				// Count is the number of cells that refer to the record. A clone starts
				// unreferenced, and Replace gives it its first reference.
				cloned.Count = 0;
				// The clone starts with no cached hash, so fields assigned directly on the
				// clone afterwards are included when its hash is next computed.
				cloned.isHashCodeValid = false;
				// The copied value is stale, and it is ignored until CalculateHash overwrites it.
				cloned.hashCode = hashCode;
				return cloned;
			}
			#endregion
			
			#region Overrided Methods
			public override int GetHashCode()
			{
				// The hash is computed lazily, on first use and again after any invalidation.
				if (!isHashCodeValid)
					CalculateHash();

				return hashCode;
			}
			#endregion
		}

		/// <summary>
		/// Formatting record for a style. The constructor sets the style bit in Protection, which
		/// sends the record through AddNewStyleXf. Style records never enter uniqueXfs, so equal
		/// styles keep separate entries.
		/// </summary>
		internal sealed class StyleXfData : XfData
		{
			private NamedStyle style;
			public StyleXfData()
			{
				IsStyle = true;
			}

			#region ICloneable Members
			public override Object Clone()
			{
				StyleXfData cloned = (StyleXfData) MemberwiseClone();
				// After MemberwiseClone, cloned.Font is still the original's font object, so
				// cloning it produces an independent copy.
				cloned.Font = (FormatFont)cloned.Font.Clone();
				cloned.NumberFormat = NumberFormat.Clone();

				cloned.BorderColors = (int[]) BorderColors.Clone();
				cloned.BorderLineStyles = (BorderLineStyle[]) BorderLineStyles.Clone();
				cloned.BorderWeights = (BorderWeight[]) BorderWeights.Clone();

				cloned.Count = 0;
				return cloned;
			}
			#endregion
			public NamedStyle Style
			{
				get
				{
					return style;
				}

				set
				{
					style = value;
				}
			}
		}

		#endregion

		#region Fields
		/// <summary>
		/// Shared default border arrays with eight slots, indexed by (int)BordersIndex. Every new
		/// XfData starts by referring to them, so they must be replaced and never edited in place.
		/// </summary>
		private static int[] defaultColors = new int[8];
		private static BorderLineStyle[] defaultLineStyles = new BorderLineStyle[8];
		private static BorderWeight[] defaultWeights = new BorderWeight[] {
																			  BorderWeight.Hairline,
																			  BorderWeight.Hairline,
																			  BorderWeight.Hairline,
																			  BorderWeight.Hairline,
																			  BorderWeight.Hairline,
																			  BorderWeight.Hairline,
																			  BorderWeight.Hairline,
																			  BorderWeight.Hairline
																		  };

		/// <summary>
		/// Counts the items added through AddReserveItem, styles included. RemoveAt leaves entries
		/// whose index is below this count alone, Reindex starts from it, and a non-zero value
		/// turns on the duplicate lookup in AddNewCellXf.
		/// </summary>
		private int reserveCount;
		private bool runtimeOptimize;
		/// <summary>
		/// Guards table and uniqueXfs. Monitor locks are reentrant, so Replace can call
		/// AddNewCellXf and RemoveAt while it already holds the lock.
		/// </summary>
		private readonly object _sync = new object();
		/// <summary>
		/// All records in index order. Each record's Index field has to equal its position here.
		/// </summary>
		private ArrayList table = new ArrayList();
		/// <summary>
		/// Maps each distinct cell record to the stored entry that represents it, using CellXfData
		/// value equality as the key.
		/// </summary>
		private Hashtable uniqueXfs = new Hashtable();
		private WorkbookData workbook;

		/// <summary>
		/// Hyperlink styles, created on first request and reused after that.
		/// </summary>
		private Style followedHyperlinkXf;
		private Style hyperlinkXf;

		#endregion

		#region Constructor
		public XfTable(WorkbookData workbook)
		{
			this.workbook = workbook;
		}

		#endregion

		#region Private Methods
		private void AddNew(CellXfData xf)
		{
			lock (_sync)
			{
				// ArrayList.Add returns the position of the new element, and that position becomes
				// its Index. Hashtable.Add throws ArgumentException if an equal key is already
				// present.
				xf.Index = table.Add(xf);
				uniqueXfs.Add(xf, xf);
			}
		}

		private void AddNew(StyleXfData xf)
		{
			lock (_sync)
			{
				xf.Index = table.Add(xf);
			}
		}

		internal XfData AddNewItem(XfData xf)
		{
			if (xf.IsStyle)
				return AddNewStyleXf(xf);
			else
				return AddNewCellXf(xf);
		}

		internal XfData AddReserveItem(XfData xf)
		{
			// The count goes up before routing, for style and cell items alike.
			reserveCount++;
			if (xf.IsStyle)
				return AddNewStyleXf(xf);
			else
				return AddReserveCellXf(xf);
		}

		private CellXfData AddNewCellXf(XfData xfd)
		{
			lock (_sync)
			{
				CellXfData newCellXfData = (CellXfData)xfd;
				// When a stored record equal to the argument is found, that record is returned and
				// the argument is never added to the table.
				if (reserveCount > 0)
				{
					CellXfData found = (CellXfData)uniqueXfs[newCellXfData];
					if (found != null)
						return found;
				}
				AddNew(newCellXfData);
				return newCellXfData;
			}

			// find or create a unique XF
		}

		private CellXfData AddReserveCellXf(XfData xfd)
		{
			lock (_sync)
			{
				CellXfData newCellXfData = (CellXfData)xfd;

				// add regardless
				newCellXfData.Index = table.Add(newCellXfData);
				// The record always gets its own slot, but uniqueXfs keeps only the first of
				// several equal reserved records, so later lookups resolve to that one.
				if (!uniqueXfs.Contains(newCellXfData))
					uniqueXfs.Add(newCellXfData, newCellXfData);

				return newCellXfData;
			}
		}

		private StyleXfData AddNewStyleXf(XfData xfd)
		{
			StyleXfData styleXfData = (StyleXfData)xfd;
			AddNew(styleXfData);
			return styleXfData;
		}

		internal void AddReference(CellXfData xf)
		{
			xf.Count++;
		}

		internal void RemoveReference(CellXfData xf)
		{
			xf.Count--;
			// With RuntimeOptimization off, a record whose count reaches zero stays in the table.
			if (RuntimeOptimization)
			{
				if (xf.Count == 0)
					RemoveAt(xf.Index);
			}
		}

		/// <summary>
		/// When true, the table shrinks as records lose their last reference, and that shrinking
		/// changes the Index of every later record.
		/// </summary>
		public bool RuntimeOptimization
		{
			get
			{
				return runtimeOptimize;
			}
			set
			{
				runtimeOptimize = value;
			}
		}

		private void RemoveAt(int index)
		{
			// Reserved positions are kept even when unreferenced. Example: with reserveCount 21,
			// RemoveAt(20) does nothing, while RemoveAt(25) removes that record and shifts entries
			// 26 and up down by one.
			if (index >= reserveCount)
			{
				lock (_sync)
				{
					object obj = table[index];
					table.RemoveAt(index);
					uniqueXfs.Remove(obj);
					// Rewrites Index from reserveCount upward so that every shifted record matches
					// its new position.
					Reindex();
				}
			}
		}

		private void Reindex()
		{
			for (int i = reserveCount; i < table.Count; i++)
			{
				XfData xfData = (XfData)table[i];
				xfData.Index = i;
			}
		}

		/// <summary>
		/// Removes by position only. The style is not in uniqueXfs, and reserveCount is not
		/// adjusted.
		/// </summary>
		internal void Remove(StyleXfData styleXfData)
		{
			lock (_sync)
			{
				// The entries that follow the removed style are renumbered from its old slot.
				table.RemoveAt(styleXfData.Index);
				for (int i = styleXfData.Index; i < table.Count; i++)
					((XfData)table[i]).Index = i;
			}
		}

		internal CellXfData Replace(CellXfData oldCellXfData, CellXfData newCellXfData)
		{
			lock (_sync)
			{
				// The new record is added and referenced before the old one is released. If the
				// lookup returns the old record itself, its count goes up and back down (for
				// example 1, 2, 1), so it is never seen at zero and removed.
				CellXfData newCell = AddNewCellXf(newCellXfData);
				AddReference(newCell);
				RemoveReference(oldCellXfData);
				return newCell;
			}
		}

		internal XfData GetImpl(int index)
		{
			XfData xf = (XfData)table[index];
			return xf;
		}

		internal StyleXfData GetStyleImpl(StyleRecord style)
		{
			// Built-in styles sit at fixed positions: Normal at 0, Comma to Percent at 16 to 20,
			// and outline levels interleaved from 1. RowLevelN with Level 2 gives 2*2+1 = 5, and
			// ColLevelN with Level 2 gives 6. The cast throws InvalidCastException if a cell
			// record occupies that position.
			switch (style.BuiltInStyle)
			{
				case BuiltInStyle.Normal:
					return (StyleXfData)GetAt(0);

				case BuiltInStyle.Comma:
					return (StyleXfData)GetAt(16);

				case BuiltInStyle.Comma0:
					return (StyleXfData)GetAt(17);

				case BuiltInStyle.Currency:
					return (StyleXfData)GetAt(18);

				case BuiltInStyle.Currency0:
					return (StyleXfData)GetAt(19);

				case BuiltInStyle.Percent:
					return (StyleXfData)GetAt(20);

				case BuiltInStyle.RowLevelN:
					return (StyleXfData)GetAt(style.Level * 2 + 1);

				case BuiltInStyle.ColLevelN:
					return (StyleXfData)GetAt(style.Level * 2 + 2);

				case BuiltInStyle.Hyperlink:
					return (GetHyperlinkStyle().StyleXfData);

				case BuiltInStyle.FollowedHyperlink:
					return (GetFollowedHyperlinkStyle().StyleXfData);

				// Any other built-in style value is reported as an internal error.
				default:
					throw new ApplicationException(String.Format(CultureInfo.InvariantCulture,
						Strings.GetString("InternalError"),
						161, "Unknown Built-in style " + style.BuiltInStyle));
			}
		}
		#endregion

		#region Properties
		internal WorkbookData Workbook
		{
			get
			{
				return workbook;
			}
		}
		#endregion

		#region Public Methods And Properties
		public int Count
		{
			get
			{
				return table.Count;
			}
		}
		private XfData GetAt(int index)
		{
			return (XfData)table[index];
		}

		internal FormatStyle this[int index]
		{
			get
			{
				// A new Style or Xf wrapper is built on every call, and the IsStyle bit chooses
				// which one.
				XfData item = GetAt(index);

				if (item.IsStyle)
					return new Style(this, (StyleXfData)item);

				return new Xf(this, (CellXfData)item);
			}


		}

		internal Style this[StyleRecord style]
		{
			get
			{
				// Uses the same position mapping as GetStyleImpl but returns the Style wrapper, so
				// the two switches have to stay in step.
				switch (style.BuiltInStyle)
				{
					case BuiltInStyle.Normal:
						return (Style)this[0];

					case BuiltInStyle.Comma:
						return (Style)this[16];

					case BuiltInStyle.Comma0:
						return (Style)this[17];

					case BuiltInStyle.Currency:
						return (Style)this[18];

					case BuiltInStyle.Currency0:
						return (Style)this[19];

					case BuiltInStyle.Percent:
						return (Style)this[20];

					case BuiltInStyle.RowLevelN:
						return (Style)this[style.Level * 2 + 1];

					case BuiltInStyle.ColLevelN:
						return (Style)this[style.Level * 2 + 2];

					case BuiltInStyle.Hyperlink:
						return GetHyperlinkStyle();

					case BuiltInStyle.FollowedHyperlink:
						return GetFollowedHyperlinkStyle();

					default:
						throw new ApplicationException(String.Format(CultureInfo.InvariantCulture,
							Strings.GetString("InternalError"),
							161, "Unknown Built-in style " + style.BuiltInStyle));
				}
			}
		}

		internal Style GetFollowedHyperlinkStyle()
		{
			// The style is built once: a new font from the workbook's font table, number format
			// entry 1, single underline, and fixed colour and used-attribute values. It is
			// appended at the end of the table, and later calls return the cached Style.
			if (followedHyperlinkXf == null)
			{
				StyleXfData styleXfData = new StyleXfData();
				styleXfData.Font = Workbook.FontTable.CreateFont();
				styleXfData.NumberFormat = Workbook.NumberFormatTable[1]; // undocumented by microsoft
				styleXfData.Font.Underline = UnderlineStyle.Single;
				styleXfData.Font.ColorIndex = 29;
				styleXfData.UsedAttrib = (XfUsedAttrib)0xfd;

				AddNewItem(styleXfData);

				followedHyperlinkXf = new Style(this, styleXfData);
			}
			return followedHyperlinkXf;
		}

		internal Style GetHyperlinkStyle()
		{
			if (hyperlinkXf == null)
			{
				// Built the same way as the followed-hyperlink style, except that the colour index
				// is converted by ColorTransformHelper.TransformIndexFromBiff.
				StyleXfData styleXfData = new StyleXfData();
				styleXfData.Font = Workbook.FontTable.CreateFont();
				styleXfData.Font.Underline = UnderlineStyle.Single;
				styleXfData.Font.ColorIndex = ColorTransformHelper.TransformIndexFromBiff(12);
				styleXfData.NumberFormat = Workbook.NumberFormatTable[1];  // undocumented by microsoft
				styleXfData.UsedAttrib = (XfUsedAttrib)0xfd;

				AddNewItem(styleXfData);

				hyperlinkXf = new Style(this, styleXfData);
			}
			return hyperlinkXf;
		}

		internal Xf CreateCellXf()
		{
			// New cells start from the record at position 15. The Xf wrapper holds that shared
			// record, not a copy.
			return new Xf(this, (CellXfData)GetAt(15));
		}
		#endregion

		#region |  Xf Setter  |
		internal CellXfData SetFont(CellXfData of, FormatFont value)
		{
			// Unlike most setters below, this one always builds a replacement without comparing
			// first and sets no used-attribute flag.
			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.Font = value;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetNumberFormat(CellXfData of, string format)
		{
			CellXfData newCellXfData = (CellXfData)of.Clone();
			// Changes the clone's own NumberFormat copy, so the original record's format is left
			// as it was.
			newCellXfData.NumberFormat.Format = format;
			newCellXfData.UsedNumberFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetNumberFormat(CellXfData of, NumberFormat value)
		{
			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.NumberFormat = value;
			newCellXfData.UsedNumberFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetProtection(CellXfData of, XfTypeProtection newProtection)
		{
			CellXfData newCellXfData = (CellXfData)of.Clone();
			// Replaces the whole protection value, style bit included.
			newCellXfData.Protection = newProtection;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetUsedAttributes(CellXfData of, XfUsedAttrib newAttr)
		{
			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.UsedAttrib = newAttr;
			return Replace(of, newCellXfData);
		}

		// BORDERS
		internal CellXfData SetBorderColor(CellXfData of, BordersIndex index, System.Drawing.Color color)
		{
			// Converts the colour to a workbook palette index, then delegates.
			int colorIndex = workbook.Colors.GetColorIndex(color);
			return SetBorderColorIndex(of, index, colorIndex);
		}

		internal CellXfData SetBorderColorIndex(CellXfData of, BordersIndex index, int colorIndex)
		{
			// An unchanged value returns the same record and leaves the reference counts alone.
			// Otherwise the array is copied before the slot is changed, because the record may
			// still point at the shared defaults.
			if (of.BorderColors[(int)index] == colorIndex)
				return of;

			int[] newColors = (int[])of.BorderColors.Clone();
			newColors[(int)index] = colorIndex;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.BorderColors = newColors;
			newCellXfData.UsedBorders = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetBorderLineStyle(CellXfData of, BordersIndex index, BorderLineStyle lineStyle)
		{
			if (of.BorderLineStyles[(int)index] == lineStyle)
				return of;

			BorderLineStyle[] newLineStyles = (BorderLineStyle[])of.BorderLineStyles.Clone();
			newLineStyles[(int)index] = lineStyle;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.BorderLineStyles = newLineStyles;
			newCellXfData.UsedBorders = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetBorderWeight(CellXfData of, BordersIndex index, BorderWeight weight)
		{
			if (of.BorderWeights[(int)index] == weight)
				return of;

			BorderWeight[] newWeights = (BorderWeight[])of.BorderWeights.Clone();
			newWeights[(int)index] = weight;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.BorderWeights = newWeights;
			newCellXfData.UsedBorders = true;
			return Replace(of, newCellXfData);
		}
		// END

		internal CellXfData SetLocked(CellXfData of, bool locked)
		{
			// The Locked setter changes only the locked bit of Protection; Hidden and the style
			// bit keep their values.
			if (of.Locked == locked)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.Locked = locked;
			newCellXfData.UsedProtection = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetHidden(CellXfData of, bool hidden)
		{
			if (of.Hidden == hidden)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.Hidden = hidden;
			newCellXfData.UsedProtection = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetHAlign(CellXfData of, HAlign hAlign)
		{
			// Pattern for the setters from here on: if the value already matches, return the
			// record as it is; otherwise clone, set the value, mark the matching used-attribute
			// group and Replace. Callers must store the returned record, because it can be a
			// different, shared one.
			if (of.HAlign == hAlign)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.HAlign = hAlign;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetVAlign(CellXfData of, VAlign vAlign)
		{
			if (of.VAlign == vAlign)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.VAlign = vAlign;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetWrapText(CellXfData of, bool wrapText)
		{
			if (of.WrapText == wrapText)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.WrapText = wrapText;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetOrientation(CellXfData of, int orientation)
		{
			if (of.Orientation == orientation)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.Orientation = orientation;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetJustLast(CellXfData of, bool justLast)
		{
			if (of.JustLast == justLast)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.JustLast = justLast;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetIndent(CellXfData of, int indent)
		{
			if (of.Indent == indent)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.Indent = indent;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetShrinkToFit(CellXfData of, bool shrinkToFit)
		{
			if (of.ShrinkToFit == shrinkToFit)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.ShrinkToFit = shrinkToFit;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetMergeCells(CellXfData of, bool mergeCells)
		{
			if (of.MergeCells == mergeCells)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.MergeCells = mergeCells;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetLotus123(CellXfData of, bool lotus123)
		{
			if (of.Lotus123 == lotus123)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.Lotus123 = lotus123;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetParent(CellXfData of, Style parent)
		{
			// Builds the record from scratch instead of cloning. Any group the parent does not
			// include falls back to XfData defaults (VAlign Bottom, default borders, a fresh font)
			// rather than keeping the cell's current value. Only the number format starts from the
			// old record.
			CellXfData newCellXfData = new CellXfData();

			newCellXfData.Parent = parent;
			newCellXfData.Font = workbook.FontTable.CreateFont();
			newCellXfData.NumberFormat = of.NumberFormat.Clone();
			if (parent.IncludeAlignment)
			{
				// Only the two alignments are copied here; indent, wrapping and the other text
				// settings come with IncludeTextFormat.
				newCellXfData.HAlign = parent.HAlign;
				newCellXfData.VAlign = parent.VAlign;
				//Microsoft Excel when choosen Format->Style->OK , text didn't align exactly as a parent style.				
			}
			if (parent.IncludeBorders)
			{
				// The parent's arrays are copied, so later changes to the style's borders do not
				// reach this record.
				newCellXfData.BorderColors = (int[])parent.StyleXfData.BorderColors.Clone();
				newCellXfData.BorderLineStyles = (BorderLineStyle[])parent.StyleXfData.BorderLineStyles.Clone();
				newCellXfData.BorderWeights = (BorderWeight[])parent.StyleXfData.BorderWeights.Clone();
			}
			if (parent.IncludeFont)
			{
				// Attributes are copied one by one onto the new font object instead of sharing the
				// parent's font.
				newCellXfData.Font.Background = parent.Font.Background;
				newCellXfData.Font.Bold = parent.Font.Bold;
				newCellXfData.Font.ColorIndex = parent.Font.ColorIndex;
				newCellXfData.Font.FontStyle = parent.Font.FontStyle;
				newCellXfData.Font.Italic = parent.Font.Italic;
				newCellXfData.Font.OutlineFont = parent.Font.OutlineFont;
				newCellXfData.Font.Shadow = parent.Font.Shadow;
				newCellXfData.Font.Size = parent.Font.Size;
				newCellXfData.Font.Strikethrough = parent.Font.Strikethrough;
				newCellXfData.Font.Subscript = parent.Font.Subscript;
				newCellXfData.Font.Superscript = parent.Font.Superscript;
				newCellXfData.Font.Underline = parent.Font.Underline;
			}
			if (parent.IncludeNumberFormat)
			{
				newCellXfData.NumberFormat = parent.NumberFormat.Clone();
			}
			if (parent.IncludePatterns)
			{
				newCellXfData.Pattern = parent.Interior.Pattern;
				newCellXfData.PatternBgColorIndex = parent.StyleXfData.PatternBgColorIndex;
				newCellXfData.PatternFgColorIndex = parent.StyleXfData.PatternFgColorIndex;
			}
			if (parent.IncludeProtection)
			{
				// reset IsStyle.
				newCellXfData.Protection = parent.Protection & (XfTypeProtection)0xFB;
				newCellXfData.Locked = parent.Locked;
			}
			if (parent.IncludeTextFormat)
			{
				newCellXfData.MergeCells = parent.MergeCells;
				newCellXfData.WrapText = parent.WrapText;
				newCellXfData.Indent = parent.Indent;
				newCellXfData.JustLast = parent.JustLast;
				newCellXfData.Orientation = parent.Orientation;
				newCellXfData.ReadingOrder = parent.ReadingOrder;
				newCellXfData.ShrinkToFit = parent.ShrinkToFit;
				// UsedAttrib is taken from the parent only together with text formatting;
				// otherwise it stays 0.
				newCellXfData.UsedAttrib = parent.StyleXfData.UsedAttrib;
			}
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetPattern(CellXfData of, Pattern value)
		{
			if (of.Pattern == value)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.Pattern = value;
			newCellXfData.UsedBackground = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetPatternFgColorIndex(CellXfData of, int value)
		{
			if (of.PatternFgColorIndex == value)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.PatternFgColorIndex = value;
			newCellXfData.UsedBackground = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetPatternBgColorIndex(CellXfData of, int value)
		{
			// A value of 0 is always written, even when unchanged, so the pattern check below
			// still runs. Example: background 0 on a record whose Pattern is 0 produces a new
			// record whose Pattern is Automatic.
			if (of.PatternBgColorIndex == value && value != 0)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.PatternBgColorIndex = value;
			newCellXfData.UsedBackground = true;

			if (value == 0 && newCellXfData.Pattern == 0)
			{
				newCellXfData.Pattern = Pattern.Automatic;
			}

			return Replace(of, newCellXfData);
		}

		internal CellXfData SetBorderLineStyles(CellXfData of, BorderLineStyle value)
		{
			// Of the eight slots, the first four get the value and the last four are set to None,
			// which clears any line style those later slots held.
			BorderLineStyle[] array = new BorderLineStyle[] {value, value, value, value,
																BorderLineStyle.None, BorderLineStyle.None,
																BorderLineStyle.None, BorderLineStyle.None};

			if (of.BorderLineStyles == array)
				return of;


			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.BorderLineStyles = array;
			newCellXfData.UsedBorders = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetBorderColorIndexs(CellXfData of, int colorIndex)
		{
			// The first four slots get the colour index and the last four are set to 0.
			int[] array = new int[] {colorIndex, colorIndex, colorIndex, colorIndex,
								 0, 0, 0, 0};

			if (of.BorderColors == array)
				return of;


			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.BorderColors = array;
			newCellXfData.UsedBorders = true;
			return Replace(of, newCellXfData);
		}

		internal CellXfData SetReadingOrder(CellXfData of, ReadingOrder readingOrder)
		{
			if (of.ReadingOrder == readingOrder)
				return of;

			CellXfData newCellXfData = (CellXfData)of.Clone();
			newCellXfData.ReadingOrder = readingOrder;
			newCellXfData.UsedTextFormat = true;
			return Replace(of, newCellXfData);
		}

		#endregion

		#region |  misc  |
		/// <summary>
		/// Fields shared by cell and style records. They are public and mutable; the setters change
		/// clones, not the record stored in the table.
		/// </summary>
		internal abstract class XfData : ICloneable
		{
			/// <summary>
			/// Position in the table, and -1 until AddNew or AddReserveCellXf assigns it.
			/// </summary>
			public Int32          Index = -1;

			public HAlign         HAlign;
			public VAlign         VAlign = VAlign.Bottom;

			public int[]          BorderColors = defaultColors;
			public BorderWeight[]    BorderWeights = defaultWeights;
			public BorderLineStyle[] BorderLineStyles = defaultLineStyles;

			public XfUsedAttrib   UsedAttrib = 0;
			public XfTypeProtection Protection = XfTypeProtection.Locked;
			public FormatFont         Font;
			public NumberFormat   NumberFormat;

			/// <summary>
			/// Number of cells that refer to this record, kept by AddReference and RemoveReference.
			/// Clones start at 0.
			/// </summary>
			public Int32          Count = 0;
			public Boolean        WrapText = false;
			public Int32          Orientation = 0;
			public Boolean        JustLast = false;
			public Int32          Indent = 0;
			public ReadingOrder   ReadingOrder;
			public Boolean        ShrinkToFit = false;
			public Boolean        MergeCells = false;
			public Boolean        AddIndent = false;
			// The Pattern related stuff
			public Pattern        Pattern;
			public int            PatternBgColorIndex = 0;
			public int            PatternFgColorIndex = 0;
			// The InvertIfNegative
			public Boolean        InvertIfNegative = false;

            internal static bool ArraysEqual(int[] a, int[] b)
            {
                // Arrays of different lengths are unequal; otherwise every slot is compared in
                // order.
                if (a.Length != b.Length)
                    return false;

                for (int i = 0; i < a.Length; i++)
                {
                    if (a[i] != b[i])
                        return false;
                }

                return true;
            }

			internal static bool ArraysEqual(BorderWeight[] a, BorderWeight[] b)
			{
				if (a.Length != b.Length)
					return false;

				for (int i = 0; i < a.Length; i++)
				{
					if (a[i] != b[i])
						return false;
				}

				return true;
			}

            internal static bool ArraysEqual(BorderLineStyle[] a, BorderLineStyle[] b)
            {
                if (a.Length != b.Length)
                    return false;

                for (int i = 0; i < a.Length; i++)
                {
                    if (a[i] != b[i])
                        return false;
                }

                return true;
            }

			#region ICloneable Members
			public virtual Object Clone()
			{
				// Base copy with the same steps as the overrides: nested objects and border arrays
				// are copied, and the reference count is cleared.
				XfData cloned = (XfData) MemberwiseClone();
				cloned.Font = (FormatFont)Font.Clone();
				cloned.NumberFormat = NumberFormat.Clone();

				cloned.BorderColors = (int[]) BorderColors.Clone();
				cloned.BorderLineStyles = (BorderLineStyle[]) BorderLineStyles.Clone();
				cloned.BorderWeights = (BorderWeight[]) BorderWeights.Clone();

				cloned.Count = 0;
				return cloned;
			}
			#endregion

			// Overloaded Methods
			public Boolean Locked
			{
				// Locked, Hidden and IsStyle are bits of the single Protection value. Each setter
				// ORs its flag in or masks it out, then invalidates the cached hash, because
				// Protection is part of the hash.
				get
				{
					return ((Protection & XfTypeProtection.Locked) != 0);
				}
				set
				{
					if (value)
						Protection |= XfTypeProtection.Locked;
					else
						Protection &= (XfTypeProtection)0xFE;

					InvalidateHash();
				}
			}

			public Boolean Hidden
			{
				get
				{
					return ((Protection & XfTypeProtection.Hidden) != 0);
				}
				set
				{
					if (value)
						Protection |= XfTypeProtection.Hidden;
					else
						Protection &= (XfTypeProtection)0xFD;

					InvalidateHash();
				}
			}

			public Boolean IsStyle
			{
				get
				{
					return ((Protection & XfTypeProtection.Style) != 0);
				}
				set
				{
					if (value)
						Protection |= XfTypeProtection.Style;
					else
						Protection &= (XfTypeProtection) 0xFB;

					InvalidateHash();
				}
			}

			public Boolean UsedBackground
			{
				// The Used* properties are bits of UsedAttrib, handled in the same way.
				// UsedBackground and UsedPatterns read and write the same Background bit.
				get
				{
					return ((UsedAttrib & XfUsedAttrib.Background) != 0);
				}
				set
				{
					if (value)
						UsedAttrib |= XfUsedAttrib.Background;
					else
						UsedAttrib &= (XfUsedAttrib)0xEF;

					InvalidateHash();
				}
			}

			public Boolean UsedBorders
			{
				get
				{
					return ((UsedAttrib & XfUsedAttrib.Borders) != 0);
				}
				set
				{
					if (value)
						UsedAttrib |= XfUsedAttrib.Borders;
					else
						UsedAttrib &= (XfUsedAttrib)0xF7;

					InvalidateHash();
				}
			}

			public Boolean UsedFont
			{
				get
				{
					return ((UsedAttrib & XfUsedAttrib.Font) != 0);
				}
				set
				{
					if (value)
						UsedAttrib |= XfUsedAttrib.Font;
					else
						UsedAttrib &= (XfUsedAttrib)0xFD;

					InvalidateHash();
				}
			}

			public Boolean UsedNumberFormat
			{
				get
				{
					return ((UsedAttrib & XfUsedAttrib.NumberFormat) != 0);
				}
				set
				{
					if (value)
						UsedAttrib |= XfUsedAttrib.NumberFormat;
					else
						UsedAttrib &= (XfUsedAttrib)0xFE;

					InvalidateHash();
				}
			}

			public Boolean UsedProtection
			{
				get
				{
					return ((UsedAttrib & XfUsedAttrib.Protection) != 0);
				}
				set
				{
					if (value)
						UsedAttrib |= XfUsedAttrib.Protection;
					else
						UsedAttrib &= (XfUsedAttrib)0xDF;

					InvalidateHash();
				}
			}

			public Boolean UsedPatterns
			{
				get
				{
					return ((UsedAttrib & XfUsedAttrib.Background) != 0);
				}
				set
				{
					if (value)
						UsedAttrib |= XfUsedAttrib.Background;
					else
						UsedAttrib &= (XfUsedAttrib)0xEF;

					InvalidateHash();
				}
			}

			public Boolean UsedTextFormat
			{
				get
				{
					return ((UsedAttrib & XfUsedAttrib.TextFormat) != 0);
				}
				set
				{
					if (value)
						UsedAttrib |= XfUsedAttrib.TextFormat;
					else
						UsedAttrib &= (XfUsedAttrib)0xFB;

					InvalidateHash();
				}
			}

			/// <summary>
			/// Does nothing in the base; only CellXfData caches a hash.
			/// </summary>
			protected virtual void InvalidateHash()
			{
			}
		}
		#endregion
	}
}
