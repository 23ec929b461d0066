using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Provides information about the rendered section and its positions in the page.
	/// </summary>
	internal class SectionDrawContext : IComparable
	{
		private readonly SectionType _sectionType;
		private readonly Guid _pageIdentifier;
		private readonly int _sectionIdentity;
		private readonly SectionDrawParameters _parameters;
		private readonly List<ControlPosition> _positions = new List<ControlPosition>();

		/// <summary>
		/// Initial constructor
		/// </summary>
		/// <param name="pageId">The page identifier on which the section is located</param>
		/// <param name="type">The type of section drawn.</param>
		/// <param name="id">The identifier of the unique section which is drawn on the page.</param>
		/// <param name="parameters">Parameters of the drawing section.</param>
		public SectionDrawContext(Guid pageId, SectionType type, int id, SectionDrawParameters parameters)
		{
			this._pageIdentifier = pageId;

			_sectionType = type;
			_sectionIdentity = id;

			_parameters = parameters;
		}

		public override string ToString()
		{
			return string.Format("SectionType: {0}, PageOffset {1}, SectionIdentity {2}",
				_sectionType, PageOffset, _sectionIdentity);
		}

		/// <summary>
		/// Contains a list of section controls coordinates on the page.
		/// </summary>
		public List<ControlPosition> ControlPositions
		{
			get
			{
				return _positions;
			}
		}

		/// <summary>
		/// Contains the identifier of the page the section is located on.
		/// </summary>
		public Guid PageIdentifier
		{
			get
			{
				return _pageIdentifier;
			}
		}

		/// <summary>
		/// Contains the page offset of the section (top left corner).
		/// </summary>
		public System.Drawing.PointF PageOffset
		{
			get
			{
				return _parameters.PageOffset;
			}
		}

		/// <summary>
		/// Contains the page width.
		/// </summary>
		public Single PageWidth
		{
			get
			{
				return _parameters.PageWidth;
			}
		}

		/// <summary>
		/// Contains the coordinate where section starts of drawing from.
		/// </summary>
		public Single DrawStartPosition
		{
			get
			{
				return _parameters.DrawStartPos;
			}
		}

		/// <summary>
		/// Contains the coordinate where section will end its drawing at.
		/// </summary>
		public Single DrawEndPosition
		{
			get
			{
				return _parameters.DrawEndPos;
			}
		}

		/// <summary>
		/// Contains the height of the section.
		/// </summary>
		public Single SectionHeight
		{
			get
			{
				return _parameters.SectionHeight;
			}
		}

		/// <summary>
		/// Indicates the type of the section that has been drawn.
		/// </summary>
		public SectionType SectionType
		{
			get
			{
				return _sectionType;
			}
		}

		/// <summary>
		/// Contains the unique section identifier.
		/// </summary>
		public int SectionIdentity
		{
			get
			{
				return _sectionIdentity;
			}
		}

		/// <summary>
		/// Indicates if the section is being repeated on more than one page.
		/// </summary>
		public bool IsRepeated
		{
			get
			{
				return _parameters.IsRepeated;
			}
		}

		/// <summary>
		/// This method implements the IComparable interface.
		/// </summary>
		/// <param name="obj">The SectionDrawContext object to compare against.</param>
		/// <returns>Returns 0 if both objects are equal, positive value if obj is less than the current object, negative value if obj is greater than the current object.</returns>
		public int CompareTo(object obj)
		{
			if (!(obj is SectionDrawContext))
				throw new Exception(@"Object is not a SectionDrawContext");

			SectionDrawContext ctx = (SectionDrawContext)obj;
			return this.PageOffset.Y.CompareTo(ctx.PageOffset.Y);
		}
	}

	internal class ControlPosition
	{
		private readonly int _controlIdentity;
		private readonly PointF _location;

		public ControlPosition(int identity, PointF loc)
		{
			this._controlIdentity = identity;
			this._location = loc;
		}

		public int ControlIdentity
		{
			get
			{
				return _controlIdentity;
			}
		}

		public PointF Location
		{
			get
			{
				return _location;
			}
		}
	}

	internal class SectionDrawParameters
	{
		public readonly PointF PageOffset;
		public readonly Single PageWidth;
		public readonly Single DrawStartPos;
		public readonly Single DrawEndPos;
		public readonly Single SectionHeight;
		public readonly Boolean IsRepeated;

		public SectionDrawParameters(PointF offset,
					 Single pageWidth,
					 Single drawStartPos,
					 Single drawEndPos,
					 Single sectionHeight,
					 Boolean isRepeated)
		{
			this.PageOffset = offset;
			this.PageWidth = pageWidth;
			this.DrawStartPos = drawStartPos;
			this.DrawEndPos = drawEndPos;
			this.SectionHeight = sectionHeight;
			this.IsRepeated = isRepeated;
		}
	}
}
