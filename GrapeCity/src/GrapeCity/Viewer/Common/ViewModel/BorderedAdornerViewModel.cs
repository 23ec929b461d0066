/*
 * Computes the hit areas around one selected annotation: eight resize handles, properties and
 * remove buttons, a rotate handle and a move area, each included only when the item's UiEditCaps
 * allows it. The handle list is built once and cached. Outside the design tool, a change to the
 * item's Bounds or UiEditCaps clears the cache, rebuilds it and raises Handles. HitTest returns
 * the type of the first handle whose area contains the point, and InnerBounds writes straight
 * through to the item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.ViewModel
{
	public class BorderedAdornerViewModel : ActiveModel, IDisposable
	{
		/// <summary>
		/// These sizes are in the same coordinate space as the item's Bounds, since they are
		/// compared against its width and height.
		/// </summary>
		public const double HandleSize = 0.0833333333333333333;
		public const double ButtonMargin = 0.05555555555555555555555;
		public const double ButtonSize = 0.1666666666666666666666;

		private readonly AnnotationItem _anno;
		private readonly DisposablesCollection _disposables;
		private IEnumerable<BorderedAdornerHandle> _handles;
		private AdornerHandleType _highlightHandle;

		internal BorderedAdornerViewModel(AnnotationItem anno)
		{
			if (anno == null)
				throw new ArgumentNullException(nameof(anno));
			_anno = anno;
			_disposables = new DisposablesCollection();
			Action resetHandles = () =>
			{
				// The cache must be cleared first, because UpdateHandles returns at once while
				// _handles is set.
				_handles = null;
				UpdateHandles();
				RaisePropertyChanged(() => Handles);
			};
			if (GrapeCity.ActiveReports.Viewer.Common.Internal.DesignToolState.NotInDesignTool)
			{
				_disposables.Add(
					anno.Listen(a => a.Bounds, () =>
					{
						RaisePropertyChanged(() => InnerBounds);
						resetHandles();
					}),
					anno.Listen(a => a.UiEditCaps, resetHandles)
				);
			}
			UpdateHandles();
		}

		public AnnotationItem HostItem => _anno;

		public IEnumerable<BorderedAdornerHandle> Handles => _handles;

		public Rect InnerBounds
		{
			get => _anno.Bounds;
			set
			{
				_anno.Bounds = value;
			}
		}

		public AdornerHandleType HighlightHandle
		{
			get { return _highlightHandle; }
			set { SetProperty(() => HighlightHandle, ref _highlightHandle, value); }
		}

		public AdornerHandleType HitTest(double x, double y)
		{
			// Order matters: the list is searched from the start, and Move is added last, so any
			// other handle inside the move area wins. With no match, FirstOrDefault yields a
			// default handle, so the result is the enum's zero value.
			return Handles.FirstOrDefault(handle => handle.Area.Contains(x, y)).HandleType;
		}

		public void Dispose()
		{
			_disposables.Dispose();
		}

		private void UpdateHandles()
		{
			if (_handles != null)
				return;
			var handles = new List<BorderedAdornerHandle>();
			var bounds = _anno.Bounds;
			// r is a HandleSize square centred on the top-left corner. Each resize handle is r
			// shifted to another corner or edge midpoint.
			var r = new Rect(bounds.Left - HandleSize / 2, bounds.Top - HandleSize / 2, HandleSize, HandleSize);

			if (_anno.UiEditCaps.HasFlag(AnnotationItem.Caps.Resize))
			{
				// The array is reversed before it is added, so MiddleRight is tested first and
				// TopLeft last among the resize handles. This decides which handle wins when they
				// overlap on small bounds.
				handles.AddRange(
					new[]
					{
						new BorderedAdornerHandle(AdornerHandleType.TopLeft, r),
						new BorderedAdornerHandle(AdornerHandleType.TopCenter, r.Offset(bounds.Width / 2, 0)),
						new BorderedAdornerHandle(AdornerHandleType.TopRight, r.Offset(bounds.Width, 0)),
						new BorderedAdornerHandle(AdornerHandleType.BottomLeft, r.Offset(0, bounds.Height)),
						new BorderedAdornerHandle(AdornerHandleType.BottomCenter, r.Offset(bounds.Width / 2, bounds.Height)),
						new BorderedAdornerHandle(AdornerHandleType.BottomRight, r.Offset(bounds.Width, bounds.Height)),
						new BorderedAdornerHandle(AdornerHandleType.MiddleLeft, r.Offset(0, bounds.Height / 2)),
						new BorderedAdornerHandle(AdornerHandleType.MiddleRight, r.Offset(bounds.Width,bounds.Height / 2))
					}
					.AsEnumerable().Reverse()
					.ToArray()
				);
			}

			if (_anno.UiEditCaps.HasFlag(AnnotationItem.Caps.PropertiesAndDelete))
			{
				// Buttons need a width above 2 × (ButtonMargin + ButtonSize), about 0.444, and a
				// height above about 0.278. Example: Right = 3 and Top = 1 put Properties at x
				// 2.778 and Remove at x 2.556, both at y about 1.056.
				if (InnerBounds.Width > ButtonMargin + ButtonSize + ButtonMargin + ButtonSize)
				{
					if (InnerBounds.Height > ButtonMargin + ButtonSize + ButtonMargin)
					{
						var btn = new Rect(InnerBounds.Right, InnerBounds.Top + ButtonMargin, ButtonSize, ButtonSize);
						handles.AddRange(new[]
						{
							new BorderedAdornerHandle(AdornerHandleType.PropertiesButton, btn.Offset(-(ButtonSize + ButtonMargin), 0)),
							new BorderedAdornerHandle(AdornerHandleType.RemoveButton, btn.Offset(-(ButtonSize + ButtonMargin + ButtonSize + ButtonMargin), 0))
						});
					}
				}
			}

			if (_anno.UiEditCaps.HasFlag(AnnotationItem.Caps.Rotate))
			{
				// The rotate handle sits ButtonSize + HandleSize, which is 0.25, above r, so it
				// lies outside the top edge.
				handles.Add(new BorderedAdornerHandle(AdornerHandleType.Rotate, r.Offset(bounds.Width/2d - HandleSize/2, -(ButtonSize + HandleSize))));
			}

			if (_anno.UiEditCaps.HasFlag(AnnotationItem.Caps.Move))
			{
				// The move area is the bounds grown by half a handle.
				handles.AddRange(new[]
				{
					new BorderedAdornerHandle(AdornerHandleType.Move, InnerBounds.Inflate(HandleSize/2, HandleSize/2)),
				});
			}

			_handles = handles.AsReadOnly();
		}
	}

	/// <summary>
	/// Immutable pair of a handle type and the rectangle that hit-tests to it.
	/// </summary>
	public struct BorderedAdornerHandle
	{
		public readonly AdornerHandleType HandleType;
		public readonly Rect Area;

		internal BorderedAdornerHandle(AdornerHandleType type, Rect area)
		{
			HandleType = type;
			Area = area;
		}
	}
}
