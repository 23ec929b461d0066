using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Base class for a container designer composed of report items.
	/// Contains the default Add(type) ReportItem method.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ReportItemContainerDesigner : ReportItemDesigner, IReportItemContainerDesigner, IDataSetItemDropHost
	{
		private ReportItemDesignerCollection designerContainer;
		private ContainerReportItemBodyGlyph controlGlyph;
		private bool isDisposed;

		/// <summary>
		/// Creates and initializes the designers.
		/// </summary>
		/// <param name="component">The component this designer is associated with.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Built after base.Initialize, since RdlContainer reads ReportItem. RdlContainer is
			// null when the item is not an IRdlContainer.
			designerContainer = new ReportItemDesignerCollection(this, RdlContainer);
			designerContainer.UpdateVisuals();
		}

		/// <summary>
		/// Gets the report item container associated with this designer.
		/// </summary>
		protected virtual IRdlContainer RdlContainer => ReportItem as IRdlContainer;

		#region IReportItemContainerDesigner

		/// <summary>
		/// Gets collection managed by this designer.
		/// </summary>
		ReportItemDesignerCollection IReportItemContainerDesigner.Designers
		{
			get { return Designers; }
		}

		internal ReportItemDesignerCollection Designers
		{
			get { return designerContainer; }
		}

		/// <summary>
		/// Adds the specified report item at the given location.
		/// </summary>
		/// <returns>True if succeeded.</returns>
		bool IReportItemCompositeDesigner.Add(ReportItem item, DesignPoint location) => Designers.Add(item, location);

		/// <summary>
		/// Adds a report item of the specified type.
		/// </summary>
		/// <param name="reportItemType">The type of the report item to be added.</param>
		public ReportItem Add(Type reportItemType) => Designers.Add(reportItemType);

		public virtual ReportItem Add(Type designerType, DesignPoint location, DesignSize size) => Designers.Add(designerType, location, size);

		#endregion

		#region IDataSetItemDropHost

		void IDataSetItemDropHost.Add(IDataSet dataSet, DesignPoint location) => Designers.Add(dataSet, location);

		/// <summary>
		/// Data set drops are always allowed on a container.
		/// </summary>
		bool IDataSetItemDropHost.CanAccept() => true;

		#endregion

		/// <summary>
		/// Deletes the specified item.
		/// </summary>
		/// <param name="item">The item instance that is to be deleted.</param>
		/// <returns>True if found, false otherwise.</returns>
		public bool Delete(ReportItem item)
		{
			return Designers.Remove(item);
		}

		/// <summary>
		/// Determines whether the given item designer is contained in this designer container.
		/// </summary>
		public bool Contains(ReportItemDesigner itemDesigner)
		{
			return Designers.Contains(itemDesigner);
		}

		/// <summary>
		/// Places the component within report body visible limits. If wider than page width, reduces the size.
		/// </summary>
		/// <returns>The size the component was reduced to.</returns>
		/// <param name="item">The report item to be repositioned and resized.</param>
		internal DesignSize Resize(ReportItem item) => Designers.Resize(item);

		/// <summary>
		/// Gets a value indicating whether the specified type can be dragged over the designer.
		/// For container components returns true, composite components should override.
		/// </summary>
		/// <param name="type">Type of object that is being dragged over the designer.</param>
		/// <returns>True if the designer can accept the object, false otherwise.</returns>
		protected virtual bool CanAccept(Type type)
		{
			// Only the short type name is checked, so types with the same name in different
			// namespaces are treated alike.
			return CanAcceptType(type.Name);
		}

		/// <summary>
		/// The base accepts every type name; composite designers narrow this.
		/// </summary>
		internal virtual bool CanAcceptType(string typeName) => true;

		public virtual CompositionCapabilities CanAccept(object data)
		{
			var host = GetDesignerHost();
			// Null data or no designer host refuses the drop. Content placeholders are refused
			// only when this designer cannot accept them.
			if (data != null && host != null && (!host.DataContainsContentPlaceHolder(data) || host.CanAcceptContentPlaceHolders(this)))
			{
				if (data is Type type)
					return new CompositionCapabilities(CanAccept(type));
				if (data is LibraryItemInfo libraryItemInfo)
					return new CompositionCapabilities(CanAcceptType(libraryItemInfo.Type));
				if (data is DataObjectNavigator dataObjectNavigator)
				{
					if (dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
					{
						// A direct cast, so this throws if the serialized data is not a
						// LibraryItemInfo.
						var libraryItem = (LibraryItemInfo)dataObjectNavigator.SerializedData;
						if (!CanAcceptType(libraryItem.Type))
							return new CompositionCapabilities(false);
					}

					if (dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
					{
						var objectType = dataObjectNavigator.ObjectType;
						if (!CanAccept(objectType))
							return new CompositionCapabilities(false);
					}

					// One dragged glyph whose component type is refused rejects the whole drop.
					// Glyphs without a component are skipped.
					var glyphs = dataObjectNavigator.GetObject() as GlyphCollection;
					if (glyphs != null && glyphs.Count > 0 &&
						glyphs.OfType<Glyph>().Any(glyph =>
							glyph.Component != null && !CanAccept(glyph.Component.GetType())))
						return new CompositionCapabilities(false);
				}

				// Passing the type checks is not enough; the child collection has the final say.
				return Designers.CanAccept(data);
			}

			return new CompositionCapabilities(false);
		}

		public virtual CompositionCapabilities CanAccept(Point point, object data)
		{
			if (CanAccept(data))
			{
				// Only navigator data can get a positional yes. Any other data accepted by
				// CanAccept(data) ends at false below.
				if (data is DataObjectNavigator dataObjectNavigator)
				{
					if  (dataObjectNavigator.GetObject() is not GlyphCollection glyphs)
						return new CompositionCapabilities(true);
					else if (glyphs.Count > 1 || glyphs[0]==null || glyphs[0].Component==null)
						return new CompositionCapabilities(true);
					else
					{
						var reportItem = glyphs[0].Component as ReportItem;
						if (GetDesignerHost().GetDesigner(reportItem) is ReportItemDesigner reportItemDesigner)
						{
							// A single dragged item is accepted only if it fits within MaximalSize
							// in both directions. Inside a grid parent that is this container's
							// own size, so for a 2in × 1in container a 2.5in wide item is refused.
							return new CompositionCapabilities(reportItemDesigner.ComponentWidth <= MaximalSize.Width && reportItemDesigner.ComponentHeight <= MaximalSize.Height);
						}
					}
				}
			}
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Re-positions child designers according to it's own width and height
		/// </summary>
		public virtual void ValidateBounds()
		{
			Designers.ValidateBounds();
		}

		/// <summary>
		/// Allows the container to set the bounds of the composite component.
		/// </summary>
		/// <param name="location">Bounds that need setting.</param>
		/// <param name="size"></param>
		public virtual void SetBounds(DesignPoint location, DesignSize size)
		{
			Designers.EnsureBounds(location, size);
		}

		/// <summary>
		/// Notifies the container to update child's bounds as specified.
		/// </summary>
		/// <param name="childItem">Child report item instance that needs a bounds update.</param>
		/// <param name="location">New child bounds.</param>
		/// <param name="size"></param>
		public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
		{
			Designers.NotifyChildBoundsUpdate(childItem, location, size);
		}

		/// <summary>
		/// Transfers the specified items form this container to another.
		/// </summary>
		/// <param name="reportItems">The collection of items to transfer.</param>
		/// <param name="offset">The offset with respect to the origin of the source container.</param>
		/// <param name="move">Indicates whether the item is moved or copied.</param>
		/// <returns>True; false if the items could not be transfered.</returns>
		public virtual bool TransferItems(ReportItemCollection reportItems, Point offset, bool move)
		{
			return Designers.TransferItems(reportItems, offset, move);
		}

		/// <summary>
		/// Gets the position of the designer specified.
		///</summary>
		/// <param name="item">Report item to get the position of.</param>
		/// <param name="containerOffset">The offset of the container.</param>
		/// <returns>The position of the designer.</returns>
		public virtual Point GetDesignerPosition(ReportItem item, out Point containerOffset)
		{
			return Designers.GetDesignerPosition(item, out containerOffset);
		}

		/// <summary>
		/// Gets the component designer position.
		/// </summary>
		/// <param name="item">Report item to get position of.</param>
		/// <param name="containerOffset">The offset of the container.</param>
		/// <returns>The point indicating the position of the component.</returns>
		public virtual Point GetComponentPosition(ReportItem item, out Point containerOffset)
		{
			return Designers.GetComponentPosition(item, out containerOffset);
		}

		/// <summary>
		/// Re-positions the component within visible limits.
		/// </summary>
		/// <param name="item">The report item to be repositioned.</param>
		/// <param name="updateLocation">Whether to update the location of the item.</param>
		/// <param name="updateSize">Whether to resize the item to fit if too big.</param>
		public virtual void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
		{
			Designers.RePositionInContainer(item, updateLocation, updateSize);
		}

		public virtual void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			var frmDesigner = this.GetFplDesigner();
			if (frmDesigner != null && oldInstance != null && newInstance != null)
			{
				// Saved so the flag can be restored after the replacement.
				var oldValue = frmDesigner.RemoveAllResources;
				// Resource removal is forced only when the item's type or name changes. The
				// caller's setting is put back afterwards.
				frmDesigner.RemoveAllResources = oldInstance.GetType() != newInstance.GetType() || oldInstance.Name != newInstance.Name;
				Designers.ReplaceItem(oldInstance, newInstance);
				frmDesigner.RemoveAllResources = oldValue;
			}
			else
				Designers.ReplaceItem(oldInstance, newInstance);
		}

		#region Behavior

		/// <summary>
		/// Gets the minimal design size.
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			get
			{
				var contentSize = GetContentSize();
				return GetComponentMinSize(contentSize);
			}
		}

		/// <summary>
		/// Gets the size of all the contents of this container.
		/// </summary>
		protected DesignSize GetContentSize()
		{
			// With no children the content size is empty, so MinimalSize imposes no lower bound
			// from content.
			if (Designers.Count == 0)
				return DesignSize.Empty;

			Length maxWidth = DesignerCultureService.ZeroLength;
			Length maxHeight = DesignerCultureService.ZeroLength;

			foreach (object designer in Designers)
			{
				// Entries that are not report item designers do not count toward the content size.
				if (designer is ReportItemDesigner itemDesigner)
				{
					// A child's extent is its far edge, e.g. left 1in + width 2in = 3in. The
					// maximum is stored in the default unit via twips, so the result has one unit
					// whatever the children use.
					var width = itemDesigner.ComponentLeft + itemDesigner.ComponentWidth;
					if (width > maxWidth)
						maxWidth = Length.FromTwips(width.ToTwips(), DesignerCultureService.DefaultLengthUnit);

					var height = itemDesigner.ComponentTop + itemDesigner.ComponentHeight;
					if (height > maxHeight)
						maxHeight = Length.FromTwips(height.ToTwips(), DesignerCultureService.DefaultLengthUnit);
				}
			}

			return new DesignSize(maxWidth, maxHeight);
		}

		/// <summary>
		/// Gets the min size of the component based on the contents. Allows overriding.
		/// </summary>
		/// <param name="contentSize">Size of the content.</param>
		/// <returns>Size the designer is allowed to shrink to.</returns>
		protected virtual DesignSize GetComponentMinSize(DesignSize contentSize)
		{
			// By default the container may shrink exactly to its content.
			return contentSize;
		}

		/// <summary>
		/// Gets the maximal design size
		/// </summary>
		protected internal override DesignSize MaximalSize
		{
			get
			{
				// Inside a grid, the container may not grow beyond its current size.
				if (IsParentGrid)
					return new DesignSize(ComponentWidth, ComponentHeight);
				return base.MaximalSize;
			}
		}

		/// <summary>
		/// Gets the body glyph of the container.
		/// </summary>
		public override Glyph ControlGlyph
		{
			// Created on first use and then reused for the designer's lifetime.
			get { return controlGlyph ?? (controlGlyph = new ContainerReportItemBodyGlyph(this)); }
		}

		internal class ContainerReportItemBodyGlyph : ControlBodyGlyph
		{
			private readonly ReportItemContainerDesigner _designer;
			private readonly RubberBandBehavior behavior;

			public ContainerReportItemBodyGlyph(ReportItemContainerDesigner designer)
				: base(designer.BehaviorService, designer, null)
			{
				behavior = new RubberBandBehavior();
				_designer = designer;
			}

			/// <summary>
			/// Gets the conversion service of the designer.
			/// </summary>
			protected ConversionService ConversionService => _designer.ConversionService;

			/// <summary>
			/// Gets the bounds of the content of this container.
			/// </summary>
			protected virtual Rectangle ContentBounds => Bounds;

			public override void Paint(PaintEventArgs e)
			{
				// A selection-only paint draws just the base layer and skips all background work.
				if (PaintSelectionOnly(e))
				{
					base.Paint(e);
					return;
				}

				// The background cache is refreshed before any fill uses it.
				_designer.UpdateBackgroundCache(e.Graphics, Bounds);

				var bordStyle = _designer.BorderStyles;
				Rectangle controlRect = e.ClipRectangle.MakeClientRect(bordStyle);

				var rdmClipPath = _designer.GetClipPathForDesigner(e.Graphics, controlRect);

				GraphicsState savedGraphicState = null;
				// Under a clip path, the parent's background is painted over the whole clip
				// rectangle before the clip is set, so the area outside the shape shows the
				// parent. The state saved here is restored before the grid is drawn.
				if (rdmClipPath != null)
				{
					if (_designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
					{
						e.Graphics.FillBackgroundThroughRectangle(_designer.MetricsProvider,
							_designer.BodyDesigner.DesignBackgroundImage, e.ClipRectangle, ControlBounds);
					}
					else
					{
						e.Graphics.FillRectangle(GetBrushWithFallback(_designer.Parent), e.ClipRectangle);
					}

					if (_designer.DesignBackgroundImage != null)
					{
						e.Graphics.FillBackgroundThroughRectangle(_designer.MetricsProvider, _designer.DesignBackgroundImage, e.ClipRectangle, Bounds);
					}

					savedGraphicState = e.Graphics.Save();
					e.Graphics.SetClip(rdmClipPath);
				}

				// Fill the Rectangle
				e.Graphics.FillRectangle(BackgroundBrush, rdmClipPath != null ? controlRect : ControlBounds);

				// Background image drawn after the background to make images on transparent background visible
				if (_designer.IsTransparent && _designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
				{
					e.Graphics.FillBackgroundThroughRectangle(_designer.MetricsProvider,
						_designer.BodyDesigner.DesignBackgroundImage, e.ClipRectangle, ControlBounds);
				}
				else
				{
					e.Graphics.FillRectangle(GetParentBrush(_designer), e.ClipRectangle);
				}

				if (_designer.DesignBackgroundImage != null)
				{
					e.Graphics.FillBackgroundThroughRectangle(_designer.MetricsProvider, _designer.DesignBackgroundImage, e.ClipRectangle, Bounds);
				}

				if (savedGraphicState != null)
				{
					e.Graphics.Restore(savedGraphicState);
				}

				if (_designer.ReportDesigner.DrawGrid)
				{
					// container grid must be painted with the container bounds offset
					var graphicState = e.Graphics.Save();
					// The try/finally restores the transform even if grid drawing throws.
					try
					{
						// The grid origin is moved to the container's top-left corner, so the grid
						// rectangle starts at 0,0 and takes the clip size.
						e.Graphics.TranslateTransform(Bounds.Left, Bounds.Top);

						e.Graphics.DrawGrid(new Rectangle(0, 0, e.ClipRectangle.Width, e.ClipRectangle.Height), _designer.ReportDesigner, _designer.GetBackgroundColor(), ConversionService, false);
					}
					finally
					{
						e.Graphics.Restore(graphicState);
					}
				}

				// Paint the border
				base.Paint(e);
			}

			private static Brush GetBrushWithFallback(ReportComponentDesigner designer)
			{
				// A null designer or missing brush falls back to the parent chain, and finally to
				// the window colour.
				var brush = designer?.BackgroundBrush;
				return brush ?? GetParentBrush(designer);
			}

			private static Brush GetParentBrush(ReportComponentDesigner designer)
			{
				// Climbs through transparent ancestors to the first opaque one. A section always
				// ends the climb, even when transparent. Without a brush, the window colour is
				// used.
				while (designer != null)
				{
					if (designer is SectionDesigner)
						return designer.BackgroundBrush ?? SystemBrushes.Window;

					if (designer.IsTransparent)
						designer = designer.Parent;
					else
						return designer.BackgroundBrush ?? SystemBrushes.Window;
				}
				return SystemBrushes.Window;
			}

			public override Behavior.Behavior Behavior => behavior;

			internal override IEnumerable<Glyph> GetAllSnapGlyphs()
			{
				if (_designer.Designers == null)
					return Enumerable.Empty<Glyph>();

				// Children's snap glyphs come first, then the container's own. Cast requires every
				// entry to be a ReportItemDesigner.
				return _designer.Designers
					.Cast<ReportItemDesigner>()
					.SelectMany(itemDesigner => itemDesigner.ControlGlyph.GetAllSnapGlyphs())
					.Concat(base.GetAllSnapGlyphs());
			}
		}

		#endregion

		/// <summary>
		/// Handles changes of the component or of its style.
		/// </summary>
		/// <param name="sender">Component that notified of changes.</param>
		/// <param name="e">The System.ComponentModel.Design.ComponentChangedEventArgs that contains the event data.</param>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null && (e.Component == Component || IsComponentStyleDesigner(e.Component)))
			{
				// The style flag is set only for a member-level change on the style designer;
				// other changes just dirty the background cache.
				var isChangeStyle = e.Member != null && IsComponentStyleDesigner(e.Component);
				UpdateComponent(isChangeStyle);
			}
			// A style sheet change matters only when this item names a style. The computed style
			// is invalidated before the redraw flags are set.
			if (e != null && e.Component is StyleSheetDesigner && HasStyleName())
			{
				StyleDesigner?.InvalidateComputedStyle();
				UpdateComponent(true);
			}
			// Base handling runs after the local flags are updated.
			base.OnComponentChanged(sender, e);
		}

		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			// Dispose clears the collection, so scale changes after disposal are ignored here.
			if(designerContainer is not null)
				designerContainer.UpdateContainedItemVisuals();
			base.OnScaleChanged(sender, e);
		}

		private void UpdateComponent(bool isChangeStyle)
		{
			if (isChangeStyle)
			{
				_styleChanged = true;
			}
			SetBackgroundCacheDirty();
		}

		protected override void Dispose(bool disposing)
		{
			// A second Dispose does nothing.
			if (isDisposed)
				return;
			try
			{
				if (disposing)
				{
					designerContainer?.Dispose();
					designerContainer = null;
				}
				isDisposed = true;
			}
			finally
			{
				// Base disposal runs even if disposing the child collection throws.
				base.Dispose(disposing);
			}
		}
	}
}
