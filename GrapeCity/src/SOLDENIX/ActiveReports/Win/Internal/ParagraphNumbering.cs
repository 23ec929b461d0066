/*
 * Numbering settings for a paragraph, together with the character formatting of its number text.
 * The constructor and Reset both set that formatting's fontSizeH to 0 instead of the default 20.
 * CopyTo writes into the target's existing NumberingCharProps because the field is readonly.
 */
using System;
using GrapeCity.ActiveReports.Win.DDWord;
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class ParagraphNumbering
	{
		public PnNumberingStyle pnnumbering = PnNumberingStyle.pndec;

		public int pnstart = 1;

		public readonly CharacterProperties NumberingCharProps;

		public string pntext = "";

		public string pntxta = "";

		public string NumberingSuffix = "";

		public bool IsNumbered;

		public int pnlevel;

		public int pnindent;

		public ParagraphNumbering()
		{
			NumberingCharProps = new CharacterProperties();
			NumberingCharProps.fontSizeH = 0;
		}

		public void Reset()
		{
			IsNumbered = false;
			pnlevel = 0;
			pnnumbering = PnNumberingStyle.pndec;
			pnindent = 0;
			pnstart = 1;
			pntxta = "";
			NumberingSuffix = "";
			NumberingCharProps.Reset();
			NumberingCharProps.fontSizeH = 0;
		}

		public void CopyTo(ParagraphNumbering bullet)
		{
			bullet.IsNumbered = IsNumbered;
			bullet.pnlevel = pnlevel;
			bullet.pnnumbering = pnnumbering;
			bullet.pnindent = pnindent;
			bullet.pnstart = pnstart;
			bullet.pntext = pntext;
			bullet.pntxta = pntxta;
			bullet.NumberingSuffix = NumberingSuffix;
			NumberingCharProps.CopyTo(bullet.NumberingCharProps);
		}

		/// <summary>
		/// Enum.Parse is case-sensitive here, so the text must exactly name a PnNumberingStyle
		/// member or an ArgumentException is thrown; text from GetPnNumberingString is always
		/// accepted.
		/// </summary>
		public void SetPnNumbering(string stringValue)
		{
			pnnumbering = (PnNumberingStyle)Enum.Parse(typeof(PnNumberingStyle), stringValue);
		}

		public string GetPnNumberingString()
		{
			return pnnumbering.ToString();
		}
	}
}
