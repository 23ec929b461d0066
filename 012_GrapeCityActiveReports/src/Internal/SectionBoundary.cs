/*
 * An immutable pair of a section's identity and type that marks where a cross-section drawing
 * starts or ends. SectionLineBase matches the identity against draw contexts and uses the start
 * type to choose which contexts bound a page.
 */
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class SectionBoundary
    {
        private readonly SectionType _sectionType;
        private readonly int _sectionIdentity;

        public SectionBoundary(int sectionIdentity, SectionType sectionType)
        {
            _sectionIdentity = sectionIdentity;
            _sectionType = sectionType;
        }

        public static SectionBoundary From(Section section)
        {
            return new SectionBoundary(section.Identity, section.Type);
        }

        public int SectionIdentity => _sectionIdentity;

        public SectionType SectionType => _sectionType;
    }
}
