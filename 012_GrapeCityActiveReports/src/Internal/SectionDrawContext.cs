/*
 * Records one placement of a report section on a page: the page Guid, the section type and
 * identity, and its drawing geometry. The geometry is read through from the SectionDrawParameters
 * object rather than copied. Callers fill ControlPositions after construction, and instances sort
 * by vertical page offset.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Internal
{
	internal class SectionDrawContext : System.IComparable
	{
	    private readonly Document.Section.SectionType _sectionType;
	    private readonly System.Guid _pageIdentifier;
	    private readonly int _sectionIdentity;
		private readonly SectionDrawParameters _parameters;
	    /// <summary>
	    /// The list is mutable and handed out directly by ControlPositions, so items that callers
	    /// add land here.
	    /// </summary>
	    private readonly List<ControlPosition> _positions = new List<ControlPosition>();

		public SectionDrawContext(System.Guid pageIdentifier, Document.Section.SectionType sectionType, int sectionIdentity, SectionDrawParameters parameters)
		{
			_pageIdentifier = pageIdentifier;
			_sectionType = sectionType;
			_sectionIdentity = sectionIdentity;
			_parameters = parameters;
		}

		public override string ToString()
		{
			return string.Format("SectionType: {0}, PageOffset {1}, SectionIdentity {2}", _sectionType, PageOffset, _sectionIdentity);
		}

        public List<ControlPosition> ControlPositions => _positions;

        public System.Guid PageIdentifier => _pageIdentifier;

        public PointF PageOffset => _parameters.PageOffset;

        public float PageWidth => _parameters.PageWidth;

        public float DrawStartPosition => _parameters.DrawStartPos;

        public float DrawEndPosition => _parameters.DrawEndPos;

        public float SectionHeight => _parameters.SectionHeight;

        public Document.Section.SectionType SectionType => _sectionType;

        public int SectionIdentity => _sectionIdentity;

        public bool IsRepeated => _parameters.IsRepeated;

        public int CompareTo(object obj)
		{
			if (!(obj is SectionDrawContext))
				throw new System.Exception("Object is not a SectionDrawContext");

			SectionDrawContext sectionDrawContext = (SectionDrawContext)obj;

			// Orders by PageOffset.Y only, so sorting puts sections top to bottom, and two
			// sections at the same height compare as 0; a null or foreign argument throws.
			return this.PageOffset.Y.CompareTo(sectionDrawContext.PageOffset.Y);
		}
	}
}
