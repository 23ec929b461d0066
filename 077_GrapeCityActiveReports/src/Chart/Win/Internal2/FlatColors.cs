/*
 * Holds a fixed set of opaque colors as shared static read-only fields, grouped by name into start
 * and end values for normal, hot, selected, current and hot-selected states plus a back and border
 * color.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2 {
	internal sealed class FlatColors {
		public static readonly System.Drawing.Color BackColor = System.Drawing.Color.AliceBlue;
		/// <summary>
		/// The three-argument FromArgb sets alpha to 255, so every color here is fully opaque.
		/// </summary>
		public static readonly System.Drawing.Color BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
		public static readonly System.Drawing.Color HotSelectedEndColor = System.Drawing.Color.FromArgb(3, 56, 147);
		public static readonly System.Drawing.Color HotSelectedStartColor = System.Drawing.Color.FromArgb(255, 244, 204);
		public static readonly System.Drawing.Color HotEndColor = System.Drawing.Color.FromArgb(255, 214, 154);
		public static readonly System.Drawing.Color HotStartColor = System.Drawing.Color.FromArgb(255, 244, 204);
		public static readonly System.Drawing.Color NormalEndColor = System.Drawing.Color.FromArgb(125, 165, 224);
		public static readonly System.Drawing.Color SelectedEndColor = System.Drawing.Color.FromArgb(3, 56, 147);
		/// <summary>
		/// Identical to SelectedEndColor and HotSelectedEndColor; changing one of them does not
		/// change the others.
		/// </summary>
		public static readonly System.Drawing.Color CurrentEndColor = System.Drawing.Color.FromArgb(3, 56, 147);
		public static readonly System.Drawing.Color CurrentStartColor = System.Drawing.Color.FromArgb(89, 135, 214);
		public static readonly System.Drawing.Color NormalStartColor = System.Drawing.Color.FromArgb(202, 225, 252);
		public static readonly System.Drawing.Color SelectedStartColor = System.Drawing.Color.FromArgb(89, 135, 214);
	}
}
