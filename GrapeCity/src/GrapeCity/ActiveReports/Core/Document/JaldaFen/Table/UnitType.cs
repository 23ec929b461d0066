/*
 * Units for table measurements, with Auto as 0, then Pixel, Percentage, Inches and Twips.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum UnitType
	{
		Auto = 0,
		Pixel = 1,
		Percentage = 2,
		Inches = 3,
		Twips = 4
	}
}
