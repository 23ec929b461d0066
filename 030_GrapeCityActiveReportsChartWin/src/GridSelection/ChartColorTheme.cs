/*
 * Shared palette of gradient start and end colors for item states (normal, current, hot, selected,
 * hot-selected) plus a back color and a border color. The current and selected pairs are
 * identical, and they match the gradient that TitlesPage paints on its panels; BorderColor equals
 * the panels' border, 0,45,150.
 */
using System.Drawing;
namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	internal sealed class ChartColorTheme
    {

        public static readonly Color BackColor = Color.AliceBlue;

        public static readonly Color NormalStartColor = Color.FromArgb(202, 225, 252);
        public static readonly Color NormalEndColor = Color.FromArgb(125, 165, 224);
        public static readonly Color CurrentStartColor = Color.FromArgb(89, 135, 214);
        public static readonly Color CurrentEndColor = Color.FromArgb(3, 56, 147);
        public static readonly Color HotStartColor = Color.FromArgb(255, 244, 204);
        public static readonly Color HotEndColor = Color.FromArgb(255, 214, 154);
        public static readonly Color SelectedStartColor = Color.FromArgb(89, 135, 214);
        public static readonly Color SelectedEndColor = Color.FromArgb(3, 56, 147);
        public static readonly Color HotSelectedStartColor = Color.FromArgb(255, 244, 204);
        /// <summary>
        /// The hot-selected gradient starts with the hot start color and ends with the selected end
        /// color.
        /// </summary>
        public static readonly Color HotSelectedEndColor = Color.FromArgb(3, 56, 147);

        public static readonly Color BorderColor = Color.FromArgb(0x00, 0x2D, 0x96);

	}
}
