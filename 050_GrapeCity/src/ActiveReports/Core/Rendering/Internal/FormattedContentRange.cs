/*
 * Records which slice of a formatted-text item one layout pass produced, and carries the state
 * needed to continue it on the next page or column. A nested StaticRange holds start and end
 * positions on each axis, where an end of -1 means the slice runs open to the item's edge, and
 * ContinueRange derives the next slice's starts from the current ends. The outer range pairs that
 * slice with the owner block, the LayoutBox tree that tracks which child boxes are done, the
 * render offset and an optional horizontal window. Layout code builds a new instance for each
 * continuation. Only the end values, the Range and the current box status can change afterwards.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.FormattedText;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// One object serves as the range for static layout, for paged layout and for box-status
	/// tracking.
	/// </summary>
	internal class FormattedContentRange : ContentRange, IStaticContentRange, IPagedContentRange, IBoxStatusTracker
	{
		private readonly IBlockBox _owner;
        private readonly LayoutBox _boxStatus;
        /// <summary>
        /// Starts null and falls back to _boxStatus on first read, so a pass can advance its own
        /// tracking without replacing the snapshot kept in _boxStatus.
        /// </summary>
        private LayoutBox _currentBoxStatus;

        private StaticRange _range;
		/// <summary>
		/// -1 means no horizontal window was supplied; only the ten-argument constructor sets
		/// these, and Measure treats -1 in either one as nothing left to lay out horizontally.
		/// </summary>
		private readonly float _horizontalStart = -1;
		private readonly float _horizontalWidth = -1;
		private readonly PointF _offset;
        private readonly LayoutStatus _status;
		private readonly PointF _bottomRight;
		private readonly bool _hasMoreVertical;
        private readonly int _itemWidth;
		private readonly int _itemHeight;
		private readonly SizeF _actualSize = SizeF.Empty;
		private int _currentPageNumber = 0;

		/// <summary>
		/// Every public constructor chains here, so _range is never null after construction.
		/// </summary>
		private FormattedContentRange(StaticRange staticRange)
		{
			_range = staticRange;
		}

		/// <summary>
		/// Starts a range that covers the whole item: both starts are 0 and both ends are -1, so
		/// both Complete properties report true.
		/// </summary>
		public FormattedContentRange(IBlockBox owner, LayoutBox boxStatus, PointF offset, LayoutStatus status, SizeF actualSize, PointF bottomRight)
			: this(new StaticRange(0, -1, 0, -1))
		{
			_owner = owner;
			_offset = offset;
			_boxStatus = boxStatus;
			_status = status;
			_actualSize = actualSize;
			_bottomRight = bottomRight;
		}

		public FormattedContentRange(StaticRange staticRange, IBlockBox owner, LayoutBox boxStatus, PointF offset, LayoutStatus status, SizeF actualSize, PointF bottomRight)
			: this(staticRange)
		{
			_owner = owner;
			_offset = offset;
			_boxStatus = boxStatus;
			_status = status;
			_actualSize = actualSize;
			_bottomRight = bottomRight;
		}

		/// <summary>
		/// Used for horizontal continuation: horizontalStart is the X position of the window inside
		/// the measured content, and horizontalWidth is its extent.
		/// </summary>
		public FormattedContentRange(StaticRange staticRange, IBlockBox owner, LayoutBox boxStatus, PointF offset, LayoutStatus status, SizeF actualSize, PointF bottomRight, float horizontalStart, float horizontalWidth, bool hasMoreVertical)
			: this(staticRange, owner, boxStatus, offset, status, actualSize, bottomRight)
		{
			_horizontalStart = horizontalStart;
			_horizontalWidth = horizontalWidth;
			_hasMoreVertical = hasMoreVertical;
		}

        public override IReportItem Owner
		{
			get { return _owner as IReportItem; }
		}

		public System.Drawing.PointF Offset
		{
			get { return _offset; }
		}

		internal LayoutStatus Status
		{
			get { return _status; }
		}

		internal PointF BottomRight
		{
			get { return _bottomRight; }
		}

		internal LayoutBox BoxStatus
		{
		    get { return _boxStatus; }
		}

		public LayoutBox CurrentBoxStatus
		{
			// Seeds the current status with the initial tree the first time it is read; assigning
			// null makes the next read fall back to that tree again.
			get { return _currentBoxStatus ?? (_currentBoxStatus = _boxStatus); }
			set { _currentBoxStatus = value; }
		}

		internal float HorizontalStart
		{
		    get { return _horizontalStart; }
		}

		internal float HorizontalWidth
		{
		    get { return _horizontalWidth; }
		}

		internal bool HasMoreVertical
		{
			get { return _hasMoreVertical; }
		}

		public float StartVertRange
		{
			get { return _range.StartVertRange; }
		}

		public float EndVertRange
		{
			get { return _range.EndVertRange; }
			// The setters write through to the StaticRange instance, so code holding Range sees
			// the same change.
			set { _range.EndVertRange = value; }
		}

		public float StartHorzRange
		{
			get { return _range.StartHorzRange; }
		}

        internal SizeF ActualSize
        {
            get { return _actualSize; }
        }

		public float EndHorzRange
		{
			get { return _range.EndHorzRange; }
			set { _range.EndHorzRange = value; }
		}

		public virtual bool CompleteItemHorizontally
		{
			// True only when the slice starts at 0 and stays open (-1) at its end, meaning the
			// item was not cut on this axis; a slice starting at 120 is never complete.
			get { return _range.StartHorzRange == 0 && _range.EndHorzRange == -1; }
		}

		public virtual bool CompleteItemVertically
		{
			get { return _range.StartVertRange == 0 && _range.EndVertRange == -1; }
		}

		public int ItemWidth
		{
			get { return _itemWidth; }
		}

		public int ItemHeight
		{
			get { return _itemHeight; }
		}


		public override string ToString()
		{
			return String.Format("[StartHorz:{0} StartVert:{1} EndHorz:{2} EndVert:{3}]",
								 _range.StartHorzRange, _range.StartVertRange,
								 _range.EndHorzRange, _range.EndVertRange);
		}

        internal IBlockBox OwnerContainer
        {
            get { return _owner; }
        }

        internal StaticRange Range
        {
            get { return _range; }
            set { _range = value; }
        }

		/// <summary>
		/// The explicit interface member forwards to the public Offset.
		/// </summary>
		System.Drawing.PointF IPagedContentRange.Offset
		{
			get { return this.Offset; }
		}
		public int CurrentPageNumber
		{
		    get { return _currentPageNumber; }
		    set { _currentPageNumber = value; }
		}

        /// <summary>
        /// Coordinates of one slice: the starts are fixed at construction, and the ends are filled
        /// in once layout knows where the slice stopped.
        /// </summary>
        public sealed class StaticRange
        {
            #region Ctor

            /// <summary>
            /// Starts a vertical slice at the given position, with horizontal start 0 and both ends
            /// open.
            /// </summary>
            public StaticRange(float startVertRange)
                : this(startVertRange, -1, 0, -1)
            {
            }

            public StaticRange(float startVertRange, float endVertRange, float startHorzRange, float endHorzRange)
            {
                StartVertRange = startVertRange;
                EndVertRange = endVertRange;
                StartHorzRange = startHorzRange;
                EndHorzRange = endHorzRange;
            }

            /// <summary>
            /// Only the two start values are used: negative ones are clamped to 0, and both ends
            /// are reset to -1, so the new slice is open-ended.
            /// </summary>
            public StaticRange(StaticRange range, float startVertRange, float startHorzRange)
                : this(Math.Max(0, startVertRange), -1, Math.Max(0, startHorzRange), -1)
            {
            }

            #endregion

            public float StartVertRange { get; }

            public float StartHorzRange { get; }

            public float EndVertRange { get; set; }

            public float EndHorzRange { get; set; }

            public StaticRange ContinueRange(LayoutContext context)
            {
                float startVertRange = 0;
                float startHorzRange = 0;

                // Horizontal continuation keeps the vertical start and moves to the current
                // horizontal end, reusing the old start when the end is -1 or 0. Example:
                // horizontal 0..300 gives a new horizontal start of 300.
                if (context.LayoutDirection == LayoutDirection.Horizontal)
                {
                    startVertRange = this.StartVertRange;

                    if (this.EndHorzRange <= 0)
                        startHorzRange = this.StartHorzRange;
                    else
                        startHorzRange = this.EndHorzRange;
                }

                // Vertical continuation moves to the current vertical end, or keeps the old start
                // when that end is -1 or 0. The horizontal start is kept only if this slice had a
                // positive horizontal end; otherwise it returns to 0. Example: vertical 0..500
                // with horizontal end -1 gives vertical start 500 and horizontal start 0.
                if (context.LayoutDirection == LayoutDirection.Vertical)
                {
                    if (this.EndHorzRange > 0)
                        startHorzRange = this.StartHorzRange;

                    if (this.EndVertRange <= 0)
                        startVertRange = this.StartVertRange;
                    else
                        startVertRange = this.EndVertRange;
                }

                // When the direction equals neither value exactly, both starts stay 0 and the
                // slice restarts at the origin.
                return new StaticRange(this, startVertRange, startHorzRange);
            }
        }
	}
}
