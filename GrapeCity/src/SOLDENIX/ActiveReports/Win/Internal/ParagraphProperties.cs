/*
 * Paragraph formatting: indents, spacing, alignment, tab stops, a nested CharacterProperties,
 * numbering and line spacing. The nested objects are created in the constructor, and this class's
 * own methods only reset or overwrite them in place, never replace them. FindTabStop reads dxTab
 * and tabDesc as parallel lists, with the position and the descriptor of one stop at the same
 * index.
 */
using System.Collections.Generic;
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class ParagraphProperties
	{
		/// <summary>
		/// Tab kind codes; FindTabStop skips any stop whose descriptor equals 4, the TABKIND_BAR
		/// value.
		/// </summary>
		internal const int TABKIND_BAR = 4;

		internal const int TABKIND_CENTER = 1;

		internal const int TABKIND_DECIMAL = 3;

		internal const int TABKIND_LEFT = 0;

		internal const int TABKIND_RIGHT = 2;

		internal const int TABLEAD_DOTTED = 1;

		internal const int TABLEAD_EQUALS = 5;

		internal const int TABLEAD_HYPHEN = 2;

		internal const int TABLEAD_NONE = 0;

		internal const int TABLEAD_THICKLINE = 4;

		internal const int TABLEAD_UNDERLINE = 3;

		public int autospacealpha;

		public int autospacenum;

		public int dxaFirst;

		public int dxaLeft;

		public int dxaRight;

		public List<int> dxTab;

		public int dyaAfter;

		public int dyaBefore;

		public byte Justification;

		public int keeptogether;

		public int language;

		public LineSpacing2 lineSpacing;

		public readonly CharacterProperties CharacterProps;

		public bool nowordbreak;

		public bool nowordwrap;

		public bool overflowpunc;

		public int parfontAlignment;

		public bool righttoleft;

		public int styleIndex;

		public ParagraphNumbering m_bulletFormat;

		public List<byte> tabDesc;

		public ParagraphProperties()
		{
			CharacterProps = new CharacterProperties();
			m_bulletFormat = new ParagraphNumbering();
			lineSpacing = new LineSpacing2();
		}

		public void Reset()
		{
			styleIndex = 0;
			keeptogether = 0;
			dxaLeft = 0;
			dxaRight = 0;
			dxaFirst = 0;
			Justification = 0;
			dyaBefore = 0;
			dyaAfter = 0;
			autospacealpha = 0;
			autospacenum = 0;
			parfontAlignment = 0;
			lineSpacing.fMultLinespace = false;
			lineSpacing.dyaLine = 0;
			nowordbreak = false;
			nowordwrap = false;
			overflowpunc = false;
			righttoleft = false;
			m_bulletFormat.Reset();
			CharacterProps.Reset();
			dxTab = null;
			tabDesc = null;
		}

		public void CopyTo(ParagraphProperties dest)
		{
			dest.styleIndex = styleIndex;
			dest.keeptogether = keeptogether;
			dest.dxaLeft = dxaLeft;
			dest.dxaRight = dxaRight;
			dest.dxaFirst = dxaFirst;
			dest.Justification = Justification;
			dest.dyaBefore = dyaBefore;
			dest.dyaAfter = dyaAfter;
			dest.autospacealpha = autospacealpha;
			dest.autospacenum = autospacenum;
			dest.parfontAlignment = parfontAlignment;
			dest.language = language;
			dest.lineSpacing.dyaLine = lineSpacing.dyaLine;
			dest.lineSpacing.fMultLinespace = lineSpacing.fMultLinespace;
			dest.righttoleft = righttoleft;
			dest.nowordbreak = nowordbreak;
			dest.nowordwrap = nowordwrap;
			dest.overflowpunc = overflowpunc;
			CharacterProps.CopyTo(dest.CharacterProps);
			// New lists are made, so later edits to one paragraph's tab stops do not reach the
			// other; a null list stays null.
			dest.dxTab = ((dxTab == null) ? null : new List<int>(dxTab));
			dest.tabDesc = ((tabDesc == null) ? null : new List<byte>(tabDesc));
		}

		/// <summary>
		/// value is scaled by 1440 into dxTab's units, and results are divided back. Below
		/// pointsPerNtw the answer is the default stop pointsPerNtw/1440 with desc 0, whether or
		/// not tab stops exist. Example: with pointsPerNtw 720, value 0.3 gives 432, so tabpos is
		/// 0.5; value 1.0 gives 1440, and with dxTab [720, 2160] tabpos is 1.5.
		/// </summary>
		public bool FindTabStop(float value, int pointsPerNtw, out float tabpos, out byte desc)
		{
			tabpos = 0f;
			desc = 0;
			int num = (int)(value * 1440f);
			float defaultStop = (float)pointsPerNtw / 1440f;
			if (dxTab == null || dxTab.Count == 0)
			{
				if (num < pointsPerNtw)
				{
					tabpos = defaultStop;
					return true;
				}
				return false;
			}
			if (num < pointsPerNtw)
			{
				tabpos = defaultStop;
				return true;
			}
			for (int i = 0; i < dxTab.Count; i++)
			{
				// The first match in list order wins, so dxTab must be ascending to return the
				// nearest stop, and tabDesc must be at least as long as dxTab.
				if (tabDesc[i] != 4 && dxTab[i] > num)
				{
					tabpos = (float)dxTab[i] / 1440f;
					desc = tabDesc[i];
					return true;
				}
			}
			return false;
		}
	}
}
