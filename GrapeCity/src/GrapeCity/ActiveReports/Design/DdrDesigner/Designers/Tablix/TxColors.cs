/*
 * Fixed palette the tablix designer draws with: accent shades, header backgrounds for the normal,
 * active and selected states, header borders and group marks, area separators, selection highlight
 * and text colour.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <exclude />
	internal static class TxColors
	{
		public static Color SubAccentColor = Color.FromArgb(118, 144, 185);
		public static Color AccentColor = Color.FromArgb(53, 116, 216);
		public static Color SupAccentColor = Color.FromArgb(40, 85, 158);
		public static Color HeaderBackgroundColor = Color.FromArgb(222, 222, 222);
		public static Color HeaderActiveBackgroundColor = Color.FromArgb(189, 189, 189);
		public static Color HeaderSelectedBackgroundColor = Color.FromArgb(157, 180, 216);
		public static Color HeaderBordersColor = Color.FromArgb(173, 173, 173);
		public static Color HeaderGroupColor = Color.FromArgb(88, 88, 88);
		public static Color AreaSeparatorsColor = Color.FromArgb(183, 183, 183);
		/// <summary>
		/// Alpha 32 on black gives a mostly transparent darkening overlay, so cells under the
		/// highlight stay visible.
		/// </summary>
		public static Color SelectionHighlightColor = Color.FromArgb(32, 0, 0, 0);
		public static Color TextColor = Color.FromArgb(60, 60, 60);
	}
}
