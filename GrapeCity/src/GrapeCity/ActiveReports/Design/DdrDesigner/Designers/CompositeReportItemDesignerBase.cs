using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  using ContainerGlyph = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ContainerGlyph;
  using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
  using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
  /// <summary>
  /// Represents designer for all composite report items.
  /// </summary>
  public abstract class CompositeReportItemDesignerBase : ReportItemDesigner, IReportItemCompositeDesigner
  {
    private bool _isDisposed;
    private readonly GlyphCollection _containerGlyphs;
    private Glyph _controlGlyph;

    /// <summary>
    /// Initializes a new instance of the CompositeReportItemDesignerBase class.
    /// </summary>
    protected CompositeReportItemDesignerBase()
    {
      _containerGlyphs = new GlyphCollection();
    }

    #region IDesigner implementation

    #region Initialization

    /// <summary>
    /// Associates a designer with a component.
    /// </summary>
    /// <param name="component">
    /// The <see cref="T:System.ComponentModel.IComponent" /> with which to associate the
    /// designer.
    /// </param>
    public override void Initialize(IComponent component)
    {
      base.Initialize(component);

      ActionLists.Add(new CompositeActionList(this));
    }

    private sealed class CompositeActionList : ReportItemCompositeCommands
    {
      private readonly CompositeReportItemDesignerBase designer;

      public CompositeActionList(CompositeReportItemDesignerBase designer) : base(designer)
      {
        this.designer = designer;
      }

      public override DesignerActionItemCollection GetSortedActionItems()
      {
        DesignerActionItemCollection retItems = new DesignerActionItemCollection();

        if (designer.ReportItem != null)
        {
          Type valueType = designer.ReportItem.GetType();
          foreach (PropertyDescriptor prop in designer.ShadowProperties.PropertyDescriptors)
          {
            if (ReportComponentDesigner.IsDesignerProperty(prop, valueType))
            {
              // Properties declared on a composite designer type are edited on the designer. All
              // other properties are edited on the report item.
              retItems.Add(new DesignerActionPropertyItem(prop, typeof(CompositeReportItemDesignerBase).IsAssignableFrom(prop.ComponentType) ? (IComponent)designer : designer.ReportItem));
            }
          }
        }

        InferCommandItems(this, retItems);

        return retItems;
      }
    }

    #endregion

    #endregion

    #region Container Glyphs

    /// <summary>
    /// Gets the collection of <see cref="ContainerGlyph" /> objects representing inner containers.
    /// </summary>
    /// <returns>
    /// The set of <see cref="ContainerGlyph" /> objects representing inner containers.
    /// </returns>
    protected internal virtual GlyphCollection ContainerGlyphs => _containerGlyphs;

    /// <summary>
    /// Gets the collection of <see cref="Glyph" /> objects.
    /// </summary>
    /// <returns>
    /// The collection of <see cref="Glyph" /> objects.
    /// </returns>
    public override GlyphCollection GetDefaultGlyphs()
    {
      //note: if z-indexes should be different - change property DefaultGlyphIndex
      var res = new GlyphCollection();
      // Order sets the z-order: container glyphs come first and the control glyph last.
      // DefaultGlyphIndex picks the default container by this position.
      res.AddRange(ContainerGlyphs);
      res.Add(ControlGlyph); //control glyph should be always on top of all containers (behavior glyphs to be precise)
      return res;
    }

    /// <summary>
    /// The glyph is created once, when first read, and kept for the life of the designer.
    /// </summary>
    public override Glyph ControlGlyph => _controlGlyph ?? (_controlGlyph = new ReportItemBodyGlyph(BehaviorService, this));

    //note: this on-layout event raised when glyph bounds changed - then translate this change to child controls
    //note: this is a kind of 'backward engineering' because normally container glyph bounds should be translated
    //note: to child control locations... we keep it as is for now
    protected override void OnLayout(LayoutEventArgs levent)
    {
      base.OnLayout(levent);

      // Only a layout of this designer itself moves the children. Layout events raised for child
      // controls are skipped, so a move does not start another round for each child.
      if (levent.AffectedControl != this)
        return;

      UpdateChildDesignerLocations();
    }

    protected void UpdateChildDesignerLocations()
    {
      foreach (var control in Controls)
      {
        var childDesigner = control as ReportItemDesigner;
        if (childDesigner == null)
          continue;

        var containerGlyph = GetContainerGlyphForItem(childDesigner.ReportItem);
        if (containerGlyph == null) continue;

        var childDesignerLocation = new { Left = childDesigner.ReportItem.Left, Top = childDesigner.ReportItem.Top };

        // A line's Left and Top are its start point, and a negative Width or Height means it
        // extends left or up. Shifting by the negative extent gives the top-left corner, where the
        // control must be placed.
        if (childDesigner is LineDesigner)
        {
          if (childDesigner.ReportItem.Width.ToTwips() < 0)
            childDesignerLocation = new { Left = childDesignerLocation.Left + childDesigner.ReportItem.Width, childDesignerLocation.Top };
          if (childDesigner.ReportItem.Height.ToTwips() < 0)
            childDesignerLocation = new { childDesignerLocation.Left, Top = childDesignerLocation.Top + childDesigner.ReportItem.Height };
        }

        var childDesignerPosition = ConversionService.ToDisplayPoint(childDesignerLocation.Left, childDesignerLocation.Top);

        var containerGlyphOffset = GetGlyphOffset(containerGlyph);
        var newLocation = new Point(containerGlyphOffset.X + childDesignerPosition.X,
                                    containerGlyphOffset.Y + childDesignerPosition.Y);
        // The location is assigned only when it differs, which avoids extra move and layout
        // events.
        if (childDesigner.Location != newLocation)
        {
          childDesigner.Location = newLocation;
        }
      }
    }

    internal virtual int DefaultGlyphIndex
    {
      get { return 0; }
      set { }
    }

    #endregion

    #region Add/Delete Items

    /// <summary>
    /// Adds item into composite designer.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    bool IReportItemCompositeDesigner.Add(ReportItem a, DesignPoint b)
    {
      // Bounds are checked only after the default container has actually taken the item, so a
      // refused add leaves the size unchanged.
      if (DefaultGlyph == null || !DefaultGlyph.Container.Add(a, b)) return false;
      ValidateBounds();
      return true;
    }

    /// <summary>
    /// Adds an item to inner collection.
    /// </summary>
    /// <param name="reportItemType">A type to create.</param>
    /// <returns>Created report item.</returns>
    public virtual ReportItem Add(Type reportItemType)
    {
      return Add(reportItemType, new DesignPoint(), new DesignSize());
    }

    /// <summary>
    /// Adds an item to inner collection.
    /// </summary>
    /// <param name="reportItemType">A type to create.</param>
    /// <param name="location">A location for new report item.</param>
    /// <param name="size">A report item size.</param>
    /// <returns>Created report item.</returns>
    public virtual ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size)
    {
      // Returns null without creating anything when there is no default container or it refuses
      // the type.
      if (DefaultGlyph == null || !DefaultGlyph.Container.CanAccept((object)reportItemType)) return null;
      var reportItem = DefaultGlyph.Container.Add(reportItemType, location, size);
      if (reportItem != null) ValidateBounds();
      return reportItem;
    }

    /// <summary>
    /// Removes an item from inner collection.
    /// </summary>
    /// <param name="item">An item to delete.</param>
    /// <returns>True if the item was removed and false otherwise.</returns>
    public virtual bool Delete(ReportItem item)
    {
      // The item is removed from the first container that holds it. False means no container holds
      // it.
      foreach (ContainerGlyph containerGlyph in ContainerGlyphs)
      {
        if (containerGlyph.Container.Contains(item))
        {
          return containerGlyph.Container.Delete(item);
        }
      }

      return false;
    }

    /// <summary>
    /// Determines whether the specified designer is a child of the composite designer.
    /// </summary>
    public virtual bool Contains(ReportItemDesigner itemDesigner)
    {
      return ReportDesignHelpers.IsParentOf(this, itemDesigner);
    }

    #endregion

    #region Validation/acceptance

    /// <summary>
    /// Determines whether a data object can be dropped at the specified point.
    /// </summary>
    /// <param name="point"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public virtual CompositionCapabilities CanAccept(Point point, object data)
    {
      // The point must lie inside the default container's bounds. Otherwise both capabilities are
      // false.
      if (DefaultGlyph == null || !DefaultGlyph.Bounds.Contains(point))
        return new CompositionCapabilities(false, false);
      return CanAccept(data);
    }

    /// <summary>
    /// Determines whether a data object can be dropped.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public virtual CompositionCapabilities CanAccept(object data)
    {
      if (DefaultGlyph == null)
        return new CompositionCapabilities(false, false);

      if (data != null)
      {
        IDesignerHost host = GetDesignerHost();
        // Data holding a content placeholder is accepted only where the host allows placeholders.
        // Other data depends only on the default container. Without a host, nothing is accepted.
        if (host != null && (!host.DataContainsContentPlaceHolder(data) || host.CanAcceptContentPlaceHolders(this)))
          return new CompositionCapabilities(DefaultGlyph.Container.CanAccept(data));
      }

      return new CompositionCapabilities(false);
    }

    /// <summary>
    /// Validates composite designer bounds.
    /// </summary>
    public virtual void ValidateBounds()
    {
      var minLeft = new Length();
      var maxLeft = new Length();
      var minTop = new Length();
      var maxTop = new Length();
      foreach (ContainerGlyph containerGlyph in ContainerGlyphs)
      {
        DesignPoint location;
        DesignSize size;
        containerGlyph.Container.GetMinimalBounds(out location, out size);
        var glyphOffset = this.GetGlyphOffset(containerGlyph);
        // GetMinimalBounds gives a location inside the container. Adding the container glyph's
        // offset, rounded in the location's own unit, puts it in this item's coordinates, so
        // containers at different offsets can be compared.
        location = new DesignPoint(
            location.Left + this.ConversionService.XToRoundedDesignLength(glyphOffset.X, location.Left.OriginalUnit),
            location.Top + this.ConversionService.YToRoundedDesignLength(glyphOffset.Y, location.Top.OriginalUnit));

        // Each bound starts undefined, so the first container sets all four. If ContainerGlyphs is
        // empty, all four stay undefined when passed to SetBounds.
        if (minLeft.IsUndefined || minLeft > location.Left)
          minLeft = location.Left;
        if (minTop.IsUndefined || minTop > location.Top)
          minTop = location.Top;
        if (maxLeft.IsUndefined || location.Left + size.Width > maxLeft)
          maxLeft = location.Left + size.Width;
        if (maxTop.IsUndefined || location.Top + size.Height > maxTop)
          maxTop = location.Top + size.Height;
      }

      // The width and the height are the exact span of all containers. For example, containers
      // spanning 0 to 1000 twips give a requested width of 1000 twips.
      // SetBounds only ever grows the item, so this never shrinks it.
      this.SetBounds(new DesignPoint(minLeft, minTop), new DesignSize(maxLeft - minLeft, maxTop - minTop));
    }

    public virtual void SetBounds(DesignPoint location, DesignSize size)
    {
      var maxBottom = location.Top + size.Height;
      var maxRight = location.Left + size.Width;
      //resize only (no moves):
      if (ComponentHeight < maxBottom || ComponentWidth < maxRight)
      {
        var componentHeight = ComponentHeight < maxBottom ? maxBottom : ComponentHeight;
        var componentWidth = ComponentWidth < maxRight ? maxRight : ComponentWidth;
        const string propertyName = "ComponentSize";
        size = new DesignSize(componentWidth, componentHeight);
        SetShadowProperty(propertyName, size);
        // The new size is passed up to the parent composite designer at this item's own location.
        // Growth therefore cascades up the nesting chain and stops at the first parent that is
        // large enough or is not composite.
        if (ReportItem.Parent != null)
        {
          IReportItemCompositeDesigner parent =
              GetDesignerHost().GetDesigner(ReportItem.Parent) as IReportItemCompositeDesigner;
          if (parent != null)
          {
            parent.SetBounds(new DesignPoint(ReportItem.Left, ReportItem.Top), size);
          }
        }
      }
    }

    public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
    {
      var maxBottom = location.Top + size.Height;
      var maxRight = location.Left + size.Width;
      //resize only (no moves):
      if (ComponentHeight < maxBottom || ComponentWidth < maxRight)
      {
        var componentHeight = ComponentHeight < maxBottom ? maxBottom : ComponentHeight;
        var componentWidth = ComponentWidth < maxRight ? maxRight : ComponentWidth;
        const string propertyName = "ComponentSize";
        size = new DesignSize(componentWidth, componentHeight);
        SetShadowProperty(propertyName, size);
        if (ReportItem.Parent != null)
        {
          if (GetDesignerHost().GetDesigner(ReportItem.Parent) is IReportItemCompositeDesigner parent)
          {
            //note: this is to automatically increase host container if its size is not enough for the item to be contained "as is"
            parent.NotifyChildBoundsUpdate(this.ReportItem, new DesignPoint(ReportItem.Left, ReportItem.Top), size);
          }
        }
      }
    }

    #endregion

    #region Cut/Paste

    /// <summary>
    /// Transfers a collection of report items to this composite designer from its original parent.
    /// </summary>
    /// <param name="reportItems">Report items to transfer.</param>
    /// <param name="shiftedCoordinates">A mouse pointer's offset from the top-left corner of one of the items before drag and drop.</param>
    /// <param name="moveOrCopy">True is forwarded to a designer safe remove (in case of move) and localization resources material control(in case of move and copy).</param>
    /// <returns>True id copying (or moving) is successful and false otherwise.</returns>
    public virtual bool TransferItems(ReportItemCollection reportItems, Point shiftedCoordinates, bool moveOrCopy)
    {
      if (reportItems == null)
        throw new ArgumentNullException(nameof(reportItems));

      // All items are assumed to share the first item's parent. An empty collection or an item
      // with no parent transfers nothing.
      if (reportItems.Count == 0 || reportItems[0].Parent == null)
        return false;

      var designerHost = GetDesignerHost();

      var oldContainerDesigner = ReportDesignHelpers.GetParentContainerDesigner(designerHost, reportItems[0]);
      if (oldContainerDesigner == null)
        return false;

      foreach (ReportItem reportItem in reportItems)
      {
        if (reportItem == null)
          continue;

        if (! (designerHost.GetDesigner(reportItem) is ReportItemDesigner itemDesigner))
          continue;

        // The position is read from the source item's glyph before any removal. The drop location
        // is that position minus the pointer offset within the dragged item.
        var itemControlGlyphLocation = itemDesigner.ControlGlyph.Bounds.Location;

        SerializedLocalizationResources localizationResources = null;
        Dictionary<string, ReportItem> itemsMapForLocalizationResources = null;

        ReportItem newItem;
        if (moveOrCopy)
        {
          newItem = reportItem;

          // A move is skipped when the layout-changing event is vetoed. This happens before
          // anything is deleted, so a vetoed item stays where it was.
          if (!RaiseLayoutChanging(LayoutChangeType.ControlMove, newItem.Name, newItem, null))
            continue;

          // Localization resources are captured before the item is deleted from its old container,
          // and they are reapplied after it is added here.
          localizationResources = ReportDesignHelpers.GetSerializedLocalizationResources(reportItem);
          itemsMapForLocalizationResources = ReportDesignHelpers.GetItemsMapForLocalizationResources(localizationResources, newItem);

          oldContainerDesigner.Delete(reportItem);
        }
        else
        {
          newItem = ReportDesignHelpers.CopyItemRecursively(reportItem);
          if (newItem == null || !RaiseLayoutChanging(LayoutChangeType.ControlAdd, newItem.Name, newItem, null))
            continue;
        }

        Point location = new Point(itemControlGlyphLocation.X - shiftedCoordinates.X,
                                   itemControlGlyphLocation.Y - shiftedCoordinates.Y);

        var designSurface = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(itemDesigner.ControlGlyph.Component.Site,
          "Unable to retrieve IDesignSurfaceConstraintsService");

        //if snapping to line is enabled then ignore grid snapping
        DesignPoint newLocation;

        // When snapping to lines is on, the exact converted position is used and grid snapping is
        // skipped.
        if (designSurface.IsSnappingToLine)
        {
          Length left = this.ConversionService.DisplayXToDesignX(location.X, ComponentLeft.OriginalUnit);
          Length top = this.ConversionService.DisplayYToDesignY(location.Y, ComponentTop.OriginalUnit);
          newLocation = new DesignPoint(left, top);
        }
        else
        {
          newLocation = ConversionService.ToGridPoint(location);
        }

        var validLocation = itemDesigner.ValidateComponentLocation(newLocation);

        newItem.Left = validLocation.Left;
        newItem.Top = validLocation.Top;
        // The item is pushed back inside MaximalSize before it is added, so an item dropped near
        // the edge starts fully inside.
        FixLocationAndSize(newItem);

        DefaultGlyph.Container.ReportItems.Add(newItem);

        // The designer is looked up again because adding the item may create a new designer. This
        // always happens for a copy.
        itemDesigner = designerHost.GetDesigner(newItem) as ReportItemDesigner;

        if (moveOrCopy)
        {
          ReportDesignHelpers.ApplyLocalizationResources(localizationResources, newItem, itemsMapForLocalizationResources);
        }

        if (itemDesigner != null)
        {
          itemDesigner.SynchronizeWithDesigner();
          RaiseLayoutChanged(moveOrCopy ? LayoutChangeType.ControlMove : LayoutChangeType.ControlAdd);
        }
      }

      // Growth is checked once, after all items are placed, and not once per item.
      ValidateBounds();
      if (BehaviorService != null)
      {
        BehaviorService.Invalidate(ControlGlyph.Bounds);
      }

      if (SelectionService != null)
      {
        // The selection is replaced with the passed items. For a copy, these are the source items,
        // not the new copies.
        SelectionService.SetSelectedComponents((ICollection)reportItems, SelectionTypes.Replace);
      }

      return true;
    }

    protected virtual void FixLocationAndSize(ReportItem newItem)
    {
      // An item hanging past the right or bottom edge is shifted left or up by the overhang. For
      // example, with a width limit of 5in, Left 4in and Width 2in give Left 3in. Left and Top
      // become negative when the item is larger than the limit.
      var size = MaximalSize;
      if (newItem.Left + newItem.Width > size.Width)
        newItem.Left = size.Width - newItem.Width;
      if (newItem.Top + newItem.Height > size.Height)
        newItem.Top = size.Height - newItem.Height;
    }

    #endregion

    #region Designer Positions

    /// <summary>
    /// Gets the position of the specified <see cref="ReportItemDesigner"/> relative to the its container.
    /// </summary>
    /// <param name="item">The report item form which to get the position.</param>
    /// <param name="containerOffset">The position of the ccontainer glyph relative to the current label.</param>
    /// <returns>The <see cref="ReportItemDesigner"/> position.</returns>
    public virtual Point GetDesignerPosition(ReportItem item, out Point containerOffset)
    {
      // The offset is set first, so it is defined on every return path, including before the
      // exception below.
      containerOffset = Point.Empty;

      if (item == null)
        throw new ArgumentNullException(nameof(item));

      Glyph containerGlyph = GetContainerGlyphForItem(item);
      if (containerGlyph == null)
        return Point.Empty;

      var reportItemDesigner = this.GetItemDesigner(item);
      if (reportItemDesigner == null)
        return Point.Empty;

      containerOffset = GetGlyphOffset(containerGlyph);

      return reportItemDesigner.Location;
    }

    /// <summary>
    /// Gets the position of the <see cref="ReportComponentDesigner.ControlGlyph"/> relative to the its container.
    /// </summary>
    /// <param name="item">The report item form which to get the position.</param>
    /// <param name="containerOffset">The position of the ccontainer glyph relative to the current label.</param>
    /// <returns>The <see cref="ReportComponentDesigner.ControlGlyph"/> position.</returns>
    public virtual Point GetComponentPosition(ReportItem item, out Point containerOffset)
    {
      containerOffset = Point.Empty;

      if (item == null)
        throw new ArgumentNullException(nameof(item));

      ReportItemDesigner reportItemDesigner = GetItemDesigner(item);
      if (reportItemDesigner == null)
        return Point.Empty;

      var containerGlyph = GetContainerGlyphForItem(item);
      if (containerGlyph != null)
      {
        containerOffset = GetGlyphOffset(containerGlyph);
      }

      // The position comes from the item's model location, not from the control's current
      // location. The container offset is zero when no container holds the item.
      var componentPosition = this.ConversionService.ToDisplayPoint(reportItemDesigner.ComponentLeft, reportItemDesigner.ComponentTop);
      componentPosition.Offset(containerOffset.X, containerOffset.Y);

      return componentPosition;

    }

    /// <summary>
    /// Updates the <see cref="ReportItemDesigner"/> position using the specified <see cref="ReportItemDesigner"/> and model <see cref="ReportItem"/>.
    /// </summary>
    /// <param name="item">The report item model to use for update.</param>
    /// <param name="updateLocation">If equals to True then location must be updated..</param>
    /// <param name="updateSize">If equals to True then size must be updated.</param>
    public virtual void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
    {
      if (item == null)
        throw new ArgumentNullException(nameof(item));

      var containerGlyph = GetContainerGlyphForItem(item);
      if (containerGlyph == null)
        return;

      if (!(GetDesignerHost().GetDesigner(item) is ReportItemDesigner reportItemDesigner))
        return;

      // Only designers that are hosted as child controls of this designer are repositioned.
      if (!Controls.Contains(reportItemDesigner))
        return;

      Rectangle newBoundsRectangle = reportItemDesigner.Bounds;

      if (updateLocation)
      {
        Point reportItemDesignerLocation =
            this.ConversionService.ToDisplayPoint(reportItemDesigner.ComponentLeft,
                                                  reportItemDesigner.ComponentTop);
        Point glyphOffset = GetGlyphOffset(containerGlyph);
        newBoundsRectangle.Location = new Point(glyphOffset.X + reportItemDesignerLocation.X,
                                                glyphOffset.Y + reportItemDesignerLocation.Y);
      }

      if (updateSize)
      {
        newBoundsRectangle.Size = ConversionService.ToDisplaySize(reportItemDesigner.ComponentWidth,
                                                                  reportItemDesigner.ComponentHeight);
      }

      reportItemDesigner.Bounds = newBoundsRectangle;
    }

    #endregion

    #region Replace Item

    /// <summary>
    /// Replaces the old version of the item with the new version.
    /// </summary>
    /// <param name="oldInstance">The old version of the item.</param>
    /// <param name="newInstance">The new version of the item.</param>
    public virtual void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
    {
      // When the old item is in no container, or is null, the new item goes into the default
      // container.
      ContainerGlyph containerGlyph = GetContainerGlyphForItem(oldInstance) ?? DefaultGlyph;
      if (containerGlyph == null)
      {
        return;
      }

      var designerHost = GetDesignerHost();
      FixedPageDesigner designer = ReportDesignHelpers.GetFplDesigner(this);
      if (oldInstance != null)
      {
        containerGlyph.Container.Delete(oldInstance);
        bool oldResourcesState = false;
        // Resources are kept only when the new item has the same type and name as the old one, so
        // they can be reused.
        bool removeResources = newInstance == null || oldInstance.GetType() != newInstance.GetType() || oldInstance.Name != newInstance.Name;
        if (designer != null)
        {
          oldResourcesState = designer.RemoveAllResources;
          designer.RemoveAllResources = removeResources;
        }

        // The page designer's RemoveAllResources flag is changed only for the destroy call, and
        // the finally block restores it even if destroying throws.
        try
        {
          designerHost.DestroyRecursively(oldInstance, designer, removeResources);
        }
        finally
        {
          if (designer != null)
          {
            designer.RemoveAllResources = oldResourcesState;
          }
        }
      }

      if (newInstance != null)
      {
        designerHost.SiteReportComponent(newInstance);
        // The new item is sited before it is inserted, and it keeps its ZIndex as its position in
        // the container.
        containerGlyph.Container.Insert(newInstance, newInstance.ZIndex);
      }
    }

    #endregion

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      // Guards against running twice. The flag is set before base disposal, which runs in the
      // finally block even if a glyph throws.
      if (_isDisposed)
        return;
      try
      {
        if (disposing)
        {
          foreach (Glyph containerGlyph in ContainerGlyphs)
          {
            if (containerGlyph is IDisposable)
            {
              (containerGlyph as IDisposable).Dispose();
            }
          }
        }

        _isDisposed = true;
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    #endregion

    internal Point GetGlyphOffset(Glyph findGlyph)
    {
      if (findGlyph == null)
        return Point.Empty;

      // Glyph bounds are in adorner window coordinates. Subtracting this control's adorner
      // location makes the offset relative to this designer.
      Point windowLocation = BehaviorService.ControlToAdornerWindow(this);
      Point glyphLocation = findGlyph.Bounds.Location;
      glyphLocation.Offset(-windowLocation.X, -windowLocation.Y);
      return glyphLocation;
    }

    internal ContainerGlyph DefaultGlyph
    {
      get
      {
        // Returns null when there are no more glyphs than the index, for example an empty
        // collection with index 0.
        if (ContainerGlyphs == null || _containerGlyphs.Count <= DefaultGlyphIndex)
        {
          return null;
        }

        return _containerGlyphs[DefaultGlyphIndex] as ContainerGlyph;
      }
    }

    protected ContainerGlyph GetContainerGlyphForItem(ReportItem reportItem)
    {
      if (reportItem == null)
        return null;

      foreach (ContainerGlyph containerGlyph in this.ContainerGlyphs)
      {
        if (containerGlyph.Container.Contains(reportItem))
        {
          return containerGlyph;
        }
      }

      return null;
    }

    protected override void OnControlRemoved(ControlEventArgs e)
    {
      if (BehaviorService != null)
      {
        // The removed control's glyphs are taken off the adorner, so none are left behind for a
        // child that is gone.
        BehaviorService.RemoveFromDefaultAdorner(e.Control as ReportComponentDesigner);
      }

      base.OnControlRemoved(e);
    }

    protected override void OnScaleChanged(object sender, EventArgs e)
    {
      if (ContainerGlyphs != null)
      {
        // Only container glyphs are refreshed. Other glyph kinds in the collection are skipped.
        var containerGlyphs = ((IEnumerable)ContainerGlyphs).OfType<ContainerGlyph>();
        foreach (var containerGlyph in containerGlyphs)
        {
          containerGlyph.Container.UpdateContainedItemVisuals();
        }
      }

      base.OnScaleChanged(sender, e);
    }

    private ReportItemDesigner GetItemDesigner(ReportItem item)
    {
      if (!(GetDesignerHost().GetDesigner(item) is ReportItemDesigner reportItemDesigner))
        return null;

      if (!Controls.Contains(reportItemDesigner))
        return null;

      return reportItemDesigner;
    }

    /// <summary>
    /// The method gets the document designer from the composite item designer.
    /// </summary>
    /// <returns>The document designer.</returns>
    protected ReportDesigner GetReportDesigner()
    {
      var designerHost = GetDesignerHost();
      if (designerHost == null)
        return null;

      if (!(designerHost.RootComponent is PageReport report))
        return null;

      return designerHost.GetDesigner(report.Report) as ReportDesigner;
    }

    protected internal class ReportItemBodyGlyph : ControlBodyGlyph
    {
      private readonly CompositeReportItemDesignerBase designer;

      public ReportItemBodyGlyph(BehaviorService behaviorService, CompositeReportItemDesignerBase designer) : base(
        behaviorService, designer, null)
      {
        if (designer == null)
          throw new ArgumentNullException(nameof(designer));

        this.designer = designer;

        Behavior = new ComponentResizeBehavior();
      }

      public override void Paint(PaintEventArgs pe)
      {
        // The background is painted only when more than the selection is being painted.
        if (!PaintSelectionOnly(pe))
        {
          var state = pe.Graphics.Save();
          try
          {
            foreach (Glyph containerGlyph in designer.ContainerGlyphs)
            {
              // Each container area is excluded from the clip, so only the frame around the
              // containers is filled and the children's areas stay untouched.
              pe.Graphics.SetClip(containerGlyph.Bounds, CombineMode.Exclude);
            }

            // The fill is skipped when the containers cover the whole control.
            if (pe.Graphics.Clip.IsVisible(ControlBounds))
            {
              using (var brush = GetBackgroundBrush())
              {
                pe.Graphics.FillRectangle(brush, ControlBounds);
              }
            }
          }
          finally
          {
            // Restoring the saved state undoes the clip changes before the base glyph paints.
            pe.Graphics.Restore(state);
          }
        }

        base.Paint(pe);
      }

      private static Brush GetBackgroundBrush()
      {
        // A new brush is returned on each call. The caller disposes it.
        return new SolidBrush(Color.FromKnownColor(KnownColor.Window));
      }
    }
  }
}
