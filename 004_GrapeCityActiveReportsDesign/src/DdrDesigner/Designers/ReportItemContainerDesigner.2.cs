using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Class is responsible for designing a container report item.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract partial class ReportItemContainerDesigner : ReportItemDesigner, IReportItemContainerDesigner, IDataSetItemDropHost
	{
		#region Control Methods
		/// <summary>
		/// Initialize method
		/// </summary>
		/// <param name="component"></param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// The designers collection has to be created after base initialization, because it is
			// built from RdlContainer, which reads ReportItem.
			designerContainer = new ReportItemDesignerCollection(this, RdlContainer);
		    designerContainer.UpdateVisuals();
		}

		///<summary>
		/// Gets the report item as an RDL container.
		///</summary>
		protected virtual IRdlContainer RdlContainer => ReportItem as IRdlContainer;

		/// <summary>
		/// Provides access to the designers collection.
		/// </summary>
		/// <value></value>
		ReportItemDesignerCollection IReportItemContainerDesigner.Designers => Designers;

		/// <summary>
		/// Internal reference to the collection of the designers  for all ReportItems contained in this container
		/// </summary>
		internal ReportItemDesignerCollection Designers => designerContainer;

		/// <summary>
		/// Adds a new ReportItem to this container with the specified location in this container.
		/// </summary>
		/// <param name="item">A report item to add.</param>
		/// <param name="location">The location of where to add the new report item in this container.</param>
		/// <returns>If item is added return true, else false.</returns>
		bool IReportItemCompositeDesigner.Add(ReportItem item, DesignPoint location)
		{
			return Designers.Add(item, location);
		}

		/// <summary>
		/// Adds a new report item to this container.
		/// </summary>
		/// <param name="reportItemType">The type of a report item to add.</param>
		/// <returns>If item is added return added item, else ReportItem equals null.</returns>
		public ReportItem Add(System.Type reportItemType)
		{
			return Designers.Add(reportItemType);
		}

		/// <summary>
		/// Adds a new report item to this container with the specified location in this container.
		/// </summary>
		/// <param name="designerType">The type of a report item to add.</param>
		/// <param name="location">The location of where to add the new report item in this container.</param>
		/// <param name="size">The size of the new report item to add in this container.</param>
		/// <returns>If item is added return added item, else ReportItem equals null.</returns>
		public virtual ReportItem Add(System.Type designerType, DesignPoint location, DesignSize size)
		{
			return Designers.Add(designerType, location, size);
		}

		void IDataSetItemDropHost.Add(IDataSet data, DesignPoint point)
		{
			Designers.Add(data, point);
		}

		bool IDataSetItemDropHost.CanAccept()
		{
			// Dataset fields are always accepted here; any check happens inside Designers.Add.
			return true;
		}

		/// <summary>
		/// Removes a report item from this container.
		/// </summary>
		/// <param name="item">A report item to delete.</param>
		/// <returns>If item is removed return true, else false.</returns>
		public bool Delete(ReportItem item)
		{
			return Designers.Remove(item);
		}

		/// <summary>
		/// Determines whether the container contains the specified report item component designer.
		/// </summary>
		/// <param name="itemDesigner">The report item component designer to locate.</param>
		/// <returns>If container contains the item return true, else false.</returns>
		public bool Contains(ReportItemDesigner itemDesigner)
		{
			return Designers.Contains(itemDesigner);
		}

		/// <summary>
		/// Resizes the contained items with regard to the specified report item.
		/// </summary>
		/// <param name="draggingReportItem">The specified report item.</param>
		internal DesignSize Resize(ReportItem draggingReportItem)
		{
			return Designers.Resize(draggingReportItem);
		}
		#endregion

		#region IReportItemCompositeDesigner Members
		protected virtual bool CanAccept(System.Type type)
		{
			// Only the simple type name is compared, so two types with the same name in different
			// namespaces are treated alike.
			return CanAcceptType(type.Name);
		}

		internal virtual bool CanAcceptType(string reportItemType)
		{
			return true;
		}

		/// <summary>
		/// Determines incoming data possible to Accept.
		/// </summary>
		/// <returns>The composition capabilities for the incoming data.</returns>
		public virtual CompositionCapabilities CanAccept(object data)
		{
			IDesignerHost host = data != null ? GetDesignerHost() : null;
			// Null data, or no designer host, refuses the drop outright. Content placeholders are
			// refused when this container may not hold them, before any type checks run.
			if (host == null || (DesignerHelper.DataContainsContentPlaceHolder(host, data) && !DesignerHelper.CanAcceptContentPlaceHolders(host, this)))
			{
				return new CompositionCapabilities(false);
			}
			if (data is Type)
			{
				return new CompositionCapabilities(CanAccept(data as Type));
			}
			if (data is ComponentCandidate)
			{
				return new CompositionCapabilities(CanAcceptType((data as ComponentCandidate).Type));
			}
			var dataNavigator = data as DataObjectNavigator;
			if (dataNavigator != null)
			{
				if (dataNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
				{
					var reportItemObject = (ComponentCandidate)dataNavigator.SerializedData;
					if (!CanAcceptType(reportItemObject.Type))
					{
						return new CompositionCapabilities(false);
					}
				}
				if (dataNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem)
				{
					var objectType = dataNavigator.ObjectType;
					if (!CanAccept(objectType))
					{
						return new CompositionCapabilities(false);
					}
				}
				var glyphs = dataNavigator.GetObject() as GlyphCollection;
				// A dragged selection is refused as a whole if any one glyph's component type is
				// not acceptable here; glyphs without a component are ignored.
				if (glyphs != null && glyphs.Count > 0 && glyphs.OfType<Glyph>().Any(glyph => glyph.Component != null && !CanAccept(glyph.Component.GetType())))
				{
					return new CompositionCapabilities(false);
				}
			}
			// Data that passed every type check above still goes to the designers collection,
			// which makes the final decision.
			return Designers.CanAccept(data);
		}

		/// <summary>
		/// Determines incoming data possible to Accept at specified point.
		/// </summary>
		/// <returns>The composition capabilities for the incoming data.</returns>
		public virtual CompositionCapabilities CanAccept(Point point, object data)
		{
			// The point itself is not used for placement; the drop is refused whenever the
			// point-free CanAccept already refuses the data.
			if ((bool)CanAccept(data))
			{
				var dataNavigator = data as DataObjectNavigator;
				if (dataNavigator != null)
				{
					var glyphs = dataNavigator.GetObject() as GlyphCollection;
					if (glyphs == null)
					{
						return new CompositionCapabilities(true);
					}
					// A multi-item drag, or a single glyph with no component, is accepted without
					// a size check; only a single report item is measured against MaximalSize.
					if (glyphs.Count > 1 || glyphs[0] == null || glyphs[0].Component == null)
					{
						return new CompositionCapabilities(true);
					}
					var ri = glyphs[0].Component as ReportItem;
					var designer = GetDesignerHost().GetDesigner(ri) as ReportItemDesigner;
					if (designer != null)
					{
						// The dragged item must fit entirely inside this container, both width and
						// height, or the drop at this point is refused.
						return new CompositionCapabilities(designer.ComponentWidth <= MaximalSize.Width && designer.ComponentHeight <= MaximalSize.Height);
					}
				}
			}
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// This method must be called after containered items are moved.
		/// </summary>
		public virtual void ValidateBounds()
		{
			Designers.ValidateBounds();
		}

		/// <summary>
		/// Makes sure that the items are within the container bounds.
		/// </summary>
		/// <param name="location">The container new location.</param>
		/// <param name="size">Teh container new size.</param>
		public virtual void SetBounds(DesignPoint location, DesignSize size)
		{
			Designers.EnsureBounds(location, size);
		}

		/// <summary>
		/// Notifies that a child bounds have been changed
		/// </summary>
		/// <param name="childItem">Child report item</param>
		/// <param name="location">Child report item new location</param>
		/// <param name="size">Child report item new size</param>
		public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
		{
			Designers.NotifyChildBoundsUpdate(childItem, location, size);
		}

		/// <summary>
		/// Transfer items from a container to this.
		/// </summary>
		/// <param name="reportItems">Items that have to be transfered.</param>
		/// <param name="offset">Offset for the transfered items.</param>
		/// <param name="move">Do move(true) or paste (false).</param>
		/// <returns>Returns value that indicates whether something will be transfered.</returns>
		public virtual bool TransferItems(ReportItemCollection reportItems, Point offset, bool move)
		{
			return Designers.TransferItems(reportItems, offset, move);
		}

		/// <summary>
		/// Gets a location of the specified item designer in this container.
		/// </summary>
		/// <param name="item">Object for determining a position.</param>
		/// <param name="containerOffset">A shift of the begining of the coordinate system of controls of this container.</param>
		/// <returns>A location of the specified item.</returns>
		public virtual Point GetDesignerPosition(ReportItem item, out Point containerOffset)
		{
			return Designers.GetDesignerPosition(item, out containerOffset);
		}

		public virtual Point GetComponentPosition(ReportItem item, out Point containerOffset)
		{
			return Designers.GetComponentPosition(item, out containerOffset);
		}

		/// <summary>
		/// Validates that the specified item does not lie outside the container.
		/// </summary>
		/// <param name="item">Object for re-positioning.</param>
		/// <param name="updateLocation">Indicates that existed location of the item should be updated</param>
		/// <param name="updateSize">Indicates that existed size of the item should be updated</param>
		public virtual void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
		{
			Designers.RePositionInContainer(item, updateLocation, updateSize);
		}
	    #endregion

        /// <summary>
        /// Replace report item instance while saving its content on designer surface
        /// </summary>
        /// <param name="oldInstance">Replaced report item instance</param>
        /// <param name="newInstance">Replacing report item instance</param>
        public virtual void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
	    {
	        // Only when the FPL designer and both instances are present is RemoveAllResources
	        // adjusted around the replacement; otherwise the replacement runs with whatever
	        // setting is already in effect.
	        var designer = DesignerHelper.GetFplDesigner(this);
	        if (designer != null && oldInstance != null && newInstance != null)
	        {
	            var oldVal = designer.RemoveAllResources;
	            // Resources are removed in full only when the replacement differs in type or name;
	            // a same-type, same-name swap keeps them. The previous flag value is captured
	            // first and put back right after, so this override stays scoped to this one
	            // replacement.
	            designer.RemoveAllResources = oldInstance.GetType() != newInstance.GetType() ||
                                              oldInstance.Name != newInstance.Name;
	            this.Designers.ReplaceItem(oldInstance, newInstance);
	            designer.RemoveAllResources = oldVal;
	        }
	        else
	        {
	            this.Designers.ReplaceItem(oldInstance, newInstance);
	        }
	    }

		#region Component Properties

		/// <summary>
		/// the minimal size
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			get
			{
				var contentSize = GetContentSize();
				return GetComponentMinSize(contentSize);
			}
		}

		protected DesignSize GetContentSize()
		{
			// An empty container reports an empty size, so MinimalSize puts no constraint on
			// resizing.
			if (Designers.Count == 0)
			{
				return DesignSize.Empty;
			}

			Length width = DesignerCultureService.ZeroLength;
			Length height = DesignerCultureService.ZeroLength;
			// The content extent is the farthest right and bottom edge of any child, measured from
			// the container origin. For example, children at left 1in width 2in and left 0.5in
			// width 3in give a width of 3.5in.
			foreach (object o in Designers)
			{
				var designer = o as ReportItemDesigner;
				if (designer != null)
				{
					Length width2 = designer.ComponentLeft + designer.ComponentWidth;
					if (width2 > width)
					{
						// The value is rebuilt from twips in the default unit so the result is
						// always in that unit, whatever unit the child used.
						width = Length.FromTwips(width2.ToTwips(), DesignerCultureService.DefaultLengthUnit);
					}

					Length height2 = designer.ComponentTop + designer.ComponentHeight;
					if (height2 > height)
					{
						height = Length.FromTwips(height2.ToTwips(), DesignerCultureService.DefaultLengthUnit);
					}
				}
			}
			return new DesignSize(width, height);
		}

		protected virtual DesignSize GetComponentMinSize(DesignSize contentSize)
		{
			return contentSize;
		}

		/// <summary>
		/// Gets the maximal size of this item
		/// </summary>
		protected internal override DesignSize MaximalSize
		{
			get
			{
				// Inside a grid parent, the container cannot grow past its current size, so that
				// size is also the limit for dropped items.
				if (IsParentGrid)
				{
					return new DesignSize(ComponentWidth, ComponentHeight);
				}
				return base.MaximalSize;
			}
		}
		#endregion

		#region Control Implementation
		/// <summary>
		/// Provides access to the Glyph of this container
		/// </summary>
		/// <value></value>
		public override Glyph ControlGlyph => controlGlyph ?? (controlGlyph = new ContainerReportItemBodyGlyph(this));

        #endregion

		#region BeginNotifications
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null &&
			    (e.Component == Component || IsComponentStyleDesigner(e.Component)))
			{
				// Only a change to a specific member of the style designer marks the style as
				// changed; any matching change still dirties the background cache.
				var updateSurface = e.Member != null && IsComponentStyleDesigner(e.Component);
				UpdateComponent(updateSurface);
			}

			// A stylesheet change affects this item only when it uses a named style; its computed
			// style is invalidated before the repaint is requested.
			if (e != null && e.Component is StyleSheetDesigner && HasStyleName())
			{
			    if(StyleDesigner != null)
				  StyleDesigner.InvalidateComputedStyle();
				UpdateComponent(true);
			}
			base.OnComponentChanged(sender, e);
		}

	    protected override void OnScaleChanged(object sender, EventArgs e)
	    {
            // Notification for Paint the report item on surface
            designerContainer?.UpdateContainedItemVisuals();
            base.OnScaleChanged(sender, e);
	    }

        private void UpdateComponent(bool updateSurface)
		{
			if (updateSurface)
			{
				_styleChanged = true;
			}
			SetBackgroundCacheDirty();
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// <see cref="M:System.Windows.Forms.Control.Dispose(System.Boolean)"/>.
		/// </summary>
		/// <param name="disposing"><see cref="M:System.Windows.Forms.Control.Dispose(System.Boolean)"/>.</param>
		protected override void Dispose(bool disposing)
		{
			// Repeated Dispose calls are ignored. The base Dispose runs in the finally block, so
			// it still runs if disposing the designers collection throws.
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
						// Clearing the field lets OnScaleChanged, which uses a null-conditional
						// call, skip the update after disposal.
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
		#endregion

		#region Inner Classes

		internal partial class ContainerReportItemBodyGlyph : ControlBodyGlyph
		{
			public ContainerReportItemBodyGlyph(ReportItemContainerDesigner designer)
				: base(designer.BehaviorService, designer, null)
			{
				behavior = new CompositionControlBehavior();
				_designer = designer;
			}

			protected ConversionService ConversionService => _designer.ConversionService;

		    protected virtual Rectangle ContentBounds => Bounds;

		    /// <summary>
			/// <see cref="Glyph.Paint"/>.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				// During a selection-only paint, the background, clipping and grid are skipped and
				// only the base glyph is drawn.
				if (PaintSelectionOnly(pe))
				{
					base.Paint(pe);
					return;
				}
				// The background cache is refreshed before the client rectangle and clip path are
				// computed, so both work from current bounds.
				_designer.UpdateBackgroundCache(pe.Graphics, Bounds);
				var clientRect = DesignerHelper.MakeClientRect(pe.ClipRectangle, _designer.BorderStyles);

				var path = DesignerHelper.GetClipPathForDesigner(_designer, pe.Graphics, clientRect);
				GraphicsState state = null;
				// With a clip path, the area outside it is first filled with the parent's
				// appearance, so clipped corners show what lies behind. Clipping is then applied
				// for the content fill.
				if (path != null)
				{
					// Paint background
					if (_designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
					{
						DesignerHelper.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, pe.ClipRectangle, ControlBounds);
					}
					else
					{
						pe.Graphics.FillRectangle(GetBrushWithFallback(_designer.Parent), pe.ClipRectangle);
					}
					if (_designer.DesignBackgroundImage != null)
					{
						DesignerHelper.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage, pe.ClipRectangle, Bounds);
					}
					// Set path
					state = pe.Graphics.Save();
					pe.Graphics.SetClip(path);
				}
				// Paint Content
			    pe.Graphics.FillRectangle(BackgroundBrush, (path != null) ? clientRect : ControlBounds);
				if (_designer.IsTransparent && _designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
				{
					DesignerHelper.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, pe.ClipRectangle, ControlBounds);
				}
				else
				{
					pe.Graphics.FillRectangle(GetParentBrush(_designer), pe.ClipRectangle);
				}
				if (_designer.DesignBackgroundImage != null)
				{
					DesignerHelper.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage, pe.ClipRectangle, Bounds);
				}

				// The clip is restored before the grid is drawn, so the grid is not limited to the
				// clip path.
				if (state != null)
				{
					pe.Graphics.Restore(state);
				}

				if (_designer.ReportDesigner.DrawGrid)
				{
					GraphicsState gridState = pe.Graphics.Save();
					try
					{
						// The grid is drawn in coordinates local to the glyph, with its origin at
						// the top-left of the bounds and sized to the clip rectangle. The
						// transform is always undone, even on failure.
						pe.Graphics.TranslateTransform(Bounds.Left, Bounds.Top);
						DesignerHelper.DrawGrid(pe.Graphics,
										 new Rectangle(0, 0, pe.ClipRectangle.Width, pe.ClipRectangle.Height),
										 _designer.ReportDesigner,
										 DesignerHelper.GetBackgroundColor(_designer),
										 ConversionService,
										 false);
					}
					finally
					{
						pe.Graphics.Restore(gridState);
					}
				}
				base.Paint(pe);
			}

			private static Brush GetBrushWithFallback(ReportComponentDesigner designer)
			{
				// When the parent has no brush of its own, or there is no parent, the parent chain
				// is searched instead.
				return designer?.BackgroundBrush ?? GetParentBrush(designer);
			}

			private static Brush GetParentBrush(ReportComponentDesigner designer)
			{
				// Transparent designers are skipped while walking up the chain. The first section,
				// or the first non-transparent designer, supplies the brush, and the Window system
				// brush is used when that brush is null or the chain ends.
				while (designer != null)
				{
					if (designer is SectionDesigner)
					{
						return designer.BackgroundBrush ?? SystemBrushes.Window;
					}
					else if (designer.IsTransparent)
					{
						designer = designer.Parent;
						continue;
					}
					else
					{
						return designer.BackgroundBrush ?? SystemBrushes.Window;
					}
				}
				return SystemBrushes.Window;
			}

			public override Behavior.Behavior Behavior => behavior;

		    internal override System.Collections.Generic.IEnumerable<Glyph> GetAllSnapGlyphs()
            {
                if (_designer.Designers == null)
                {
                    return Enumerable.Empty<Glyph>();
                }
                // Snap targets include every child's snap glyphs, found recursively, plus this
                // container's own glyphs. A container with no designers collection yields only an
                // empty sequence.
                return _designer.Designers.Cast<ReportItemDesigner>().SelectMany(itemDesigner => itemDesigner.ControlGlyph.GetAllSnapGlyphs()).Concat(base.GetAllSnapGlyphs());
            }
		}
		#endregion
	}
}
