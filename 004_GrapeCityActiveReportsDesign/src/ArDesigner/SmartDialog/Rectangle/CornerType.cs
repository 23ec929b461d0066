/*
 * Flag set of rectangle corners with one bit each, so All equals 15 and a single corner is tested
 * with bitwise AND.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
	[System.Flags]
	internal enum CornerType
	{
		None = 0,
		TopLeft = 1,
		TopRight = 2,
		BottomLeft = 4,
		BottomRight = 8,
		All = None | TopLeft | TopRight | BottomLeft | BottomRight,
	}
}
