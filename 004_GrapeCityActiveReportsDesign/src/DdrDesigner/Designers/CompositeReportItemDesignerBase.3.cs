using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Base class for ReportItems designers containing other ReportItem.
	/// </summary>
	public abstract partial class CompositeReportItemDesignerBase : ReportItemDesigner, IReportItemCompositeDesigner
	{
		/// <summary>
		/// Initializes a new instance of the CompositeReportItemDesignerBase class.
		/// </summary>
		protected CompositeReportItemDesignerBase() => _containerGlyphs = new GlyphCollection();

		/// <summary>
		/// Overrides System.ComponentModel.Design.IDesigner.Initialize.
		/// </summary>
		/// <param name="component">The IComponent being designed.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			ActionLists.Add(new CompositeActionList(this));
		}

		/// <summary>
		/// Collection of the Glyphs for the child containers in the Report item.
		/// </summary>
		protected internal virtual GlyphCollection ContainerGlyphs => _containerGlyphs;

		/// <summary>
		/// Provides access to the default Glyph collection for the composite report item.
		/// </summary>
		public override GlyphCollection GetDefaultGlyphs()
		{
			GlyphCollection result = new GlyphCollection();
			result.AddRange(ContainerGlyphs);
			result.Add(ControlGlyph);
			return result;
		}


		/// <summary>
		/// Represents a Glyph for painting backround and borders of the composite ReportItem.
		/// </summary>
		public override Glyph ControlGlyph => _controlGlyph ?? (_controlGlyph = new ReportItemBodyGlyph(BehaviorService, this));

		/// <summary>
		/// Updates locations of the child designers when the composite ReportItem is resized.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Layout passes raised for child controls must not reposition their siblings. Only a
			// layout of this designer itself updates the child locations.
			if (levent.AffectedControl != this)
				return;
			UpdateChildDesignerLocations();
		}

		/// <summary>
		/// Updates locations of the child designers.
		/// </summary>
		protected void UpdateChildDesignerLocations()
		{
			foreach (Control c in Controls)
			{
				if (!(c is ReportItemDesigner designer))
					continue;
				ContainerGlyph glyph = GetContainerGlyphForItem(designer.ReportItem);
				if (glyph == null)
					continue;
				Length containerDesignLeft = designer.ReportItem.Left;
				Length containerDesignTop = designer.ReportItem.Top;
				//looking for actual top-left corner of the line in case of reversed lines
				if (designer is LineDesigner)
				{
					if (designer.ReportItem.Width.ToTwips() < 0f) 
						containerDesignLeft += designer.ReportItem.Width;
					if (designer.ReportItem.Height.ToTwips() < 0f) 
						containerDesignTop += designer.ReportItem.Height;
				}
				Point displayLocationInContainer = ConversionService.ToDisplayPoint(containerDesignLeft, containerDesignTop);
				// Child controls are positioned relative to this designer, but a child's Left and
				// Top are relative to its container glyph. The glyph's offset inside this control
				// is therefore added to the converted design position.
				Point containerOffset = GetGlyphOffset(glyph);
				Point computedLocation = new Point(containerOffset.X + displayLocationInContainer.X,
								containerOffset.Y +	displayLocationInContainer.Y);

				// Assigning Location raises move and layout events even when the value is
				// unchanged, so identical positions are skipped.
				if (c.Location == computedLocation)
					continue;
				c.Location = computedLocation;
			}
		}

		/// <summary>
		/// Return <see cref="ContainerGlyph"/> with index = <see cref="DefaultGlyphIndex"/> or null (if such doesn't exist).
		/// </summary>
		internal ContainerGlyph DefaultGlyph => ContainerGlyphs != null && _containerGlyphs.Count > DefaultGlyphIndex ? _containerGlyphs[DefaultGlyphIndex] as ContainerGlyph : null;
		/// <summary>
		/// Index of a glyph, which is a default container for controls.
		/// </summary>
		internal virtual int DefaultGlyphIndex
		{
			get => 0;
			set { }
		}

		#region IReportItemCompositeDesigner members
		/// <summary>
		/// Wrapper for <see cref="Add(ReportItem)"/> method needed for backward compatibility.
		/// </summary>
		/// <param name="reportItem">Instance of the item to add.</param>
		/// <param name="localPoint">Local adjusted position of the item.</param>
		/// <returns>True if the report item is accepted by one of the containers, otherwise false.</returns>
		bool IReportItemCompositeDesigner.Add(ReportItem reportItem, DesignPoint localPoint)
		{
			// This assumes DefaultGlyph exists; it has no null check, unlike the other Add
			// overload.
			if (!DefaultGlyph.Container.Add(reportItem, localPoint))
				return false;

			ValidateBounds();
			return true;
		}

		/// <summary>
		/// Adds a <see cref="ReportItem"/> to the composite.
		/// </summary>
		/// <param name="reportItemType"><see cref="System.Type"/> of the <see cref="ReportItem"/> to add.</param>
		/// <returns>A <see cref="ReportItem"/> if added successfully; otherwise <see langword="null"/>.</returns>
		public virtual ReportItem Add(Type reportItemType) => Add(reportItemType, new DesignPoint(), new DesignSize());

		/// <summary>
		/// Adds a <see cref="ReportItem"/> to the composite with the specified location and size.
		/// </summary>
		/// <param name="reportItemType"><see cref="System.Type"/> of the <see cref="ReportItem"/> to add.</param>
		/// <param name="location">Location of the item in the composite's coordinate system.</param>
		/// <param name="size">Size.</param>
		/// <returns>A <see cref="ReportItem"/> if added successfully; otherwise <see langword="null"/>.</returns>
		public virtual ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size)
		{
			// Items are only ever added to the default container glyph, never to the other
			// containers.
			if (DefaultGlyph == null || !DefaultGlyph.Container.CanAccept(reportItemType))
				return null;

			ReportItem reportItem = DefaultGlyph.Container.Add(reportItemType, location, size);
			if (reportItem != null)
				ValidateBounds();
			return reportItem;
		}


		/// <summary>
		/// Delete the <see cref="ReportItem"/> from the collection and raise remove notification.
		/// </summary>
		/// <param name="item">Item to delete.</param>
		/// <returns>True if the report item succesfully removed from one of the containers, otherwise false.</returns>
		public virtual bool Delete(ReportItem item) => ContainerGlyphs.Cast<ContainerGlyph>().FirstOrDefault(glyph => glyph.Container.Contains(item))?.Container.Delete(item) ?? false;

		/// <summary>
		/// Check if a nested designer is a child.
		/// </summary>
		public virtual bool Contains(ReportItemDesigner itemDesigner) => DesignerUtilities.IsParentOf(this, itemDesigner);

		/// <summary>
		/// Indicates whether composition is supported.
		/// </summary>
		/// <param name="point">Point where the check need to be performed.</param>
		/// <param name="data">Data to check.</param>
		public virtual CompositionCapabilities CanAccept(Point point, object data) =>
			DefaultGlyph == null || !DefaultGlyph.Bounds.Contains(point) ? new CompositionCapabilities(false, false) : CanAccept(data);

		/// <summary>
		/// Indicates whether composition is supported.
		/// </summary>
		/// <param name="data">Data to check.</param>
		public virtual CompositionCapabilities CanAccept(object data)
		{
			if (DefaultGlyph == null)
				return new CompositionCapabilities(false, false);

			// No support for old content placeholders
			if (data == null 
				|| !(GetDesignerHost() is IDesignerHost host) 
				|| (DesignerUtilities.DataContainsContentPlaceHolder(host, data) 
					&& !DesignerUtilities.CanAcceptContentPlaceHolders(host, this)))
			{
				return new CompositionCapabilities(false);
			}

			return new CompositionCapabilities(DefaultGlyph.Container.CanAccept(data));
		}
		#endregion

		/// <summary>
		/// Fits the composite ReportItem size to the size of its children.
		/// </summary>
		public virtual void ValidateBounds()
		{
			// All four extents start undefined, so the first container glyph always sets them and
			// later glyphs can only widen the box. With no container glyphs, SetBounds is called
			// with undefined lengths.
			var designedLeft = new Length();
			var designedTop = new Length();
			var designedRight = new Length();
			var designedBottom = new Length();
			foreach (ContainerGlyph glyph in ContainerGlyphs)
			{
				glyph.Container.GetMinimalBounds(out DesignPoint designMinimalLocation, out DesignSize designMinimalSize);
				var glyphOffset = GetGlyphOffset(glyph);
				// The container reports its minimal bounds in its own coordinates. The glyph's
				// display offset is converted to design lengths in the same unit, so every glyph
				// is compared in this item's coordinate system.
				designMinimalLocation = new DesignPoint(
					designMinimalLocation.Left + ConversionService.XToRoundedDesignLength(glyphOffset.X, designMinimalLocation.Left.OriginalUnit),
					designMinimalLocation.Top + ConversionService.YToRoundedDesignLength(glyphOffset.Y, designMinimalLocation.Top.OriginalUnit));

				if (designedLeft.IsUndefined || designedLeft > designMinimalLocation.Left)
					designedLeft = designMinimalLocation.Left;
				if (designedTop.IsUndefined || designedTop > designMinimalLocation.Top)
					designedTop = designMinimalLocation.Top;

				if (designedRight.IsUndefined || designMinimalLocation.Left + designMinimalSize.Width > designedRight)
					designedRight = designMinimalLocation.Left + designMinimalSize.Width;
				if (designedBottom.IsUndefined || designMinimalLocation.Top + designMinimalSize.Height > designedBottom)
					designedBottom = designMinimalLocation.Top + designMinimalSize.Height;
			}

			// The width is rebuilt in twips and then tagged with the left edge's unit, so the
			// width keeps the unit of the position rather than whatever unit the subtraction
			// produced.
			SetBounds(new DesignPoint(designedLeft, designedTop), new DesignSize(Length.FromTwips((designedRight - designedLeft).ToTwips(), designedLeft.OriginalUnit), designedBottom - designedTop));
		}

		/// <summary>
		/// Applies new location of the composite <see cref="ReportItem"/> (e.g.Section).
		/// </summary>
		/// <param name="location">Location of the item in the coordinate system, which is relative to the parent component coordinate system.</param>
		/// <param name="size">New size of the item.</param>
		public virtual void SetBounds(DesignPoint location, DesignSize size)
		{
			// This method only grows the item. The item must reach at least location plus size;
			// for example, top 1in plus height 2in requires a height of 3in. If the item is
			// already large enough, nothing changes and the parent is not notified.
			Length minHeight = location.Top + size.Height;
			Length minWidth = location.Left + size.Width;
			if (ComponentHeight < minHeight || ComponentWidth < minWidth)
			{
				Length newHeight = ComponentHeight < minHeight ? minHeight : ComponentHeight;
				Length newWidth = ComponentWidth < minWidth ? minWidth : ComponentWidth;
				string sizePropertyName = "ComponentSize";
				size = new DesignSize(newWidth, newHeight);
				// The new size is written through the shadow property, so it goes through the
				// designer's property handling rather than straight to the component.
				SetShadowProperty(sizePropertyName, size);
				if (ReportItem.Parent != null)
				{
					var parentDesigner = GetDesignerHost().GetDesigner(ReportItem.Parent) as IReportItemCompositeDesigner;
					parentDesigner?.SetBounds(new DesignPoint(ReportItem.Left, ReportItem.Top), size);
				}
			}
		}

		/// <summary>
		/// Override this method to handle bounds change of a nested child.
		/// </summary>
		/// <param name="childItem">Child item which has been changed.</param>
		/// <param name="location">New location.</param>
		/// <param name="size">New size.</param>
		public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
		{
			// This follows the same grow-only rule as SetBounds. The parent is notified through
			// NotifyChildBoundsUpdate, so overrides of that method see the whole chain.
			Length minHeight = location.Top + size.Height;
			Length minWidth = location.Left + size.Width;
			if (ComponentHeight < minHeight || ComponentWidth < minWidth)
			{
				Length newHeight = ComponentHeight < minHeight ? minHeight : ComponentHeight;
				Length newWidth = ComponentWidth < minWidth ? minWidth : ComponentWidth;
				string sizePropertyName = "ComponentSize";
				size = new DesignSize(newWidth, newHeight);
				SetShadowProperty(sizePropertyName, size);
				if (ReportItem.Parent != null)
				{
					var parentDesigner = GetDesignerHost().GetDesigner(ReportItem.Parent) as IReportItemCompositeDesigner;
					parentDesigner?.NotifyChildBoundsUpdate(ReportItem, new DesignPoint(ReportItem.Left, ReportItem.Top), size);
				}
			}
		}

		/// <summary>
		/// Transfers <see cref="ReportItem"/>s into this designer.
		/// </summary>
		/// <param name="reportItems">Items to move\copy.</param>
		/// <param name="shiftedCoordinates">Top\Left point on plane, which defines the 'shift' of the paste-point 
		/// relatively to the common rectangle, containing given reportItems. This parameter usually contains the first
		/// square area swap's left-upper point coordinates.
		/// </param>
		/// <param name="moveOrCopy">True to remove from parent, false to create a copies.</param>
		public virtual bool TransferItems(ReportItemCollection reportItems, Point shiftedCoordinates, bool moveOrCopy)
		{
			if (reportItems == null)
				throw new ArgumentNullException(nameof(reportItems));

			// All items are assumed to share the first item's parent. That parent's container is
			// the source for every move.
			if (reportItems.Count == 0 || reportItems[0].Parent == null)
				return false;

			IDesignerHost host = GetDesignerHost();
			var sourceContainer = DesignerUtilities.GetParentContainerDesigner(host, reportItems[0]);
			if (sourceContainer == null)
				return false;

			// Move controls but reseve name and layout properties
			foreach (ReportItem reportItem in reportItems)
			{
				// Get the source designer
				if (reportItem == null)
					continue;
				var itemDesigner = host.GetDesigner(reportItem) as ReportItemDesigner;
				if (itemDesigner == null)
					continue;

				// The display position is captured before the item is deleted from its source,
				// because its designer and glyph bounds may not survive the removal.
				Point location = itemDesigner.ControlGlyph.Bounds.Location;

				// Extract item
				SerializedLocalizationResources serializedLocalizationResources = null;
				Dictionary<string, ReportItem> oldNewMap = null;
				ReportItem reportItemClone;
				if (moveOrCopy)
				{
					reportItemClone = reportItem;
					// A listener can veto the move, in which case the item is skipped and stays in
					// its source.
					if (!RaiseLayoutChanging(LayoutChangeType.ControlMove, reportItemClone.Name,
						reportItemClone, null))
						continue;
					// Localized text is serialized and mapped before Delete. Deleting the item can
					// drop its resources, and they are reapplied once the item is re-added.
					serializedLocalizationResources = DesignerUtilities.GetSerializedLocalizationResources(reportItem);
					oldNewMap = DesignerUtilities.GetItemsMapForLocalizationResources(serializedLocalizationResources, reportItemClone);
					sourceContainer.Delete(reportItem);
				}
				else
				{
					// A copy is a new item with its own children. The localization steps only run
					// for moves.
					ReportItem newReportItemClone = DesignerUtilities.CopyItemRecursively(reportItem);
					reportItemClone = newReportItemClone;
					if (reportItemClone == null ||
						!RaiseLayoutChanging(LayoutChangeType.ControlAdd, reportItemClone.Name,
							reportItemClone, null))
						continue;
				}

				// Adjust item position.
				var relativeLocation = new Point(location.X - shiftedCoordinates.X, location.Y - shiftedCoordinates.Y);
				DesignPoint snappedLocation;
				SurfaceConstraintsService constraintService = DesignerUtilities.GetService<SurfaceConstraintsService>(
						itemDesigner.ControlGlyph.Component.Site,
						"Unable to retrieve IDesignSurfaceConstraintsService");
				// When snapping to lines, the position is converted exactly in this item's units.
				// Otherwise it is rounded to the design grid.
				if (constraintService.IsSnappingToLine)
				{
					Length designXLocation = ConversionService.DisplayXToDesignX(relativeLocation.X, ComponentLeft.OriginalUnit);
					Length designYLocation = ConversionService.DisplayYToDesignY(relativeLocation.Y, ComponentTop.OriginalUnit);
					snappedLocation = new DesignPoint(designXLocation, designYLocation);
				}
				else
				{
					snappedLocation = ConversionService.ToGridPoint(relativeLocation);
				}
				DesignPoint computedLocation = itemDesigner.ValidateComponentLocation(snappedLocation);

				// Move item into
				reportItemClone.Left = computedLocation.Left;
				reportItemClone.Top = computedLocation.Top;
				// Clamping runs before the item joins the container, so it never appears outside
				// MaximalSize.
				FixLocationAndSize(reportItemClone);
				DefaultGlyph.Container.ReportItems.Add(reportItemClone);

				// Notify item itself.
				itemDesigner = host.GetDesigner(reportItemClone) as ReportItemDesigner;
				if (moveOrCopy)
				{
					//apply localization resources once the designer and component is initialized
					DesignerUtilities.ApplyLocalizationResources(serializedLocalizationResources, reportItemClone, oldNewMap);
				}
				if (itemDesigner != null)
				{
					itemDesigner.SynchronizeWithDesigner();
					RaiseLayoutChanged(moveOrCopy ? LayoutChangeType.ControlMove : LayoutChangeType.ControlCopied);
				}
			}

			// Update bounds.
			ValidateBounds();
			// Invalidate glyph.
			if (BehaviorService != null)
				BehaviorService.Invalidate(ControlGlyph.Bounds);
			if (SelectionService != null)
				SelectionService.SetSelectedComponents(reportItems, SelectionTypes.Replace);

			return true;
		}

		/// <summary>
		/// Called by designers to properly fix item location when moved between containers.
		/// </summary>
		protected virtual void FixLocationAndSize(ReportItem newItem)
		{
			// Items that overflow the right or bottom edge are shifted back inside. Their size is
			// never changed, and an item larger than the maximum gets a negative position.
			DesignSize maxCoordinates = MaximalSize;
			//fixing new item location
			if (newItem.Left + newItem.Width > maxCoordinates.Width)
				newItem.Left = maxCoordinates.Width - newItem.Width;
			if (newItem.Top + newItem.Height > maxCoordinates.Height)
				newItem.Top = maxCoordinates.Height - newItem.Height;
		}

		/// <summary>
		/// Returns designer's relative position on given <see cref="ReportItem"/>'s designer.
		/// </summary>
		/// <param name="item">ReportItem, for which the calculation goes.</param>
		/// <param name="containerOffset">Additional offset of the container glyph, to which the report item belongs.</param>
		/// <returns>Relative location.</returns>
		public virtual Point GetDesignerPosition(ReportItem item, out Point containerOffset)
		{
			containerOffset = Point.Empty;
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			ContainerGlyph glyph = GetContainerGlyphForItem(item);
			// No Container found
			if (glyph == null)
				return Point.Empty;

			ReportItemDesigner reportItemDesigner = GetItemDesigner(item);
			if (reportItemDesigner == null)
				return Point.Empty;

			containerOffset = GetGlyphOffset(glyph);

			// This returns the child control's location, which already includes the container
			// offset. The offset is also returned separately.
			return reportItemDesigner.Location;
		}

		/// <summary>
		/// Returns <see cref="ReportItem"/>'s position.
		/// </summary>
		/// <param name="item">ReportItem, for which the calculation goes.</param>
		/// <param name="containerOffset">Additional offset of the container glyph, to which the report item belongs.</param>
		/// <returns>Relative location.</returns>
		public virtual Point GetComponentPosition(ReportItem item, out Point containerOffset)
		{
			containerOffset = Point.Empty;
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			ReportItemDesigner reportItemDesigner = GetItemDesigner(item);
			if (reportItemDesigner == null)
				return Point.Empty;

			ContainerGlyph glyph = GetContainerGlyphForItem(item);
			if (glyph != null)
				containerOffset = GetGlyphOffset(glyph);

			// The position is computed from the component's design coordinates, so it is valid
			// even when the control has not yet been laid out.
			Point locationInContainer = ConversionService.ToDisplayPoint(reportItemDesigner.ComponentLeft, reportItemDesigner.ComponentTop);
			locationInContainer.Offset(containerOffset.X, containerOffset.Y);

			return locationInContainer;
		}
		/// <summary>
		/// Forces the designer to update position of the report item. 
		/// </summary>
		/// <param name="item">ReportItem, for which the designer is updated.</param>
		/// <param name="updateLocation">True if need to update the location.</param>
		/// <param name="updateSize">True if need to update the size.</param>
		/// <exception cref="ArgumentNullException">The item is null</exception>
		public virtual void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			ContainerGlyph glyph = GetContainerGlyphForItem(item);
			// No Container found
			if (glyph == null)
				return;

			ReportItemDesigner reportItemDesigner = GetDesignerHost().GetDesigner(item) as ReportItemDesigner;
			if (reportItemDesigner == null)
				return;

			// Only designers hosted directly as child controls of this designer are repositioned.
			if (!Controls.Contains(reportItemDesigner))
				return;

			Rectangle bounds = reportItemDesigner.Bounds;
			if (updateLocation)
			{
				Point locationInContainer = ConversionService.ToDisplayPoint(reportItemDesigner.ComponentLeft, reportItemDesigner.ComponentTop);
				Point containerOffset = GetGlyphOffset(glyph);
				bounds.Location = new Point(containerOffset.X + locationInContainer.X, containerOffset.Y + locationInContainer.Y);
			}
			if (updateSize)
				bounds.Size = ConversionService.ToDisplaySize(reportItemDesigner.ComponentWidth, reportItemDesigner.ComponentHeight);
			reportItemDesigner.Bounds = bounds;
		}

		/// <summary>
		/// Replaces an instance of report item in appropriate container.
		/// </summary>
		/// <param name="oldInstance">Item to remove.</param>
		/// <param name="newInstance">Item to insert.</param>
		public virtual void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			// When oldInstance is null or not found, the new item goes into the default container.
			ContainerGlyph glyph = GetContainerGlyphForItem(oldInstance) ?? DefaultGlyph;
			if (glyph == null)
				return;

			IDesignerHost host = GetDesignerHost();
			FixedPageDesigner fplDesigner = DesignerUtilities.GetFplDesigner(this);
			if (oldInstance != null)
			{
				glyph.Container.Delete(oldInstance);
				bool oldRemoveAllResources = false;
				// All resources are removed only if the replacement is a different item, meaning
				// no new item or a changed type or name. Otherwise the resources stay for the new
				// instance.
				bool removeAllResources = newInstance == null || oldInstance.GetType() != newInstance.GetType() || oldInstance.Name != newInstance.Name;
				if (fplDesigner != null)
				{
					oldRemoveAllResources = fplDesigner.RemoveAllResources;
					fplDesigner.RemoveAllResources = removeAllResources;
				}

				// The FixedPageDesigner flag is changed temporarily and always restored, even if
				// destruction throws.
				try
				{
					DesignerUtilities.DestroyRecursively(host, oldInstance, fplDesigner, removeAllResources);
				}
				finally
				{
					if (fplDesigner != null)
						fplDesigner.RemoveAllResources = oldRemoveAllResources;
				}
			}

			if (newInstance != null)
			{
				DesignerUtilities.SiteReportComponent(host, newInstance);
				// The new item must be sited before Insert, and it keeps its original ZIndex in
				// the stacking order.
				glyph.Container.Insert(newInstance, newInstance.ZIndex);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Repeated Dispose calls are ignored. The base is still disposed if disposing a glyph
			// throws.
			if (_isDisposed)
				return;
			try
			{
				if (disposing)
				{
					foreach (Glyph glyph in ContainerGlyphs)
					{
						var d = glyph as IDisposable;
						d?.Dispose();
					}
				}

				_isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		internal Point GetGlyphOffset(Glyph glyph)
		{
			if (glyph == null)
				return Point.Empty;

			// Glyph bounds are in adorner window coordinates. Subtracting this control's
			// adorner-window location gives an offset inside the control.
			Point controlLocationInAdornerWindow = BehaviorService.ControlToAdornerWindow(this);
			Point result = glyph.Bounds.Location;
			result.Offset(-controlLocationInAdornerWindow.X, -controlLocationInAdornerWindow.Y);

			return result;
		}

		/// <summary>
		/// Returns container of the specified <see cref="ReportItem"/>.
		/// </summary>
		/// <param name="reportItem">ReportItem, which container is needed.</param>
		/// <returns>ContainerGlyph.</returns>
		protected ContainerGlyph GetContainerGlyphForItem(ReportItem reportItem)
		{
			if (reportItem == null)
				return null;

			foreach (ContainerGlyph glyph in ContainerGlyphs)
			{
				if (glyph.Container.Contains(reportItem))
					return glyph;
			}
			return null;
		}

		/// <summary>
		/// Called by ControlDesigner when a child control is removed from designer.
		/// </summary>
		/// <param name="e">ControlEventArgs containing the control being removed.</param>
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			if(BehaviorService != null)
				BehaviorService.RemoveFromDefaultAdorner(e.Control as ReportComponentDesigner);
			base.OnControlRemoved(e);
		}

		/// <summary>
		/// Called when the scale is changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">EventArgs.</param>
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			if (ContainerGlyphs != null)
			{
				// Child visuals are updated before the base class reacts to the scale change.
				foreach (ContainerGlyph glyph in ContainerGlyphs.OfType<ContainerGlyph>())
					glyph.Container.UpdateContainedItemVisuals();
			}

			base.OnScaleChanged(sender, e);
		}

		/// <summary>
		/// Returns the designer of the specified child <see cref="ReportItem"/> or null if it is not hosted by this designer.
		/// </summary>
		private ReportItemDesigner GetItemDesigner(ReportItem reportItem)
		{
			ReportItemDesigner itemDesigner = GetDesignerHost().GetDesigner(reportItem) as ReportItemDesigner;
			if (itemDesigner == null)
				return null;

			// A designer that exists but is not a child control of this designer counts as not
			// hosted here.
			if (!Controls.Contains(itemDesigner))
				return null;

			return itemDesigner;
		}

		/// <summary>
		/// Returns the designer of the report being edited.
		/// </summary>
		protected ReportDesigner GetReportDesigner()
		{
			IDesignerHost host = GetDesignerHost();
			if (host == null)
				return null;

			if (!(host.RootComponent is PageReport pageReport))
				return null;

			return host.GetDesigner(pageReport.Report) as ReportDesigner;
		}

		protected internal partial class ReportItemBodyGlyph : ControlBodyGlyph
		{
			public ReportItemBodyGlyph(BehaviorService behaviorService, CompositeReportItemDesignerBase designer)
				: base(behaviorService, designer, null)
			{
				if (designer == null)
					throw new ArgumentNullException(nameof(designer));
				this.designer = designer;
				Behavior = new ReportItemBehavior();
			}

			/// <summary>
			/// Overrides <see cref="Glyph.Paint"/>.
			/// Fills the background of the composite item outside of its container glyphs.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				if (!PaintSelectionOnly(pe))
				{
					GraphicsState graphicsState = pe.Graphics.Save();
					try
					{
						// Each container glyph is excluded from the clip, so only the area around
						// the containers gets the window-colored background.
						foreach (Glyph glyph in designer.ContainerGlyphs)
							pe.Graphics.SetClip(glyph.Bounds, CombineMode.Exclude);

						// The fill is skipped when the containers cover the whole control.
						if (pe.Graphics.Clip.IsVisible(ControlBounds))
						{
							Brush brush = GetBackgroundBrush();
							try
							{
								pe.Graphics.FillRectangle(brush, ControlBounds);
							}
							finally
							{
								brush?.Dispose();
							}
						}
					}
					finally
					{
						pe.Graphics.Restore(graphicsState);
					}
				}

				// Paints the selection border without the background.
				base.Paint(pe);
			}

			private static Brush GetBackgroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.Window));
			}
		}

		/// <summary>
		/// Custom ActionsList for the composite report item designers.
		/// </summary>
		private sealed partial class CompositeActionList : ComponentActionListBase
		{
			public CompositeActionList(CompositeReportItemDesignerBase designer)
				: base(designer)
			{
				this.designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection actions = new DesignerActionItemCollection();
				if (designer.ReportItem != null)
				{
					Type componentType = designer.ReportItem.GetType();
					foreach (PropertyDescriptor descriptor in designer.ShadowProperties.PropertyDescriptors)
					{
						if (ReportComponentDesigner.IsDesignerProperty(descriptor, componentType))
							actions.Add(
								new DesignerActionPropertyItem(
									descriptor,
									typeof(CompositeReportItemDesignerBase).IsAssignableFrom(descriptor.ComponentType)
										? designer
										: (IComponent)designer.ReportItem));
					}
				}

				InferCommandItems(this, actions);

				return actions;
			}
		}
	}
}
