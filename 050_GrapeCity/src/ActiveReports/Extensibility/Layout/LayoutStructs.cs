using System;
using System.Drawing;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Extensibility.Layout {
	/// <summary>
	/// Represents a system object which allows to store layout result, content position, layout result meta data
	/// such as report items that were laid out as content, etc.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct LayoutResult {
		/// <summary>
		/// layoutStatus is the only field that is not readonly, because SetLayoutStatus and the
		/// Continue setters change it in place. On a copy of the struct they change only that copy.
		/// </summary>
		readonly IContentRange contentRange;
		LayoutStatus layoutStatus;
		readonly SizeF actualSize;
		readonly ILayoutArea area;

		public LayoutResult(IContentRange contentRange, LayoutStatus layoutStatus, SizeF actualSize)
			: this(null, contentRange, layoutStatus, actualSize) {
		}

		public LayoutResult(ILayoutArea area, IContentRange contentRange, LayoutStatus layoutStatus, SizeF actualSize) {
			this.area = area;
			this.contentRange = contentRange;
			this.layoutStatus = layoutStatus;
			this.actualSize = actualSize;
		}

		/// <summary>
		/// Gets the value of the object's Content Range property.
		/// </summary>
		public IContentRange ContentRange => contentRange;

		/// <summary>
		/// Gets the value of the object's Layout Status property.
		/// </summary>
		public LayoutStatus LayoutStatus => layoutStatus;

		/// <summary>
		/// Assigns new value to the property 'Layout Status'.
		/// </summary>
		/// <param name="value">New value to assign to the property.</param>
		public void SetLayoutStatus(LayoutStatus value) {
			layoutStatus = value;
		}

		/// <summary>
		/// Gets the value of the object's Actual Size property.
		/// </summary>
		public SizeF ActualSize => actualSize;

		/// <summary>
		/// Gets the value of the object's Layout Area property.
		/// </summary>
		public ILayoutArea LayoutArea => area;

		public static LayoutResult EmptyResult()
		{
			// This returns NoContent with a zero size and no range or area, so IsEmpty is true.
			return new LayoutResult(null, null, LayoutStatus.NoContent, new SizeF());
		}

		public static LayoutResult EmptyResult(SizeF actualSize)
		{
			return new LayoutResult(null, null, LayoutStatus.NoContent, actualSize);
		}

		public static LayoutResult CompleteResult() {
			return new LayoutResult(null, null, LayoutStatus.Complete, new SizeF());
		}

		/// <summary>
		/// This is true for partial content (SomeContent) and for finished content (Complete).
		/// </summary>
		public bool HasContent => (layoutStatus & LayoutStatus.SomeContent) == LayoutStatus.SomeContent ||
			(layoutStatus & LayoutStatus.Complete) == LayoutStatus.Complete;

		public bool ContinueHorizontally {
			get => (layoutStatus & LayoutStatus.ContinueHorizontally) == LayoutStatus.ContinueHorizontally;
			set {
				if (value) {
					// Complete and a continuation cannot both be set. Complete is swapped for
					// SomeContent so HasContent stays true.
					if ((layoutStatus & LayoutStatus.Complete) == LayoutStatus.Complete) {
						// clear Complete flag
						layoutStatus &= ~LayoutStatus.Complete;
						// set SomeContent because Complete flag has been reset
						layoutStatus |= LayoutStatus.SomeContent;
					}
					layoutStatus |= LayoutStatus.ContinueHorizontally;
				} else {
					// Clearing the flag does not restore Complete.
					layoutStatus &= ~LayoutStatus.ContinueHorizontally;
				}
			}
		}

		public bool ContinueVertically {
			get => (layoutStatus & LayoutStatus.ContinueVertically) == LayoutStatus.ContinueVertically;
			set {
				if (value) {
					// This follows the same rule as ContinueHorizontally: Complete is swapped for
					// SomeContent before the continuation is set.
					if ((layoutStatus & LayoutStatus.Complete) == LayoutStatus.Complete) {
						// clear Complete flag
						layoutStatus &= ~LayoutStatus.Complete;
						// set SomeContent because Complete flag has been reset
						layoutStatus |= LayoutStatus.SomeContent;
					}
					layoutStatus |= LayoutStatus.ContinueVertically;
				} else {
					layoutStatus &= ~LayoutStatus.ContinueVertically;
				}
			}
		}

		/// <summary>
		/// This means nothing fitted but layout must go on to the next page, and the break was not
		/// forced.
		/// </summary>
		public bool ImpliedVerticalBreak => (layoutStatus & LayoutStatus.NoContent) == LayoutStatus.NoContent &&
			(layoutStatus & LayoutStatus.ContinueVertically) == LayoutStatus.ContinueVertically &&
			!((layoutStatus & LayoutStatus.ForcedVerticalPageBreak) == LayoutStatus.ForcedVerticalPageBreak);

		public bool ForcedVerticalBreak =>
			(layoutStatus & LayoutStatus.ForcedVerticalPageBreak) == LayoutStatus.ForcedVerticalPageBreak;

		public bool Complete => (layoutStatus & LayoutStatus.Complete) == LayoutStatus.Complete;

		/// <summary>
		/// This is an exact comparison, so NoContent combined with any other flag is not empty.
		/// </summary>
		public bool IsEmpty => layoutStatus == LayoutStatus.NoContent;

		public LayoutResult SetRange(ContentRange range) {
			// The area is dropped here, because the three-argument constructor passes null for it.
			return new LayoutResult(range, LayoutStatus, ActualSize);
		}
	}

	public struct LayoutState {
		public LayoutState(ILayoutTree layoutTree, ITargetDevice targetDevice, int lastPageLaidOut) : this(layoutTree, targetDevice, lastPageLaidOut, false) { }

		public LayoutState(ILayoutTree layoutTree, ITargetDevice targetDevice, int lastPageLaidOut, bool isLastInDocument) : this() {
			LayoutTree = layoutTree;
			TargetDevice = targetDevice;
			LastPage = lastPageLaidOut;
			IsLastInDocument = isLastInDocument;
		}

		public ILayoutTree LayoutTree { get; private set; }
		public ITargetDevice TargetDevice { get; private set; }
		public int LastPage { get; private set; }
		public readonly bool IsLastInDocument;
	}
}

namespace GrapeCity.ActiveReports.Extensibility.Layout {
	public sealed class SupportedPageInfo {
		int width;
		int height;
		int topMargin;
		int leftMargin;
		int rightMargin;
		int bottomMargin;

		/// <summary>
		/// Creates a new instance of <see cref="SupportedPageInfo"/>.
		/// </summary>
		/// <param name="width">Paper width.</param>
		/// <param name="height">Paper height.</param>
		public SupportedPageInfo(int width, int height) : this(width, height, 0, 0, 0, 0) { }

		/// <summary>
		/// Creates a new instance of <see cref="SupportedPageInfo"/>.
		/// </summary>
		/// <param name="width">Paper width.</param>
		/// <param name="height">Paper height.</param>
		/// <param name="leftMargin">Paper left margin.</param>
		/// <param name="topMargin">Paper top margin.</param>
		/// <param name="rightMargin">Paper right margin.</param>
		/// <param name="bottomMargin">Paper bottom margin.</param>
		public SupportedPageInfo(int width, int height, int leftMargin, int topMargin, int rightMargin, int bottomMargin) {
			this.height = height;
			this.width = width;
			this.topMargin = topMargin;
			this.leftMargin = leftMargin;
			this.rightMargin = rightMargin;
			this.bottomMargin = bottomMargin;
		}

		/// <summary>
		/// Gets paper's width.
		/// </summary>
		public int Width => width;

		/// <summary>
		/// Width alone can be changed after construction, while height and the margins stay fixed.
		/// </summary>
		public void SetWidth(int value) => width = value;

		/// <summary>
		/// Gets paper's height.
		/// </summary>
		public int Height => height;

		public int TopMargin => topMargin;

		public int LeftMargin => leftMargin;

		public int RightMargin => rightMargin;

		public int BottomMargin => bottomMargin;

		/// <summary>
		/// Represent supported margins applying modes.
		/// </summary>
		public MarginsApplyMode MarginsApplyMode { get; set; }

		/// <summary>
		/// Represent constant for undefined margins.
		/// </summary>
		internal static int UndefinedMargin = -1;
	}
}

namespace GrapeCity.ActiveReports.Extensibility.Layout {
		public struct LayoutInfo {
			ITargetDevice targetDevice;
			IReport report;
			LayoutNotificationCallback notificationCallback;

			/// <summary>
			/// The notification callback is left null.
			/// </summary>
			public LayoutInfo(IReport report, ITargetDevice targetDevice, ITextMetricsProvider textMetrixProvider)
				: this(report, targetDevice, textMetrixProvider, null) {
		}

		public LayoutInfo(IReport report, ITargetDevice targetDevice, ITextMetricsProvider textMetrixProvider, LayoutNotificationCallback notificationCallback) : this() {
			TargetDevice = targetDevice;
			Report = report;
			NotificationCallback = notificationCallback;
			TextMetricsProvider = textMetrixProvider;
		}

	public ITargetDevice TargetDevice {
			// The getters are marked readonly so they can be read on readonly instances without a
			// defensive copy, while the setters still change the struct in place.
			readonly get => targetDevice;
			set => targetDevice = value;
		}

		public IReport Report {
			readonly get => report;
			set => report = value;
		}

		public LayoutNotificationCallback NotificationCallback {
			readonly get => notificationCallback;
			set => notificationCallback = value;
		}

		public readonly ITextMetricsProvider TextMetricsProvider;
	}
	[StructLayout(LayoutKind.Auto)]
	public struct LayoutContext
	{
		public LayoutContext(ITextMetricsProvider metricsProvider, IContentRange contentRange, LayoutDirection direction, SizeF availableSize, SizeF reportItemSize = new SizeF())
		: this() {
			MetricsProvider = metricsProvider;
			ContentRange = contentRange;
			LayoutDirection = direction;
			AvailableSize = availableSize;
			ReportItemSize = reportItemSize;
		}

		public ITextMetricsProvider MetricsProvider { get; private set; }
		public IContentRange ContentRange { get; private set; }
		public LayoutDirection LayoutDirection { get; private set; }
		public SizeF AvailableSize { get; private set; }
		public SizeF ReportItemSize { get; private set; }

		public LayoutContext AdjustFromResult(LayoutResult result) {
			// Each dimension is clamped to what was available. For example, actual 500x300 with
			// 400x600 available gives 400x300. The range is taken from the result.
			return new LayoutContext(MetricsProvider, result.ContentRange, LayoutDirection, new SizeF(Math.Min(result.ActualSize.Width, AvailableSize.Width), Math.Min(result.ActualSize.Height, AvailableSize.Height)), this.ReportItemSize);
		}

		/// <summary>
		/// LayoutDirection is a flags value, so HorizontalLayout and VerticalLayout can both be
		/// true.
		/// </summary>
		public bool HorizontalLayout => (LayoutDirection & LayoutDirection.Horizontal) == LayoutDirection.Horizontal;

		public bool VerticalLayout => (LayoutDirection & LayoutDirection.Vertical) == LayoutDirection.Vertical;
	}

	[Serializable]
	public abstract class ContentRange : IContentRange {
		public abstract IReportItem Owner { get; }
	}

	/// <summary>
	/// Represents base class for attributes 'LayoutManager' and 'CustomLayoutManager'.
	/// </summary>
	/// <remarks>Do not inherit from this class.</remarks>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class LayoutManagerAttribute : Attribute {
		readonly Type _layoutManagerType;

		/// <summary>
		/// Initializes a new instance of the <see cref="LayoutManagerAttribute"/> class.
		/// </summary>
		/// <param name="layoutManagerType">Type of the class that manages layout of the current element.</param>
		public LayoutManagerAttribute(Type layoutManagerType) {
			// The null check runs here so that a missing type fails when the attribute is built
			// rather than when the manager is looked up.
			if (layoutManagerType == null)
				throw new ArgumentNullException(nameof(layoutManagerType));
			_layoutManagerType = layoutManagerType;
		}

		/// <summary>
		/// Gets the type of the class that manages layout of the current element.
		/// </summary>
		public Type LayoutManagerType => _layoutManagerType;
	}

}
