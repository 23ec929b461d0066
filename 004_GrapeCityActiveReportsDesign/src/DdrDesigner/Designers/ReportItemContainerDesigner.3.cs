using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Designer class for the container report item.
	/// </summary>
	public abstract class ReportItemContainerDesigner : ReportItemDesigner, IReportItemContainerDesigner
	{
		/// <inherited />
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			designerContainer = new ReportItemDesignerCollection(this, RdlContainer);
			designerContainer.UpdateVisuals();
		}

		/// <summary>
		/// Gets the RDL Container.
		/// </summary>
		protected virtual IRdlContainer RdlContainer => ReportItem as IRdlContainer;

		ReportItemDesignerCollection IReportItemContainerDesigner.Designers => Designers;

		internal ReportItemDesignerCollection Designers => designerContainer;

		bool IReportItemCompositeDesigner.Add(ReportItem a, DesignPoint b) => Designers.Add(a, b);

		/// <summary>
		/// Adds the provided report item type to the designers.
		/// </summary>
		public ReportItem Add(Type reportItemType) => Designers.Add(reportItemType);

		/// <summary>
		/// Adds the provided report item type to the designers.
		/// </summary>
		/// <param name="designerType">The designer type.</param>
		/// <param name="location">The location.</param>
		/// <param name="size">The size.</param>
		/// <returns></returns>
		public virtual ReportItem Add(Type designerType, DesignPoint location, DesignSize size)
		{
			return Designers.Add(designerType, location, size);
		}

		/// <summary>
		/// Removes the provided report item from the designers.
		/// </summary>
		public bool Delete(ReportItem item) => Designers.Remove(item);

		/// <summary>
		/// Determines whether the specified item designer is part of the contained designer.
		/// </summary>
		public bool Contains(ReportItemDesigner itemDesigner) => Designers.Contains(itemDesigner);

		internal DesignSize Resize(ReportItem a) => Designers.Resize(a);

		/// <summary>
		/// Determines whether a component can be accepted.
		/// </summary>
		/// <param name="type">The type to test.</param>
		/// <returns>True if the component can be accepted; otherwise false,</returns>
		protected virtual bool CanAccept(Type type) => CanAcceptType(type.Name);

		internal virtual bool CanAcceptType(string a) => true;

		/// <inherited />
		public virtual CompositionCapabilities CanAccept(object data)
		{
			var designerHost = GetDesignerHost();
			// A null payload, a missing designer host, or a content placeholder that this
			// container may not hold rejects the drop before any type checks run.
			if (data == null || designerHost == null ||
			    (DesignerUtilities.DataContainsContentPlaceHolder(designerHost, data) &&
			     !DesignerUtilities.CanAcceptContentPlaceHolders(designerHost, this)))
				return new CompositionCapabilities(false);

			if (data is Type)
				return new CompositionCapabilities(CanAccept(data as Type));

			if (data is ComponentDropInfo dropInfo)
				return new CompositionCapabilities(CanAcceptType(dropInfo.Type));

			var navigator = data as DataObjectNavigator;
			if (navigator != null)
			{
				// Report Library Item
				if (navigator.ObjectCategory ==
				    DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					// A library item carries its drop info as serialized data; its type name is
					// checked the same way as a direct component drop.
					var obj = (ComponentDropInfo) navigator.SerializedData;
					if (!CanAcceptType(obj.Type))
						return new CompositionCapabilities(false);
				}

				// report item
				if (navigator.ObjectCategory ==
				    DataObjectNavigator.Category.ReportItem)
				{
					var type = navigator.ObjectType;
					if (!CanAccept(type))
						return new CompositionCapabilities(false);
				}

				// Every glyph that has a component must be of an acceptable type; one rejected
				// component rejects the whole drag.
				var gec = navigator.GetObject() as GlyphCollection;
				if (gec != null && gec.Count > 0 && gec.OfType<Glyph>()
					    .Any(a => a.Component != null && !CanAccept(a.Component.GetType())))
					return new CompositionCapabilities(false);
			}

			// Passing every check here still leaves the final decision to the child collection.
			return Designers.CanAccept(data);

		}

		/// <summary>
		/// Indicates whether the caller can accept the specified data and position.
		/// </summary>
		/// <param name="point"></param>
		/// <param name="data"></param>
		/// <returns></returns>
		public virtual CompositionCapabilities CanAccept(Point point, object data)
		{
			if (CanAccept(data))
			{
				var navigator = data as DataObjectNavigator;
				if (navigator != null)
				{
					var gc = navigator.GetObject() as GlyphCollection;
					if (gc == null)
						return new CompositionCapabilities(true);

					// A multi-item selection, or one whose first glyph has no component, is
					// accepted without a size check; only a single item is checked against the
					// maximal size.
					if (gc.Count > 1 || gc[0] == null || gc[0].Component == null)
						return new CompositionCapabilities(true);

					// Check if item can fit into this container
					var firstItem = gc[0].Component as ReportItem;
					// A dragged item with no report item designer falls through and the drop is
					// refused.
					var designer = GetDesignerHost().GetDesigner(firstItem) as ReportItemDesigner;
					if (designer != null)
						return new CompositionCapabilities(designer.ComponentWidth <= MaximalSize.Width &&
						                                   designer.ComponentHeight <= MaximalSize.Height);
				}
			}

			return new CompositionCapabilities(false);
		}

		/// <inherited />
		public virtual void ValidateBounds()
		{
			Designers.ValidateBounds();
		}

		/// <inherited />
		public virtual void SetBounds(DesignPoint location, DesignSize size)
		{
			Designers.EnsureBounds(location, size);
		}

		/// <summary>
		/// Called when child designers change their size or location.
		/// </summary>
		/// <param name="childItem">The child item.</param>
		/// <param name="location">The location.</param>
		/// <param name="size">The size.</param>
		public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
		{
			Designers.NotifyChildBoundsUpdate(childItem, location, size);
		}

		/// <summary>
		///  Transfers items to the designers.
		/// </summary>
		/// <param name="reportItems">The items to transfer.</param>
		/// <param name="offset">The horizontal and vertical offset.</param>
		/// <param name="move">true if items should be moved; copied when false.</param>
		/// <returns>If items can be transfered return true; otherwise false.</returns>
		public virtual bool TransferItems(ReportItemCollection reportItems, Point offset, bool move)
		{
			return Designers.TransferItems(reportItems, offset, move);
		}

		/// <summary>
		/// Gets the item designer position in the designer coordinates.
		/// </summary>
		/// <param name="item">The item which designer position should be calculated.</param>
		/// <param name="containerOffset">The container position.</param>
		/// <returns>The item designer position.</returns>
		public virtual Point GetDesignerPosition(ReportItem item, out Point containerOffset)
		{
			return Designers.GetDesignerPosition(item, out containerOffset);
		}

		/// <summary>
		/// Gets the item position relative to container.
		/// </summary>
		/// <param name="item">The item which position should be calculated.</param>
		/// <param name="containerOffset">The container position.</param>
		/// <returns>The item position.</returns>
		public virtual Point GetComponentPosition(ReportItem item, out Point containerOffset)
		{
			return Designers.GetComponentPosition(item, out containerOffset);
		}

		/// <summary>
		/// Repositions item to fit it inside its parent container
		/// </summary>
		/// <param name="item">ReportItem instance.</param>
		/// <param name="updateLocation">Indicates whether item location should be updated.</param>
		/// <param name="updateSize">Indicates whether item size should be updated.</param>
		public virtual void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
		{
			Designers.RePositionInContainer(item, updateLocation, updateSize);
		}

		/// <inherited />
		public virtual void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			// Without a fixed-page designer or with a null instance, the replacement goes straight
			// to the collection with no resource flag change.
			var fpd = DesignerUtilities.GetFplDesigner(this);
			if (fpd != null && oldInstance != null && newInstance != null)
			{
				var removeResources = fpd.RemoveAllResources;
				// Resources are removed only when the replacement differs in type or name; the
				// previous flag is restored right after so the setting does not leak into later
				// operations.
				fpd.RemoveAllResources = oldInstance.GetType() != newInstance.GetType() ||
				                         oldInstance.Name != newInstance.Name;
				Designers.ReplaceItem(oldInstance, newInstance);
				fpd.RemoveAllResources = removeResources;
			}
			else
			{
				Designers.ReplaceItem(oldInstance, newInstance);
			}
		}

		/// <summary>
		/// Gets the minimal size of the report item container.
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
		/// Gets the content size.
		/// </summary>
		/// <returns></returns>
		protected DesignSize GetContentSize()
		{
			// An empty container reports an empty size, so its minimal size places no lower bound
			// from content.
			if (Designers.Count == 0)
				return DesignSize.Empty;

			var width = DesignerCultureService.ZeroLength;
			var height = DesignerCultureService.ZeroLength;

			foreach (var reportItemDesigner in Designers)
			{
				// Entries that are not report item designers add nothing to the extent.
				var designer = reportItemDesigner as ReportItemDesigner;
				if (designer == null)
					continue;

				// Extents are right and bottom edges, not sizes: an item at left 1in with width
				// 2in makes the content 3in wide. The result is rebuilt from twips so it is held
				// in the default length unit.
				var itemWidth = designer.ComponentLeft + designer.ComponentWidth;
				if (itemWidth > width)
					width = Length.FromTwips(itemWidth.ToTwips(), DesignerCultureService.DefaultLengthUnit);

				var itemHeight = designer.ComponentTop + designer.ComponentHeight;
				if (itemHeight > height)
					height = Length.FromTwips(itemHeight.ToTwips(), DesignerCultureService.DefaultLengthUnit);
			}

			return new DesignSize(width, height);
		}

		/// <summary>
		/// Gets the minimal component size based on passed content size.
		/// </summary>
		protected virtual DesignSize GetComponentMinSize(DesignSize contentSize)
		{
			return contentSize;
		}

		/// <summary>
		/// Gets the maximal size of the report item container.
		/// </summary>
		protected internal override DesignSize MaximalSize
		{
			get
			{
				// Inside a grid cell the container cannot grow past its current bounds, which also
				// limits what a drop may bring in.
				if (IsParentGrid)
					return new DesignSize(ComponentWidth, ComponentHeight);

				return base.MaximalSize;
			}
		}

		/// <inherited />
		public override Glyph ControlGlyph
		{
			get { return controlGlyph ?? (controlGlyph = new ContainerReportItemBodyGlyph(this)); }
		}

		/// <inherited />
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Changes to this component or its style designer only mark the cached background
			// dirty; the style flag is set only when a member actually changed on the style
			// designer.
			if (e != null && (e.Component == Component || IsComponentStyleDesigner(e.Component)))
			{
				var isStyleChange = e.Member != null && IsComponentStyleDesigner(e.Component);
				UpdateComponent(isStyleChange);
			}

			// A stylesheet change matters only when this item uses a named style, and the computed
			// style must be invalidated before the background is rebuilt.
			if (e != null && e.Component is StyleSheetDesigner && HasStyleName())
			{
				if (StyleDesigner != null)
					StyleDesigner.InvalidateComputedStyle();

				UpdateComponent(true);
			}

			base.OnComponentChanged(sender, e);
		}

		/// <inherited />
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			// The child collection is null after disposal, so scale changes arriving late are
			// ignored.
			if (designerContainer != null)
				designerContainer.UpdateContainedItemVisuals();

			base.OnScaleChanged(sender, e);
		}

		private void UpdateComponent(bool isStyleChange)
		{
			if (isStyleChange)
				_styleChanged = true;

			SetBackgroundCacheDirty();
		}

		/// <inherited />
		protected override void Dispose(bool disposing)
		{
			// Guards against a second dispose; the base dispose still always runs through the
			// finally block even if child disposal throws.
			if (isDisposed)
				return;

			try
			{
				if (disposing && designerContainer != null)
				{
					designerContainer.Dispose();
					// Cleared so later calls such as scale updates see the collection as gone.
					designerContainer = null;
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
			#region Fields & Constructors

			public ContainerReportItemBodyGlyph(ReportItemContainerDesigner a) : base(a.BehaviorService, a)
            {
                behavior = new BehaviorBase();
                _designer = a;
            }

            #endregion Fields & Constructors

            /// <summary>
			/// Gets the conversion service.
			/// </summary>
			protected ConversionService ConversionService => _designer.ConversionService;

			protected virtual Rectangle ContentBounds => Bounds;

			/// <inherited />
			public override void Paint(PaintEventArgs a) {

				// Selection-only paints skip all background work and draw only the base glyph.
				if (PaintSelectionOnly(a))
				{
					base.Paint(a);
					return;
				}

				// The cache is refreshed before brushes are used so BackgroundBrush reflects any
				// pending style change.
				_designer.UpdateBackgroundCache(a.Graphics, Bounds);

				var insideBorderClientRect = DesignerUtilities.MakeClientRect(a.ClipRectangle, _designer.BorderStyles);
				var backgroundPath = DesignerUtilities.GetClipPathForDesigner(_designer, a.Graphics, insideBorderClientRect);
				GraphicsState restoreClipState = null;

				if (backgroundPath != null)
				{
					if(_designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
						DesignerUtilities.FillBackgroundThroughRectangle(a.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, a.ClipRectangle, ControlBounds);
					else
						a.Graphics.FillRectangle(GetBrushWithFallback(_designer.Parent), a.ClipRectangle);

					//paint section image
					if (_designer.DesignBackgroundImage != null)
						DesignerUtilities.FillBackgroundThroughRectangle(a.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage, a.ClipRectangle, Bounds);

					// The clip is saved before narrowing to the background path and restored after
					// the fills, so grid and selection drawing are not cut to the rounded or
					// bordered shape.
					restoreClipState = a.Graphics.Save();
					a.Graphics.SetClip(backgroundPath);
				}
				a.Graphics.FillRectangle(BackgroundBrush, backgroundPath != null ? insideBorderClientRect : ControlBounds);

				if (_designer.IsTransparent && _designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
					DesignerUtilities.FillBackgroundThroughRectangle(a.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, a.ClipRectangle, ControlBounds);
				else
					a.Graphics.FillRectangle(GetParentBrush(_designer), a.ClipRectangle);

				if (_designer.DesignBackgroundImage != null)
					DesignerUtilities.FillBackgroundThroughRectangle(a.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage, a.ClipRectangle, Bounds);

				if (restoreClipState != null)
					a.Graphics.Restore(restoreClipState);

				if (_designer.ReportDesigner.DrawGrid)
				{
					var g = a.Graphics.Save();
					try
					{
						// The grid is drawn in coordinates local to the glyph, with the origin
						// moved to its top-left corner; the graphics state is restored even if
						// drawing throws.
						a.Graphics.TranslateTransform(Bounds.Left, Bounds.Top);

						DesignerUtilities.DrawGrid(
							a.Graphics,
							new Rectangle(0, 0, a.ClipRectangle.Width, a.ClipRectangle.Height), _designer.ReportDesigner,
							DesignerUtilities.GetBackgroundColor(_designer), ConversionService, false);
					}
					finally
					{
						a.Graphics.Restore(g);
					}
				}

				base.Paint(a);
			}

			/// <summary>
			/// With no parent, or a parent without its own brush, the fill falls back to the
			/// nearest opaque ancestor's brush.
			/// </summary>
			private static Brush GetBrushWithFallback(ReportComponentDesigner a) => a?.BackgroundBrush ?? GetParentBrush(a);

			private static Brush GetParentBrush(ReportComponentDesigner a)
			{
				// Walks up until a section or a non-transparent designer is found; either supplies
				// its brush, or the system window brush when it has none. The window brush is also
				// used when the chain runs out.
				while (a != null)
				{
					if (a is SectionDesigner)
						return a.BackgroundBrush ?? SystemBrushes.Window;
					if (!a.IsTransparent)
						return a.BackgroundBrush ?? SystemBrushes.Window;

					a = a.Parent;
				}

				return SystemBrushes.Window;
			}

			/// <inherited />
			public override Behavior.Behavior Behavior => behavior;

			internal override IEnumerable<Glyph> GetAllSnapGlyphs()
			{
				// The child collection is null after the designer is disposed, so no snap glyphs
				// are offered then.
				if (_designer.Designers == null)
					return Enumerable.Empty<Glyph>();

				// Snap targets include every nested child glyph first, then this container's own
				// glyphs.
				return _designer.Designers
					.Cast<ReportItemDesigner>()
					.SelectMany(designer => designer.ControlGlyph.GetAllSnapGlyphs())
					.Concat(base.GetAllSnapGlyphs());
			}
		}

	}
}
