/*
 * Hosts report items inside one or more container glyphs and keeps their designer controls, the
 * designer's own size and its ancestors in step. The glyph at DefaultGlyphIndex receives all adds,
 * drops and transfers. Child controls are placed by turning an item's design Left/Top into display
 * pixels and adding the offset of its container glyph relative to this control. After content is
 * added or moved, ValidateBounds and NotifyChildBoundsUpdate can only enlarge the component, and
 * they pass each enlargement up to the parent composite designer. The body glyph paints the
 * background outside the container glyph areas, and disposal releases any container glyph that
 * implements IDisposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	abstract class CompositeReportItemDesignerBase : ReportItemDesigner, IReportItemCompositeDesigner
	{
		#region Fields

		/// <summary>
		/// DefaultGlyph reads this field directly, while every other member goes through the
		/// virtual ContainerGlyphs property. An override of ContainerGlyphs that returns a
		/// different collection is therefore not seen by DefaultGlyph.
		/// </summary>
		private readonly Behavior.GlyphCollection _containerGlyphs;

		#endregion

		#region CompositeActionList

		/// <summary>
		/// Builds the smart-tag list from the shadow property descriptors that IsDesignerProperty
		/// admits for the item's runtime type. Command items are appended by InferCommandItems even
		/// when ReportItem is null.
		/// </summary>
		private sealed class CompositeActionList : ComponentActionList
		{
			private readonly CompositeReportItemDesignerBase designer;

			public CompositeActionList(CompositeReportItemDesignerBase designer) : base(designer) => this.designer = designer;

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection();

				if (designer.ReportItem != null)
				{
					Type reportItemType = designer.ReportItem.GetType();
					foreach (PropertyDescriptor pDesc in designer.ShadowProperties.PropertyDescriptors)
					{
						// The owner is chosen from the descriptor's ComponentType. Properties
						// declared on a composite designer type are bound to the designer, and all
						// others to the report item itself.
						if (IsDesignerProperty(pDesc, reportItemType))
							items.Add(new PropertyActionItem(pDesc,
								typeof(CompositeReportItemDesignerBase).IsAssignableFrom(pDesc.ComponentType)
									? (IComponent) designer : designer.ReportItem));
					}
				}
				InferCommandItems(this, items);
				return items;
			}
		}

		#endregion

		#region Constructor
		protected CompositeReportItemDesignerBase() => _containerGlyphs = new Behavior.GlyphCollection();
		#endregion

		#region Public Methods

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			ActionLists.Add(new CompositeActionList(this));
		}

		#endregion

		#region Private Methods

		protected internal virtual Behavior.GlyphCollection ContainerGlyphs => _containerGlyphs;

		#endregion

		#region ListDesigner Overrides
		/// <summary>
		/// Returns a new collection on each call: the container glyphs first, then the body glyph.
		/// </summary>
		public override Behavior.GlyphCollection GetDefaultGlyphs()
		{
			Behavior.GlyphCollection glyphs = new Behavior.GlyphCollection();
			glyphs.AddRange(ContainerGlyphs);
			glyphs.Add(ControlGlyph);
			return glyphs;
		}

		/// <summary>
		/// Created on first access and cached in _controlGlyph.
		/// </summary>
		public override Glyph ControlGlyph => _controlGlyph ?? (_controlGlyph = new ReportItemBodyGlyph(BehaviorService, this));

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// React only if the rearranged Control is this Control
			if (levent.AffectedControl != this)
				return;

			UpdateChildDesignerLocations();
		}

		/// <summary>
		/// Only child controls that are ReportItemDesigners, and whose item lies in some container
		/// glyph, are moved. Their Location is assigned only when it differs from the computed
		/// point.
		/// </summary>
		protected void UpdateChildDesignerLocations()
		{
			foreach (Control control in Controls)
			{
				var designer = control as ReportItemDesigner;
				if (designer == null)
					continue;

				var container = GetContainerGlyphForItem(designer.ReportItem);
				Glyph glyph = container;
				if (container == null)
					continue;
				var left = designer.ReportItem.Left;
				var top = designer.ReportItem.Top;
				// A line with a negative width or height is drawn back from its start point, so
				// its visual top-left is moved by that extent. For example, Left 2in with Width
				// -1in gives a left edge of 1in.
				if (designer is LineDesigner)
				{
					if (designer.ReportItem.Width.ToTwips() < 0)
						left += designer.ReportItem.Width;
					if (designer.ReportItem.Height.ToTwips() < 0)
						top += designer.ReportItem.Height;
				}
				var displayPoint = ConversionService.ToDisplayPoint(left, top);
				var offsetPoint = GetGlyphOffset(glyph);
				var newPoint = new Point(offsetPoint.X + displayPoint.X, offsetPoint.Y + displayPoint.Y);
				if (control.Location != newPoint)
					control.Location = newPoint;
			}
		}

		/// <summary>
		/// Always 0 here, and the setter discards its value, so only an override can select another
		/// glyph as DefaultGlyph.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal virtual int DefaultGlyphIndex
		{
			get { return 0; }
			set { }
		}

		private bool _isDisposed = false;
		#endregion

		#region IReportItemCompositeDesigner implementation
		/// <summary>
		/// Unlike the Type-based Add, this does not check DefaultGlyph for null. Bounds are
		/// validated only when the container accepted the item.
		/// </summary>
		bool IReportItemCompositeDesigner.Add(ReportItem item, DesignPoint point)
		{
			if (DefaultGlyph.Container.Add(item, point))
			{
				ValidateBounds();
				return true;
			}
			return false;
		}

		public virtual ReportItem Add(Type itemType)
		{
			return Add(itemType, default(DesignPoint), default(DesignSize));
		}

		/// <summary>
		/// Returns null when there is no default glyph, when its container rejects the type, or
		/// when the container returns null. Only a non-null result triggers ValidateBounds.
		/// </summary>
		public virtual ReportItem Add(Type type, DesignPoint point, DesignSize size)
		{
			if (DefaultGlyph == null || !DefaultGlyph.Container.CanAccept(type))
				return null;
			var result = DefaultGlyph.Container.Add(type, point, size);
			if (result != null)
				ValidateBounds();
			return result;
		}

		/// <summary>
		/// The first container glyph that holds the item performs the deletion. Returns false when
		/// no glyph holds it.
		/// </summary>
		public virtual bool Delete(ReportItem item)
		{
			foreach (ContainerGlyph glyph in ContainerGlyphs)
				if (glyph.Container.Contains(item))
					return glyph.Container.Delete(item);
			return false;
		}

		public virtual bool Contains(ReportItemDesigner itemDesigner)
		{
			return DesignerHelper.IsParentOf(this, itemDesigner);
		}

		/// <summary>
		/// The point must fall inside the default glyph's bounds before the data itself is checked.
		/// </summary>
		public virtual CompositionCapabilities CanAccept(Point point, object data)
		{
			if (DefaultGlyph == null || !DefaultGlyph.Bounds.Contains(point))
				return new CompositionCapabilities(false, false);
			return CanAccept(data);
		}

		public virtual CompositionCapabilities CanAccept(object data)
		{
			if (DefaultGlyph == null)
				return new CompositionCapabilities(false, false);
			// Data is offered to the container only when it is non-null, a designer host exists,
			// and the data either has no content placeholder or this designer may accept
			// placeholders.
			if ((data != null)
			    && (GetDesignerHost() is IDesignerHost host)
			    && (!DesignerHelper.DataContainsContentPlaceHolder(host, data)
			        || DesignerHelper.CanAcceptContentPlaceHolders(host, this)))
				return new CompositionCapabilities(DefaultGlyph.Container.CanAccept(data));
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Takes the union of the minimal content bounds of all container glyphs. Each glyph's
		/// pixel offset is converted, with rounding, into the unit of the location before it is
		/// added. Example: contents at (0.5in, 0.5in) size 1x1 and at (2in, 0.25in) size 1x2 give
		/// left 0.5, top 0.25, right 3, bottom 2.25, so SetBounds receives a size of 2.5 x 2.
		/// </summary>
		public virtual void ValidateBounds()
		{
			Length minimumLeft = new Length();
			Length maximumRight = new Length();
			Length minimumTop = new Length();
			Length maximumBottom = new Length();
			DesignPoint location;
			DesignSize size;
			foreach (ContainerGlyph glyph in ContainerGlyphs)
			{
				glyph.Container.GetMinimalBounds(out location, out size);
				var glyphOffset = GetGlyphOffset(glyph);
				location = new DesignPoint(location.Left + ConversionService.XToRoundedDesignLength(glyphOffset.X, location.Left.OriginalUnit),
					location.Top + ConversionService.YToRoundedDesignLength(glyphOffset.Y, location.Top.OriginalUnit));
				// An undefined bound lets the first glyph seed each extreme.
				if (minimumLeft.IsUndefined || minimumLeft > location.Left)
					minimumLeft = location.Left;
				if (minimumTop.IsUndefined || minimumTop > location.Top)
					minimumTop = location.Top;
				if (maximumRight.IsUndefined || location.Left + size.Width > maximumRight)
					maximumRight = location.Left + size.Width;
				if (maximumBottom.IsUndefined || location.Top + size.Height > maximumBottom)
					maximumBottom = location.Top + size.Height;
			}
			// The requested size is the content span in both directions. With no container glyphs
			// every bound stays undefined.
			SetBounds(
				new DesignPoint(minimumLeft, minimumTop),
				new DesignSize(maximumRight - minimumLeft, maximumBottom - minimumTop));
		}

		/// <summary>
		/// Only grows the component. newRight holds the required bottom edge and is compared with
		/// the height, while newLeft holds the required right edge and is compared with the width.
		/// Example: a 2x1 component with location (0.5, 0.25) and size (2.5, 2) becomes 3 x 2.25.
		/// If both edges already fit, nothing changes.
		/// </summary>
		public virtual void SetBounds(DesignPoint location, DesignSize size)
		{
			Length newRight = location.Top + size.Height;
			Length newLeft = location.Left + size.Width;
			if (ComponentHeight < newRight || ComponentWidth < newLeft)
			{
				Length newHeight = ComponentHeight < newRight ? newRight : ComponentHeight;
				Length newWidth = ComponentWidth < newLeft ? newLeft : ComponentWidth;

				// size is reassigned so the parent receives the enlarged size, not the requested
				// one. The parent then repeats the same growth rule, so the resize cascades
				// upward.
				SetShadowProperty(nameof(ComponentSize), size = new DesignSize(newWidth, newHeight));

				if (ReportItem.Parent != null && GetDesignerHost()
					.GetDesigner(ReportItem.Parent) is IReportItemCompositeDesigner reportItemCompositeDesigner)
					reportItemCompositeDesigner.SetBounds(new DesignPoint(ReportItem.Left, ReportItem.Top),
						size);
			}
		}

		/// <summary>
		/// Applies the same growth rule as SetBounds, but cascades through the parent's
		/// NotifyChildBoundsUpdate and passes this item as the child. The item argument itself is
		/// not read here.
		/// </summary>
		public virtual void NotifyChildBoundsUpdate(ReportItem item, DesignPoint location, DesignSize size)
		{
			Length newRight = location.Top + size.Height;
			Length newLeft = location.Left + size.Width;
			if (ComponentHeight < newRight || ComponentWidth < newLeft)
			{
				Length newHeight = ComponentHeight < newRight ? newRight : ComponentHeight;
				Length newWidth = ComponentWidth < newLeft ? newLeft : ComponentWidth;

				SetShadowProperty(nameof(ComponentSize), size = new DesignSize(newWidth, newHeight));

				if (ReportItem.Parent != null && GetDesignerHost()
					.GetDesigner(ReportItem.Parent) is IReportItemCompositeDesigner reportItemCompositeDesigner)
					reportItemCompositeDesigner.NotifyChildBoundsUpdate(ReportItem,
						new DesignPoint(ReportItem.Left, ReportItem.Top), size);
			}
		}

		/// <summary>
		/// Moves (cut) or copies items into this designer's default container, placing each
		/// relative to the display point location. The source container is resolved from the first
		/// item only. A null collection throws; an empty one, or one whose first item has no
		/// parent, returns false.
		/// </summary>
		public virtual bool TransferItems(ReportItemCollection reportItems, Point location, bool isCut)
		{
			if (reportItems == null)
				throw new ArgumentNullException(nameof(reportItems));
			if (reportItems.Count == 0 || reportItems[0].Parent == null)
				return false;
			var designerHost = GetDesignerHost();
			var target = DesignerHelper.GetParentContainerDesigner(designerHost, reportItems[0]);
			if (target == null)
				return false;
			foreach (var item in reportItems)
			{
				if (item == null)
					continue;
				if (!(designerHost.GetDesigner(item) is ReportItemDesigner designer))
					continue;
				// The source body glyph position minus location gives the drop point in display
				// pixels.
				var offset = designer.ControlGlyph.Bounds.Location;
				SerializedLocalizationResources resources = null;
				Dictionary<string, ReportItem> resourceMappings = null;
				ReportItem targetItem;
				if (isCut)
				{
					targetItem = item;
					// A cut can be vetoed by the layout-changing event. Localization resources are
					// captured before the item leaves its source container, so they can be
					// reapplied after it is re-added.
					if (!RaiseLayoutChanging(LayoutChangeType.ControlMove, targetItem.Name, targetItem, null))
						continue;
					resources = DesignerHelper.GetSerializedLocalizationResources(item);
					resourceMappings = DesignerHelper.GetItemsMapForLocalizationResources(resources, targetItem);
					target.Delete(item);
				}
				else
				{
					// A copy is skipped when CopyItemRecursively yields null or the add is vetoed.
					if (!((targetItem = DesignerHelper.CopyItemRecursively(item)) is  { } && RaiseLayoutChanging(LayoutChangeType.ControlAdd, targetItem.Name, targetItem, null)))
						continue;
				}
				var relativeLocation = new Point(offset.X - location.X, offset.Y - location.Y);
				DesignPoint dropLocation;
				// When snapping to lines, pixels are converted directly in this component's units.
				// Otherwise the point is snapped to the grid.
				if (DesignerHelper.GetService<SnappingService>(designer.ControlGlyph.Component.Site, "Unable to retrieve IDesignSurfaceConstraintsService").IsSnappingToLine)
				{
					Length dropX = ConversionService.DisplayXToDesignX(relativeLocation.X, this.ComponentLeft.OriginalUnit);
					Length dropY = ConversionService.DisplayYToDesignY(relativeLocation.Y, this.ComponentTop.OriginalUnit);
					dropLocation = new DesignPoint(dropX, dropY);
				}
				else
					dropLocation = ConversionService.ToGridPoint(relativeLocation);
				
				// The source designer validates the location and FixLocationAndSize clamps it
				// before the item is added. The designer is then looked up again, because for a
				// copy the earlier designer belongs to the source item.
				var newLocation = designer.ValidateComponentLocation(dropLocation);
				targetItem.Left = newLocation.Left;
				targetItem.Top = newLocation.Top;
				FixLocationAndSize(targetItem);
				DefaultGlyph.Container.ReportItems.Add(targetItem);
				designer = designerHost.GetDesigner(targetItem) as ReportItemDesigner;

				if (isCut)
					DesignerHelper.ApplyLocalizationResources(resources, targetItem, resourceMappings);
				if (designer == null) continue;
				designer.SynchronizeWithDesigner();
				RaiseLayoutChanged(isCut ? LayoutChangeType.ControlMove : LayoutChangeType.ControlAdd);
			}

			// Bounds are validated once after the loop. The selection is replaced with the
			// collection passed in, which for a copy holds the source items. Returns true even if
			// every item was skipped.
			ValidateBounds();
			if (BehaviorService != null)
				BehaviorService.Invalidate(ControlGlyph.Bounds);
			if (SelectionService != null)
				SelectionService.SetSelectedComponents(reportItems, SelectionTypes.Replace);
			return true;
		}

		/// <summary>
		/// Moves the item back so that its far edges stay within MaximalSize, without resizing it.
		/// For example, a maximum width of 8in with Left 7.5 and Width 1 gives Left 7. The position
		/// can become negative when the item is larger than the maximum.
		/// </summary>
		protected virtual void FixLocationAndSize(ReportItem item)
		{
			var size = MaximalSize;
			if (item.Left + item.Width > size.Width)
				item.Left = size.Width - item.Width;
			if (item.Top + item.Height > size.Height)
				item.Top = size.Height - item.Height;
		}

		/// <summary>
		/// Returns the child control's current Location, with the glyph offset returned through
		/// offset. Returns Point.Empty when the item has no container glyph or is not a direct
		/// child control.
		/// </summary>
		public virtual Point GetDesignerPosition(ReportItem item, out Point offset)
		{
			offset = Point.Empty;
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			var container = GetContainerGlyphForItem(item);
			Glyph glyph = container;
			if (container == null)
				return Point.Empty;
			var designer = GetItemDesigner(item);
			if (designer == null)
				return Point.Empty;
			offset = GetGlyphOffset(glyph);
			return designer.Location;
		}

		/// <summary>
		/// Unlike GetDesignerPosition, the result is computed from design values and already
		/// includes the offset. The offset stays empty when the item has no container glyph.
		/// </summary>
		public virtual Point GetComponentPosition(ReportItem item, out Point offset)
		{
			offset = Point.Empty;
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			var designer = GetItemDesigner(item);
			if (designer == null)
				return Point.Empty;
			var container = GetContainerGlyphForItem(item);
			Glyph glyph = container;
			if (container != null)
				offset = GetGlyphOffset(glyph);
			var result = ConversionService.ToDisplayPoint(designer.ComponentLeft, designer.ComponentTop);
			result.Offset(offset.X, offset.Y);
			return result;
		}

		/// <summary>
		/// Reapplies the design location and/or size to a child control that sits in a container
		/// glyph. The bounds are assigned once, so at most one bounds change occurs.
		/// </summary>
		public virtual void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			var container = GetContainerGlyphForItem(item);
			Glyph glyph = container;
			if (container == null)
				return;
			if (!(GetDesignerHost().GetDesigner(item) is ReportItemDesigner designer))
				return;
			if (!Controls.Contains(designer))
				return;
			Rectangle bounds = designer.Bounds;
			if (updateLocation)
			{
				var newLocation = ConversionService.ToDisplayPoint(designer.ComponentLeft, designer.ComponentTop);
				var offset = GetGlyphOffset(glyph);
				bounds.Location = new Point(offset.X + newLocation.X, offset.Y + newLocation.Y);
			}
			if (updateSize)
				bounds.Size = ConversionService.ToDisplaySize(designer.ComponentWidth, designer.ComponentHeight);
			designer.Bounds = bounds;
		}

		/// <summary>
		/// Falls back to the default glyph when the old item is not found in any container.
		/// </summary>
		public virtual void ReplaceItem(ReportItem oldItem, ReportItem newItem)
		{
			var container = GetContainerGlyphForItem(oldItem) ?? DefaultGlyph;
			if (container != null)
			{
				var host = GetDesignerHost();
				var fixedPageDesigner = DesignerHelper.GetFplDesigner(this);
				if (oldItem != null)
				{
					container.Container.Delete(oldItem);

					bool deleteResourceFlag = false;
					// All resources are removed when there is no new item or when its type or name
					// differs from the old one. The fixed-page designer's flag is overridden only
					// for the destroy call and is restored in finally, even if destruction throws.
					bool removeAllResources = newItem == null || oldItem.GetType() != newItem.GetType() || oldItem.Name != newItem.Name;

					if (fixedPageDesigner != null)
					{
						deleteResourceFlag = fixedPageDesigner.RemoveAllResources;
						fixedPageDesigner.RemoveAllResources = removeAllResources;
					}
					try
					{
						DesignerHelper.DestroyRecursively(host, oldItem, fixedPageDesigner, removeAllResources);
					}
					finally
					{
						if (fixedPageDesigner != null)
						{
							fixedPageDesigner.RemoveAllResources = deleteResourceFlag;
						}
					}
				}
				if (newItem != null)
				{
					// The new item is sited before it is inserted at its own ZIndex.
					DesignerHelper.SiteReportComponent(host, newItem);
					container.Container.Insert(newItem, newItem.ZIndex);
				}
			}
		}
		#endregion

		#region Protected
		
		/// <summary>
		/// Repeated calls return early. base.Dispose runs in finally, even if a glyph's Dispose
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_isDisposed)
				return;

			try
			{
				if (disposing)
				{
					// dispose as they do not live on the BehaviorService directly
					foreach (Glyph item in ContainerGlyphs)
						if (item is IDisposable)
							((IDisposable)item).Dispose();
				}
				_isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Subtracts this control's origin in adorner-window coordinates from the glyph bounds,
		/// which gives the glyph's position relative to this control. Example: control at (100, 50)
		/// and glyph at (110, 70) give (10, 20).
		/// </summary>
		internal Point GetGlyphOffset(Glyph glyph)
		{
			if (glyph == null)
				return Point.Empty;
			Point topLeft = this.BehaviorService.ControlToAdornerWindow(this);
			Point result = glyph.Bounds.Location;
			result.Offset(-topLeft.X, -topLeft.Y);
			return result;
		}

		/// <summary>
		/// Null when the collection has no entry at DefaultGlyphIndex or that entry is not a
		/// ContainerGlyph.
		/// </summary>
		internal ContainerGlyph DefaultGlyph => ContainerGlyphs != null && _containerGlyphs.Count > DefaultGlyphIndex
			? _containerGlyphs[DefaultGlyphIndex] as ContainerGlyph
			: null;

		/// <summary>
		/// The first glyph whose container holds the item wins. A null item yields null.
		/// </summary>
		protected ContainerGlyph GetContainerGlyphForItem(ReportItem item)
		{
			if (item == null) return null;
			foreach (ContainerGlyph glyph in ContainerGlyphs)
				if (glyph.Container.Contains(item))
					return glyph;
			return null;
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			// The removed child designer is taken off the default adorner before the base handler
			// runs.
			if (this.BehaviorService != null)
				this.BehaviorService.RemoveFromDefaultAdorner(e.Control as ReportComponentDesigner);
			base.OnControlRemoved(e);
		}
		protected internal class ReportItemBodyGlyph : ControlBodyGlyph
		{
			private readonly CompositeReportItemDesignerBase designer;

			public ReportItemBodyGlyph(Behavior.BehaviorService behaviorService, CompositeReportItemDesignerBase controlDesigner)
				: base(behaviorService, controlDesigner, null)
			{
				// The glyph's behavior is replaced with a ReportItemBehavior.
				if (controlDesigner == null) throw new ArgumentNullException(nameof(designer));
				designer = controlDesigner;
				var overridedBehavior = new ReportItemBehavior();
				Behavior = overridedBehavior;
			}

			public override void Paint(PaintEventArgs pe)
			{

				// don't paint our full Bounds if we've got embedded glyphs to worry about
				if (!PaintSelectionOnly(pe))
				{
					// The saved state keeps the excluded clip regions from reaching base.Paint.
					// The fill runs only if some part of ControlBounds remains visible after each
					// container glyph's bounds are excluded.
					var state = pe.Graphics.Save();
					try
					{
						foreach (Glyph containerGlyph in designer.ContainerGlyphs)
							pe.Graphics.SetClip(containerGlyph.Bounds, CombineMode.Exclude);

						if (pe.Graphics.Clip.IsVisible(ControlBounds))
							using (Brush backgroundBrush = GetBackgroundBrush())
								pe.Graphics.FillRectangle(backgroundBrush, ControlBounds);
					}
					finally
					{
						pe.Graphics.Restore(state);
					}
				}

				base.Paint(pe);
			}

			private static Brush GetBackgroundBrush()
				=> new SolidBrush(Color.FromKnownColor(KnownColor.Window));
		}

		/// <summary>
		/// Only ContainerGlyph entries refresh their contained item visuals, and this happens
		/// before the base handler runs.
		/// </summary>
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			if (ContainerGlyphs != null)
			{
				foreach (var containerGlyph in ContainerGlyphs.OfType<ContainerGlyph>())
				{
					containerGlyph.Container.UpdateContainedItemVisuals();
				}
			}
			base.OnScaleChanged(sender, e);
		}

		#endregion

		#region Private

		/// <summary>
		/// Returns null unless the item's designer is a direct child control of this designer.
		/// </summary>
		private ReportItemDesigner GetItemDesigner(ReportItem item)
		{
			var designer = GetDesignerHost().GetDesigner(item) as ReportItemDesigner;
			if (designer == null)
				return null;
			if (!Controls.Contains(designer))
				return null;
			return designer;
		}

		#endregion

		/// <summary>
		/// Returns null when there is no host or the root component is not a PageReport.
		/// </summary>
		protected ReportDesigner GetReportDesigner()
		{
			var host = GetDesignerHost();

			if (host == null)
				return null;

			if (!(host.RootComponent is ActiveReports.PageReport page))
				return null;

			return host.GetDesigner(page.Report) as ReportDesigner;
		}

	}
}
