/*
 * Describes which part of a formatted-text item a layout pass covers. A StaticRange holds vertical
 * and horizontal start and end positions, where an end of -1 means the part runs to the item's
 * end. The range also carries the item, its LayoutBox progress tree, offsets, the previous status
 * and, for horizontal splits, a fragment start and length. The layout manager builds each
 * continuation with ContinueRange, and the renderer reads Offset and FragmentStart to place the
 * drawn content.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.FormattedText;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal class FormattedContentRange : GrapeCity.ActiveReports.Extensibility.Layout.ContentRange, IStaticContentRange, GrapeCity.ActiveReports.Extensibility.Layout.IContentRange, IOffsetContentRange, IBoxStatusHolder {
		public sealed class StaticRange {
			/// <summary>
			/// This form takes only the vertical start; both ends are -1 and the horizontal start
			/// is 0.
			/// </summary>
			public StaticRange(float startVertRange) : this(startVertRange, -1f, 0f, -1f) {
			}

			public StaticRange(float startVertRange, float endVertRange, float startHorzRange, float endHorzRange) {
				StartVertRange = startVertRange;
				EndVertRange = endVertRange;
				StartHorzRange = startHorzRange;
				EndHorzRange = endHorzRange;
			}

			/// <summary>
			/// Builds the next range. Both starts are clamped to at least 0 and both ends are reset
			/// to -1, so the new range stays open to the end until layout records an end.
			/// </summary>
			public StaticRange(StaticRange previousControl, float offsetY, float offsetX)
				: this(Math.Max(0f, offsetY), -1f, Math.Max(0f, offsetX), -1f) {
			}

			public float StartVertRange { get; }

			public float StartHorzRange { get; }

			public float EndVertRange { get; set; }

			public float EndHorzRange { get; set; }

			/// <summary>
			/// Horizontal layout keeps the vertical start and moves the horizontal start to
			/// EndHorzRange when that is positive. Direction is compared for equality, so a value
			/// that is neither Horizontal nor Vertical yields starts of 0. For example, vertical
			/// layout with StartVert 0 and EndVert 3000 gives a new range starting at 3000 with
			/// ends of -1.
			/// </summary>
			public StaticRange ContinueRange(LayoutContext lc) {
				float offsetY = 0f;
				float offsetX = 0f;
				if (lc.LayoutDirection == LayoutDirection.Horizontal) {
					offsetY = StartVertRange;
					if (EndHorzRange <= 0f) {
						offsetX = StartHorzRange;
					}
					else {
						offsetX = EndHorzRange;
					}
				}

				// For vertical layout the horizontal start is kept when a positive horizontal end was
				// recorded; otherwise it resets to zero.
				if (lc.LayoutDirection == LayoutDirection.Vertical) {
					if (EndHorzRange > 0f) {
						offsetX = StartHorzRange;
					}

					if (EndVertRange <= 0f) {
						offsetY = StartVertRange;
					}
					else {
						offsetY = EndVertRange;
					}
				}

				return new StaticRange(this, offsetY, offsetX);
			}
		}

		private readonly IBlockBox _item;

		private readonly LayoutBox _box;

		private LayoutBox _currentBoxStatus;

		private StaticRange _range;

		private readonly PointF _offset;

		private readonly LayoutStatus _status;

		private readonly PointF _contentOffset;

		/// <summary>
		/// A value of -1 in both fragment fields marks a range that is not a horizontal fragment.
		/// Only the ten-argument constructor sets them, and the layout manager reports no content
		/// for a range still at -1.
		/// </summary>
		private readonly float _fragmentStart = -1f;

		private readonly float _fragmentLength = -1f;

		private readonly bool _isFragment;

		private readonly int _itemWidth;

		private readonly int _itemHeight;

		private readonly SizeF _containerSize = SizeF.Empty;

		private int _currentPageNumber;

		public override IReportItem Owner => _item as IReportItem;

		public PointF Offset => _offset;

		internal LayoutStatus Status => _status;

		internal PointF ContentOffset => _contentOffset;

		internal LayoutBox Box => _box;

		internal float FragmentStart => _fragmentStart;

		internal float FragmentLength => _fragmentLength;

		internal bool IsFragment => _isFragment;

		internal SizeF ContainerSize => _containerSize;

		internal IBlockBox ReportItem => _item;

		/// <summary>
		/// Falls back to the box given at construction and caches it on the first read.
		/// </summary>
		public LayoutBox CurrentBoxStatus {
			get {
				return _currentBoxStatus ?? (_currentBoxStatus = _box);
			}
			set {
				_currentBoxStatus = value;
			}
		}

		public float StartVertRange => _range.StartVertRange;

		public float EndVertRange {
			get {
				return _range.EndVertRange;
			}
			set {
				_range.EndVertRange = value;
			}
		}

		public float StartHorzRange => _range.StartHorzRange;

		public float EndHorzRange {
			get {
				return _range.EndHorzRange;
			}
			set {
				_range.EndHorzRange = value;
			}
		}

		/// <summary>
		/// True only while the range still spans the whole item in that direction: start 0 and end
		/// -1. A continuation or a recorded end changes this.
		/// </summary>
		public virtual bool CompleteItemHorizontally => _range.StartHorzRange == 0f && _range.EndHorzRange == -1f;

		public virtual bool CompleteItemVertically => _range.StartVertRange == 0f && _range.EndVertRange == -1f;

		public int ItemWidth => _itemWidth;

		public int ItemHeight => _itemHeight;

		internal StaticRange Range {
			get {
				return _range;
			}
			set {
				_range = value;
			}
		}

		PointF IOffsetContentRange.Offset => Offset;

		public int CurrentPageNumber {
			get {
				return _currentPageNumber;
			}
			set {
				_currentPageNumber = value;
			}
		}

		/// <summary>
		/// Every public constructor chains here, so _range is set before the other fields.
		/// </summary>
		private FormattedContentRange(StaticRange rangeToContinue) {
			_range = rangeToContinue;
		}

		/// <summary>
		/// Starts with the full-item range: both starts are 0 and both ends are -1.
		/// </summary>
		public FormattedContentRange(IBlockBox item, LayoutBox currentBoxStatus, PointF offset, LayoutStatus previousStatus, SizeF parentDimensions, PointF containerLocation) : this(new StaticRange(0f, -1f, 0f, -1f)) {
			_item = item;
			_offset = offset;
			_box = currentBoxStatus;
			_status = previousStatus;
			_containerSize = parentDimensions;
			_contentOffset = containerLocation;
		}

		public FormattedContentRange(StaticRange rangeToContinue, IBlockBox item, LayoutBox currentBoxStatus, PointF offset, LayoutStatus previousStatus, SizeF parentDimensions, PointF containerLocation) : this(rangeToContinue) {
			_item = item;
			_offset = offset;
			_box = currentBoxStatus;
			_status = previousStatus;
			_containerSize = parentDimensions;
			_contentOffset = containerLocation;
		}

		/// <summary>
		/// Adds the horizontal fragment data. The parameter names differ from the fields they fill.
		/// </summary>
		public FormattedContentRange(StaticRange rangeToContinue, IBlockBox item, LayoutBox currentBoxStatus, PointF offset, LayoutStatus previousStatus, SizeF parentDimensions, PointF containerLocation, float startHorzRange, float endHorzRange, bool fromFirstChild) : this(rangeToContinue, item, currentBoxStatus, offset, previousStatus, parentDimensions, containerLocation) {
			_fragmentStart = startHorzRange;
			_fragmentLength = endHorzRange;
			_isFragment = fromFirstChild;
		}

		public override string ToString() {
			return string.Format("[StartHorz:{0} StartVert:{1} EndHorz:{2} EndVert:{3}]", _range.StartHorzRange, _range.StartVertRange, _range.EndHorzRange, _range.EndVertRange);
		}
	}
}
