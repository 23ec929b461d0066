/*
 * Page flag for first in section, plus the section label.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IReportSectionLayoutPage
	{
		bool IsFirstInSection { get; }

		string SectionLabel { get; }
	}
}
