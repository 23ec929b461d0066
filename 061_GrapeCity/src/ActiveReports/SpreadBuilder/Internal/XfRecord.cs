/*
 * Models one cell or style format record whose settings are packed into a few integer fields. Each
 * setting has a property that reads or writes its bit range by masking and shifting. Setters clear
 * only their own bits before putting the new value in, so settings that share a field do not
 * disturb one another. Multi-bit setters throw ArgumentOutOfRangeException when the value does not
 * fit their width. Equality and hashing cover the font and format indexes and the seven packed
 * fields, so records can serve as dictionary keys for finding duplicates. MatchesXlsxStyle is a
 * looser comparison that also uses the fill and border indexes.
 */
using System;
using GrapeCity.SpreadBuilder;
using GrapeCity.SpreadBuilder.Style;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	using Resources = GrapeCity.SpreadBuilder.Resources;
	using BorderLineStyle = GrapeCity.SpreadBuilder.Style.BorderLineStyle;
	internal class XfRecord
	{
		internal ushort FontIndex;

		internal ushort FormatIndex;

		/// <summary>
		/// Fill and border indexes sit outside the packed fields and are compared only by
		/// MatchesXlsxStyle. Equals, GetHashCode and Clone all leave them out.
		/// </summary>
		internal ushort FillIndex;

		internal ushort BorderIndex;

		/// <summary>
		/// Bit 0 is locked, bit 1 hidden, bit 2 style and bit 3 prefix; bits 4 to 15 hold the
		/// 12-bit parent index.
		/// </summary>
		internal ushort TypeFlags;

		/// <summary>
		/// Bits 0-2 hold the horizontal alignment, bit 3 wrap, bits 4-6 the vertical alignment, bit
		/// 7 justify last line, and bits 8-15 the rotation.
		/// </summary>
		internal ushort AlignmentFlags;

		/// <summary>
		/// Bits 0-3 hold the indent, bit 4 shrink to fit, bit 5 merge, bits 6-7 reading order and
		/// bits 8-9 reserved bits. Bits 10-15 are the six Uses flags, from format up to protection.
		/// </summary>
		internal ushort AttributeFlags;

		/// <summary>
		/// One 4-bit line style per edge: left in bits 0-3, right in 4-7, top in 8-11 and bottom in
		/// 12-15.
		/// </summary>
		internal ushort BorderStyles;

		/// <summary>
		/// Bits 0-6 hold the left colour, bits 7-13 the right colour, and bits 14-15 the diagonal
		/// flags.
		/// </summary>
		internal ushort LeftRightBorderColors;

		/// <summary>
		/// Besides the top colour (bits 0-6) and bottom colour (7-13), this field holds the
		/// diagonal colour (14-20), diagonal style (21-24), the default-pattern bit (25) and the
		/// fill pattern (26-31).
		/// </summary>
		internal uint TopBottomBorderColors;

		/// <summary>
		/// Bits 0-6 hold the pattern foreground colour, bits 7-13 the background colour, bit 14 the
		/// pivot button and bit 15 the reserved flag.
		/// </summary>
		internal ushort PatternColors;

		/// <summary>
		/// Set when the text takes the automatic colour instead of its font's; the workbook then
		/// reads the text colour as black. Not part of the written record.
		/// </summary>
		internal bool TextColorAuto;

		/// <summary>
		/// Copies the indexes, the packed fields and TextColorAuto. FillIndex and BorderIndex are
		/// not copied, so the copy has zero for both until they are set again.
		/// </summary>
		internal XfRecord Clone()
		{
			return new XfRecord
			{
				FontIndex = FontIndex,
				FormatIndex = FormatIndex,
				TypeFlags = TypeFlags,
				AlignmentFlags = AlignmentFlags,
				AttributeFlags = AttributeFlags,
				BorderStyles = BorderStyles,
				LeftRightBorderColors = LeftRightBorderColors,
				TopBottomBorderColors = TopBottomBorderColors,
				PatternColors = PatternColors,
				TextColorAuto = TextColorAuto
			};
		}

		/// <summary>
		/// Compares only what the xlsx path distinguishes: the fill, border, font and format
		/// indexes plus horizontal and vertical alignment, rotation and wrap. Records that differ
		/// only in locked, indent, the Uses bits or similar flags count as a match.
		/// </summary>
		internal bool MatchesXlsxStyle(XfRecord other)
		{
			if (BorderIndex.Equals(other.BorderIndex))
			{
				if (FillIndex.Equals(other.FillIndex))
				{
					if (FontIndex.Equals(other.FontIndex))
					{
						if (FormatIndex.Equals(other.FormatIndex))
						{
							if (HorizontalAlignment.Equals(other.HorizontalAlignment))
							{
								if (VerticalAlignment.Equals(other.VerticalAlignment))
								{
									if (Rotation.Equals(other.Rotation))
									{
										return WrapText.Equals(other.WrapText);
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		public override bool Equals(object obj)
		{
			// The as cast yields null for anything that is not an XfRecord, and the typed overload
			// turns null into false.
			return Equals(obj as XfRecord);
		}

		/// <summary>
		/// Compares field by field. FillIndex, BorderIndex and TextColorAuto are not compared, so
		/// records differing only there are equal.
		/// </summary>
		public bool Equals(XfRecord other)
		{
			if ((object)other == null)
			{
				return false;
			}
			if ((object)this == (object)other)
			{
				return true;
			}
			if (!other.FontIndex.Equals(FontIndex))
			{
				return false;
			}
			if (!other.FormatIndex.Equals(FormatIndex))
			{
				return false;
			}
			if (!other.TypeFlags.Equals(TypeFlags))
			{
				return false;
			}
			if (!other.AlignmentFlags.Equals(AlignmentFlags))
			{
				return false;
			}
			if (!other.AttributeFlags.Equals(AttributeFlags))
			{
				return false;
			}
			if (!other.BorderStyles.Equals(BorderStyles))
			{
				return false;
			}
			if (!other.LeftRightBorderColors.Equals(LeftRightBorderColors))
			{
				return false;
			}
			if (!other.TopBottomBorderColors.Equals(TopBottomBorderColors))
			{
				return false;
			}
			if (!other.PatternColors.Equals(PatternColors))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Casting to object keeps these null checks from calling the operator recursively. Two
		/// nulls are equal; null and non-null are not.
		/// </summary>
		public static bool operator ==(XfRecord lhs, XfRecord rhs)
		{
			if ((object)lhs == null)
			{
				if ((object)rhs == null)
				{
					return true;
				}
				return false;
			}
			return lhs.Equals(rhs);
		}

		public static bool operator !=(XfRecord lhs, XfRecord rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// XORs exactly the fields Equals checks, so equal records always hash alike. The uint
		/// field is widened to long for the XOR and the result is truncated to int.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)(FontIndex ^ FormatIndex ^ TypeFlags ^ AlignmentFlags ^ AttributeFlags ^ BorderStyles ^ LeftRightBorderColors ^ (long)TopBottomBorderColors ^ (long)PatternColors);
		}

		/// <summary>
		/// Single-bit properties set their bit with OR and clear it with AND against the
		/// complement; here that complement is 65534 (0xFFFE).
		/// </summary>
		internal bool IsLocked
		{
			get
			{
				return (TypeFlags & 1) != 0;
			}
			set
			{
				if (value)
				{
					TypeFlags |= 1;
				}
				else
				{
					TypeFlags &= 65534;
				}
			}
		}

		internal bool IsHidden
		{
			get
			{
				return (TypeFlags & 2) != 0;
			}
			set
			{
				if (value)
				{
					TypeFlags |= 2;
				}
				else
				{
					TypeFlags &= 65533;
				}
			}
		}

		internal bool IsStyle
		{
			get
			{
				return (TypeFlags & 4) != 0;
			}
			set
			{
				if (value)
				{
					TypeFlags |= 4;
				}
				else
				{
					TypeFlags &= 65531;
				}
			}
		}

		internal bool HasPrefix
		{
			get
			{
				return (TypeFlags & 8) != 0;
			}
			set
			{
				if (value)
				{
					TypeFlags |= 8;
				}
				else
				{
					TypeFlags &= 65527;
				}
			}
		}

		internal ushort ParentIndex
		{
			get
			{
				return (ushort)(TypeFlags >> 4);
			}
			set
			{
				// The index is 12 bits wide, so 0-4095 is allowed. The collection uses 4095 for
				// style records that have no parent.
				if (value > 4095 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit12);
				}
				var shifted = (ushort)(value << 4);
				// Keeps the four flag bits (TypeFlags & 15) and adds the shifted index. For
				// example, locked and style set (5) with index 4095 gives 5 + 65520 = 65525.
				TypeFlags = (ushort)((TypeFlags & 15) + shifted);
			}
		}

		/// <summary>
		/// Read from bits 0-2; a value above 7 throws rather than spill into the wrap bit.
		/// </summary>
		internal XFRecord8_hAlignments HorizontalAlignment
		{
			get
			{
				return (XFRecord8_hAlignments)(AlignmentFlags & 7);
			}
			set
			{
				if ((ushort)value > 7)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit3);
				}
				// 65528 is 0xFFF8, which clears bits 0-2 before the new value is put in.
				AlignmentFlags &= 65528;
				AlignmentFlags |= (ushort)value;
			}
		}

		internal bool WrapText
		{
			get
			{
				return (AlignmentFlags & 8) != 0;
			}
			set
			{
				if (value)
				{
					AlignmentFlags |= 8;
				}
				else
				{
					AlignmentFlags &= 65527;
				}
			}
		}

		/// <summary>
		/// Bits 4-6. The setter clears them with 65423 (0xFF8F) and shifts the value left by 4, so
		/// a value of 2 is stored as 32.
		/// </summary>
		internal XFRecord8_vAlignments VerticalAlignment
		{
			get
			{
				return (XFRecord8_vAlignments)(ushort)((AlignmentFlags & 0x70) >> 4);
			}
			set
			{
				if ((ushort)value > 7)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit3);
				}
				AlignmentFlags &= 65423;
				var shifted = (ushort)((ushort)value << 4);
				AlignmentFlags |= shifted;
			}
		}

		internal bool JustifyLastLine
		{
			get
			{
				return (AlignmentFlags & 0x80) != 0;
			}
			set
			{
				if (value)
				{
					AlignmentFlags |= 128;
				}
				else
				{
					AlignmentFlags &= 65407;
				}
			}
		}

		/// <summary>
		/// The upper byte of AlignmentFlags. AND with 255 keeps the lower alignment bits, then a
		/// value up to 255 goes into bits 8-15; for example, 90 is stored as 23040.
		/// </summary>
		internal ushort Rotation
		{
			get
			{
				return (ushort)(AlignmentFlags >> 8);
			}
			set
			{
				if (value > 255)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit1Byte);
				}
				AlignmentFlags &= 255;
				var shifted = (ushort)(value << 8);
				AlignmentFlags |= shifted;
			}
		}

		/// <summary>
		/// The low nibble of AttributeFlags, 0-15; 65520 (0xFFF0) clears it before the new value is
		/// ORed in.
		/// </summary>
		internal ushort IndentLevel
		{
			get
			{
				return (ushort)(AttributeFlags & 0xF);
			}
			set
			{
				if (value > 15 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit4);
				}
				AttributeFlags &= 65520;
				AttributeFlags |= value;
			}
		}

		internal bool ShrinkToFit
		{
			get
			{
				return (AttributeFlags & 0x10) != 0;
			}
			set
			{
				if (value)
				{
					AttributeFlags |= 16;
				}
				else
				{
					AttributeFlags &= 65519;
				}
			}
		}

		internal bool MergeCell
		{
			get
			{
				return (AttributeFlags & 0x20) != 0;
			}
			set
			{
				if (value)
				{
					AttributeFlags |= 32;
				}
				else
				{
					AttributeFlags &= 65503;
				}
			}
		}

		/// <summary>
		/// Bits 6-7 with range 0-3; 65343 (0xFF3F) clears them before the shifted value is ORed in.
		/// </summary>
		internal ushort ReadingOrder
		{
			get
			{
				return (ushort)((AttributeFlags & 0xC0) >> 6);
			}
			set
			{
				if (value > 3 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit2);
				}
				AttributeFlags &= 65343;
				value <<= 6;
				AttributeFlags |= value;
			}
		}

		/// <summary>
		/// Bits 8-9 with range 0-3, cleared with 64767 (0xFCFF).
		/// </summary>
		internal ushort ReservedBits
		{
			get
			{
				return (ushort)((AttributeFlags & 0x300) >> 8);
			}
			set
			{
				if (value > 3 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit2);
				}
				AttributeFlags &= 64767;
				var shifted = (ushort)(value << 8);
				AttributeFlags |= shifted;
			}
		}

		/// <summary>
		/// The six Uses flags occupy bits 10-15. XfRecordCollection.UpdateUsedAttributes sets them
		/// by comparing the record with its parent.
		/// </summary>
		internal bool UsesFormat
		{
			get
			{
				return (AttributeFlags & 0x400) != 0;
			}
			set
			{
				if (value)
				{
					AttributeFlags |= 1024;
				}
				else
				{
					AttributeFlags &= 64511;
				}
			}
		}

		internal bool UsesFont
		{
			get
			{
				return (AttributeFlags & 0x800) != 0;
			}
			set
			{
				if (value)
				{
					AttributeFlags |= 2048;
				}
				else
				{
					AttributeFlags &= 63487;
				}
			}
		}

		internal bool UsesAlignment
		{
			get
			{
				return (AttributeFlags & 0x1000) != 0;
			}
			set
			{
				if (value)
				{
					AttributeFlags |= 4096;
				}
				else
				{
					AttributeFlags &= 61439;
				}
			}
		}

		internal bool UsesBorder
		{
			get
			{
				return (AttributeFlags & 0x2000) != 0;
			}
			set
			{
				if (value)
				{
					AttributeFlags |= 8192;
				}
				else
				{
					AttributeFlags &= 57343;
				}
			}
		}

		internal bool UsesPattern
		{
			get
			{
				return (AttributeFlags & 0x4000) != 0;
			}
			set
			{
				if (value)
				{
					AttributeFlags |= 16384;
				}
				else
				{
					AttributeFlags &= 49151;
				}
			}
		}

		internal bool UsesProtection
		{
			get
			{
				return (AttributeFlags & 0x8000) != 0;
			}
			set
			{
				if (value)
				{
					AttributeFlags |= 32768;
				}
				else
				{
					AttributeFlags &= 32767;
				}
			}
		}

		/// <summary>
		/// The enum goes through short to ushort, so a negative value wraps to a large number and
		/// also fails the 0-15 check.
		/// </summary>
		internal BorderLineStyle LeftBorderStyle
		{
			get
			{
				return (BorderLineStyle)(short)(BorderStyles & 0xF);
			}
			set
			{
				ushort style = (ushort)(short)value;
				if (style > 15 || style < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit4);
				}
				BorderStyles &= 65520;
				BorderStyles |= style;
			}
		}

		internal BorderLineStyle RightBorderStyle
		{
			get
			{
				return (BorderLineStyle)(short)((BorderStyles & 0xF0) >> 4);
			}
			set
			{
				ushort style = (ushort)(short)value;
				if ((ushort)(short)value > 15)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit4);
				}
				var shifted = (ushort)(style << 4);
				BorderStyles &= 65295;
				BorderStyles |= shifted;
			}
		}

		internal BorderLineStyle TopBorderStyle
		{
			get
			{
				return (BorderLineStyle)(short)((BorderStyles & 0xF00) >> 8);
			}
			set
			{
				ushort style = (ushort)(short)value;
				if ((ushort)(short)value > 15)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit4);
				}
				var shifted = (ushort)(style << 8);
				BorderStyles &= 61695;
				BorderStyles |= shifted;
			}
		}

		/// <summary>
		/// The top nibble, so the getter needs no mask; the setter keeps bits 0-11 with 4095.
		/// </summary>
		internal BorderLineStyle BottomBorderStyle
		{
			get
			{
				return (BorderLineStyle)(short)(BorderStyles >> 12);
			}
			set
			{
				ushort style = (ushort)(short)value;
				if ((ushort)(short)value > 15)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit4);
				}
				var shifted = (ushort)(style << 12);
				BorderStyles &= 4095;
				BorderStyles |= shifted;
			}
		}

		/// <summary>
		/// A 7-bit palette index, 0-127, in bits 0-6. The right colour and the diagonal flags above
		/// it survive the 65408 (0xFF80) mask.
		/// </summary>
		internal ushort LeftBorderColor
		{
			get
			{
				return (ushort)(LeftRightBorderColors & 0x7F);
			}
			set
			{
				if (value > 127 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit7);
				}
				LeftRightBorderColors &= 65408;
				LeftRightBorderColors |= value;
			}
		}

		internal ushort RightBorderColor
		{
			get
			{
				return (ushort)((LeftRightBorderColors & 0x3F80) >> 7);
			}
			set
			{
				if (value > 127 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit7);
				}
				LeftRightBorderColors &= 49279;
				var shifted = (ushort)(value << 7);
				LeftRightBorderColors |= shifted;
			}
		}

		/// <summary>
		/// The top two bits of LeftRightBorderColors. 16383 (0x3FFF) keeps both colours while the
		/// new flags are shifted in by 14. The collection turns them into the diagonal up and down
		/// settings.
		/// </summary>
		internal ushort DiagonalFlags
		{
			get
			{
				return (ushort)(LeftRightBorderColors >> 14);
			}
			set
			{
				if (value > 3 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit2);
				}
				var shifted = (ushort)(value << 14);
				LeftRightBorderColors &= 16383;
				LeftRightBorderColors |= shifted;
			}
		}

		/// <summary>
		/// The uint masks work like the ushort ones: uint.MaxValue - 127 clears only bits 0-6 and
		/// leaves the other colours, the style and the pattern bits.
		/// </summary>
		internal ushort TopBorderColor
		{
			get
			{
				return (ushort)(TopBottomBorderColors & 0x7Fu);
			}
			set
			{
				if (value > 127 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit7);
				}
				TopBottomBorderColors &= uint.MaxValue - 127;
				TopBottomBorderColors |= value;
			}
		}

		internal ushort BottomBorderColor
		{
			get
			{
				return (ushort)((TopBottomBorderColors & 0x3F80u) >> 7);
			}
			set
			{
				if (value > 127 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit7);
				}
				TopBottomBorderColors &= 4294951039u;
				var shifted = (uint)value << 7;
				TopBottomBorderColors |= shifted;
			}
		}

		/// <summary>
		/// Bits 14-20, read with mask 0x1FC000 and cleared with its complement 4292886527.
		/// </summary>
		internal ushort DiagonalBorderColor
		{
			get
			{
				return (ushort)((TopBottomBorderColors & 0x1FC000u) >> 14);
			}
			set
			{
				if (value > 127 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit7);
				}
				var shifted = (uint)value << 14;
				TopBottomBorderColors &= 4292886527u;
				TopBottomBorderColors |= shifted;
			}
		}

		/// <summary>
		/// A 4-bit style in bits 21-24 with range 0-15, read through mask 0x1E00000.
		/// </summary>
		internal ushort DiagonalBorderStyle
		{
			get
			{
				return (ushort)((TopBottomBorderColors & 0x1E00000u) >> 21);
			}
			set
			{
				if (value > 15 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit7);
				}
				var shifted = (uint)value << 21;
				TopBottomBorderColors &= 4263510015u;
				TopBottomBorderColors |= shifted;
			}
		}

		/// <summary>
		/// Bit 25, set with 33554432 (0x2000000) and cleared with 4261412863 (0xFDFFFFFF).
		/// </summary>
		internal bool HasDefaultPattern
		{
			get
			{
				return (TopBottomBorderColors & 0x2000000) != 0;
			}
			set
			{
				if (value)
				{
					TopBottomBorderColors |= 33554432u;
				}
				else
				{
					TopBottomBorderColors = TopBottomBorderColors & 4261412863u;
				}
			}
		}

		/// <summary>
		/// The top six bits, 0-63, so the getter only shifts; 67108863 (0x3FFFFFF) keeps bits 0-25
		/// when setting.
		/// </summary>
		internal ushort FillPattern
		{
			get
			{
				return (ushort)(TopBottomBorderColors >> 26);
			}
			set
			{
				if (value > 63 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit6);
				}
				var shifted = (uint)value << 26;
				TopBottomBorderColors &= 67108863u;
				TopBottomBorderColors |= shifted;
			}
		}

		/// <summary>
		/// Uses the same 7-bit layout as the border colours: foreground in bits 0-6, background in
		/// bits 7-13.
		/// </summary>
		internal ushort PatternForeColor
		{
			get
			{
				return (ushort)(PatternColors & 0x7F);
			}
			set
			{
				if (value > 127 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit7);
				}
				PatternColors &= 65408;
				PatternColors |= value;
			}
		}

		internal ushort PatternBackColor
		{
			get
			{
				return (ushort)((PatternColors & 0x3F80) >> 7);
			}
			set
			{
				if (value > 127 || value < 0)
				{
					throw new ArgumentOutOfRangeException("value", Resources.ValueMustFit7);
				}
				var shifted = (ushort)(value << 7);
				PatternColors &= 49279;
				PatternColors |= shifted;
			}
		}

		/// <summary>
		/// Bit 14. AddCellFormat clears this and the reserved flag on every cell format it stores.
		/// </summary>
		internal bool PivotButton
		{
			get
			{
				return (PatternColors & 0x4000) != 0;
			}
			set
			{
				if (value)
				{
					PatternColors |= 16384;
				}
				else
				{
					PatternColors &= 49151;
				}
			}
		}

		internal bool ReservedFlag
		{
			get
			{
				return (PatternColors & 0x8000) != 0;
			}
			set
			{
				if (value)
				{
					PatternColors |= 32768;
				}
				else
				{
					PatternColors &= 32767;
				}
			}
		}
	}
}
