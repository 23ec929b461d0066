/*
 * Hosts one report section on the design surface and lets the user resize it and the items inside
 * it. The section designer owns a LayoutPanel, a drawing surface whose glyph paints the section
 * and decides which resize cursor to show. It also owns a SectionBehavior that turns mouse drags
 * into new panel sizes. Size changes go through the designer's item collection to respect the
 * minimum item bounds. They are then passed to the root designer, so that all sections are kept in
 * step. Size edits made on the component are sent to the layout-change service, which may veto
 * them, and a vetoed edit is rolled back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using WF = System.Windows.Forms;
using Unit = GrapeCity.ActiveReports.PageReportModel.Length.Unit;
using System.Collections;
using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	public abstract partial class SectionDesigner : ReportComponentDesigner, IReportItemContainerDesigner, IReportItemCompositeDesigner, IWizardProvider
	{
		/// <summary>
		/// The behavior and panel exist from construction, but they stay inert until Initialize
		/// finds a root designer. The panel's adorner needs the BehaviorService, which the
		/// constructor reads through this designer.
		/// </summary>
		protected SectionDesigner()
		{
			_behavior = new SectionBehavior(this);
			_layoutPanel = new LayoutPanel(this) { BackColor = Color.Transparent };
		}

		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The <see cref="T:System.ComponentModel.IComponent"></see> to associate with the designer.</param>
		public override void Initialize(IComponent component)
		{
			// The panel starts at zero size and is added before the root designer is looked up. If
			// there is no root designer, the method returns early: the behavior's autoscroller is
			// never created, the adorner is not registered and visuals are not updated.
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

			IDesignerHost host = GetDesignerHost();
			if (host != null)
			{
				_rootDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			}
			if (_rootDesigner == null)
			{
				return;
			}
			// The behavior is initialized before the adorner is registered. From then on, glyph
			// events routed to the section can reach the autoscroller.
			_behavior.Initilaize(_rootDesigner);
			BehaviorService.Adorners.Add(_layoutPanel.PanelAdorner);
			designerContainer.UpdateVisuals();
			// Forces the first IsTransparentItem call to evaluate the background color instead of
			// returning the cached value.
			_styleChanged = true;
		}
		internal bool IsAutoScrollingEnabled
		{
			get { return _behavior.IsEnabled; }
			set { _behavior.IsEnabled = value; }
		}
		internal virtual void SetComponentWidth(Length width)
		{
			ReportSection.Width = width;
		}
		/// <summary>
		/// Fixed 16pt margin in unscaled display units. ResizeSection adds it to each delta it
		/// passes to the other sections.
		/// </summary>
		internal static int EmptySpaceLength => ConversionService.ToDisplayWidthUnscaled(new Length("16pt"));
		/// <summary>
		/// Does nothing until Initialize has created the item collection. Layout is suspended so
		/// that the panel resize and the width change are applied in one pass.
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
		/// <summary>
		/// IsDirty is held true while the panel is resized, so LayoutPanel.ScaleControl does not
		/// call back into this method. EnsureBounds on the items runs only on the first call,
		/// guarded by fixedExtents.
		/// </summary>
		internal void FixLayout()
		{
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
		/// True only for the first control in the parent's collection. Painting uses it to draw the
		/// top border line.
		/// </summary>
		internal bool IsFirst => Parent != null && Parent.Controls.IndexOf(this) == 0;
		internal int GetPreferedHeight()
		{
			// The extra pixel matches the border line drawn under the panel. ResizeSection adds
			// the same pixel when it sets Height.
			return ConversionService.ToDisplayHeight(ComponentHeight) + 1 /* border */;
		}
		internal virtual int GetPreferedWidth()
		{
			return ConversionService.ToDisplayWidth(ComponentWidth);
		}
		/// <summary>
		/// Compares the outer control widths, not the panel widths. A null or uninitialized other
		/// section is never treated as equal.
		/// </summary>
		internal bool IsSameWidth(SectionDesigner other)
		{
			if (other == this)
			{
				return true;
			}
			if (other == null || other._layoutPanel == null || _layoutPanel == null)
			{
				return false;
			}

			return Width == other.Width;
		}
		/// <summary>
		/// Copies both the panel width and the outer width, so the two sections match in the same
		/// two values that IsSameWidth and painting use.
		/// </summary>
		internal void MakeSameWidth(SectionDesigner other)
		{
			if (other == this)
			{
				return;
			}
			if (other == null || other._layoutPanel == null || _layoutPanel == null)
			{
				return;
			}
			PanelWidth = other.PanelWidth;
			Width = other.Width;
		}

		/// <summary>
		/// Sums, in twips, the heights of the sibling sections that come before this one in the
		/// parent's control order. For example, a 1in section followed by this one gives an offset
		/// of (0, 1440). Without a parent, the offset is zero.
		/// </summary>
		internal override SizeF GetReportOffset()
		{
			if (Parent == null)
			{
				return new SizeF();
			}

			float height = Parent.Controls
				.OfType<SectionDesigner>()
				.TakeWhile(a => a != this)
				.Aggregate(0f, (a, b) => a + b.ComponentHeight.ToTwips());

			return new SizeF(0, height);
		}

		/// <summary>
		/// Builds the smart panel only when the host has a ReportDesigner for the report that owns
		/// this section. Otherwise the result is null.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			ReportDesigner rd;
			IDesignerHost host = GetDesignerHost();
			if (host != null)
			{
				if ((rd = host.GetDesigner(Report) as ReportDesigner) != null)
				{
					return ReportSmartPanelBuilder.BuildMainSmartPanel(rd);
				}
			}
			return null;
		}

		/// <summary>
		/// Sections expose no verbs in the multi-section and dashboard modes of the root designer.
		/// </summary>
		public override DesignerVerbCollection Verbs => (_rootDesigner.Mode == DesignMode.MultiSection || _rootDesigner.Mode == DesignMode.Dashboard) ? null : base.Verbs;

		protected LayoutPanel Panel => _layoutPanel;
		protected virtual int PanelWidth
		{
			get { return _layoutPanel.Width; }
			set { _layoutPanel.Width = value; }
		}
		protected new Control Parent => base.Parent;

		private Report Report => Component.GetReportSection()?.Parent as Report;

		/// <summary>
		/// The first glyph returned becomes the panel's DefaultGlyph and therefore this designer's
		/// ControlGlyph.
		/// </summary>
		protected virtual GlyphCollection CreateLayoutPanelGlyphs(LayoutPanel panel)
		{
			return new GlyphCollection { new LayoutPanel.LayoutPanelGlyph(panel, this) };
		}

		protected virtual Rectangle GetMinimumDesignersBounds()
		{
			return Designers.GetMinimumDesignersBounds();
		}

		void UpdateAllSections(int changeHorizontally, int changeVertically)
		{
			_rootDesigner.UpdateAllSections(this, changeHorizontally, changeVertically);
		}

		/// <summary>
		/// Widest right edge among the minimum item bounds of the other sections, never less than
		/// currentWidth. With no sections the result is 0, and with a single section it is
		/// currentWidth. For example, currentWidth 300 with another section whose items reach 420
		/// gives 420, so a drag cannot cut off another section's items.
		/// </summary>
		int GetMinimalReportWidth(int currentWidth)
		{
			ICollection allSections = _rootDesigner.GetAllSections();
			if (allSections == null || allSections.Count == 0)
			{
				return 0;
			}
			if (allSections.Count == 1)
			{
				return currentWidth;
			}
			int maxSectionWidth = currentWidth;
			foreach (SectionDesigner sectionDesigner in allSections)
			{
				if (sectionDesigner != this)
				{
					Rectangle bounds = sectionDesigner.GetMinimumDesignersBounds();
					if (bounds.Right > maxSectionWidth)
					{
						maxSectionWidth = bounds.Right;
					}
				}
			}
			return maxSectionWidth;
		}
		/// <summary>
		/// Returns the larger of width and the widest minimum size of the other sections. For body
		/// sections, that minimum size is the complete size, which GetCompleteSize computes from
		/// the minimum. If the root designer reports no sections, width is returned unchanged.
		/// </summary>
		protected Length ValidateReportWidth(Length width)
		{
			ICollection allSections = _rootDesigner.GetAllSections();
			if (allSections == null)
			{
				return width;
			}

			Length maxWidth = Length.Zero;
			foreach (SectionDesigner sectionDesigner in allSections)
			{
				if (sectionDesigner != this)
				{
					var sectionSize = sectionDesigner.ValidateMinBounds(default(DesignSize));
					if (sectionDesigner is BodyDesigner body)
					{
						sectionSize = body.GetCompleteSize(sectionSize);
					}
					if (maxWidth < sectionSize.Width)
					{
						maxWidth = sectionSize.Width;
					}
				}
			}

			return maxWidth > width ? maxWidth : width;
		}
		/// <summary>
		/// True when any item under this section, at any depth of nested containers, is selected. A
		/// section whose component is not a container never reports a selection.
		/// </summary>
		internal bool ContainsSelection()
		{
			if (Component == null)
			{
				return false;
			}
			if (SelectionService.PrimarySelection == null)
			{
				return false;
			}
			if (Component is IReportComponentContainer container)
			{
				return ContainsSelection(container);
			}
			return false;
		}
		/// <summary>
		/// Walks the tree depth first and stops at the first selected component.
		/// </summary>
		private bool ContainsSelection(IReportComponentContainer container)
		{
			foreach (object component in container.Components)
			{
				if (SelectionService.GetComponentSelected(component))
				{
					return true;
				}
				if (component is IReportComponentContainer childContainer && ContainsSelection(childContainer))
				{
						return true;
				}
			}
			return false;
		}
		[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_layoutPanel", Justification = "The layout panel was created with the Controls.Add method and will be disposed by base dispose."), SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "designerContainer", Justification = "The designer container will be disposed."), SuppressMessage("Microsoft.Usage", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "must not throw an exception in dispose"), SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "do not want to risk the possibility of an exception in release code.")]
		protected override void Dispose(bool disposing)
		{
			// Repeated calls return at once. Base disposal runs in the finally block even if the
			// cleanup steps throw.
			if (isDisposed)
			{
				return;
			}
			try
			{
				if (disposing)
				{
					// The adorner was added in Initialize and must be removed here. Otherwise the
					// behavior service would keep painting and hit-testing a glyph of a disposed
					// designer.
					if (BehaviorService != null && _layoutPanel != null)
					{
						BehaviorService.Adorners.Remove(_layoutPanel.PanelAdorner);
					}
					if (designerContainer != null)
					{
						designerContainer.Dispose();
						designerContainer = null;
					}
					if (NotificationService != null)
					{
						NotificationService.SelectionChanged -= SynchronizeSelectionHandler;
					}
				}
				isDisposed = true;
			}
			finally
			{
				base.Dispose(true);
			}
		}

		/// <summary>
		/// A section always sits at the design origin, so its left and top are zero.
		/// </summary>
		public override Length ComponentLeft => default(Length);

		public override Length ComponentTop => default(Length);

		/// <summary>
		/// Falls back to a default Length when the component has no report section.
		/// </summary>
		public override Length ComponentWidth => ReportSection?.Width ?? default(Length);

		protected ReportSection ReportSection => Component.GetReportSection();

		protected ReportSectionDesigner ReportSectionDesigner => GetDesignerHost()?.GetDesigner(ReportSection) as ReportSectionDesigner;

		/// <summary>
		/// Converts the panel's display size into a design size that is snapped to the grid spacing
		/// and kept in the component's unit. It then caps that size at MaximalSize and stores it
		/// through the ComponentSize shadow property. Finally the panel is resized to the display
		/// form of the stored size, so the panel shows the snapped value rather than the raw mouse
		/// size.
		/// </summary>
		public override void SynchronizeWithDesigner()
		{
			var containerDesignSize = ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_layoutPanel.Size, ComponentWidth.OriginalUnit);

			containerDesignSize = containerDesignSize.RestrictAtMaxSize(MaximalSize);
			var newSize = ConversionService.ToDisplaySize(containerDesignSize.Width, containerDesignSize.Height);

			SetShadowProperty("ComponentSize", containerDesignSize);
			_layoutPanel.Size = newSize;
		}
		/// <summary>
		/// The panel follows the component size, and the outer control gets its preferred size. The
		/// difference between the old and new outer size is then passed on, so the other sections
		/// can adjust.
		/// </summary>
		public override void SynchronizeWithComponent()
		{
			_layoutPanel.Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);
			Size oldSize = Size;
			Size = new Size(GetPreferedWidth(), GetPreferedHeight());
			UpdateAllSections(Size.Width - oldSize.Width, Size.Height - oldSize.Height);
		}
		public override Glyph ControlGlyph => _layoutPanel != null ? _layoutPanel.DefaultGlyph : base.ControlGlyph;
		/// <summary>
		/// The flag starts true and is passed by ref to the layout service. Without a layout
		/// service it stays true, so the change is allowed. A false result tells the caller to undo
		/// the change.
		/// </summary>
		internal override bool RaiseLayoutChanging(LayoutChangeType layoutChangeType, string name, object newValue, object oldValue)
		{
			bool cancel = true;
			if (EudService != null)
				EudService.OnLayoutChanging(layoutChangeType, SelectionType.Section, name, newValue, oldValue, string.Empty, string.Empty, ref cancel);
			return cancel;
		}
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e.Member != null)
			{
				if (IsComponentStyleDesigner(e.Component))
				{
					SetBackgroundCacheDirty();
				}
				else if (e.Component is Body || e.Component is PageHeaderFooter)
				{
					// The comparison uses the invariant culture and is case-sensitive. It matches
					// the shadow property that SynchronizeWithDesigner writes.
					if (string.Compare(e.Member.Name, "ComponentSize", false, CultureInfo.InvariantCulture) == 0)
					{
						if (e.Component == Component)
						{
							DesignSize oldSetting = (DesignSize)e.OldValue;
							DesignSize newValue = (DesignSize)e.NewValue;
							// A width change takes priority. When both dimensions change, only
							// SectionWidth is raised, with the old and new widths. The section
							// name is sent only for height changes.
							bool sizeChanged = oldSetting.Width != newValue.Width;
							LayoutChangeType layoutType = sizeChanged ? LayoutChangeType.SectionWidth : LayoutChangeType.SectionHeight;
							string name = sizeChanged ? null : InternalName;
							Length oldValue = sizeChanged ? oldSetting.Width : oldSetting.Height;
							Length newReturnValue = sizeChanged ? newValue.Width : newValue.Height;
							// On a veto, the old size is written back through the same property
							// descriptor and the display is resynced. The method then returns
							// without calling the base handler, so the rejected change is not
							// processed further.
							if (RaiseLayoutChanging(layoutType, name, newReturnValue, oldValue) == false)
							{
								PropertyDescriptor propertyDescriptor = e.Member as PropertyDescriptor;
								if (propertyDescriptor != null)
								{
									propertyDescriptor.SetValue(Component, e.OldValue);
									SynchronizeWithComponent();
								}
								return;
							}
							RaiseLayoutChanged(layoutType);
						}
						// Any ComponentSize change on a body or page header or footer invalidates
						// the cached background, including changes to sections other than this
						// one.
						SetBackgroundCacheDirty();
					}
				}
			}
			base.OnComponentChanged(sender, e);
		}
		/// <summary>
		/// Item visuals are refreshed before the base handler, so child designers follow the new
		/// scale.
		/// </summary>
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			designerContainer.UpdateContainedItemVisuals();
			base.OnScaleChanged(sender, e);
		}
		/// <summary>
		/// Lengths of double.MaxValue leave SynchronizeWithDesigner with no practical upper limit
		/// for sections.
		/// </summary>
		protected internal override DesignSize MaximalSize => new DesignSize(new Length(double.MaxValue, default(Unit)), new Length(double.MaxValue, default(Unit)));

		#region IReportItemContainerDesigner members
		ReportItemDesignerCollection IReportItemContainerDesigner.Designers => Designers;
		internal ReportItemDesignerCollection Designers => designerContainer;
		#endregion

		#region IReportItemCompositeDesigner
		bool IReportItemCompositeDesigner.Add(ReportItem reportItem, DesignPoint location) => Designers.Add(reportItem, location);

		public virtual ReportItem Add(Type reportItemType) => Designers.Add(reportItemType);

		public virtual ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size) => Designers.Add(reportItemType, location, size);

		public bool Delete(ReportItem item) => Designers.Remove(item);

		public bool Contains(ReportItemDesigner itemDesigner) => Designers.Contains(itemDesigner);

		/// <summary>
		/// Reports built on fixed pages accept no dropped data in any section. All other reports
		/// ask the item collection.
		/// </summary>
		public CompositionCapabilities CanAccept(object data)
		{
			if (_rootDesigner.PageReport.IsFplReport())
				return new CompositionCapabilities(false);
			return Designers.CanAccept(data);
		}
		/// <summary>
		/// The drop point does not matter; only the data decides.
		/// </summary>
		public CompositionCapabilities CanAccept(Point point, object data) => CanAccept(data);

		public void ValidateBounds()
		{
			Designers.ValidateBounds();
		}

		public void SetBounds(DesignPoint location, DesignSize size) => Designers.EnsureBounds(location, size);
		#endregion IReportItemCompositeDesigner

		/// <summary>
		/// p is in screen coordinates. The result is the section component when p falls inside the
		/// panel, and null when it lands on the outer border area.
		/// </summary>
		internal object SectionAt(Point p)
		{
			Point clientPoint = PointToClient(p);
			if (_layoutPanel.Bounds.Contains(clientPoint))
			{
				return Component;
			}
			return null;
		}

		/// <summary>
		/// Converts a screen point into unscaled panel coordinates. For example, with a scaling
		/// factor of 2, a client point (110, 50) and the panel at (10, 0), the result is (100, 50)
		/// / 2 = (50, 25).
		/// </summary>
		internal Point PointToSection(Point p)
		{
			var pt = PointToClient(p);
			var designRulers = new Point(pt.X - _layoutPanel.Bounds.X, pt.Y - _layoutPanel.Bounds.Y);

			return new Point((int)Math.Round(designRulers.X / ConversionService.ScalingFactor), (int)Math.Round(designRulers.Y / ConversionService.ScalingFactor));
		}
		public virtual void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
		{
			Designers.NotifyChildBoundsUpdate(childItem, location, size);
		}

		#region IReportItemCompositeDesigner
		public bool TransferItems(ReportItemCollection reportItems, Point offset, bool move) => Designers.TransferItems(reportItems, offset, move);

		public Point GetDesignerPosition(ReportItem item, out Point containerOffset) => Designers.GetDesignerPosition(item, out containerOffset);

		public Point GetComponentPosition(ReportItem item, out Point containerOffset) => Designers.GetComponentPosition(item, out containerOffset);

		public void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize) => Designers.RePositionInContainer(item, updateLocation, updateSize);

		public void ReplaceItem(ReportItem oldInstance, ReportItem newInstance) => Designers.ReplaceItem(oldInstance, newInstance);
		#endregion

		/// <summary>
		/// Total width of columnCount columns with spacing between neighbours, in the unit of the
		/// first argument. For example, 2in (2880 twips) columns, 0.5in (720) spacing and 3 columns
		/// give 2880*3 + 720*2 = 10080 twips.
		/// </summary>
		internal static Length CalculateCompleteSectionWidth(Length height, Length interColumnSpacing, int columnCount)
		{
			return Length.FromTwips(height.ToTwips() * columnCount + interColumnSpacing.ToTwips() * (columnCount - 1), height.OriginalUnit);
		}
		/// <summary>
		/// Inverse of CalculateCompleteSectionWidth, except that the result is rounded to whole
		/// horizontal display units. For example, 10080 twips, 720 spacing and 3 columns give
		/// (10080 - 1440) / 3 = 2880 twips before rounding.
		/// </summary>
		internal Length CalculateColumnWidth(Length windowWidth, Length interColumnSpacing, int columnCount)
		{
			return Length.FromTwips(ConversionService.RoundToHorizontalDisplayUnits((windowWidth.ToTwips() - interColumnSpacing.ToTwips() * (columnCount - 1)) / columnCount), windowWidth.OriginalUnit);
		}
		protected bool IsStyleChanged
		{
			get => _styleChanged;
			set => _styleChanged = value;
		}
		/// <summary>
		/// The background color expression is evaluated only when the style has been flagged as
		/// changed. Later calls return the cached answer. An empty result, an empty quoted string
		/// or the string form of Color.Transparent, compared without regard to case, counts as
		/// transparent.
		/// </summary>
		protected bool IsTransparentItem()
		{
			if (_styleChanged)
			{
				_styleChanged = false;
				string strColor = Convert.ToString(Evaluator.Evaluate(StyleDesigner.ComputedStyle.BackgroundColor));
				if (string.IsNullOrEmpty(strColor) || string.Compare(strColor, "\"\"", true, CultureInfo.InvariantCulture) == 0 ||
					string.Compare(strColor, Color.Transparent.ToString(), true, CultureInfo.InvariantCulture) == 0)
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

		#region Private classes
		protected internal sealed partial class LayoutPanel : Panel
		{
			/// <summary>
			/// Without a section, the panel has no adorner or paint styles. InitializeGlyphs and
			/// DefaultGlyph rely on the adorner being present.
			/// </summary>
			public LayoutPanel(SectionDesigner section)
			{
				IsDirty = true;
				if (section == null)
				{
					return;
				}
				this.section = section;
				PanelAdorner = new Adorner(section.BehaviorService);
				// With Opaque and UserPaint set, Windows Forms neither erases nor paints the
				// background. The panel's look comes from LayoutPanelGlyph.Paint on the adorner.
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Opaque | ControlStyles.UserPaint, true);
				UpdateStyles();
			}

			/// <summary>
			/// Clearing first lets this method be called again without duplicating glyphs.
			/// </summary>
			public void InitializeGlyphs()
			{
				PanelAdorner.Glyphs.Clear();
				PanelAdorner.Glyphs.AddRange(section.CreateLayoutPanelGlyphs(this));
			}

			public Glyph DefaultGlyph => PanelAdorner.Glyphs.Count > 0 ? PanelAdorner.Glyphs[0] : null;

			/// <summary>
			/// After scaling, the section relayouts the panel, but only when it is not already
			/// inside FixLayout. FixLayout sets IsDirty to prevent this reentry.
			/// </summary>
			protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
			{
				base.ScaleControl(factor, specified);
				if (!IsDirty)
				{
					SuspendLayout();
					section.FixLayout();
					ResumeLayout();
				}
			}
			
			public sealed partial class LayoutPanelGlyph : Glyph
			{
				#region Constructors
				public LayoutPanelGlyph(LayoutPanel panel, ReportComponentDesigner designer) : base(panel.section._behavior)
				{
					this.panel = panel;
					_designer = designer;
				}
				#endregion

				#region Properties
				public override Control ComponentDesigner
				{
					get { return panel.section; }
				}
				/// <summary>
				/// Panel bounds in adorner window coordinates. The rectangle is empty while the
				/// section has no parent, so nothing is hit-tested or painted.
				/// </summary>
				public override Rectangle Bounds
				{
					get
					{
						return (panel.section.Parent == null) ? new Rectangle(0, 0, 0, 0) : panel.section.BehaviorService.ControlRectInAdornerWindow(panel);
					}
				}
				/// <summary>
				/// Widened one pixel to the left, one to the right and one downward, so that
				/// invalidation covers the border lines drawn just outside Bounds.
				/// </summary>
				public override Rectangle ClipBounds
				{
					get
					{
						Rectangle bounds = Bounds;
						bounds.X -= 1;
						bounds.Width += 2;
						bounds.Height += 1;
						return bounds;
					}
				}
				public override IComponent Component
				{
					get
					{
						return panel == null ? null : panel.section.Component;
					}
				}
				#endregion

				#region Methods
				/// <summary>
				/// Resize cursors are offered only outside fixed-page reports. In master-report
				/// mode, the section cannot be resized horizontally. A 2-pixel strip across the
				/// bottom edge gives HSplit between sections and SizeNS on the last section. On a
				/// protected section, the bottom strip shows the normal cursor.
				/// </summary>
				public override Cursor GetHitTest(Point p)
				{
					if (panel.section != null && !Component.IsFplReport())
					{
						bool isInMasterReport = panel.section.MasterContentService != null && panel.section.MasterContentService.IsInMasterReport();
						bool isSectionDisabled = panel.section.MasterContentService != null && panel.section.MasterContentService.IsItemProtected(panel.section.Component as IReportComponent);

						Rectangle resizeBottomBottom = new Rectangle(Bounds.Left, Bounds.Bottom - 1, Bounds.Width, 2);
						if (resizeBottomBottom.Contains(p))
						{
							if (isSectionDisabled)
								return Behavior.Cursor;
							
							return !panel.section.IsLast ? WF.Cursors.HSplit : WF.Cursors.SizeNS;
						}

						if (!isInMasterReport)
						{
							// A 2-pixel strip along the right edge gives the horizontal resize
							// cursor.
							Rectangle resizeRightRight = new Rectangle(Bounds.Right - 1, Bounds.Top, 2, Bounds.Height);
							if (resizeRightRight.Contains(p))
							{
								return WF.Cursors.SizeWE;
							}
						}
					}

					return Bounds.Contains(p) ? Behavior.Cursor : null;
				}

				/// <summary>
				/// Dotted border normally, solid when the root designer reports that it is
				/// VSHosted.
				/// </summary>
				private Pen CreateBorderPen()
				{
					if (!panel.section._rootDesigner.VSHosted)
						return new Pen(Color.Black, 1) { DashStyle = DashStyle.Dot };
					else
						return new Pen(Color.Black, 1) { DashStyle = DashStyle.Solid };
				}
			
				/// <summary>
				/// Painting is skipped while the section has no parent and when the glyph lies
				/// wholly outside a non-empty clip. The original clip bounds are restored in
				/// finally.
				/// </summary>
				public override void Paint(PaintEventArgs pe)
				{
					if (panel.section.Parent == null)
					{
						return;
					}
					if (pe == null)
					{
						return;
					}
					if (!pe.Graphics.IsClipEmpty && !pe.Graphics.IsVisible(Bounds))
					{
						return;
					}
					// Protected sections use the disabled color. Other sections use the background
					// brush color, or the window color when there is no brush.
					Color bkColor = panel.section.MasterContentService != null && panel.section.MasterContentService.IsItemProtected(panel.section.Component as IReportComponent) ? DesignerUtilities.DefaultDisabledBackgroundColor : panel.section.BackgroundBrush?.Color ?? SystemColors.Window;
					SolidBrush solidBrush = new SolidBrush(bkColor);
					RectangleF clipBounds = pe.Graphics.ClipBounds;
					try
					{
						if (!pe.ClipRectangle.IsEmpty)
						{
							pe.Graphics.SetClip(pe.ClipRectangle, CombineMode.Intersect);
						}
						// One extra pixel on each side covers the border, which matches the height
						// added in GetPreferedHeight.
						Rectangle borderBounds = Bounds;
						borderBounds.Width += 1;
						borderBounds.Height += 1;
						pe.Graphics.FillRectangle(solidBrush, borderBounds);
						panel.section.UpdateBackgroundCache(pe.Graphics, borderBounds);
						panel.section.DesignBackgroundImage?.DrawUnscaled(pe.Graphics, _designer.MetricsProvider, borderBounds.X, borderBounds.Y);

						if (panel.section.ReportDesigner != null && panel.section.ReportDesigner.DrawGrid)
						{
							// The graphics state is saved so the translation used for the grid
							// does not shift the border lines drawn after it.
							GraphicsState state = pe.Graphics.Save();
							try
							{
								pe.Graphics.TranslateTransform(borderBounds.Left, borderBounds.Top);
								pe.Graphics.DrawGrid(
									new Rectangle(Point.Empty, borderBounds.Size),
									panel.section.ReportDesigner,
									bkColor, panel.section.ConversionService, true);
							}
							finally
							{
								pe.Graphics.Restore(state);
							}
						}
						using (Pen pen = CreateBorderPen())
						{
							// The top line is drawn only on the first section and the bottom line
							// only on the last. The side lines are drawn on every section, so
							// stacked sections share one continuous frame.
							if (panel.section.IsFirst)
								pe.Graphics.DrawLine(pen, borderBounds.Left, borderBounds.Top, borderBounds.Right, borderBounds.Top);
							pe.Graphics.DrawLine(pen, borderBounds.Left - 1, borderBounds.Top, borderBounds.Left - 1, borderBounds.Bottom);
							pe.Graphics.DrawLine(pen, borderBounds.Right, borderBounds.Top, borderBounds.Right, borderBounds.Bottom);
							if (panel.section.IsLast)
								pe.Graphics.DrawLine(pen, borderBounds.Left, borderBounds.Bottom, borderBounds.Right, borderBounds.Bottom);
						}

						// Between sections, a dashed gray line marks the split that the HSplit
						// cursor drags.
						if (!panel.section.IsLast)
						{
							using (Pen shadedPen = new Pen(ControlPaint.Dark(Color.Silver), 1) { DashStyle = DashStyle.Dash })
							{
								pe.Graphics.DrawLine(shadedPen, borderBounds.Left, borderBounds.Bottom - 1, borderBounds.Right, borderBounds.Bottom - 1);
							}
						}

						Region region = pe.Graphics.Clip;
						pe.Graphics.SetClip(borderBounds, CombineMode.Intersect);
						pe.Graphics.Clip = region;
						region.Dispose();
					}
					finally
					{
						pe.Graphics.SetClip(clipBounds);
						solidBrush.Dispose();
					}
				}

				/// <summary>
				/// Sections draw no drag shadow.
				/// </summary>
				internal override void DrawShadow(Rectangle shadowBounds)
				{
				}

				
				/// <summary>
				/// The section adds no snap glyphs of its own. It collects the snap glyphs of every
				/// item designer it contains, so items snap to their siblings.
				/// </summary>
				internal override IEnumerable<Glyph> GetAllSnapGlyphs()
				{
					return panel.section.Designers.Cast<ReportItemDesigner>().SelectMany(a => a.ControlGlyph.GetAllSnapGlyphs());
				}
				#endregion
			}
		}

		internal partial class SectionBehavior : BehaviorBase
		{
			#region Constructors
			public SectionBehavior(SectionDesigner section)
			{
				_sectionDesigner = section;
			}
			#endregion

			#region Init
			/// <summary>
			/// Until this runs, the autoscroller is null and every handler below falls through to
			/// the base behavior.
			/// </summary>
			public void Initilaize(ReportDefinitionDesigner rootService)
			{
				_autoScroller = new AutoScroller(rootService, OnAutoScroll);
				IsEnabled = true;
			}
			#endregion

			#region Private methods
			/// <summary>
			/// The autoscroller grows the panel while a resize drag runs past the visible area.
			/// Growth is dropped in any direction that the current drag may not size. For example,
			/// an HSplit drag has only vertical capability, so a change of (20, 15) becomes (0,
			/// 15).
			/// </summary>
			void OnAutoScroll(Size changes)
			{
				if (!IsEnabled)
				{
					return;
				}
				SizeMoveCapabilities capabilities = TrackingInfo.Capabilities;
				if ((capabilities & SizeMoveCapabilities.CanSizeHorizontally) == SizeMoveCapabilities.None)
				{
					changes.Width = 0;
				}
				if ((capabilities & SizeMoveCapabilities.CanSizeVertically) == SizeMoveCapabilities.None)
				{
					changes.Height = 0;
				}
				if (changes.IsEmpty)
				{
					return;
				}

				ResizeSection(_sectionDesigner, _sectionDesigner._layoutPanel.Size + changes);
			}
			#endregion

			#region Handlers
			/// <summary>
			/// Each handler gives the autoscroller the event first when it exists and is enabled.
			/// For mouse events, a true result from the autoscroller means it handled the event, so
			/// the base behavior is skipped.
			/// </summary>
			internal override void OnMouseSizeCapture(Glyph glyph, MouseSizeCapture device)
			{
				if (IsEnabled && _autoScroller != null)
				{
					_autoScroller.OnMouseSizeCapture(glyph, device);
				}
				base.OnMouseSizeCapture(glyph, device);
			}
			public override void OnLoseCapture(Glyph glyph, EventArgs e)
			{
				if (IsEnabled && _autoScroller != null)
				{
					_autoScroller.OnLoseCapture(glyph, e);
				}
				base.OnLoseCapture(glyph, e);
			}
			public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLoc)
			{
				if (IsEnabled && _autoScroller != null)
				{
					if (_autoScroller.OnMouseDown(glyph, button, mouseLoc))
					{
						return true;
					}
				}
				return base.OnMouseDown(glyph, button, mouseLoc);
			}
			public override bool OnMouseUp(Glyph glyph, MouseButtons button)
			{
				if (IsEnabled && _autoScroller != null)
				{
					if (_autoScroller.OnMouseUp(glyph, button))
					{
						return true;
					}
				}
				return base.OnMouseUp(glyph, button);
			}
			public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLoc)
			{
				if (IsEnabled && _autoScroller != null)
				{
					if (_autoScroller.OnMouseMove(glyph, button, mouseLoc))
					{
						return true;
					}
				}
				return base.OnMouseMove(glyph, button, mouseLoc);
			}
			public override void OnDragEnter(Glyph glyph, DragEventArgs e)
			{
				if (IsEnabled && _autoScroller != null)
				{
					_autoScroller.OnDragEnter(glyph, e);
				}
				base.OnDragEnter(glyph, e);
			}
			public override void OnDragDrop(Glyph glyph, DragEventArgs e)
			{
				if (IsEnabled && _autoScroller != null)
				{
					_autoScroller.OnDragDrop(glyph, e);
				}
				base.OnDragDrop(glyph, e);
			}
			public override void OnDragOver(Glyph glyph, DragEventArgs e)
			{
				if (IsEnabled && _autoScroller != null)
				{
					_autoScroller.OnDragOver(glyph, e);
				}
				base.OnDragOver(glyph, e);
			}
			public override void OnDragLeave(Glyph glyph, EventArgs e)
			{
				if (IsEnabled && _autoScroller != null)
				{
					_autoScroller.OnDragLeave(glyph, e);
				}
				base.OnDragLeave(glyph, e);
			}
			#endregion

			/// <summary>
			/// Handles only size tracking on section glyphs. Returning false tells the base
			/// behavior that nothing was resized.
			/// </summary>
			protected override bool ResizeComponentDesigner(Glyph glyph, Point delta)
			{
				if (TrackingInfo.TrackSize == false || glyph == null || !(glyph.ComponentDesigner is SectionDesigner section))
				{
					return false;
				}

				Size newSize = GetNewPanelSize(section, delta);
				return ResizeSection(section, newSize);
			}

			/// <summary>
			/// Clamps the proposed size to the minimum item bounds, then widens it to the widest
			/// other section through GetMinimalReportWidth. If the result equals the current size,
			/// nothing changes and the method returns false.
			/// </summary>
			static bool ResizeSection(SectionDesigner section, Size proposedPanelSize)
			{
				Size currentSize = section._layoutPanel.Size;
				if (currentSize == proposedPanelSize)
				{
					return false;
				}
				Rectangle newBounds = section.Designers.EnsureFitMinimalDesignersBounds(new Rectangle(section._layoutPanel.Location, proposedPanelSize));
				Size actualSize = newBounds.Size;

				int minimalReportWidth = section.GetMinimalReportWidth(actualSize.Width);
				actualSize.Width = minimalReportWidth;
				if (actualSize == currentSize)
				{
					return false;
				}

				proposedPanelSize = actualSize;
				section._layoutPanel.Size = proposedPanelSize;

				// These deltas are current minus new and only decide which dimensions changed. The
				// deltas passed to UpdateAllSections use the opposite sign.
				int changeVertically = currentSize.Height - proposedPanelSize.Height;
				int changeHorizontally = currentSize.Width - proposedPanelSize.Width;
				if (changeVertically != 0)
				{
					// The outer height carries one extra pixel for the border line, as in
					// GetPreferedHeight.
					section.Height = proposedPanelSize.Height + 1; // border height
				}

				if (changeHorizontally != 0)
				{
					section.Width = proposedPanelSize.Width;
				}
				section.UpdateAllSections(
					proposedPanelSize.Width - currentSize.Width + EmptySpaceLength,
					proposedPanelSize.Height - currentSize.Height + EmptySpaceLength);
				return true;
			}

			/// <summary>
			/// Starts from the component's stored size rather than the live panel size, so the
			/// tracked mouse offset is applied to the size at the start of the drag.
			/// </summary>
			Size GetNewPanelSize(SectionDesigner sectionDesigner, Point mouseOffset)
			{
				if (sectionDesigner == null)
				{
					return Size.Empty;
				}
				Size sectionSize = sectionDesigner.ConversionService.ToDisplaySize(sectionDesigner.ComponentWidth, sectionDesigner.ComponentHeight);
				int horizontalSizeChange = TrackingInfo.GetHorizontalSizeChange(mouseOffset);
				int verticalSizeChange = TrackingInfo.GetVerticalSizeChange(mouseOffset);
				return sectionSize + new Size(horizontalSizeChange, verticalSizeChange);
			}

			/// <summary>
			/// Locked designers cannot be moved or sized. The HSplit cursor shown between sections
			/// limits the drag to vertical sizing.
			/// </summary>
			internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph glyph, Point p, Cursor cursor)
			{
				if (glyph == null)
				{
					return SizeMoveCapabilities.None;
				}
				if (Behavior.Behavior.GetDesignerLock(glyph))
				{
					return SizeMoveCapabilities.None;
				}
				if (cursor == WF.Cursors.HSplit)
				{
					return SizeMoveCapabilities.CanSizeVertically;
				}
				return base.GetSizeMoveCapabilities(glyph, p, cursor);
			}
		}
		#endregion
	}
}
