using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	///	Provides support for managing composite report items e.g. ports, regions etc.
	/// </summary>
	public abstract class ReportItemContainerDesigner : ReportItemDesigner, IReportItemContainerDesigner
	{
		private ReportItemDesignerCollection designerContainer;
		private ContainerReportItemBodyGlyph controlGlyph;
		private bool isDisposed;

		/// <inheritdoc />
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// The collection is created after base initialization because it reads RdlContainer,
			// which depends on the ReportItem having been set.
			designerContainer = new ReportItemDesignerCollection(this, RdlContainer);
			designerContainer.UpdateVisuals();
		}

		/// <summary>
		/// Returns an item that contains designers
		/// </summary>
		protected virtual IRdlContainer RdlContainer => ReportItem as IRdlContainer;

		/// <summary>
		///	Gets the <see cref="ReportItemDesignerCollection"/> holding designers of the report's components 
		///	which are contained in this container).
		/// </summary>
		ReportItemDesignerCollection IReportItemContainerDesigner.Designers => Designers;

		internal ReportItemDesignerCollection Designers => designerContainer;

		bool IReportItemCompositeDesigner.Add(ReportItem item, DesignPoint location) => Designers.Add(item, location);

		/// <summary>
		///	Creates a new object having the same type as the object being represented by the supplied designer type. 
		///	Then the created object is added to the collection.
		/// </summary>
		/// <returns>The designer that has been added to the collection.</returns>
		public ReportItem Add(Type reportItemType) => Designers.Add(reportItemType);

		/// <summary>
		/// Creates a new object having the same type as the object being represented by the supplied designer type.
		/// Then the created object is added to the collection.
		/// </summary>
		/// <param name="designerType">Designer type which corresponds to the type of the object that should be created.</param>
		/// <param name="location">The location of the created object within current container.</param>
		/// <param name="size">The size of the created object within current container.</param>
		/// <returns>Created object.</returns>
		public virtual ReportItem Add(Type designerType, DesignPoint location, DesignSize size) => Designers.Add(designerType, location, size);

		/// <summary>
		///	Removes the supplied <see cref="ReportItem"/> and its designer from the container.
		/// </summary>
		public bool Delete(ReportItem item) => Designers.Remove(item);

		/// <summary>
		///	Indicates whether or not the collection contains the designer.
		/// </summary>
		/// <param name="itemDesigner">A designer to be checked.</param>
		/// <returns>
		///		<see langword="true"/> if the collection contains the designer; otherwise, <see langword="false"/>.
		///	</returns>
		public bool Contains(ReportItemDesigner itemDesigner) => Designers.Contains(itemDesigner);

		internal DesignSize Resize(ReportItem item) => Designers.Resize(item);
		
		/// <summary>
		/// Determines if a container whose designer object is this one can be accepted by the container whose designer is being looked at.
		/// </summary>
		/// <param name="type">An object that represents the container that is being tested.</param>
		/// <returns>true, if the container designers's component can accept the passed container's designer's component; otherwise, false.</returns>
        protected virtual bool CanAccept(Type type) => CanAcceptType(type.Name);
		internal virtual bool CanAcceptType(string typeName) => true;

		/// <summary>
		/// Determines whether the <see cref="ReportItemContainerDesigner"/> can accept the supplied data or not.
		/// </summary>
		/// <param name="data">An object that represents the data to be checked.</param>
		/// <returns>The composition capabilities of the <see cref="ReportItemContainerDesigner"/>.</returns>
		public virtual CompositionCapabilities CanAccept(object data)
		{
			// Rejects null data, a designer without a host, and content placeholders that this
			// container is not allowed to hold; each later check only narrows this result.
			if (data == null || !((GetDesignerHost() is { } designerHost) && (!ReportDesignHelpers.DataContainsContentPlaceHolder(designerHost, data) || ReportDesignHelpers.CanAcceptContentPlaceHolders(designerHost, this))))
			{
				return new CompositionCapabilities(false);
			}
			if (data is Type t)
			{
				return new CompositionCapabilities(CanAccept(t));
			}
			if (data is ReportItemEntry)
			{
				return new CompositionCapabilities(CanAcceptType((data as ReportItemEntry).Type));
			}

			// For navigator data the item type is checked first, and then every glyph that is
			// dragged is checked, so one child that is not accepted refuses the whole group.
			if (data is DataObjectNavigator doh)
			{
				if (doh.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					var entry = (ReportItemEntry)doh.SerializedData;
					if (!CanAcceptType(entry.Type))
					{
						return new CompositionCapabilities(false);
					}
				}

				if (doh.ObjectCategory == DataObjectNavigator.Category.ReportItem)
				{
					Type dataObjectType = doh.ObjectType;
					if (!CanAccept(dataObjectType))
					{
						return new CompositionCapabilities(false);
					}
				}

				GlyphCollection obj = doh.GetObject() as GlyphCollection;
				// Glyphs with no component are skipped rather than refused.
				if ((obj != null) && (obj.Count > 0) && obj.OfType<Glyph>().Any(glyph => glyph.Component != null && !CanAccept(glyph.Component.GetType())))
				{
					return new CompositionCapabilities(false);
				}
			}
			// Passing the type checks does not decide the result; the designer collection makes
			// the final decision.
			return Designers.CanAccept(data);
		}

		/// <summary>
		/// Determines whether the <see cref="ReportItemContainerDesigner"/> can accept the supplied data or not.
		/// </summary>
		/// <param name="point">The point in the container where the object whose designer is <see cref="ReportItemContainerDesigner"/> has been dropped.</param>
		/// <param name="data">An object that represents the data to be checked.</param>
		/// <returns>The composition capabilities of the <see cref="ReportItemContainerDesigner"/>.</returns>
		public virtual CompositionCapabilities CanAccept(Point point, object data)
		{
			// Size is checked only for a single dragged item; a group, or data that holds no glyph
			// collection, is accepted as soon as the type checks pass.
			if (CanAccept(data) && data is DataObjectNavigator dataObjectNav)
			{
				if (!(dataObjectNav.GetObject() is GlyphCollection collection))
					return new CompositionCapabilities(true);

				if (collection.Count > 1 || collection[0] == null || collection[0].Component == null)
					return new CompositionCapabilities(true);

				var reportItem = collection[0].Component as ReportItem;
				// An item with no ReportItemDesigner is refused. Otherwise it fits only when both
				// of its dimensions are within MaximalSize, which under a grid parent is the
				// current size of the container.
				if (GetDesignerHost().GetDesigner(reportItem) is ReportItemDesigner designer)
					return new CompositionCapabilities((designer.ComponentWidth <= MaximalSize.Width) && (designer.ComponentHeight <= MaximalSize.Height));
			}
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Validates location and size of designs.
		/// </summary>
		public virtual void ValidateBounds() => Designers.ValidateBounds();

		/// <summary>
		/// Changes the container's site bounds.
		/// </summary>
		/// <param name="location">The new location of the container's site in the parent container.</param>
		/// <param name="size">The new size of the container's site in the parent container.</param>
		public virtual void SetBounds(DesignPoint location, DesignSize size) => Designers.EnsureBounds(location, size);

		/// <summary>
		/// Notifies the container designer that the bounds of one of its child item's site has been changed.
		/// </summary>
		/// <param name="childItem">The child item whose designer's site bounds have been changed.</param>
		/// <param name="location">The new location of the child item designer's component in the container.</param>
		/// <param name="size">The new size of the child item designer's site.</param>
		public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size) => Designers.NotifyChildBoundsUpdate(childItem, location, size);

		/// <summary>
		///	Add child report items to container.
		/// </summary>
		/// <param name="reportItems">Items to add.</param>
		/// <param name="offset">Offset of items to add.</param>
		/// <param name="move">Indicates is it neccessary to preserve added items or not.</param>
		/// <returns><see langword="true"/> if transfer passed successfully, otherwise <see langword="false"/>.</returns>
		public virtual bool TransferItems(ReportItemCollection reportItems, Point offset, bool move) => Designers.TransferItems(reportItems, offset, move);

		/// <summary>
		///	Gets the position of the supplied report item in the container as a <see cref="Point"/> (relative to the container) structure.
		/// </summary>
		/// <param name="item">Report item that represents the subject of operation.</param>
		/// <param name="containerOffset">Returns the offset relative to the container.</param>
		/// <returns>The location of the supplied report item designer in the container represented as a Point type.</returns>
		public virtual Point GetDesignerPosition(ReportItem item, out Point containerOffset) => Designers.GetDesignerPosition(item, out containerOffset);

		/// <summary>
		///	Gets the actual position of the supplied report item in the container as a <see cref="Point"/> (relative to the container) structure.
		/// </summary>
		/// <param name="item">Report item that represents the subject of operation.</param>
		/// <param name="containerOffset">Returns the offset relative to the container.</param>
		/// <returns>The location of the supplied report item in the container represented as a Point type.</returns>
		public virtual Point GetComponentPosition(ReportItem item, out Point containerOffset) => Designers.GetComponentPosition(item, out containerOffset);

		/// <summary>
		///	Moves the designer of the supplied report item to the location where its component had been set to (or does vice versa).
		/// </summary>
		/// <param name="item">Report item that represents the subject of operation.</param>
		/// <param name="updateLocation"><see langword="true"/> if location has to be updated.</param>
		/// <param name="updateSize"><see langword="true"/> if size has to be updated.</param>
		public virtual void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize) => Designers.RePositionInContainer(item, updateLocation, updateSize);

		/// <summary>
		/// Replaces the old instance of a report item with the new one.
		/// </summary>
		/// <param name="oldInstance">Old instance to replace.</param>
		/// <param name="newInstance">New instance to replace with.</param>
		public virtual void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			// The fixed page designer flag is changed only for this one replacement and set back
			// afterwards. Resources are removed only when the type or the name differs, so an item
			// replaced with the same type and name keeps them.
			if (ReportDesignHelpers.GetFplDesigner(this) is FixedPageDesigner fpd && oldInstance != null && newInstance != null)
			{
				var fplResourcesReserve = fpd.RemoveAllResources;
				fpd.RemoveAllResources = oldInstance.GetType() != newInstance.GetType() || oldInstance.Name != newInstance.Name;
				Designers.ReplaceItem(oldInstance, newInstance);
				fpd.RemoveAllResources = fplResourcesReserve;
			}
			else
				Designers.ReplaceItem(oldInstance, newInstance);
		}

		/// <summary>
		///	Gets the minimal allowed size for the site of the container.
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
		///	Gets the size of the area that contains all the components in the container.
		/// </summary>
		/// <returns>A <see cref="DesignSize"/> representing the size of the area that contains all the components in the container.</returns>
		protected DesignSize GetContentSize()
		{
			// An empty container gives DesignSize.Empty, not a zero length in the default unit.
			if (Designers.Count == 0)
			{
				return DesignSize.Empty;
			}

			Length maxX = DesignerCultureService.ZeroLength;
			Length maxY = DesignerCultureService.ZeroLength;

			// Entries that are not item designers are ignored. The content size is the right and
			// bottom edges furthest out, measured from the container's origin, so left and top
			// offsets are included. For example, an item at left 1in with width 2in gives a width
			// of 3in.
			foreach (object designer in Designers)
			{
				if (designer is ReportItemDesigner itemDesigner)
				{
					Length length = itemDesigner.ComponentLeft + itemDesigner.ComponentWidth;
					if (length > maxX)
					{
						// The length is converted through twips so that the result is in the
						// designer's default unit whatever unit the item itself uses.
						maxX = Length.FromTwips(length.ToTwips(), DesignerCultureService.DefaultLengthUnit);
					}

					Length length2 = itemDesigner.ComponentTop + itemDesigner.ComponentHeight;
					if (length2 > maxY)
					{
						maxY = Length.FromTwips(length2.ToTwips(), DesignerCultureService.DefaultLengthUnit);
					}
				}
			}

			return new DesignSize(maxX, maxY);
		}

		/// <summary>
		/// Counts minimal allowed content size for the container component
		/// </summary>
		/// <param name="contentSize">Size that contains all the components in the container</param>
		/// <returns>Minimal allowed content size</returns>
		protected virtual DesignSize GetComponentMinSize(DesignSize contentSize) => contentSize;

		/// <summary>
		///	Gets the maximal allowed size for the site of the container.
		/// </summary>
		protected internal override DesignSize MaximalSize => IsParentGrid
			? new DesignSize(ComponentWidth, ComponentHeight)
			: base.MaximalSize;

		/// <summary>
		///	Gets a <see cref="Glyph"/> object that represents the body of the container report item.
		/// </summary>
		public override Glyph ControlGlyph => controlGlyph ?? (controlGlyph = new ContainerReportItemBodyGlyph(this));

		/// <inheritdoc />
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// A change to this component, or to its style designer, only marks the background
			// cache dirty. The style flag is set only when a particular member changed on the
			// style designer.
			if (e is object && (e.Component == Component || IsComponentStyleDesigner(e.Component)))
			{
				bool styleChanged = e.Member != null && IsComponentStyleDesigner(e.Component);
				UpdateComponent(styleChanged);
			}

			// A change to a style sheet matters only when this item refers to a style by name, and
			// then the computed style is invalidated before the repaint.
			if (e is object && e.Component is StyleSheetDesigner && HasStyleName())
			{
				if (StyleDesigner != null)
				{
					StyleDesigner.InvalidateComputedStyle();
				}
				UpdateComponent(true);
			}

			base.OnComponentChanged(sender, e);
		}

		/// <inheritdoc />
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			// The child collection is null after Dispose, so a scale event that arrives late does
			// not reach it.
			if (designerContainer != null)
				designerContainer.UpdateContainedItemVisuals();

			base.OnScaleChanged(sender, e);
		}

		private void UpdateComponent(bool styleChanged)
		{
			if (styleChanged)
			{
				_styleChanged = true;
			}
			SetBackgroundCacheDirty();
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// Disposing twice does nothing the second time. The base dispose runs in finally, so
			// it still runs when disposing the children throws.
			if (isDisposed)
			{
				return;
			}

			try
			{
				if (disposing)
				{
					if (designerContainer != null)
					{
						designerContainer.Dispose();
						designerContainer = null;
					}

				}

				isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		internal class ContainerReportItemBodyGlyph : ControlBodyGlyph
		{
			readonly ReportItemContainerDesigner _designer;
			readonly SnapDragControlBehavior behavior;
			public ContainerReportItemBodyGlyph(ReportItemContainerDesigner designer) : base(designer.BehaviorService, designer, null)
			{
				behavior = new SnapDragControlBehavior();
				_designer = designer;
			}

			protected ConversionService ConversionService => _designer.ConversionService;

			/// <summary>
			///	Gets the rectangle of the main part of the container.
			/// </summary>
			protected virtual Rectangle ContentBounds => Bounds;

			public override void Paint(PaintEventArgs e)
			{
				// A paint that only asks for selection skips all background work and draws just
				// the base glyph.
				if (PaintSelectionOnly(e))
				{
					base.Paint(e);
					return;
				}

				// The cache is refreshed before any brush is used, because BackgroundBrush below
				// is read from it.
				_designer.UpdateBackgroundCache(e.Graphics, Bounds);

				Rectangle updateRectangle = ReportDesignHelpers.MakeClientRect(e.ClipRectangle, _designer.BorderStyles);

				GraphicsPath clipPath = ReportDesignHelpers.GetClipPathForDesigner(_designer, e.Graphics, updateRectangle);

				// Stays null unless a clip path exists, so the paired Restore below runs only when
				// a Save was taken.
				GraphicsState graphicsState = null;

				// With a clip path the whole invalidated rectangle is first painted as the parent
				// would show it, so areas outside the path never keep stale pixels from an earlier
				// paint.
				if (clipPath != null)
				{
					if (_designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
						ReportDesignHelpers.FillBackgroundThroughRectangle(e.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, e.ClipRectangle, ControlBounds);
					else
						e.Graphics.FillRectangle(GetBrushWithFallback(_designer.Parent), e.ClipRectangle);

					if (_designer.DesignBackgroundImage != null)
						ReportDesignHelpers.FillBackgroundThroughRectangle(e.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage, e.ClipRectangle, Bounds);

					// The state is saved before SetClip so that Restore removes the clip again
					// before the grid and selection are drawn.
					graphicsState = e.Graphics.Save();

					e.Graphics.SetClip(clipPath);
				}

				// Without a clip path the fill is limited to ControlBounds; with one, the clip
				// already bounds it and the client rectangle with borders taken out is used.
				e.Graphics.FillRectangle(BackgroundBrush, clipPath != null ? updateRectangle : ControlBounds);

				if (_designer.IsTransparent && _designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
					ReportDesignHelpers.FillBackgroundThroughRectangle(e.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, e.ClipRectangle, ControlBounds);
				else
					e.Graphics.FillRectangle(GetParentBrush(_designer), e.ClipRectangle);

				if (_designer.DesignBackgroundImage != null)
					ReportDesignHelpers.FillBackgroundThroughRectangle(e.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage, e.ClipRectangle, Bounds);

				if (graphicsState != null)
				{
					e.Graphics.Restore(graphicsState);
				}

				// The grid is drawn after the clip is restored, so it covers the whole clip
				// rectangle and not only the clipped shape.
				if (_designer.ReportDesigner.DrawGrid)
				{
					GraphicsState gridState = e.Graphics.Save();
					try
					{
						// The grid is drawn from the origin of this glyph, so the translation
						// makes grid lines start at the container's corner rather than the surface
						// origin.
						e.Graphics.TranslateTransform(Bounds.Left, Bounds.Top);
						ReportDesignHelpers.DrawGrid(e.Graphics, new Rectangle(0, 0, e.ClipRectangle.Width, e.ClipRectangle.Height), _designer.ReportDesigner, ReportDesignHelpers.GetBackgroundColor(_designer), ConversionService, false);
					}
					finally
					{
						e.Graphics.Restore(gridState);
					}
				}

				base.Paint(e);
			}

			/// <summary>
			/// A null parent yields the window brush; a parent without its own brush falls back to
			/// the first non-transparent ancestor.
			/// </summary>
			private static Brush GetBrushWithFallback(ReportComponentDesigner designer)
				=> designer != null ? designer.BackgroundBrush ?? GetParentBrush(designer) : SystemBrushes.Window;

			/// <summary>
			/// Walks up through transparent designers until a section or an opaque designer gives
			/// the colour; a section always ends the walk even if it is transparent, and the window
			/// brush is the fallback when nothing is found.
			/// </summary>
			private static Brush GetParentBrush(ReportComponentDesigner designer)
			{
				while (designer != null)
				{
					if (designer is SectionDesigner)
						return designer.BackgroundBrush ?? SystemBrushes.Window;
					else if (designer.IsTransparent)
						designer = designer.Parent;
					else
						return designer.BackgroundBrush ?? SystemBrushes.Window;
				}
				return SystemBrushes.Window;
			}

			/// <inheritdoc />
			public override Behavior.Behavior Behavior => behavior;

			internal override System.Collections.Generic.IEnumerable<Glyph> GetAllSnapGlyphs()
			{
				// Designers becomes null after dispose. Snap glyphs are gathered from every child
				// as well as from this body, and every entry is expected to be a
				// ReportItemDesigner.
				if (_designer.Designers == null)
					return Enumerable.Empty<Glyph>();
				var result = _designer.Designers.Cast<ReportItemDesigner>().SelectMany(itemDesigner => itemDesigner.ControlGlyph.GetAllSnapGlyphs());
				return result.Concat(base.GetAllSnapGlyphs());
			}
		}
	}
}
