/*
 * Byte values for header, body and footer sections, with header as 0.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout.Areas
{
	public enum LayoutPageSectionType : byte
	{
		SectionHeader,

		SectionBody,

		SectionFooter
	}
}
