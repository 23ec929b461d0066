using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	/// <summary>
	/// Values the banded list's designer draws with: the outline of the list and of its bands on the design
	/// surface. Written from its callers (declared in no file of the tree).
	/// </summary>
	internal static class BandedListConstants
	{
		internal static readonly Color DefaultBorderColor = Color.LightGray;
	}
}
