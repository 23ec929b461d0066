/*
 * Banded list band kinds, header at zero or footer.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	internal enum BandType
	{
		HeaderBand,
		FooterBand
	}
}
