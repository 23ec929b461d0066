/*
 * Provides the abstract design-surface control for one report section. It hosts a LayoutPanel
 * whose size mirrors the section's model width and height, a collection of child report-item
 * designers placed on that panel, and a SectionBehavior that handles resize drags and
 * auto-scrolling. Initialize wires these together and registers the panel's adorner with the
 * behavior service, and Dispose removes it. Model size changes come in through OnComponentChanged
 * and SynchronizeWithComponent, which resize the panel and ask the root designer to adjust the
 * other sections. User drags go out through ResizeSection, which clamps the new size to the items'
 * minimal bounds and the widest other section; most item-container operations forward to the
 * designer collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Base designer for sections such as the body or a page header or footer; subclasses supply
	/// InternalName and may override the glyph, width and add hooks.
	/// </summary>
	public abstract class SectionDesigner : ReportComponentDesigner, IReportItemContainerDesigner, IReportItemCompositeDesigner, IWizardProvider
	{
		/// <summary>
		/// When true, IsTransparentItem re-evaluates the background colour and caches the result in
		/// _isTransparent; Initialize sets it so the first query computes a value.
		/// </summary>
		bool _styleChanged;
		bool _isTransparent;
		/// <summary>
		/// Makes FixLayout call EnsureBounds on the designer collection only the first time it
		/// runs.
		/// </summary>
		private bool fixedExtents;
		private readonly LayoutPanel _layoutPanel;
		readonly SectionBehavior _behavior;

		/// <summary>
		/// Stays null when there is no designer host or the root component's designer is not a
		/// ReportDefinitionDesigner; Initialize then stops before setting up the behavior or
		/// adorner.
		/// </summary>
		protected ReportDefinitionDesigner _rootDesigner;

		protected const int XBorderWidth = 1;
		protected const int ThresholdHitTest = 2;

		private bool isDisposed;
		private ReportItemDesignerCollection designerContainer;

		protected SectionDesigner()
		{
			// The behavior must exist before any LayoutPanelGlyph is built, because the glyph's
			// base constructor reads the section's _behavior.
			_behavior = new SectionBehavior(this);
			_layoutPanel = new LayoutPanel(this) {BackColor = Color.Transparent};
		}

		public override void Initialize(IComponent component)
		{
			// The panel starts at zero size and the designer collection is bound to it before any
			// layout; FixLayout later sizes it from the model.
			base.Initialize(component);
			Text = Component.Site.Name;
			_layoutPanel.InitializeGlyphs();
			designerContainer = new ReportItemDesignerCollection(_layoutPanel, Component as IRdlContainer);
			_layoutPanel.Left = 0;
			_layoutPanel.Top = 0;
			_layoutPanel.Width = 0;
			_layoutPanel.Height = 0;
			Controls.Add(_layoutPanel);
			_rootDesigner = null;
			var host = GetDesignerHost();
			if (host != null)
			{
				_rootDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			}
			if (_rootDesigner == null)
				return;
			// Auto-scrolling is switched on only here, so a section without a root designer keeps
			// IsAutoScrollingEnabled false.
			_behavior.Initilaize(_rootDesigner);
			BehaviorService.Adorners.Add(_layoutPanel.PanelAdorner);
			designerContainer.UpdateVisuals();
			_styleChanged = true;
		}

		internal bool IsAutoScrollingEnabled
		{
			get
			{
				return _behavior.IsEnabled;
			}
			set
			{
				_behavior.IsEnabled = value;
			}
		}

		internal virtual void SetComponentWidth(Length a)
		{
			ReportSection.Width = a;
		}

		/// <summary>
		/// 16 points in unscaled display units; ResizeSection adds this margin to both deltas it
		/// passes to the root designer.
		/// </summary>
		internal static int EmptySpaceLength
		{
			get
			{
				return ConversionService.ToDisplayWidthUnscaled(new Length("16pt"));
			}
		}

		/// <summary>
		/// Does nothing before Initialize has created the designer collection. Layout is suspended
		/// so resizing the panel and then the control causes a single layout pass.
		/// </summary>
		internal void UpdateVisuals()
		{
			if (designerContainer == null)
			{
				return;
			}
			SuspendLayout();
			try
			{
				FixLayout();

				Width = GetPreferedWidth();
			}
			finally
			{
				ResumeLayout(true);
			}
		}

		internal void FixLayout()
		{
			// IsDirty stays true while the panel is resized so LayoutPanel.ScaleControl does not
			// call back into FixLayout.
			_layoutPanel.IsDirty = true;
			if (!fixedExtents)
			{
				designerContainer.EnsureBounds();
				fixedExtents = true;
			}
			_layoutPanel.Left = 0;
			_layoutPanel.Top = 0;
			_layoutPanel.Width = ConversionService.ToDisplayWidth(ComponentWidth);
			_layoutPanel.Height = ConversionService.ToDisplayWidth(ComponentHeight);
			_layoutPanel.IsDirty = false;
		}

		/// <summary>
		/// True only for the first control in the parent's Controls; the glyph draws a top border
		/// only for that section.
		/// </summary>
		internal bool IsFirst
		{
			get
			{
				return Parent != null && Parent.Controls.IndexOf(this) == 0;
			}
		}

		/// <summary>
		/// Set from outside; controls the bottom-edge cursor in GetHitTest and whether the bottom
		/// border or the dashed separator is painted.
		/// </summary>
		internal bool IsLast { get; set; }

		/// <summary>
		/// The extra pixel row below the panel matches ResizeSection, which sets the control height
		/// to the panel height plus one.
		/// </summary>
		internal int GetPreferedHeight()
		{
			return ConversionService.ToDisplayHeight(ComponentHeight) + 1;
		}

		internal virtual int GetPreferedWidth()
		{
			return ConversionService.ToDisplayWidth(ComponentWidth);
		}

		/// <summary>
		/// Compares the section controls' widths, not their panels' widths.
		/// </summary>
		internal bool IsSameWidth(SectionDesigner a)
		{
			if (a == this)
				return true;
			if (a == null || a._layoutPanel == null || _layoutPanel == null)
				return false;
			return Width == a.Width;
		}

		/// <summary>
		/// Copies the panel width through the virtual PanelWidth and then the control width, so a
		/// subclass override of PanelWidth is honoured.
		/// </summary>
		internal void MakeSameWidth(SectionDesigner a)
		{
			if (a == this)
				return;
			if (a == null || a._layoutPanel == null || _layoutPanel == null)
				return;
			PanelWidth = a.PanelWidth;
			Width = a.Width;
		}

		/// <summary>
		/// Sums, in twips, the model heights of the SectionDesigner siblings that come before this
		/// one in the parent's control order. Example: a 1-inch header followed by this body gives
		/// (0, 1440). The zero seed makes the first section's offset 0.
		/// </summary>
		internal override SizeF GetReportOffset()
		{
			if (Parent == null)
				return new SizeF(0, 0);
			var top = Parent.Controls.OfType<SectionDesigner>().TakeWhile(a => a != this)
				.Aggregate((float)0, (a, b) => a + b.ComponentHeight.ToTwips());
			return new SizeF(0, top);
		}

		/// <summary>
		/// Returns null when there is no host or the report's designer is not a ReportDesigner.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			var host = GetDesignerHost();
			if ((host != null) && (host.GetDesigner(Report) is ReportDesigner designer))
			{
				return ReportSmartPanelBuilder.BuildMainSmartPanel(designer);
			}
			return null;
		}

		public override DesignerVerbCollection Verbs
		{
			get
			{
				// Verbs are hidden in MultiSection and Dashboard modes.
				if (_rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.MultiSection || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
					return null;
				return base.Verbs;
			}
		}

		protected LayoutPanel Panel
		{
			get { return _layoutPanel; }
		}

		protected virtual int PanelWidth
		{
			get { return _layoutPanel.Width; }
			set { _layoutPanel.Width = value; }
		}


		#region Private methods and properties

		protected Control Parent
		{
			// The window the section sits in (base.Parent is the report item designer above it, which a section has not).
			get { return ((Control)this).Parent; }
		}

		/// <summary>
		/// Null when the section has no parent or its parent is not a Report.
		/// </summary>
		PageReportModel.Report Report => ReportSection?.Parent as PageReportModel.Report;
		


		/// <summary>
		/// Subclasses may add glyphs; the first one in the collection becomes the panel's
		/// DefaultGlyph and thus this designer's ControlGlyph.
		/// </summary>
		protected virtual GlyphCollection CreateLayoutPanelGlyphs(LayoutPanel panel)
		{
			return new GlyphCollection { new LayoutPanel.LayoutPanelGlyph(panel, this) };
		}

		protected virtual Rectangle GetMinimumDesignersBounds()
		{
			return Designers.GetMinimumDesignersBounds();
		}

		void UpdateAllSections(int widthChange, int heigtChange)
		{
			_rootDesigner.UpdateAllSections(this, widthChange, heigtChange);
		}

		/// <summary>
		/// Widens the requested width to the rightmost edge of the minimal item bounds in every
		/// other section. Returns 0 with no sections and the request unchanged with one. Example: a
		/// request of 300 with another section's items ending at 420 yields 420.
		/// </summary>
		private int GetMinimalReportWidth(int sectionWidth)
		{
			var sections = _rootDesigner.GetAllSections();
			if (sections == null || sections.Count == 0)
				return 0;
			if (sections.Count == 1)
				return sectionWidth;
			var width = sectionWidth;
			foreach (SectionDesigner section in sections)
			{
				if (section == this)
					continue;
				var rect = section.GetMinimumDesignersBounds();
				if (rect.Right > width)
					width = rect.Right;
			}

			return width;
		}

		/// <summary>
		/// Same rule in model units: returns the larger of width and the widest minimal size of the
		/// other sections, using the body's complete size for a BodyDesigner. With a null section
		/// list the width is returned as is.
		/// </summary>
		protected Length ValidateReportWidth(Length width)
		{
			var sections = _rootDesigner.GetAllSections();
			if (sections == null)
				return width;
			Length max = Length.Zero;
			foreach (SectionDesigner section in sections)
			{
				if (section == this)
					continue;
				var secsize = ReportDesignHelpers.ValidateMinBounds(section, new DesignSize());
				if (section is BodyDesigner body)
				{
					secsize = body.GetCompleteSize(secsize);
				}
				if (max < secsize.Width)
				{
					max = secsize.Width;
				}
			}

			if (max > width)
				return max;
			return width;
		}

		#endregion Private methods and properties

		/// <summary>
		/// True when any component inside this section, at any nesting depth, is selected; false
		/// when nothing is selected or the component is not a container.
		/// </summary>
		internal bool ContainsSelection()
		{
			if (Component == null)
				return false;
			if (SelectionService.PrimarySelection == null)
				return false;
			var container = Component as PageReportModel.IReportComponentContainer;
			if (container == null)
				return false;
			return ContainsSelection(container);
		}

		/// <summary>
		/// Depth-first search that stops at the first selected component.
		/// </summary>
		private bool ContainsSelection(PageReportModel.IReportComponentContainer a)
		{
			foreach (var component in a.Components)
			{
				if (SelectionService.GetComponentSelected(component))
					return true;
				if (component is PageReportModel.IReportComponentContainer cont)
				{
					if (ContainsSelection(cont))
						return true;
				}
			}

			return false;
		}

		#region Methods

		protected override void Dispose(bool disposing)
		{
			// The isDisposed flag makes a second call return without touching the adorner,
			// collection or event subscription again.
			if (isDisposed)
				return;
			try
			{
				if (disposing)
				{
					if (BehaviorService != null)
					{
						if (_layoutPanel != null)
							BehaviorService.Adorners.Remove(_layoutPanel.PanelAdorner);
					}
					if (designerContainer != null)
					{
						designerContainer.Dispose();
						designerContainer = null;
					}
					if (NotificationService != null)
						NotificationService.SelectionChanged -= SynchronizeSelectionHandler;
				}
				isDisposed = true;
			}
			finally
			{
				base.Dispose(true);
			}
		}
		#endregion Methods

		#region Properties

		/// <summary>
		/// A section is its own origin, so its left and top are zero lengths.
		/// </summary>
		public override Length ComponentLeft
		{
			get { return new Length(); }
		}

		public override Length ComponentTop
		{
			get { return new Length(); }
		}

		public override Length ComponentWidth
		{
			// Falls back to a zero length when the component has no report section.
			get { return ReportSection?.Width ?? new Length(); }
		}

		protected PageReportModel.ReportSection ReportSection
		{
			get { return ReportDesignHelpers.GetReportSection(this.Component); }
		}

		protected ReportSectionDesigner ReportSectionDesigner
		{
			get { return GetDesignerHost()?.GetDesigner(ReportSection) as ReportSectionDesigner; }
		}

		public override void SynchronizeWithDesigner()
		{
			// Converts the panel's display size to a model size snapped to the grid, in the unit
			// the section width was authored in.
			var designSize = ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_layoutPanel.Size, ComponentWidth.OriginalUnit);

			designSize = ReportDesignHelpers.RestrictAtMaxSize(designSize, MaximalSize);
			// Converting the clamped model size back and applying it keeps the panel exactly at
			// the rounded model size.
			var size = ConversionService.ToDisplaySize(designSize.Width, designSize.Height); //Recalculate display size according to model
			SetShadowProperty("ComponentSize", designSize);
			_layoutPanel.Size = size;
		}

		public override void SynchronizeWithComponent()
		{
			// Model-to-display direction: the panel follows the model size and the control follows
			// the preferred size, and the change in control size is reported to the root designer
			// so the other sections can adjust.
			_layoutPanel.Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);
			var prevSize = Size;
			Size = new Size(width: GetPreferedWidth(), height: GetPreferedHeight());
			UpdateAllSections(Size.Width - prevSize.Width, Size.Height - prevSize.Height);
		}


		public override Glyph ControlGlyph
		{
			get
			{
				if (_layoutPanel == null)
					return base.ControlGlyph;
				return _layoutPanel.DefaultGlyph;
			}
		}

		internal override bool RaiseLayoutChanging(LayoutChangeType a, string b, object c, object d)
		{
			// Starts as true, so with no EudService every layout change is accepted.
			bool changed = true;
			if (EudService != null)
			{
				EudService.OnLayoutChanging(a, SelectionType.Section, b, c, d, string.Empty, string.Empty, ref changed);
			}
			return changed;
		}

		/// <summary>
		/// For a ComponentSize change on this Body or PageHeaderFooter, a width change is raised as
		/// a report-size change with no name, and otherwise as a section-size change named by
		/// InternalName. Example: height 1in to 2in with the same width raises SectionSize with new
		/// 2in and old 1in. If the change is vetoed, the old value is written back, the designer is
		/// resynchronised and the base handler is skipped.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e.Member != null)
			{
				if (IsComponentStyleDesigner(e.Component))
				{
					SetBackgroundCacheDirty();
				}
				else if (e.Component is PageReportModel.Body || e.Component is PageReportModel.PageHeaderFooter)
				{
					if (String.Compare(e.Member.Name, "ComponentSize", false, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						if (e.Component == Component)
						{
							var oldValue = (DesignSize)e.OldValue;
							var newValue = (DesignSize)e.NewValue;
							var widthChanged = oldValue.Width != newValue.Width;
							var layoutChangeType = widthChanged ? LayoutChangeType.ReportSize : LayoutChangeType.SectionSize;
							string name = widthChanged ? null : InternalName;
							PageReportModel.Length old = widthChanged ? oldValue.Width : oldValue.Height;
							PageReportModel.Length _new = widthChanged ? newValue.Width : newValue.Height;

							if (!RaiseLayoutChanging(layoutChangeType, name, _new, old))
							{
								var evt = e.Member as PropertyDescriptor;
								if (evt != null)
								{
									evt.SetValue(Component, e.OldValue);
									SynchronizeWithComponent();
								}
								return;
							}
							RaiseLayoutChanged(layoutChangeType);
						}
						// The background cache is invalidated for any Body or PageHeaderFooter
						// size change, including ones on other components.
						SetBackgroundCacheDirty();
					}
				}
			}
			base.OnComponentChanged(sender, e);
		}


		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			// Child item visuals are refreshed before the base handler runs.
			designerContainer.UpdateContainedItemVisuals();
			base.OnScaleChanged(sender, e);
		}

		protected internal override DesignSize MaximalSize
		{
			// Sections impose practically no upper size limit, so RestrictAtMaxSize does not cut
			// them.
			get { return new DesignSize(new Length(double.MaxValue, Length.Unit.Inches), new Length(double.MaxValue, Length.Unit.Inches)); }
		}

		/// <summary>
		/// Reported as the section name in section-size layout events.
		/// </summary>
		protected abstract string InternalName { get; }

		#endregion

		#region SectionDesigner implementation

		ReportItemDesignerCollection IReportItemContainerDesigner.Designers
		{
			get { return this.Designers; }
		}

		internal ReportItemDesignerCollection Designers
		{
			get { return designerContainer; }
		}

		bool IReportItemCompositeDesigner.Add(
			ReportItem item,
			DesignPoint designerPoint)
		{
			return this.Designers.Add(item, designerPoint);
		}

		public virtual ReportItem Add(Type reportItemType)
		{
			return this.Designers.Add(reportItemType);
		}

		public virtual ReportItem Add(
			Type reportItemType,
			DesignPoint location,
			DesignSize size)
		{
			return this.Designers.Add(reportItemType, location, size);
		}

		public bool Delete(ReportItem item)
		{
			return this.Designers.Remove(item);
		}

		public bool Contains(ReportItemDesigner itemDesigner)
		{
			return this.Designers.Contains(itemDesigner);
		}

		public CompositionCapabilities CanAccept(object data)
		{
			// Nothing can be dropped into a section of a report for which IsFplReport is true.
			if (ReportDesignHelpers.IsFplReport(_rootDesigner.PageReport))
				return new CompositionCapabilities(false);
			return this.Designers.CanAccept(data);
		}

		/// <summary>
		/// The point is ignored; acceptance depends only on the data.
		/// </summary>
		public CompositionCapabilities CanAccept(Point point, object data)
		{
			return CanAccept(data);
		}

		public void ValidateBounds()
		{
			this.Designers.ValidateBounds();
		}

		public void SetBounds(DesignPoint location, DesignSize size)
		{
			this.Designers.EnsureBounds(location, size);
		}

		/// <summary>
		/// Takes a screen point and returns the section component when it falls inside the layout
		/// panel, otherwise null.
		/// </summary>
		internal object SectionAt(Point p)
		{
			var point = base.PointToClient(p);
			if (_layoutPanel.Bounds.Contains(point))
				return Component;
			return null;
		}

		internal Point PointToSection(Point a)
		{
			var point = base.PointToClient(a);
			var layoutPoint = new Point(point.X - _layoutPanel.Bounds.X, point.Y - _layoutPanel.Bounds.Y);
			// Divides the panel-relative offset by the scaling factor and rounds it to get
			// unscaled coordinates. Example: 150 pixels at a factor of 1.5 becomes 100.
			return new Point((int)Math.Round(layoutPoint.X / ConversionService.ScalingFactor), (int)Math.Round(layoutPoint.Y / ConversionService.ScalingFactor));
		}

		public virtual void NotifyChildBoundsUpdate(
			PageReportModel.ReportItem childItem, DesignPoint location, DesignSize size)
		{
			this.Designers.NotifyChildBoundsUpdate(childItem, location, size);
		}

		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference",
			MessageId = "0#")]
		public bool TransferItems(
			ReportItemCollection reportItems,
			Point offset, bool move)
		{
			return this.Designers.TransferItems(reportItems, offset, move);
		}

		public Point GetDesignerPosition(ReportItem item, out Point containerOffset)
		{
			return this.Designers.GetDesignerPosition(item, out containerOffset);
		}

		public Point GetComponentPosition(ReportItem item, out Point containerOffset)
		{
			return this.Designers.GetComponentPosition(item, out containerOffset);
		}

		public void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
		{
			this.Designers.RePositionInContainer(item, updateLocation, updateSize);
		}

		public void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
		{
			this.Designers.ReplaceItem(oldInstance, newInstance);
		}
		#endregion

		internal static Length CalculateCompleteSectionWidth(Length columnWidth, Length columnGap, int numberOfColumns)
		{
			// Total width is n columns plus n-1 gaps, in the column width's unit. Example: 2in
			// columns, 0.5in gap and 3 columns give 3×2880 + 2×720 = 10080 twips, which is 7in.
			return Length.FromTwips(columnWidth.ToTwips() * numberOfColumns + (columnGap.ToTwips() * (numberOfColumns - 1)), columnWidth.OriginalUnit);
		}

		internal Length CalculateColumnWidth(Length width, Length columnGap, int columns)
		{
			// Inverse of CalculateCompleteSectionWidth, rounded to whole display units. Example:
			// 7in, a 0.5in gap and 3 columns give (10080 − 1440) / 3 = 2880 twips, which is 2in.
			var adjustedWidth = ConversionService.RoundToHorizontalDisplayUnits((width.ToTwips() - (columnGap.ToTwips() * (columns - 1))) / columns);
			return Length.FromTwips(adjustedWidth, width.OriginalUnit);
		}

		protected bool IsStyleChanged
		{
			get { return _styleChanged; }
			set { _styleChanged = value; }
		}

		/// <summary>
		/// Counts the background as transparent when the evaluated colour is empty, a literal pair
		/// of quotes, or the string form of Color.Transparent (any case). The result is cached
		/// until IsStyleChanged is set again.
		/// </summary>
		protected bool IsTransparentItem()
		{
			if(_styleChanged)
			{
				_styleChanged = false;
				var backColor =Convert.ToString(Evaluator.Evaluate(StyleDesigner.ComputedStyle.BackgroundColor));
				if (String.IsNullOrEmpty(backColor) || (String.Compare(backColor, "\"\"", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					|| (String.Compare(backColor, Color.Transparent.ToString(), true, System.Globalization.CultureInfo.InvariantCulture) == 0))
				{
					_isTransparent = true;
				}
				else
				{
					_isTransparent = false;
				}
			}
			return _isTransparent;
		}

		#region sub class

		/// <summary>
		/// Child control that stands for the section's editable area. It is marked opaque and
		/// user-painted, so its appearance is drawn by LayoutPanelGlyph in the adorner layer.
		/// </summary>
		protected internal sealed class LayoutPanel : Panel
		{
			readonly SectionDesigner section;
			public Adorner PanelAdorner { get; private set; }

			public bool IsDirty { get; set; }

			public LayoutPanel(SectionDesigner section)
			{
				// Starts dirty so scaling before the first FixLayout does not call back into the
				// section.
				IsDirty = true;
				if (section == null)
					return;
				this.section = section;
				PanelAdorner = new Adorner(section.BehaviorService);
				SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
				UpdateStyles();
			}

			public void InitializeGlyphs()
			{
				// Clearing first keeps repeated calls from duplicating glyphs.
				PanelAdorner.Glyphs.Clear();
				PanelAdorner.Glyphs.AddRange(section.CreateLayoutPanelGlyphs(this));
			}

			public Glyph DefaultGlyph
			{
				get
				{
					if (PanelAdorner.Glyphs.Count == 0)
						return null;
					return PanelAdorner.Glyphs[0];
				}
			}

			protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
			{
				base.ScaleControl(factor, specified);
				// After the control is scaled, FixLayout restores the panel size from the model;
				// this is skipped while FixLayout itself is resizing the panel.
				if (!IsDirty)
				{
					SuspendLayout();
					section.FixLayout();
					ResumeLayout();
				}
			}
			/// <summary>
			/// Glyph covering the whole panel; it paints the section and decides the resize
			/// cursors.
			/// </summary>
			public sealed class LayoutPanelGlyph : Glyph
			{
				readonly LayoutPanel panel;

				private ReportComponentDesigner _designer;
				public LayoutPanelGlyph(LayoutPanel panel, ReportComponentDesigner designer)
					: base(panel.section._behavior)
				{
					this.panel = panel;
					_designer = designer;
				}

				public override Control ComponentDesigner
				{
					get { return panel.section; }
				}

				public override Rectangle Bounds
				{
					get
					{
						if (panel.section.Parent == null)
							return new Rectangle();
						// The panel's rectangle in adorner-window coordinates, or an empty
						// rectangle while the section has no parent.
						return panel.section.BehaviorService.ControlRectInAdornerWindow(panel);
					}
				}

				public override Rectangle ClipBounds
				{
					get
					{
						// Widened by one pixel to the left and right and one below to include the
						// border lines Paint draws at Left−1, Right and Bottom.
						var clip = Bounds;
						clip.X -= 1;
						clip.Width += 2;
						clip.Height += 1;
						return clip;
					}
				}

				public override IComponent Component
				{
					get { return panel == null ? null : panel.section.Component; }
				}

				public override Cursor GetHitTest(Point p)
				{
					if (panel.section != null && !ReportDesignHelpers.IsFplReport(Component))
					{
						bool isMaster = panel.section.MasterContentService != null && ReportDesignHelpers.IsInMasterReport(panel.section.MasterContentService);
						bool isProtected = ReportDesignHelpers.IsItemProtected(panel.section.MasterContentService, panel.section.Component as IReportComponent);
						// A two-pixel strip around the bottom edge. Protected sections get the
						// behavior's plain cursor, inner sections get HSplit and the last section
						// gets SizeNS. The bottom strip is tested first, so the bottom-right
						// corner resizes vertically.
						var resizeHandle = new Rectangle(Bounds.Left, Bounds.Bottom - 1, Bounds.Width, 2);
						if (resizeHandle.Contains(p))
						{
							if (isProtected)
								return Behavior.Cursor;
							if (!panel.section.IsLast)
								return Cursors.HSplit;
							return Cursors.SizeNS;
						}
						// The right edge allows horizontal resizing except in a master report.
						resizeHandle = new Rectangle(Bounds.Right - 1, Bounds.Top, 2, Bounds.Height);
						if (resizeHandle.Contains(p) && !isMaster)
							return Cursors.SizeWE;
					}
					// Also reached for reports where IsFplReport is true, which get no resize
					// cursors at all.
					if (!Bounds.Contains(p))
						return null;
					return Behavior.Cursor;
				}

				public override void Paint(PaintEventArgs pe)
				{
					if (panel.section.Parent == null)
						return;
					if (pe == null)
						return;
					// Skips painting when the clip is not empty and does not touch the glyph.
					if (!pe.Graphics.IsClipEmpty && !pe.Graphics.IsVisible(Bounds))
						return;
					// Protected sections use the disabled colour; otherwise the section's brush
					// colour is used, falling back to the window colour.
					var backColor = ReportDesignHelpers.IsItemProtected(panel.section.MasterContentService, panel.section.Component as IReportComponent) ?
						ReportDesignHelpers.DefaultDisabledBackgroundColor : panel.section.BackgroundBrush?.Color ?? SystemColors.Window;
					var backgroundBrush = new SolidBrush(backColor);
					var savedClipRectangle = pe.Graphics.ClipBounds;
					try
					{
						if (!pe.ClipRectangle.IsEmpty)
							pe.Graphics.SetClip(pe.ClipRectangle, CombineMode.Intersect);
						// One extra pixel in each direction so the fill reaches the right and
						// bottom border lines.
						var drawArea = Bounds;
						drawArea.Width += 1;
						drawArea.Height += 1;
						pe.Graphics.FillRectangle(backgroundBrush, drawArea);

						panel.section.UpdateBackgroundCache(pe.Graphics, drawArea);
						panel.section.DesignBackgroundImage?.DrawUnscaled(pe.Graphics, _designer.MetricsProvider, drawArea.X, drawArea.Y);
						if (panel.section.ReportDesigner != null && panel.section.ReportDesigner.DrawGrid)
						{
							// The grid is drawn with a translated origin, and the saved state
							// keeps that translation from affecting the borders drawn after it.
							GraphicsState state = pe.Graphics.Save();
							try
							{
								pe.Graphics.TranslateTransform(drawArea.Left, drawArea.Top);
								ReportDesignHelpers.DrawGrid(pe.Graphics, new Rectangle(0, 0, drawArea.Width, drawArea.Height),
										panel.section.ReportDesigner, backColor, panel.section.ConversionService, true);
							}
							finally
							{
								pe.Graphics.Restore(state);
							}
						}
						using (var borderPen = CreateBorderPen())
						{
							// The top line is drawn only on the first section and the bottom line
							// only on the last, so stacked sections share one line between them,
							// while the side lines are drawn on every section.
							if (panel.section.IsFirst)
								pe.Graphics.DrawLine(borderPen, drawArea.Left, drawArea.Top, drawArea.Right, drawArea.Top);
							pe.Graphics.DrawLine(borderPen, drawArea.Left - 1, drawArea.Top, drawArea.Left - 1, drawArea.Bottom);
							pe.Graphics.DrawLine(borderPen, drawArea.Right, drawArea.Top, drawArea.Right, drawArea.Bottom);
							if (panel.section.IsLast)
								pe.Graphics.DrawLine(borderPen, drawArea.Left, drawArea.Bottom, drawArea.Right, drawArea.Bottom);
						}

						// Inner sections instead get a dashed line on their last pixel row, which
						// is where GetHitTest shows the HSplit cursor.
						if (!panel.section.IsLast)
						{
							using (var pen = new Pen(ControlPaint.Dark(Color.Silver), 1) { DashStyle = DashStyle.Dash })
							{
								pe.Graphics.DrawLine(pen, drawArea.Left, drawArea.Bottom - 1, drawArea.Right, drawArea.Bottom - 1);
							}
						}

						var tempClip = pe.Graphics.Clip;
						pe.Graphics.SetClip(drawArea, CombineMode.Intersect);
						pe.Graphics.Clip = tempClip;
						tempClip.Dispose();
					}
					finally
					{
						// Restores the clip saved before painting so later glyphs are not clipped
						// to this section.
						pe.Graphics.SetClip(savedClipRectangle);
						backgroundBrush.Dispose();
					}
				}

				internal override void DrawShadow(Rectangle a)
				{
				}

				private Pen CreateBorderPen()
				{
					// Dotted border unless VSHosted is true, then solid; the caller disposes the
					// pen.
					if (!panel.section._rootDesigner.VSHosted)
						return new Pen(Color.Black, 1) { DashStyle = DashStyle.Dot };
					return new Pen(Color.Black, 1) { DashStyle = DashStyle.Solid };
				}

				internal override IEnumerable<Glyph> GetAllSnapGlyphs()
				{
					// Snap targets are collected from the control glyphs of all child item
					// designers.
					return panel.section.Designers.Cast<ReportItemDesigner>().SelectMany(a => a.ControlGlyph.GetAllSnapGlyphs());
				}
			}
		}

		/// <summary>
		/// Gives the auto-scroller the first look at mouse and drag events while enabled; a mouse
		/// event it handles is not passed to the base behavior.
		/// </summary>
		internal class SectionBehavior : SnapDragControlBehavior
		{
			private AutoScrollBehavior _autoScroller;
			private readonly SectionDesigner _sectionDesigner;
			public SectionBehavior(SectionDesigner a)
			{
				_sectionDesigner = a;
			}

			public void Initilaize(ReportDefinitionDesigner a)
			{
				_autoScroller = new AutoScrollBehavior(a, OnAutoScroll);
				IsEnabled = true;
			}

			public bool IsEnabled { get; set; }

			/// <summary>
			/// Limits the scroll delta to the axes the current drag may size. Example: an HSplit
			/// drag is vertical only, so the width delta is zeroed. Then it grows the panel by the
			/// remaining delta.
			/// </summary>
			private void OnAutoScroll(Size delta)
			{
				if (!IsEnabled)
					return;
				var caps = TrackingInfo.Capabilities;
				if ((caps & SizeMoveCapabilities.CanSizeHorizontally) == 0)
					delta.Width = 0;
				if ((caps & SizeMoveCapabilities.CanSizeVertically) == 0)
					delta.Height = 0;
				if (delta.IsEmpty)
					return;
				ResizeSection(_sectionDesigner, _sectionDesigner._layoutPanel.Size + delta);
			}

			internal override void OnMouseSizeCapture(Glyph a, SizeMoveEventArgs b)
			{
				if (IsEnabled)
				{
					if (_autoScroller != null)
						_autoScroller.OnMouseSizeCapture(a, b);
				}
				base.OnMouseSizeCapture(a, b);
			}

			public override void OnLoseCapture(Glyph a, EventArgs b)
			{
				if (IsEnabled)
				{
					if (_autoScroller != null)
						_autoScroller.OnLoseCapture(a, b);
				}

				base.OnLoseCapture(a, b);
			}

			public override bool OnMouseDown(Glyph a, MouseButtons b, Point c)
			{
				if (IsEnabled)
				{
					if (_autoScroller != null)
						if (_autoScroller.OnMouseDown(a, b, c))
							return true;
				}
				return base.OnMouseDown(a, b, c);
			}

			public override bool OnMouseUp(Glyph a, MouseButtons b)
			{
				if (IsEnabled)
				{
					if (_autoScroller != null)
						if (_autoScroller.OnMouseUp(a, b))
							return true;
				}
				return base.OnMouseUp(a, b);
			}

			public override bool OnMouseMove(Glyph a, MouseButtons b, Point c)
			{
				if (IsEnabled)
				{
					if (_autoScroller != null)
						if (_autoScroller.OnMouseMove(a, b, c))
							return true;
				}
				return base.OnMouseMove(a, b, c);
			}

			public override void OnDragEnter(Glyph a, DragEventArgs b)
			{
				if (IsEnabled)
				{
					if (_autoScroller != null)
						_autoScroller.OnDragEnter(a, b);
				}
				base.OnDragEnter(a, b);
			}

			public override void OnDragDrop(Glyph a, DragEventArgs b)
			{
				if (IsEnabled)
				{
					if (_autoScroller != null)
						_autoScroller.OnDragDrop(a, b);
				}
				base.OnDragDrop(a, b);
			}

			public override void OnDragOver(Glyph a, DragEventArgs b)
			{
				if (IsEnabled)
				{
					if (_autoScroller != null)
						_autoScroller.OnDragOver(a, b);
				}
				base.OnDragOver(a, b);
			}

			public override void OnDragLeave(Glyph a, EventArgs b)
			{
				if (IsEnabled)
				{
					if (_autoScroller != null)
						_autoScroller.OnDragLeave(a, b);
				}

				base.OnDragLeave(a, b);
			}

			protected override bool ResizeComponentDesigner(Glyph a, Point b)
			{
				// Acts only during a size drag on a glyph whose designer is a SectionDesigner.
				if (!TrackingInfo.TrackSize || a == null || !(a.ComponentDesigner is SectionDesigner designer))
					return false;
				var size = GetNewPanelSize(designer, b);
				return ResizeSection(designer, size);
			}

			private static bool ResizeSection(SectionDesigner a, Size b)
			{
				// Returns false when the requested size is unchanged or clamping brings it back to
				// the current size.
				var prevSize = a._layoutPanel.Size;
				if (prevSize == b)
					return false;
				// Grows the size to fit the items' minimal bounds and then widens it to the widest
				// other section.
				var newBounds = a.Designers.EnsureFitMinimalDesignersBounds(new Rectangle(a._layoutPanel.Location, b));
				var size = newBounds.Size;
				size.Width = a.GetMinimalReportWidth(size.Width);
				if (size == prevSize)
					return false;
				b = size;
				a._layoutPanel.Size = b;
				if (prevSize.Height != b.Height)
					a.Height = b.Height + 1;
				if (prevSize.Width != b.Width)
					a.Width = b.Width;
				a.UpdateAllSections(b.Width - prevSize.Width + EmptySpaceLength, b.Height - prevSize.Height + EmptySpaceLength);
				return true;
			}

			private Size GetNewPanelSize(SectionDesigner a, Point b)
			{
				if (a == null)
					return new Size();
				// Starts from the model size rather than the current panel size and adds the
				// tracked drag deltas.
				var oldSize = a.ConversionService.ToDisplaySize(a.ComponentWidth, a.ComponentHeight);
				var dx = TrackingInfo.GetHorizontalSizeChange(b);
				var dy = TrackingInfo.GetVerticalSizeChange(b);
				return oldSize + new Size(dx, dy);
			}

			internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph a, Point b, Cursor c)
			{
				if (a == null)
					return SizeMoveCapabilities.None;
				if (GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Behavior.GetDesignerLock(a))
					return SizeMoveCapabilities.None;
				// Locked designers cannot be sized, and an HSplit drag between sections sizes only
				// vertically.
				if (c == Cursors.HSplit)
					return SizeMoveCapabilities.CanSizeVertically;
				return base.GetSizeMoveCapabilities(a, b, c);
			}
		}
		#endregion sub class
	}
}
