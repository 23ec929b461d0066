/*
 * Keeps a WinForms layout control's children in step with the report items of an RDL container,
 * with one ReportItemDesigner control per item, ordered by ZIndex. Handlers on the item
 * collection's add and remove events record undo units, send notifications and rebuild the
 * controls. A rebuild caused by a removal inside a designer transaction waits until the
 * transaction closes. Add, remove, cut/paste transfer and replace operations go through the
 * layout-change hooks of the IARDesignerService, which can veto them. Bounds methods grow the
 * container to fit its children and pass that growth up to its parents. Dispose disposes the child
 * controls and detaches every handler attached in the constructor.
 */
using System;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using ContainerGlyph = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ContainerGlyph;
	/// <summary>
	/// Works as an ICollection over the layout container's Controls, so Count, the indexer, CopyTo
	/// and enumeration all read the control list rather than the model's ReportItems.
	/// </summary>
	internal sealed class ReportItemDesignerCollection : ICollection, IDisposable
	{
		#region private members

		/// <summary>
		/// Resolved with as-casts from the container's site in the constructor, so a service the
		/// site doesn't offer stays null; only _behaviorService and _selectionService are
		/// null-checked before use.
		/// </summary>
		private readonly CoreNotificationService _notificationService;
		private readonly UndoService _undoService;
		private readonly BehaviorService _behaviorService;
		private readonly ICoreSelectionTrackService _selectionService;


		/// <summary>
		/// Parent control whose Controls list holds the designer controls; child index 0 is the
		/// front of the z-order.
		/// </summary>
		private readonly System.Windows.Forms.Control _layoutContainer;
		/// <summary>
		/// Model container whose ReportItems collection drives which designer controls exist.
		/// </summary>
		private readonly IRdlContainer _reportComponentContainer;
		private readonly IMasterContentService _masterContentService;
		/// <summary>
		/// Set by the removal handler inside a designer transaction; Host_TransactionClosed clears
		/// it and runs the deferred UpdateVisuals.
		/// </summary>
		private bool _updateVisualsPending;
		private IDesignerHost _host;
		private IARDesignerService _eudService;
		/// <summary>
		/// Makes a second Dispose call do nothing.
		/// </summary>
		private bool _isDisposed;
		#endregion
		#region ctor
		/// <summary>
		/// If either argument is null it returns at once and leaves every field unset. AttachEvents
		/// runs before the services are resolved; it reads Host, which fetches the IDesignerHost
		/// lazily from the container's site.
		/// </summary>
		public ReportItemDesignerCollection(System.Windows.Forms.Control layoutContainer, IRdlContainer reportComponentContainer)
		{
			if (layoutContainer == null || reportComponentContainer == null)
				return;
			_layoutContainer = layoutContainer;
			_reportComponentContainer = reportComponentContainer;
			AttachEvents();

			_notificationService = _reportComponentContainer.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			_undoService = _reportComponentContainer.Site.GetService(typeof(UndoService)) as UndoService;
			_behaviorService = _reportComponentContainer.Site.GetService(typeof(BehaviorService)) as BehaviorService;
			_selectionService = _reportComponentContainer.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
			_masterContentService = _reportComponentContainer.Site.GetService(typeof(IMasterContentService)) as IMasterContentService;
		}

		#endregion

		#region internal members

		/// <summary>
		/// Order matters: InitContainedReportItemsDisplay first recreates the controls, then
		/// UpdateContainedItemVisuals sizes and places exactly those controls.
		/// </summary>
		internal void UpdateVisuals()
		{
			InitContainedReportItemsDisplay();
			UpdateContainedItemVisuals();
		}

		/// <summary>
		/// Brings items to the front (moveUp) or sends them to the back, one at a time in
		/// collection order. For a send-back it first frees enough low indices. Example: indices
		/// 0..3, moving A(2) and B(3) down: the shift makes A=4 and B=5 with a minimum of 2, then A
		/// gets 1 and B gets 0. The last item processed ends up lowest.
		/// </summary>
		internal static bool MoveItems(IRdlContainer parent, ICollection items, bool moveUp)
		{
			if (items == null || parent == null)
				return false;
			var reportItems = items.OfType<ReportItem>().ToArray();
			if (!moveUp)
				EnsureFreeLowZIndices(parent, reportItems.Length);
			foreach (var item in reportItems)
				AdjustZorder(parent, item, moveUp);
			return true;
		}

		/// <summary>
		/// Shifts every item up so that the lowest ZIndex becomes requiredZIndexCount, which leaves
		/// 0..count-1 free. Example: minimum 1, required 3, so each index gains 2. LINQ Min throws
		/// InvalidOperationException if the container has no items.
		/// </summary>
		internal static void EnsureFreeLowZIndices(IRdlContainer parent, int requiredZIndexCount)
		{
			var minIndex = parent.ReportItems.Select(by => by.ZIndex).Min();

			if (requiredZIndexCount > minIndex)
				EnumerableExtensions3.ForEach(parent.ReportItems, cb => SetZIndex(cb, cb.ZIndex + requiredZIndexCount - minIndex));
		}

		/// <summary>
		/// Controls.Add appends the item; the loop then scans from the end for the last control
		/// whose ZIndex is at least the item's and moves the item just after it. The list stays
		/// sorted with the highest ZIndex first. Example: ZIndexes [5,3,1] plus a new 2 gives
		/// [5,3,2,1]. If no control qualifies, the item goes to index 0 unless its ZIndex is 0.
		/// </summary>
		internal void AddToLayoutContainer(ReportItemDesigner item)
		{
			if (item == null || item.ReportItem == null)
				return;
			_layoutContainer.Controls.Add(item);
			var controls = _layoutContainer.Controls;
			for (var i = controls.Count - 1; i >= 0; i--)
			{
				var compDesigner = controls[i] as ReportItemDesigner;
				if (compDesigner == null || compDesigner.ReportItem == null || compDesigner == item ||
					compDesigner.ReportItem.ZIndex < item.ReportItem.ZIndex)
					continue;
				if (i < _layoutContainer.Controls.Count - 1)
					_layoutContainer.Controls.SetChildIndex(item, i + 1);
				return;
			}
			if (item.ReportItem.ZIndex != 0)
				_layoutContainer.Controls.SetChildIndex(item, 0);
		}

		/// <summary>
		/// Rebuilds the controls from scratch by asking IReportDesignerFactory for each item's
		/// designer. Focus is captured before Clear and restored afterwards because clearing takes
		/// the focused child away. If the container has no items or the site has no factory, the
		/// layout container is left empty.
		/// </summary>
		private void InitContainedReportItemsDisplay()
		{
			Control focused;
			var hasFocus = _layoutContainer.HasFocusedControl(out focused);
			_layoutContainer.Controls.Clear();
			if (_reportComponentContainer == null || _reportComponentContainer.ReportItems == null)
				return;
			if (!(_reportComponentContainer.Site.GetService(typeof(IReportDesignerFactory)) is IReportDesignerFactory service))
				return;
			foreach (var current in _reportComponentContainer.ReportItems)
			{
				var designer = service.GetDesigner(current) as ReportItemDesigner;
				if (designer != null)
					AddToLayoutContainer(designer);
			}
			if (hasFocus && focused != null)
				focused.Focus();
		}

		/// <summary>
		/// Recomputes each control's pixel size and location from the model lengths through its
		/// ConversionService. The foreach casts every child to ReportComponentDesigner, so a child
		/// of any other type throws InvalidCastException.
		/// </summary>
		internal void UpdateContainedItemVisuals()
		{
			foreach (ReportComponentDesigner designer in _layoutContainer.Controls)
			{
				designer.Size = designer.ConversionService.ToDisplaySize(designer.ComponentWidth, designer.ComponentHeight);
				designer.Location = designer.ConversionService.ToDisplayPoint(designer.ComponentLeft, designer.ComponentTop);
			}
		}
		#endregion

		#region properties
		/// <summary>
		/// Resolved on first use and cached in _host; the event handlers read _host directly and
		/// rely on this property having run first.
		/// </summary>
		private IDesignerHost Host
		{
			get
			{
				if (_host == null)
					_host = _reportComponentContainer.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				return _host;
			}
		}

		#endregion

		#region IList Members
		public ReportItemDesigner this[int index]
		{
			get
			{
				// Returns null for a child that isn't a ReportItemDesigner; an out-of-range index
				// throws from Controls.
				return _layoutContainer.Controls[index] as ReportItemDesigner;
			}
		}

		public bool Contains(ReportItemDesigner value)
		{
			return _layoutContainer.Controls.Contains(value);
		}

		public void Remove(ReportItemDesigner value)
		{
			// Removes only the control; the ReportItem stays in the model. Remove(ReportItem) is
			// the one that deletes from the model.
			_layoutContainer.Controls.Remove(value);
		}

		/// <summary>
		/// Adds new report item in container
		/// </summary>
		/// <param name="type">New item type.</param>
		public ReportItem Add(Type type)
		{
			// Passes a default-constructed point and size on to the three-argument Add.
			return Add(type, new DesignPoint(), new DesignSize());
		}

		/// <summary>
		/// Dispatches on the kind of dragged object, and rejects everything while the container is
		/// protected by master content. Report data from the data navigator is always accepted. A
		/// glyph collection is accepted only if every glyph has a component and each component
		/// passes the object overload. Any other object is refused.
		/// </summary>
		public CompositionCapabilities CanAccept(object draggedObject)
		{
			if (draggedObject == null || _masterContentService.IsItemProtected(_reportComponentContainer))
				return new CompositionCapabilities(false);
			if (draggedObject is ReportItem)
				return new CompositionCapabilities(CanAccept(draggedObject as ReportItem));
			if (draggedObject is Type)
				return new CompositionCapabilities(CanAccept(draggedObject as Type));
			if (draggedObject is ReportItemEntry)
				return new CompositionCapabilities(CanAccept(draggedObject as ReportItemEntry));
			if (draggedObject is DataObjectNavigator navigator)
			{
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					return new CompositionCapabilities(true);
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
					return new CompositionCapabilities(CanAccept(navigator.ObjectType));
				if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					var draggedItem = (ReportItemEntry)navigator.SerializedData;
					return new CompositionCapabilities(CanAccept(draggedItem));
				}
				if (navigator.GetObject() is GlyphCollection glyphCollection)
				{
					var glyphs = glyphCollection.Cast<Glyph>();
					return new CompositionCapabilities(!glyphs.Any(t => t.Component == null || !(bool)CanAccept((object)t.Component)));
				}
			}
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Decides for report-library entries. A local entry is refused in a server report. Outside
		/// a page header or footer anything is allowed. Inside one, the listed data-region types
		/// are refused, and any other entry is accepted only if all its child entries pass, checked
		/// recursively. Example: a Rectangle entry holding a Table entry is refused in a page
		/// header.
		/// </summary>
		private bool CanAccept(ReportItemEntry reportItem)
		{
			var report = ((PageReport)Host.RootComponent).Report;
			if (!reportItem.IsRemote && report.IsServerReport())
			{
				return (bool)new CompositionCapabilities(false);
			}
			if (!IsInHeaderFooter(_reportComponentContainer))
				return true;
			switch (reportItem.Type)
			{
				case "Calendar":
				case "TableOfContents":
				case "Matrix":
				case "Tablix":
				case "List":
				case "Table":
				case "Chart":
				case "Bullet":
				case "Sparkline":
				case "BandedList":
					return false;
				default:
					return reportItem.Children.OfType<ReportItemEntry>().All(CanAccept);
			}
		}

		/// <summary>
		/// The type test passes if either the item's type or its designer's type is allowed. A
		/// container item also needs every child accepted, checked recursively. Then the designer
		/// size is clamped to the container's MaximalSize, and the item is refused if clamping
		/// shrank either dimension. Example: an item 3in wide in a container with a 2in maximum
		/// clamps to 2in, so the result is false.
		/// </summary>
		public bool CanAccept(ReportItem value)
		{
			var itemDesigner = Host.GetDesigner(value) as ReportItemDesigner;
			if (value == null || (!CanAccept(value.GetType()) && (itemDesigner == null || !CanAccept(itemDesigner.GetType()))))
				return false;
			if ((object)value is IRdlContainer rdlContainer)
			{
				foreach (var item in rdlContainer.ReportItems)
				{
					if (!CanAccept(item))
						return false;
				}
			}
			DesignSize maximalSize = new DesignSize(itemDesigner.ComponentWidth, itemDesigner.ComponentHeight);
			if (Host.GetDesigner(_reportComponentContainer) is ReportComponentDesigner containerDesigner)
			{
				var size = containerDesigner.MaximalSize;
				var maxSize = new DesignSize(size.Width, size.Height);
				maximalSize = maximalSize.RestrictAtMaxSize(maxSize);
			}
			if (maximalSize.Width < itemDesigner.ComponentWidth ||
				maximalSize.Height < itemDesigner.ComponentHeight)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Validate drag and drop operation
		/// </summary>
		public bool CanAccept(Type type)
		{
			// Any type is allowed outside headers and footers; inside one, the
			// IsItemAllowedInHeaderFooter extension decides.
			if (!IsInHeaderFooter(_reportComponentContainer))
				return true;
			return type.IsItemAllowedInHeaderFooter();
		}

		private IARDesignerService EUDService
		{
			get
			{
				// Resolved through the host once and cached; if it is null, the layout-change
				// hooks below do nothing.
				return _eudService ?? (_eudService = Host.GetService(typeof(IARDesignerService)) as IARDesignerService);
			}
		}

		private bool RaiseLayoutChanging(LayoutChangeType layoutChangeType, string actionName, object item)
		{
			// Starts as true so the change is committed when no service exists; the service can
			// set it to false through the ref parameter to veto the change.
			var committed = true;
			if (EUDService != null)
				EUDService.OnLayoutChanging(layoutChangeType, SelectionType.Control, actionName, item, null, string.Empty, string.Empty, ref committed);
			return committed;
		}

		private void RaiseLayoutChanged(LayoutChangeType layoutChangeType)
		{
			if (EUDService != null)
				EUDService.OnLayoutChanged(layoutChangeType);
		}

		internal bool Add(ReportItem reportItem, DesignPoint point)
		{
			// Keeps the item's current width and height as the requested size.
			return Add(reportItem, point, new DesignSize(reportItem.Width, reportItem.Height));
		}

		/// <summary>
		/// Adds new report item in container on certain place and with defined size.
		/// </summary>
		/// <param name="type">New item type.</param>
		/// <param name="point">New item location.</param>
		/// <param name="size">New item size.</param>
		/// <returns>Created report item.</returns>
		public ReportItem Add(Type type, DesignPoint point, DesignSize size)
		{
			// The type is checked before creation so a disallowed type is never created.
			// initialize=true makes the private Add apply the designer's component defaults. Null
			// means the type was refused, creation failed or the private Add declined.
			if (!CanAccept(type))
				return null;
			var resultReportItem = Host.CreateReportItem(type);
			if (resultReportItem == null)
				return null;
			return Add(resultReportItem, point, size, true) ? resultReportItem : null;
		}

		/// <summary>
		/// Returns the designer's size clamped so the item stays inside the container's MaximalSize
		/// measured from the item's Left and Top. Example: maximum width 6in, Left 5in, width 2in
		/// gives 1in. Returns an empty size when the item has no ReportItemDesigner.
		/// </summary>
		internal DesignSize Resize(ReportItem item)
		{
			if (!(Host.GetDesigner(item) is ReportItemDesigner itemDesigner))
				return new DesignSize();

			var maximalSize = new DesignSize(itemDesigner.ComponentWidth, itemDesigner.ComponentHeight);

			if (Host.GetDesigner(_reportComponentContainer) is ReportComponentDesigner containerDesigner)
			{
				var size = containerDesigner.MaximalSize;
				var maxSize = new DesignSize(size.Width - item.Left, size.Height - item.Top);
				maximalSize = maximalSize.RestrictAtMaxSize(maxSize);
			}
			return maximalSize;
		}

		public bool Remove(ReportItem value)
		{
			// A null argument throws with the parameter name "item". The method returns false if
			// the item isn't in this container, has no designer, its parent control isn't a
			// ReportComponentDesigner, or the change is vetoed.
			if (value == null)
				throw new ArgumentNullException("item");
			if (!_reportComponentContainer.ReportItems.Contains(value))
				return false;
			if (!(Host.GetDesigner(value) is ReportItemDesigner itemDesigner) || !(itemDesigner.Parent is ReportComponentDesigner parentDesigner))
				return false;
			if (!RaiseLayoutChanging(LayoutChangeType.ControlDelete, value.Name, null))
				return false;

			// The glyph outline is captured while the item's glyphs still exist, before the model
			// removal triggers the ItemRemoved handler.
			var outerRect = _behaviorService != null
				? _behaviorService.GetAllGlyphsOutline(itemDesigner)
				: new Rectangle();

			_reportComponentContainer.ReportItems.Remove(value);

			ReportDesignHelpers.RemoveLocalizedResources(value);
			RaiseLayoutChanged(LayoutChangeType.ControlDelete);

			if (_behaviorService != null)
			{
				// Repaints the old outline together with the parent's clip bounds, inflated by the
				// selection frame width so the frame leaves no traces.
				outerRect = Rectangle.Union(outerRect, parentDesigner.ControlGlyph.ClipBounds);
				outerRect.Inflate(ControlBodyGlyph.SelectionFrameSize);
				_behaviorService.Invalidate(outerRect);
			}
			if (_selectionService != null)
			{
				// Only a deleted item that was the sole selection is replaced by a neighbour; any
				// other selection is left as it is.
				if (_selectionService.SelectionCount == 1 && _selectionService.PrimarySelection == value)
				{
					var cmp = GetComponentForSelection(parentDesigner);
					_selectionService.SetSelectedComponents(new IComponent[] { cmp }, SelectionTypes.Replace);
				}
			}
			return true;
		}

		/// <summary>
		/// Selects parent container child instead of selecting last (is positioned above) selected item while deleting (i.e. selecting content of parent container).
		/// </summary>
		private IComponent GetComponentForSelection(IDesigner parentDesigner)
		{
			// For a container designer with child designers, this returns the first child whose
			// item is active, or null if none is active. An empty Designers list falls through. A
			// non-composite parent returns its own component if active, otherwise null. A
			// composite returns the last active item across its container glyphs, or its own
			// component if there is none.
			if (parentDesigner is IReportItemContainerDesigner designer && designer.Designers != null)
			{
				if (designer.Designers.Count > 0)
				{
					// If container has further children the first active one is selected instead of the last selected object
					return designer.Designers.OfType<ReportItemDesigner>().Select(d => d.Component).FirstOrDefault(component => (component as ReportItem).IsActiveItem());
				}
			}
			if (!(parentDesigner is CompositeReportItemDesignerBase compositeDesigner))
			{
				if ((parentDesigner.Component as ReportItem).IsActiveItem())
					return parentDesigner.Component;
				return null;
			}
			var children = compositeDesigner.ContainerGlyphs.OfType<ContainerGlyph>().SelectMany(ch => ch.Container.ReportItems).Where(ci => ci.IsActiveItem()).ToList();

			if (children.Count <= 0)
				return compositeDesigner.Component;
			var cmp = children.Last();
			return cmp;
		}

		public void CopyTo(ReportItemDesigner[] array, int index)
		{
			// Copies the controls, not the report items.
			_layoutContainer.Controls.CopyTo(array, index);
		}

		/// <summary>
		/// Pastes items into this container; cut moves the original instances, while copy adds deep
		/// copies. The source designer comes from the first item. A veto on one item skips only
		/// that item. The method returns true even if every item was skipped.
		/// </summary>
		internal bool TransferItems(ReportItemCollection reportItems, Point delta, bool cut)
		{
			if (reportItems == null)
				throw new ArgumentNullException(nameof(reportItems));
			if (reportItems.Count == 0 || reportItems[0].Parent == null)
				return false;
			var sourceCollecionDesigner = Host.GetParentContainerDesigner(reportItems[0]);
			if (sourceCollecionDesigner == null)
				return false;
			foreach (var originalReportItem in reportItems)
			{
				if (originalReportItem == null || !(Host.GetDesigner(originalReportItem) is ReportItemDesigner itemDesigner))
					continue;
				// The display position is read from the glyph before the cut removes the item from
				// its old container.
				var originalReportItemPosition = itemDesigner.ControlGlyph.Bounds.Location;
				ReportItem prototype;
				SerializedLocalizationResources cachedResources = null;
				Dictionary<string, ReportItem> nameMap = null;
				if (cut)
				{
					prototype = originalReportItem;
					if (!RaiseLayoutChanging(LayoutChangeType.ControlAdd, prototype.Name, prototype))
						continue;
					// For a cut, localization resources and the name map are captured before
					// Delete, then reapplied after the item is added here.
					cachedResources = ReportDesignHelpers.GetSerializedLocalizationResources(originalReportItem);
					nameMap = ReportDesignHelpers.GetItemsMapForLocalizationResources(cachedResources, prototype);
					sourceCollecionDesigner.Delete(originalReportItem);
				}
				else
				{
					var serializeReportItem = ReportDesignHelpers.CopyItemRecursively(originalReportItem);
					prototype = serializeReportItem;
					if (serializeReportItem == null || !RaiseLayoutChanging(LayoutChangeType.ControlAdd, prototype.Name, prototype))
						continue;
				}

				// Example: a glyph at (120,80) with delta (20,30) gives a target of (100,50) in
				// display pixels.
				var newLocation = new Point(originalReportItemPosition.X - delta.X, originalReportItemPosition.Y - delta.Y);
				DesignPoint point;
				var designSurfaceConstraintsService = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(itemDesigner.ControlGlyph.Component.Site, "Unable to retrieve IDesignSurfaceConstraintsService");
				// With snapping to lines, the pixels are converted to twips while keeping each
				// length's original unit. Otherwise ToGridPoint snaps the point to the grid.
				if (designSurfaceConstraintsService.IsSnappingToLine)
				{
					var left = Length.FromTwips(itemDesigner.ConversionService.XToDesignTwips(newLocation.X),
						itemDesigner.ComponentLeft.OriginalUnit);
					var top = Length.FromTwips(itemDesigner.ConversionService.YToDesignTwips(newLocation.Y),
						itemDesigner.ComponentTop.OriginalUnit);

					point = new DesignPoint(left, top);
				}
				else
				{
					point = itemDesigner.ConversionService.ToGridPoint(newLocation);
				}

				var validatedNewLocation = itemDesigner.ValidateComponentLocation(point);
				prototype.Left = validatedNewLocation.Left;
				prototype.Top = validatedNewLocation.Top;

				// In an FPL report the item is pushed back so its far edges fit MaximalSize.
				// Example: maximum width 8in, width 3in, Left 6in gives Left 5in.
				if (Host.GetDesigner(_reportComponentContainer) is ReportComponentDesigner compDesigner &&
					ReportDesignHelpers.IsFplReport(compDesigner.Component))
				{
					var reportSize = compDesigner.MaximalSize;
					if (prototype.Left + prototype.Width > reportSize.Width)
					{
						prototype.Left = reportSize.Width - prototype.Width;
					}

					if (prototype.Top + prototype.Height > reportSize.Height)
					{
						prototype.Top = reportSize.Height - prototype.Height;
					}
				}

				// GetNextZindex returns 0 for an empty container, in which case the item keeps its
				// own ZIndex.
				if (GetNextZindex(_reportComponentContainer) is var zIndex && zIndex > 0)
					prototype.ZIndex = zIndex;

				// Adding to the model raises ItemAdded, so the handler grows bounds, records undo
				// and rebuilds the controls before the designer lookup below.
				_reportComponentContainer.ReportItems.Add(prototype);

				var pasteDesigner = Host.GetDesigner(prototype) as ReportItemDesigner;
				if (cut)
					ReportDesignHelpers.ApplyLocalizationResources(cachedResources, prototype, nameMap);
				if (pasteDesigner == null)
					continue;
				pasteDesigner.SynchronizeWithDesigner();
				// A cut reports ControlMove because the same instance changed containers; a copy
				// reports ControlAdd.
				RaiseLayoutChanged(cut ? LayoutChangeType.ControlMove : LayoutChangeType.ControlAdd);
			}

			// The container is fitted to all children once after the loop; when EnsureBounds makes
			// no change, the whole layout container area is repainted instead.
			GetMinimalBounds(out var minimalPoint, out var minimalSize);
			if (EnsureBounds(minimalPoint, minimalSize) == false)
			{
				if (_behaviorService != null)
					_behaviorService.Invalidate(_behaviorService.ControlRectInAdornerWindow(_layoutContainer));
			}
			if (_selectionService != null)
				_selectionService.SetSelectedComponents(reportItems, SelectionTypes.Replace);
			return true;
		}

		/// <summary>
		/// Returns the control's current pixel location, which can lag the model until visuals
		/// update. maxPos is always Point.Empty.
		/// </summary>
		public Point GetDesignerPosition(ReportItem item, out Point maxPos)
		{
			maxPos = Point.Empty;
			if (!(Host.GetDesigner(item) is ReportItemDesigner itemDesigner))
				return Point.Empty;
			maxPos = Point.Empty;
			return itemDesigner.Location;
		}

		/// <summary>
		/// Unlike GetDesignerPosition, this recomputes the location from the model lengths. maxPos
		/// is always Point.Empty.
		/// </summary>
		public Point GetComponentPosition(ReportItem item, out Point maxPos)
		{
			maxPos = Point.Empty;
			if (!(Host.GetDesigner(item) is ReportItemDesigner itemDesigner))
				return Point.Empty;
			maxPos = Point.Empty;
			return itemDesigner.ConversionService.ToDisplayPoint(itemDesigner.ComponentLeft, itemDesigner.ComponentTop);
		}

		/// <summary>
		/// Acts only when the item is in this container and its designer is a current child
		/// control. Position and size can be refreshed independently, and Bounds is set in one
		/// assignment.
		/// </summary>
		public void RePositionInContainer(ReportItem value, bool updatePosition, bool updateSize)
		{
			ReportItemDesigner itemDesigner;
			if (!_reportComponentContainer.ReportItems.Contains(value) ||
				!(Host.GetDesigner(value) is ReportItemDesigner designer) ||
				!_layoutContainer.Controls.Contains(itemDesigner = designer))
				return;
			var rect = itemDesigner.Bounds;
			if (updatePosition)
			{
				rect.Location = itemDesigner.ConversionService.ToDisplayPoint(itemDesigner.ComponentLeft, itemDesigner.ComponentTop);
			}
			if (updateSize)
			{
				rect.Size = itemDesigner.ConversionService.ToDisplaySize(itemDesigner.ComponentWidth, itemDesigner.ComponentHeight);
			}
			itemDesigner.Bounds = rect;
		}

		/// <summary>
		/// Either argument may be null: a null old instance only adds, and a null new instance only
		/// removes. Removing raises ItemRemoved before DestroyRecursively runs. The designer is
		/// reinitialized when no replacement exists or the type or name differs. The new instance
		/// is sited before adding so the ItemAdded handler can find its designer.
		/// </summary>
		public void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			if (oldInstance != null)
			{
				if (!_reportComponentContainer.ReportItems.Contains(oldInstance))
					throw new ArgumentException($@"Container doesn't have the specified instance", nameof(oldInstance));
				_reportComponentContainer.ReportItems.Remove(oldInstance);
				bool reinitDesigner = newInstance == null || (oldInstance.GetType() != newInstance.GetType()) || (oldInstance.Name != newInstance.Name);
				Host.DestroyRecursively(oldInstance, null, reinitDesigner);
			}
			if (newInstance != null)
			{
				Host.SiteReportComponent(newInstance);
				_reportComponentContainer.ReportItems.Add(newInstance);
			}
		}

		/// <summary>
		/// Grows the container to the bounding box of its children without nesting into
		/// grandchildren.
		/// </summary>
		internal void ValidateBounds()
		{
			GetMinimalBounds(out var point, out var size);
			EnsureBounds(point, size);
		}

		internal void EnsureBounds()
		{
			EnsureBounds(out var point, out var size);
		}

		/// <summary>
		/// Works bottom-up. It starts from the container's own rectangle (zero for a non-ReportItem
		/// container), lets nested containers fit themselves first, then widens the size to the
		/// right and bottom edges of every child. Example: a 2in-wide container with a child at
		/// Left 1.5in and width 1in grows to 2.5in. It does nothing when no ReportComponentDesigner
		/// exists.
		/// </summary>
		internal void EnsureBounds(out DesignPoint point, out DesignSize size)
		{
			if (_reportComponentContainer is ReportItem containerItem)
			{
				point = new DesignPoint(containerItem.Left, containerItem.Top);
				size = new DesignSize(containerItem.Width, containerItem.Height);
			}
			else
			{
				point = new DesignPoint();
				size = new DesignSize();
			}

			if (!(Host.GetDesigner(_reportComponentContainer) is ReportComponentDesigner parentDesigner))
				return;
			foreach (var child in _reportComponentContainer.ReportItems)
			{
				DesignPoint childPoint;
				DesignSize childSize;
				if (Host.GetDesigner(child) is IReportItemContainerDesigner container &&
					container.Designers != null)
				{
					container.Designers.EnsureBounds(out childPoint, out childSize);
				}
				else
				{
					childPoint = new DesignPoint(child.Left, child.Top);
					childSize = new DesignSize(child.Width, child.Height);
				}
				if (size.Width < childPoint.Left + childSize.Width ||
					size.Height < childPoint.Top + childSize.Height)
				{
					size = new DesignSize(
						size.Width < childPoint.Left + childSize.Width ? childPoint.Left + childSize.Width : size.Width,
						size.Height < childPoint.Top + childSize.Height ? childPoint.Top + childSize.Height : size.Height);
				}
			}
			// Ensure Parent container bounds that might be caluclated when inserting component into container at specific coordinates
			// We need to do it in case of drag&drop when we do not have validation on drag stage
			parentDesigner.EnsureBounds(size);
		}

		/// <summary>
		/// Returns false without resizing while validation is suppressed, for a top-level
		/// container, or when the designer isn't a container designer or its glyph behavior forbids
		/// auto-resize. The required extent is point plus size, with a negative size clamped to
		/// zero. Example: Top 1in with height -0.5in requires 1in. TransferItems relies on a false
		/// result to repaint.
		/// </summary>
		internal bool EnsureBounds(DesignPoint point, DesignSize size)
		{
			if (SuppressValidation)
				return false;
			if (_reportComponentContainer.Parent == null)
				return false;
			if (!(Host.GetDesigner(_reportComponentContainer) is ReportComponentDesigner designer))
				return false;
			if (!(designer is IReportItemContainerDesigner) ||
				(designer is ReportItemDesigner && designer.ControlGlyph != null && designer.ControlGlyph.Behavior != null && !designer.ControlGlyph.Behavior.CanAutoResizeGlyph(designer.ControlGlyph)))
				return false;

			var minimalHeight = point.Top + Length.FromTwips(Math.Max(0f, size.Height.ToTwips()), size.Height.OriginalUnit);
			var minimalWidth = point.Left + Length.FromTwips(Math.Max(0f, size.Width.ToTwips()), size.Width.OriginalUnit);

			return designer.EnsureBounds(minimalWidth, minimalHeight);
		}

		/// <summary>
		/// Grows this container to cover a child and carries the growth up to ancestors. Each
		/// dimension keeps the larger of its current and required value. Example: a 2×1in designer
		/// whose child needs 1.5×1.5in becomes 2×1.5in. Nothing changes when both dimensions
		/// already fit.
		/// </summary>
		internal void NotifyChildBoundsUpdate(ReportItem child, DesignPoint point, DesignSize size)
		{
			if (_reportComponentContainer.Parent == null)
			{
				return;
			}

			if (!(Host.GetDesigner(_reportComponentContainer) is ReportComponentDesigner designer))
			{
				return;
			}

			if (!(designer is IReportItemContainerDesigner) ||
				(designer is ReportItemDesigner &&
				 designer.ControlGlyph != null &&
				 designer.ControlGlyph.Behavior != null &&
				 !designer.ControlGlyph.Behavior.CanAutoResizeGlyph(designer.ControlGlyph)))
			{
				return;
			}

			var minimalHeight = point.Top + Length.FromTwips(Math.Max(0f, size.Height.ToTwips()), size.Height.OriginalUnit);
			var minimalWidth = point.Left + Length.FromTwips(Math.Max(0f, size.Width.ToTwips()), size.Width.OriginalUnit);
			if (designer.ComponentHeight >= minimalHeight && designer.ComponentWidth >= minimalWidth)
			{
				return;
			}

			var newHeight = designer.ComponentHeight < minimalHeight ? minimalHeight : designer.ComponentHeight;
			var newWidth = designer.ComponentWidth < minimalWidth ? minimalWidth : designer.ComponentWidth;
			// The size parameter is reused so the parent is told this container's new size.
			designer.SetShadowProperty("ComponentSize", size = new DesignSize(newWidth, newHeight));
			if (!(_reportComponentContainer is ReportItem ri))
			{
				return;
			}

			// The parent is found first from the model parent's designer, then from the control's
			// parent.
			var parentDesigner = Host.GetDesigner(ri.Parent) as IReportItemCompositeDesigner ??
								 designer.Parent as IReportItemCompositeDesigner;
			if (parentDesigner != null)
			{
				parentDesigner.NotifyChildBoundsUpdate(
					ri,
					new DesignPoint(ri.Left, ri.Top),
					size);
			}
		}

		/// <summary>
		/// The bounds are in the layout container's parent coordinates, so they are shifted into
		/// local pixels, grown to cover all child controls, then shifted back. Example: container
		/// at (10,10), bounds (10,10,50,50), children spanning to (80,40), result (10,10,80,50).
		/// With no children the bounds are returned unchanged.
		/// </summary>
		internal Rectangle EnsureFitMinimalDesignersBounds(Rectangle bounds)
		{
			if (_layoutContainer.Controls.Count == 0)
				return bounds;
			var r = GetMinimumDesignersBounds();
			var rect = new Rectangle(bounds.Location, bounds.Size);
			rect.Offset(-_layoutContainer.Left, -_layoutContainer.Top);
			if (rect.Left > r.Left || rect.Top > r.Top)
			{
				if (rect.Left > r.Left)
				{
					rect.Width += rect.Left - r.Left;
					rect.X = r.Left;
				}

				if (rect.Top > r.Top)
				{
					rect.Height += rect.Top - r.Top;
					rect.Y = r.Top;
				}
			}
			if (rect.Right < r.Right)
			{
				rect.Width = r.Right - rect.Left;
			}

			if (rect.Bottom < r.Bottom)
			{
				rect.Height = r.Bottom - rect.Top;
			}
			rect.Offset(_layoutContainer.Left, _layoutContainer.Top);
			return rect;
		}

		// The result minimalPoint could have negative corrdinates
		private void GetContainedItemsBounds(
			out Length minimalLeft, out Length maximalRight,
			out Length minimalTop, out Length maximalBottom)
		{
			// Default Length values act as "not set yet" through IsUndefined; with no items all
			// four stay at that value. Fixed-size items use their fixed size. A negative width or
			// height swaps which edge is the minimum. Example: Left 2in with width -1in spans 1in
			// to 2in.
			minimalLeft = new Length();
			maximalRight = new Length();
			minimalTop = new Length();
			maximalBottom = new Length();

			// Get bounds of the whole secitons content
			foreach (var it in _reportComponentContainer.ReportItems)
			{
				var itemSize = it.IsFixedSizeApplicable() ? it.GetFixedSize(new DesignSize(it.Width, it.Height)) : new DesignSize(it.Width, it.Height);
				if (itemSize.Width.ToTwips() >= 0)
				{
					if (minimalLeft.IsUndefined || minimalLeft > it.Left)
						minimalLeft = it.Left;
					if (maximalRight.IsUndefined || it.Left + itemSize.Width > maximalRight)
						maximalRight = it.Left + itemSize.Width;
				}
				else
				{
					if (minimalLeft.IsUndefined || it.Left + itemSize.Width < minimalLeft)
						minimalLeft = it.Left + itemSize.Width;
					if (maximalRight.IsUndefined || it.Left > maximalRight)
						maximalRight = it.Left;
				}

				if (itemSize.Height.ToTwips() >= 0)
				{
					if (minimalTop.IsUndefined || minimalTop > it.Top)
						minimalTop = it.Top;
					if (maximalBottom.IsUndefined || it.Top + itemSize.Height > maximalBottom)
						maximalBottom = it.Top + itemSize.Height;
				}
				else
				{
					if (minimalTop.IsUndefined || it.Top + itemSize.Height < minimalTop)
						minimalTop = it.Top + itemSize.Height;
					if (maximalBottom.IsUndefined || it.Top > maximalBottom)
						maximalBottom = it.Top;
				}
			}
		}

		// The result minimalPoint could have negative corrdinates
		internal void GetMinimalBounds(out DesignPoint minimalPoint, out DesignSize minimalSize)
		{
			// The size is the extent between the outermost edges, so it excludes empty space to
			// the left of or above the items.
			GetContainedItemsBounds(out var minimalLeft, out var maximalRight, out var minimalTop, out var maximalBottom);
			minimalPoint = new DesignPoint(minimalLeft, minimalTop);
			minimalSize = new DesignSize(maximalRight - minimalLeft, maximalBottom - minimalTop);
		}

		internal DesignSize GetMinimalContainerSize()
		{
			// Measures from the container's origin, so empty space before the items counts.
			// Example: items spanning 1in to 3in need a 3in width.
			GetContainedItemsBounds(out _, out var maximalRight, out _, out var maximalBottom);
			return new DesignSize(maximalRight, maximalBottom);
		}

		/// <summary>
		/// Works in pixels over the child controls, using -1 as the unset marker for each edge.
		/// </summary>
		internal Rectangle GetMinimumDesignersBounds()
		{
			if (_layoutContainer.Controls.Count == 0)
				return new Rectangle();
			var left = -1;
			var top = -1;
			var right = -1;
			var bottom = -1;
			foreach (Control control in _layoutContainer.Controls)
			{
				if (left < 0 || left > control.Left)
					left = control.Left;
				if (top < 0 || top > control.Top)
					top = control.Top;
				if (right < 0 || control.Left + control.Width > right)
					right = control.Left + control.Width;
				if (bottom < 0 || control.Top + control.Height > bottom)
					bottom = control.Top + control.Height;
			}
			return new Rectangle(left, top, right - left, bottom - top);
		}

		internal void Offset(Point delta)
		{
			// Moves only the controls; the model is unchanged, so the next
			// UpdateContainedItemVisuals puts them back at their model positions.
			foreach (Control control in _layoutContainer.Controls)
			{
				if (control == null)
					continue;
				control.Location = new Point(control.Location.X + delta.X, control.Location.Y + delta.Y);
			}
		}
		#endregion

		#region private methods

		/// <summary>
		/// Refuses negative positions. The steps run in order: veto check, position, designer
		/// lookup, preferred size for an empty size, clamp to MaximalSize minus the position, next
		/// ZIndex, defaults, model add, then selection. Example: maximum width 8in, Left 7in,
		/// requested 2in gives 1in.
		/// </summary>
		private bool Add(ReportItem reportItem, DesignPoint point, DesignSize size, bool initialize = false)
		{
			if (!CanAccept(reportItem) || point.Top < Length.Zero || point.Left < Length.Zero)
				return false;
			if (_reportComponentContainer == null)
				throw new InvalidOperationException(@"_reportComponentContainer is null");
			if (!RaiseLayoutChanging(LayoutChangeType.ControlAdd, reportItem.Name, reportItem))
				return false;
			reportItem.Left = point.Left;
			reportItem.Top = point.Top;

			if (!(Host.GetDesigner(reportItem) is ReportItemDesigner itemDesigner))
				return false;
			if (size == DesignSize.Empty)
			{
				size = itemDesigner.GetPreferableComponentSize();
			}
			if (Host.GetDesigner(_reportComponentContainer) is ReportComponentDesigner containerDesigner)
			{
				var maximalSize = containerDesigner.MaximalSize;
				var maximalItemSize = new DesignSize(maximalSize.Width - reportItem.Left, maximalSize.Height - reportItem.Top);
				size = itemDesigner.RestrictAtMaxSize(size, maximalItemSize);
			}
			reportItem.Width = size.Width;
			reportItem.Height = size.Height;

			if (GetNextZindex(_reportComponentContainer) is var zIndex && zIndex > 0)
				reportItem.ZIndex = zIndex;

			if (initialize)
				itemDesigner.InitializeComponentDefaults();

			// Adding raises ItemAdded, whose handler grows bounds, records the undo unit and
			// rebuilds the controls.
			_reportComponentContainer.ReportItems.Add(reportItem);

			itemDesigner.Select();
			RaiseLayoutChanged(LayoutChangeType.ControlAdd);
			if (_selectionService != null)
				_selectionService.SetSelectedComponents(new[] { reportItem }, SelectionTypes.Replace);
			if (_behaviorService != null)
				_behaviorService.Invalidate(itemDesigner.ControlGlyph.ClipBounds);
			return true;
		}

		private static bool IsInHeaderFooter(IReportComponent reportComponent)
		{
			// Walks the Parent chain up to null; true if the component or any ancestor is a
			// PageHeaderFooter.
			return reportComponent != null && (reportComponent is PageHeaderFooter || IsInHeaderFooter(reportComponent.Parent));
		}

		/// <summary>
		/// Returns one more than the highest ZIndex, or 0 if there are no items, or only nulls or
		/// negative indices. Example: [0,4,2] gives 5.
		/// </summary>
		private static int GetNextZindex(IRdlContainer parent)
		{
			var result = 0;
			var size = parent.ReportItems.Count;
			for (var i = 0; i < size; i++)
			{
				if (parent.ReportItems[i] != null && parent.ReportItems[i].ZIndex >= result)
				{
					result = parent.ReportItems[i].ZIndex + 1;
				}
			}
			return result;
		}

		private static void SetZIndex(ReportItem item, int newIndex)
		{
			// Sets the value through the TypeDescriptor property; if no ZIndex property is found,
			// nothing happens.
			var property = TypeDescriptor.GetProperties(item.GetType())["ZIndex"];
			property?.SetValue(item, newIndex);
		}

		/// <summary>
		/// Moving up assigns max+1 even to an item already at the top, because the test includes
		/// equality. Example: moving 2 up in [0,1,2] gives 3. Moving down assigns min-1; if that is
		/// negative, the item gets 0 and every other item moves up one. Example: moving 2 down in
		/// [0,1,2] gives [1,2,0].
		/// </summary>
		private static void AdjustZorder(IRdlContainer parent, ReportItem item, bool moveUp)
		{
			var itemIndex = item.ZIndex;
			var newIndex = itemIndex;
			if (moveUp)
			{
				var maxIDx = parent.ReportItems.Select(p => p.ZIndex).Max();
				if (itemIndex <= maxIDx)
					newIndex = maxIDx + 1;
			}
			else
			{
				var minIdx = parent.ReportItems.Select(p => p.ZIndex).Min();
				if (itemIndex >= minIdx)
				{
					newIndex = minIdx - 1;
					if (newIndex < 0)
					{
						newIndex = 0;
						EnumerableExtensions3.ForEach(parent.ReportItems, child =>
						{
							if (!ReferenceEquals(child, item))
								SetZIndex(child, child.ZIndex + 1);
						});
					}
				}
			}

			SetZIndex(item, newIndex);
		}

		private bool SuppressValidation
		{
			get
			{
				// True only when the layout container is itself a ReportComponentDesigner that
				// suppresses validation or has an undo in progress.
				var rcDesigner = _layoutContainer as ReportComponentDesigner;
				return rcDesigner != null && (rcDesigner.SuppressValidation || rcDesigner.UndoService.UndoInProgress);
			}
		}

		private void ReportItems_ItemAddedHandler(object sender, ReportItemCollectionEventArgs e)
		{
			if (e == null)
				return;
			// While the host is loading, bound growth and undo are skipped, but the notification
			// and rebuild below still happen.
			if (!Host.Loading)
			{
				if (e.Value != null)
				{
					var value = new DesignSize(e.Value.Width, e.Value.Height);
					// Fixed-size items are measured by the glyph's FixedSize so container growth
					// matches what is drawn.
					if (e.Value.IsFixedSizeApplicable())
					{
						if (_host.GetDesigner(e.Value) is IFixedSizeDesigner designer &&
							designer.FixedSizeGlyph != null)
						{
							value = designer.FixedSizeGlyph.FixedSize;
						}
					}
					EnsureBounds(new DesignPoint(e.Value.Left, e.Value.Top), value);

					if (_undoService.CanAddUndoUnit)
						_undoService.AddUndoUnit(new ComponentAddRemoveUndoUnit(e.Value));
				}
			}
			_notificationService.OnComponentAdded(_reportComponentContainer, e.Value);
			UpdateVisuals();
		}

		private void ReportItems_ItemRemovedHandler(object sender, ReportItemCollectionEventArgs e)
		{
			// The false flag marks the undo unit as a removal.
			if (_undoService.CanAddUndoUnit)
				_undoService.AddUndoUnit(new ComponentAddRemoveUndoUnit(e.Value, false));
			_notificationService.OnComponentRemoved(_reportComponentContainer, e.Value);
			// Inside a transaction, only this item's control is removed now; the full rebuild
			// waits for Host_TransactionClosed.
			if (Host.InTransaction)
			{
				_updateVisualsPending = true;
				_layoutContainer.Controls.Remove(_host.GetDesigner(e.Value) as Control);
				return;
			}
			UpdateVisuals();
		}

		/// <summary>
		/// Runs for each control removed from the layout container and removes its adorner glyphs;
		/// a child that isn't a ReportComponentDesigner is passed as null.
		/// </summary>
		private void DesignerRemoved(object sender, ControlEventArgs e)
		{
			if (_behaviorService != null)
				_behaviorService.RemoveFromDefaultAdorner(e.Control as ReportComponentDesigner);
		}

		private void Host_TransactionClosed(object sender, DesignerTransactionCloseEventArgs e)
		{
			// Returns while an enclosing transaction is still open, so the deferred rebuild runs
			// once, after the outermost one closes.
			if (Host.InTransaction)
				return;
			if (!_updateVisualsPending)
				return;
			_updateVisualsPending = false;
			UpdateVisuals();
		}

		/// <summary>
		/// The same three subscriptions are undone in DetachEvents, which Dispose calls.
		/// </summary>
		private void AttachEvents()
		{
			if (_reportComponentContainer.ReportItems != null)
			{
				_reportComponentContainer.ReportItems.ItemAdded += ReportItems_ItemAddedHandler;
				_reportComponentContainer.ReportItems.ItemRemoved += ReportItems_ItemRemovedHandler;
			}

			if (_layoutContainer != null)
				_layoutContainer.ControlRemoved += DesignerRemoved;
			Host.TransactionClosed += Host_TransactionClosed;
		}

		private void DetachEvents()
		{
			if (_reportComponentContainer.ReportItems != null)
			{
				_reportComponentContainer.ReportItems.ItemAdded -= ReportItems_ItemAddedHandler;
				_reportComponentContainer.ReportItems.ItemRemoved -= ReportItems_ItemRemovedHandler;
			}

			if (_layoutContainer != null)
				_layoutContainer.ControlRemoved -= DesignerRemoved;
			Host.TransactionClosed -= Host_TransactionClosed;
		}

		#endregion

		#region ICollection Members
		/// <summary>
		/// Each ICollection member delegates to the layout container's Controls.
		/// </summary>
		public bool IsSynchronized => ((ICollection)_layoutContainer.Controls).IsSynchronized;

		public int Count => _layoutContainer.Controls.Count;

		public void CopyTo(Array array, int index)
		{
			_layoutContainer.Controls.CopyTo(array, index);
		}

		public object SyncRoot => ((ICollection)_layoutContainer.Controls).SyncRoot;

		#endregion

		#region IEnumerable Members
		public IEnumerator GetEnumerator()
		{
			return _layoutContainer.Controls.GetEnumerator();
		}
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			if (_isDisposed)
				return;
			// Disposes from a snapshot array because disposing a child control removes it from its
			// parent's Controls. The layout container itself is not disposed.
			foreach (var c in _layoutContainer.Controls.Cast<Control>().ToArray())
				((Control)c).Dispose();
			_layoutContainer.Controls.Clear();
			DetachEvents();
			_isDisposed = true;
		}
		#endregion
	}
}
