/*
 * Identifies the header, details or footer section of a table.
 */
namespace GrapeCity.ActiveReports.Design
{
	internal enum TableSection
	{
		Header,
		Details,
		Footer
	}
}
