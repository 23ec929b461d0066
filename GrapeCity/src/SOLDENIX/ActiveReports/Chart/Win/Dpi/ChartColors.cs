/*
 * A fixed palette for the chart designer's controls: gradient start and end pairs for normal,
 * current, hot, selected and hot-selected states, plus a back color and a border color.
 */
using System.Drawing;
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	/// <summary>
	/// reserved color definitions for chart designer.
	/// </summary>
	/// <exclude/>
	internal sealed class ChartColors
	{
		#region Shared color
		public static readonly Color	BackColor = Color.AliceBlue;
		public static readonly Color	NormalStartColor = Color.FromArgb(202,225,252);
		public static readonly Color	NormalEndColor = Color.FromArgb(125,165,224);
		/// <summary>
		/// The current pair has the same RGB values as the selected pair.
		/// </summary>
		public static readonly Color	CurrentStartColor = Color.FromArgb(89,135,214);
		public static readonly Color	CurrentEndColor = Color.FromArgb(3,56,147);
		public static readonly Color	HotStartColor = Color.FromArgb(255,244,204);
		public static readonly Color	HotEndColor = Color.FromArgb(255,214,154);
		public static readonly Color	SelectedStartColor = Color.FromArgb(89,135,214);
		public static readonly Color	SelectedEndColor = Color.FromArgb(3,56,147);
		public static readonly Color	HotSelectedStartColor = Color.FromArgb(255,244,204);
		/// <summary>
		/// The hot-selected pair mixes the hot start color with the dark selected end color.
		/// </summary>
		public static readonly Color	HotSelectedEndColor = Color.FromArgb(3,56,147);
		public static readonly Color	BorderColor = Color.FromArgb(0,45,150);
		#endregion
	}
}
