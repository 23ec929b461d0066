/*
 * Mutable bag of character formatting values. Reset restores the defaults, and CopyTo writes the
 * scalar values onto another instance. Compare tests those same values for equality, and Clone
 * runs CopyTo on a fresh instance. CopyTo never assigns a non-null pict or table, so a clone
 * always has both null.
 */
using System;
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class CharacterProperties : ICloneable
	{
		public short backColor;

		public bool bBold;

		public bool bCaps;

		public bool bHidden;

		public bool bItalic;

		public bool bProtect;

		public bool bRMarkDel;

		public bool bStrike;

		public short fSpec;

		/// <summary>
		/// Defaults to 20, the value Reset restores; ParagraphNumbering sets its own instance to 0
		/// instead.
		/// </summary>
		public short fontSizeH = 20;

		/// <summary>
		/// Starts at -1, which Reset restores, unlike the other numeric fields that start at 0.
		/// </summary>
		public short hrefIndex = -1;

		public short iFontIndex;

		public PictureInfo pict;

		public short supersubscript;

		public ReportTable table;

		public short textColor;

		public short underlineStyle;

		public int vPosition;

		public void Reset()
		{
			bBold = false;
			bItalic = false;
			bCaps = false;
			textColor = 0;
			backColor = 0;
			bHidden = false;
			bRMarkDel = false;
			bProtect = false;
			bStrike = false;
			supersubscript = 0;
			vPosition = 0;
			underlineStyle = 0;
			fontSizeH = 20;
			iFontIndex = 0;
			fSpec = 0;
			pict = null;
			table = null;
			hrefIndex = -1;
		}

		/// <summary>
		/// Overwrites every scalar field of chp; a null pict or table here clears the matching
		/// field on chp, while a non-null one is not copied.
		/// </summary>
		public void CopyTo(CharacterProperties chp)
		{
			chp.bBold = bBold;
			chp.bItalic = bItalic;
			chp.bCaps = bCaps;
			chp.textColor = textColor;
			chp.backColor = backColor;
			chp.bHidden = bHidden;
			chp.bRMarkDel = bRMarkDel;
			chp.bProtect = bProtect;
			chp.bStrike = bStrike;
			chp.supersubscript = supersubscript;
			chp.vPosition = vPosition;
			chp.underlineStyle = underlineStyle;
			chp.fontSizeH = fontSizeH;
			chp.iFontIndex = iFontIndex;
			chp.hrefIndex = hrefIndex;
			chp.fSpec = fSpec;
			if (pict == null)
			{
				chp.pict = null;
			}
			if (table == null)
			{
				chp.table = null;
			}
		}

		/// <summary>
		/// Returns 0 when all sixteen scalar fields match and -1 at the first difference, never a
		/// positive value. It is therefore an equality test, not an ordering, and it ignores pict
		/// and table.
		/// </summary>
		public int Compare(CharacterProperties chp)
		{
			if (chp.bBold != bBold)
			{
				return -1;
			}
			if (chp.bItalic != bItalic)
			{
				return -1;
			}
			if (chp.bCaps != bCaps)
			{
				return -1;
			}
			if (chp.textColor != textColor)
			{
				return -1;
			}
			if (chp.backColor != backColor)
			{
				return -1;
			}
			if (chp.bHidden != bHidden)
			{
				return -1;
			}
			if (chp.bRMarkDel != bRMarkDel)
			{
				return -1;
			}
			if (chp.bProtect != bProtect)
			{
				return -1;
			}
			if (chp.bStrike != bStrike)
			{
				return -1;
			}
			if (chp.supersubscript != supersubscript)
			{
				return -1;
			}
			if (chp.vPosition != vPosition)
			{
				return -1;
			}
			if (chp.underlineStyle != underlineStyle)
			{
				return -1;
			}
			if (chp.fontSizeH != fontSizeH)
			{
				return -1;
			}
			if (chp.iFontIndex != iFontIndex)
			{
				return -1;
			}
			if (chp.fSpec != fSpec)
			{
				return -1;
			}
			if (chp.hrefIndex != hrefIndex)
			{
				return -1;
			}
			return 0;
		}

		public object Clone()
		{
			CharacterProperties copy = new CharacterProperties();
			CopyTo(copy);
			return copy;
		}
	}
}
