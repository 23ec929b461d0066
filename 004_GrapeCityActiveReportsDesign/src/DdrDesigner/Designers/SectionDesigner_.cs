/*
 * Implements the design-time control for one report section. It hosts a LayoutPanel whose pixel
 * size mirrors the section's model width and height. Item operations go to a
 * ReportItemDesignerCollection, and size changes are passed to the root designer through
 * UpdateAllSections so the other sections can follow. Initialize must run first, because it
 * creates that collection and finds the root designer that most members read. The panel's glyph
 * paints the section and picks the resize cursors, and SectionBehavior turns a drag or an
 * auto-scroll into a panel resize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using ConversionService = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService;
using ReportDesignMode = GrapeCity.ActiveReports.Design.DesignMode;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal abstract partial class SectionDesigner : ReportComponentDesigner, IReportItemContainerDesigner, IWizardProvider, IDataSetItemDropHost
    {
        /// <summary>
        /// The behavior is assigned before the panel is built. LayoutPanelGlyph's constructor later
        /// reads panel.section._behavior, so the glyphs created in Initialize depend on this order.
        /// </summary>
        protected SectionDesigner()
            : base()
        {
            _behavior = new SectionBehavior(this);
            _layoutPanel = new LayoutPanel(this) { BackColor = Color.Transparent };
        }

        /// <summary>
        /// The panel starts at zero size and only gets real dimensions when FixLayout or
        /// UpdateVisuals runs. If no root ReportDefinitionDesigner is found, Initialize returns
        /// early: no auto-scroller is created, the panel adorner is not registered, and the items
        /// are not laid out.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Component.Site is dereferenced without a check, so the component must already be
            // sited when Initialize is called.
            Text = Component.Site.Name;
            _layoutPanel.InitializeGlyphs();
            // The collection draws its item designers onto the panel. When the component is not an
            // IRdlContainer, the second argument is null.
            designerContainer = new ReportItemDesignerCollection(_layoutPanel, Component as IRdlContainer);
            _layoutPanel.Left = 0;
            _layoutPanel.Top = 0;
            _layoutPanel.Width = 0;
            _layoutPanel.Height = 0;
            Controls.Add(_layoutPanel);
            _rootDesigner = null;
            IDesignerHost designerHost = GetDesignerHost();
            if (designerHost != null)
            {
                // The root designer is whatever designer the host returns for its root component.
                // A different designer type leaves _rootDesigner null, which ends Initialize at
                // the next check.
                _rootDesigner = designerHost.GetDesigner(designerHost.RootComponent) as ReportDefinitionDesigner;
            }
            if (_rootDesigner == null)
                return;
            // Creates the AutoScroller, which calls back into SectionBehavior.OnAutoScroll, and
            // turns auto-scrolling on.
            _behavior.Initilaize(_rootDesigner);
            // The adorner carries the panel's glyphs into the behavior service. Dispose removes it
            // again.
            BehaviorService.Adorners.Add(_layoutPanel.PanelAdorner);
            designerContainer.UpdateVisuals();
            // A true value makes the first IsTransparentItem call evaluate the background colour
            // instead of returning the cached default.
            _styleChanged = true;
        }

        /// <summary>
        /// When this is false, every mouse and drag override in SectionBehavior skips the
        /// auto-scroller, and OnAutoScroll ignores its callbacks.
        /// </summary>
        internal bool IsAutoScrollingEnabled
        {
            get { return _behavior.IsEnabled; }
            set { _behavior.IsEnabled = value; }
        }

        /// <summary>
        /// Writes straight to the model section's Width. This designer's panel and control sizes
        /// are not touched here.
        /// </summary>
        internal virtual void SetComponentWidth(Length newWidth)
        {
            ReportSection.Width = newWidth;
        }

        /// <summary>
        /// Converts 16pt to unscaled display pixels on every access. ResizeSection adds this value
        /// as slack to both deltas it passes to UpdateAllSections.
        /// </summary>
        internal static int EmptySpaceLength =>
            ConversionService.ToDisplayWidthUnscaled(new Length("16pt"));

        /// <summary>
        /// Does nothing before Initialize has created designerContainer. ResumeLayout sits in
        /// finally, so layout is resumed and pending layout is performed even if FixLayout throws.
        /// </summary>
        internal void UpdateVisuals()
        {
            if (designerContainer == null)
                return;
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
        /// IsDirty stays true while the panel is being resized here, so LayoutPanel.ScaleControl
        /// does not call back into FixLayout until the flag is cleared at the end.
        /// </summary>
        internal void FixLayout()
        {
            _layoutPanel.IsDirty = true;
            // fixedExtents latches after the first call, so EnsureBounds runs once per designer.
            // Later calls only resize the panel.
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
        /// Uses the position in the parent's Controls list. The glyph draws a top border only on
        /// the first section.
        /// </summary>
        internal bool IsFirst => Parent != null && Parent.Controls.IndexOf(this) == 0;

        /// <summary>
        /// The extra pixel makes the control one row taller than the panel, leaving room for the
        /// bottom border or dashed separator. For example, a section that converts to 96 pixels
        /// gets a control 97 pixels high. ResizeSection uses the same +1.
        /// </summary>
        internal int GetPreferedHeight()
        {
            return ConversionService.ToDisplayHeight(ComponentHeight) + 1;
        }

        /// <summary>
        /// Unlike the height, no extra pixel is added to the width.
        /// </summary>
        internal virtual int GetPreferedWidth()
        {
            return ConversionService.ToDisplayWidth(ComponentWidth);
        }

        /// <summary>
        /// Compares the outer control widths, not the panel widths. It is true for the same
        /// instance, and false when either side or either panel is missing.
        /// </summary>
        internal bool IsSameWidth(SectionDesigner other)
        {
            if (other == this)
                return true;
            if (other == null || other._layoutPanel == null || _layoutPanel == null)
                return false;
            return Width == other.Width;
        }

        /// <summary>
        /// Copies the panel width through the virtual PanelWidth first, then the control width.
        /// Null, self, or a missing panel leaves everything unchanged.
        /// </summary>
        internal void MakeSameWidth(SectionDesigner other)
        {
            if (other == this)
                return;
            if (other == null || other._layoutPanel == null || _layoutPanel == null)
                return;
            PanelWidth = other.PanelWidth;
            Width = other.Width;
        }

        /// <summary>
        /// The vertical offset is the sum, in twips, of ComponentHeight for every SectionDesigner
        /// placed before this one in the parent's Controls order; other control types are skipped.
        /// For example, two earlier sections of 1440 and 720 twips give (0, 2160). The X offset is
        /// always 0, and a detached designer gets an empty size.
        /// </summary>
        internal override SizeF GetReportOffset()
        {
            if (Parent == null)
                return new SizeF();
            var offset = Parent.Controls.OfType<SectionDesigner>()
                .TakeWhile(a => a != this)
                .Aggregate(0f, (a, b) => a + b.ComponentHeight.ToTwips());
            return new SizeF(0, offset);
        }

        /// <summary>
        /// Returns null when there is no host, when the section's parent is not a Report, or when
        /// that report's designer is not a ReportDesigner.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            var designerHost = GetDesignerHost();
            if (designerHost != null && designerHost.GetDesigner(Report) is ReportDesigner designer)
            {
                return ReportSmartPanelBuilder.BuildMainSmartPanel(designer);
            }
            return null;
        }

        /// <summary>
        /// Hides the verbs in MultiSection and Dashboard modes. _rootDesigner is read without a
        /// null check, so this needs the root designer found in Initialize.
        /// </summary>
        public override DesignerVerbCollection Verbs =>
            _rootDesigner.Mode is ReportDesignMode.MultiSection or ReportDesignMode.Dashboard ? null : base.Verbs;

        protected LayoutPanel Panel => _layoutPanel;

        protected virtual int PanelWidth
        {
            get
            {
                return _layoutPanel.Width;
            }
            set
            {
                _layoutPanel.Width = value;
            }
        }

        /// <summary>
        /// Hides Control.Parent with a read-only Control-typed view.
        /// </summary>
        protected new Control Parent => base.Parent;

        /// <summary>
        /// The ?. guards a null ReportSection. The result is also null when the section's parent is
        /// not a Report.
        /// </summary>
        private Report Report => ((ReportComponent)ReportSection)?.Parent as Report;

        /// <summary>
        /// InitializeGlyphs replaces all panel adorner glyphs with this list, and DefaultGlyph
        /// returns element 0. The first glyph returned here therefore becomes this designer's
        /// ControlGlyph.
        /// </summary>
        protected virtual GlyphCollection CreateLayoutPanelGlyphs(LayoutPanel panel)
        {
            return new GlyphCollection { new LayoutPanel.LayoutPanelGlyph(panel, this) };
        }

        /// <summary>
        /// GetMinimalReportWidth calls this on the other sections, so an override changes how far
        /// those sections limit this one's width.
        /// </summary>
        protected virtual Rectangle GetMinimumDesignersBounds()
        {
            return Designers.GetMinimumDesignersBounds();
        }

        /// <summary>
        /// Passes this designer as the section that changed, along with the pixel deltas.
        /// </summary>
        private void UpdateAllSections(int dw, int dh)
        {
            _rootDesigner.UpdateAllSections(this, dw, dh);
        }

        /// <summary>
        /// This is pixel based. With no sections it returns 0. With exactly one section it returns
        /// the requested width unchanged, because that section's own items were already enforced by
        /// EnsureFitMinimalDesignersBounds in ResizeSection. Otherwise it returns the larger of the
        /// request and the right edge of every other section's item bounds. For example, a request
        /// of 300 with another section's item ending at 420 gives 420.
        /// </summary>
        private int GetMinimalReportWidth(int reportPanelWidth)
        {
            // Look for the minimum report width that fits all active bands: we can not make the report
            // width smaller when some controls are outside of the section.
            var allSections = _rootDesigner.GetAllSections();
            if (allSections == null || allSections.Count == 0)
            {
                return 0;
            }
            if (allSections.Count == 1)
                return reportPanelWidth;

            int width = reportPanelWidth;
            // This section is skipped because its own items were checked before this method is
            // called.
            foreach (SectionDesigner sd in allSections)
            {
                if (sd != this)
                {
                    Rectangle bounds = sd.GetMinimumDesignersBounds();
                    if (bounds.Right > width)
                        width = bounds.Right;
                }
            }
            return width;
        }


        /// <summary>
        /// This is the model-unit counterpart to GetMinimalReportWidth. Each other section reports
        /// its minimum size from an empty DesignSize request, and a BodyDesigner's result is
        /// widened by GetCompleteSize. The widest of these wins over a smaller request. For
        /// example, 5in requested with another section needing 6.5in returns 6.5in. A null section
        /// list returns the request unchanged.
        /// </summary>
        protected Length ValidateReportWidth(Length reportWidth)
        {
            // Look for the minimum report width that fits all active bands: we can not make the report
            // width smaller when some controls are outside of the section
            var allSections = _rootDesigner.GetAllSections();
            if (allSections == null)
            {
                return reportWidth;
            }
            // Starting at zero means that when this is the only section, nothing beats the request
            // and it is returned as is.
            var newWidth = Length.Zero;
            foreach (SectionDesigner sd in allSections)
            {
                if (sd != this)
                {
                    var sdBounds = sd.ValidateMinBounds(new DesignSize());
                    if (sd is BodyDesigner bodyDesigner)
                    {
                        sdBounds = bodyDesigner.GetCompleteSize(sdBounds);
                    }
                    if (newWidth < sdBounds.Width)
                        newWidth = sdBounds.Width;
                }
            }
            if (newWidth > reportWidth)
                return newWidth;
            return reportWidth;
        }

        /// <summary>
        /// Checks only the items inside the section, at any depth; the section being selected does
        /// not count. It is false when there is no primary selection or the component is not a
        /// container.
        /// </summary>
        internal bool ContainsSelection()
        {
            if (Component == null)
                return false;

            if (SelectionService.PrimarySelection == null)
            {
                return false;
            }
            if (Component is IReportComponentContainer container)
                return ContainsSelection(container);
            return false;
        }

        /// <summary>
        /// Depth-first: each item is tested before its own children, and the walk stops at the
        /// first selected one.
        /// </summary>
        private bool ContainsSelection(IReportComponentContainer container)
        {
            foreach (var comp in container.Components)
            {
                if (SelectionService.GetComponentSelected(comp) || (comp is IReportComponentContainer container1 && ContainsSelection(container1)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The isDisposed guard makes repeated calls do nothing. base.Dispose runs in finally, so
        /// base cleanup happens even if removing the adorner, disposing the item designers or
        /// unhooking the selection handler throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
                        // Once this is null, Designers is null too, so every item method below
                        // throws after disposal.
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

        /// <summary>
        /// A section always reports its origin as zero. Its placement inside the report comes from
        /// GetReportOffset instead.
        /// </summary>
        public override Length ComponentLeft
        {
            get
            {
                return new Length();
            }
        }

        public override Length ComponentTop
        {
            get
            {
                return new Length();
            }
        }

        /// <summary>
        /// Returns a default Length when the component resolves to no ReportSection.
        /// </summary>
        public override Length ComponentWidth
        {
            get
            {
                return ReportSection?.Width ?? new Length();
            }
        }

        protected ReportSection ReportSection => Component.GetReportSection();

        protected ReportSectionDesigner ReportSectionDesigner => GetDesignerHost()?.GetDesigner(ReportSection) as ReportSectionDesigner;

        /// <summary>
        /// Converts the panel's pixel size into a design size snapped to the grid, in the unit the
        /// width was authored in. It then clamps that size to MaximalSize and stores it as the
        /// "ComponentSize" shadow property. Finally it resizes the panel to the converted-back
        /// value so the panel matches the rounded size. That property change is what
        /// OnComponentChanged reacts to.
        /// </summary>
        public override void SynchronizeWithDesigner()
        {
            var componentSize = ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_layoutPanel.Size, ComponentWidth.OriginalUnit);
            componentSize = componentSize.RestrictAtMaxSize(MaximalSize);
            var size = ConversionService.ToDisplaySize(componentSize.Width, componentSize.Height);
            SetShadowProperty("ComponentSize", componentSize);
            _layoutPanel.Size = size;
        }

        /// <summary>
        /// This is the reverse direction. The panel is sized from the model and the control from
        /// the preferred sizes, and the change in control size is sent to UpdateAllSections. For
        /// example, a height going from 97 to 121 sends a vertical delta of 24.
        /// </summary>
        public override void SynchronizeWithComponent()
        {
            _layoutPanel.Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);
            var size = Size;
            Size = new Size(GetPreferedWidth(), GetPreferedHeight());
            UpdateAllSections(Size.Width - size.Width, Size.Height - size.Height);
        }

        /// <summary>
        /// Falls back to the base glyph only when there is no panel. DefaultGlyph itself is null
        /// when the adorner has no glyphs.
        /// </summary>
        public override Glyph ControlGlyph
        {
            get
            {
                return _layoutPanel == null ? base.ControlGlyph : _layoutPanel.DefaultGlyph;
            }
        }

        /// <summary>
        /// The change is allowed unless EudService clears canChange through the ref argument.
        /// Without that service the result is always true.
        /// </summary>
        internal override bool RaiseLayoutChanging(LayoutChangeType layoutChangeType, string propertyInternalName, object newValue, object oldValue)
        {
            var canChange = true;
            EudService?.OnLayoutChanging(layoutChangeType, SelectionType.Section, propertyInternalName, newValue, oldValue, string.Empty, string.Empty, ref canChange);
            return canChange;
        }

        /// <summary>
        /// Only changes that name a member are examined. A style designer change just marks the
        /// background cache dirty. A "ComponentSize" change on a Body or PageHeaderFooter marks it
        /// dirty too, but when that component is this designer's own, the change is first offered
        /// for veto.
        /// </summary>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            if (ce.Member != null)
            {
                if (IsComponentStyleDesigner(ce.Component))
                {
                    SetBackgroundCacheDirty();
                }
                else if ((ce.Component is Body || ce.Component is PageHeaderFooter)
                    && string.Compare(ce.Member.Name, "ComponentSize", false, CultureInfo.InvariantCulture) == 0)
                {
                    if (ce.Component == Component)
                    {
                        var oldSize = (DesignSize)ce.OldValue;
                        var newSize = (DesignSize)ce.NewValue;
                        // When width and height change together, the change is reported as a width
                        // change.
                        var isWidthChanged = oldSize.Width != newSize.Width;
                        var layoutChangeType = isWidthChanged ? LayoutChangeType.SectionWidth : LayoutChangeType.SectionHeight;
                        // Width changes are reported with no property name, and height changes
                        // with this designer's InternalName.
                        string propertyName = isWidthChanged ? null : InternalName;

                        var oldPropertyValue = isWidthChanged ? oldSize.Width : oldSize.Height;
                        var newPropertyValue = isWidthChanged ? newSize.Width : newSize.Height;
                        // On a veto, the old size is written back through the member's descriptor
                        // and the panel is resynced. The method then returns without calling the
                        // base handler. If the member is not a PropertyDescriptor, nothing is
                        // reverted but the base handler is still skipped.
                        if (!RaiseLayoutChanging(layoutChangeType, propertyName, newPropertyValue, oldPropertyValue))
                        {
                            var pd = ce.Member as PropertyDescriptor;
                            if (pd != null)
                            {
                                pd.SetValue(Component, ce.OldValue);
                                SynchronizeWithComponent();
                            }
                            return;
                        }
                        RaiseLayoutChanged(layoutChangeType);
                    }
                    SetBackgroundCacheDirty();
                }
            }
            base.OnComponentChanged(sender, ce);
        }

        /// <summary>
        /// Contained items are refreshed for the new scale before the base handler runs.
        /// designerContainer must exist, so this assumes Initialize has run.
        /// </summary>
        protected override void OnScaleChanged(object sender, EventArgs e)
        {
            designerContainer.UpdateContainedItemVisuals();
            base.OnScaleChanged(sender, e);
        }

        /// <summary>
        /// Both dimensions are set to double.MaxValue inches, which leaves the section practically
        /// unbounded when SynchronizeWithDesigner clamps to it.
        /// </summary>
        protected internal override DesignSize MaximalSize
        {
            get
            {
                return new DesignSize(
                    new Length(double.MaxValue, Length.Unit.Inch),
                    new Length(double.MaxValue, Length.Unit.Inch)
                    );
            }
        }

        ReportItemDesignerCollection IReportItemContainerDesigner.Designers => Designers;

        internal ReportItemDesignerCollection Designers => designerContainer;

        /// <summary>
        /// From here down, the item operations forward to designerContainer. They need Initialize
        /// to have run and Dispose not yet to have cleared it.
        /// </summary>
        bool IReportItemCompositeDesigner.Add(ReportItem newItem, DesignPoint dropTopLeft)
        {
            return Designers.Add(newItem, dropTopLeft);
        }

        public virtual ReportItem Add(Type type)
        {
            return Designers.Add(type);
        }

        public virtual ReportItem Add(Type type, DesignPoint location, DesignSize size)
        {
            return Designers.Add(type, location, size);
        }

        /// <summary>
        /// A dataset drop is silently ignored when CanAccept() refuses. The base version always
        /// accepts.
        /// </summary>
        void IDataSetItemDropHost.Add(IDataSet dataSet, DesignPoint dropTopLeft)
        {
            if (CanAccept())
            {
                Designers.Add(dataSet, dropTopLeft);
            }
        }

        bool IDataSetItemDropHost.CanAccept() => CanAccept();

        public bool Delete(ReportItem item)
        {
            return Designers.Remove(item);
        }

        public bool Contains(ReportItemDesigner designer)
        {
            return Designers.Contains(designer);
        }

        /// <summary>
        /// Every object is refused for reports that DesignerHelper.IsFplReport flags. Otherwise the
        /// item collection decides.
        /// </summary>
        public CompositionCapabilities CanAccept(object obj)
        {
            if (DesignerHelper.IsFplReport(_rootDesigner.PageReport))
            {
                return new CompositionCapabilities(false);
            }
            return Designers.CanAccept(obj);
        }

        /// <summary>
        /// The drag location is ignored, so acceptance never depends on where the object is
        /// dropped.
        /// </summary>
        public CompositionCapabilities CanAccept(Point dragLocation, object obj)
        {
            return CanAccept(obj);
        }

        public void ValidateBounds()
        {
            Designers.ValidateBounds();
        }

        public void SetBounds(DesignPoint topLeft, DesignSize size)
        {
            Designers.EnsureBounds(topLeft, size);
        }

        /// <summary>
        /// The location is in screen coordinates. The section's component is returned only when the
        /// point falls inside the panel; a point in the extra border row returns null.
        /// </summary>
        internal object SectionAt(Point location)
        {
            var localPoint = PointToClient(location);
            if (_layoutPanel.Bounds.Contains(localPoint))
                return Component;
            return null;
        }

        /// <summary>
        /// Converts the screen point to panel-relative pixels, then divides by the scaling factor
        /// and rounds. For example, client point (110, 50), panel at (10, 0) and scale 2 give (50,
        /// 25).
        /// </summary>
        internal Point PointToSection(Point location)
        {
            var localPoint = PointToClient(location);
            var pointToSection = new Point(localPoint.X - _layoutPanel.Bounds.X,
                localPoint.Y - _layoutPanel.Bounds.Y);
            return new Point((int)Math.Round(pointToSection.X / ConversionService.ScalingFactor),
                (int)Math.Round(pointToSection.Y / ConversionService.ScalingFactor));
        }

        public virtual void NotifyChildBoundsUpdate(ReportItem child, DesignPoint topLeft, DesignSize size)
        {
            Designers.NotifyChildBoundsUpdate(child, topLeft, size);
        }

        public bool TransferItems(ReportItemCollection items, Point dropPoint, bool isCopyOnly)
        {
            return Designers.TransferItems(items, dropPoint, isCopyOnly);
        }

        public Point GetDesignerPosition(ReportItem child, out Point childSize)
        {
            return Designers.GetDesignerPosition(child, out childSize);
        }

        public Point GetComponentPosition(ReportItem child, out Point childSize)
        {
            return Designers.GetComponentPosition(child, out childSize);
        }

        public void RePositionInContainer(ReportItem child, bool rightAnchored, bool bottomAnchored)
        {
            Designers.RePositionInContainer(child, rightAnchored, bottomAnchored);
        }

        public void ReplaceItem(ReportItem oldItem, ReportItem newItem)
        {
            Designers.ReplaceItem(oldItem, newItem);
        }

        /// <summary>
        /// The result is the width of all columns plus the gaps between them, computed in twips and
        /// returned in the column width's unit. For example, 3 columns of 2880 twips with 360
        /// spacing give 8640 + 720 = 9360 twips. One column adds no spacing.
        /// </summary>
        internal static Length CalculateCompleteSectionWidth(Length singleColumnWidth, Length columnSpacing, int columnCount)
        {
            return Length.FromTwips(
                singleColumnWidth.ToTwips() * columnCount + columnSpacing.ToTwips() * (columnCount - 1),
                singleColumnWidth.OriginalUnit);
        }

        /// <summary>
        /// This is the inverse of CalculateCompleteSectionWidth, rounded to horizontal display
        /// units. For example, 9360 twips, 360 spacing and 3 columns give (9360 - 720) / 3 = 2880
        /// twips before rounding.
        /// </summary>
        internal Length CalculateColumnWidth(Length reportWidth, Length columnSpacing, int columnCount)
        {
            return Length.FromTwips(
                ConversionService.RoundToHorizontalDisplayUnits((reportWidth.ToTwips() - columnSpacing.ToTwips() * (columnCount - 1)) / columnCount),
                reportWidth.OriginalUnit);
        }

        /// <summary>
        /// Setting this to true makes the next IsTransparentItem call re-evaluate the background
        /// colour.
        /// </summary>
        protected bool IsStyleChanged
        {
            get { return _styleChanged; }
            set { _styleChanged = value; }
        }

        /// <summary>
        /// The background expression is evaluated only when the style flag is set; the flag is then
        /// cleared and the answer cached. The section counts as transparent when the evaluated
        /// colour text is empty, is a pair of double quotes, or matches Color.Transparent's
        /// ToString text in any letter case.
        /// </summary>
        protected bool IsTransparentItem()
        {
            if (_styleChanged)
            {
                _styleChanged = false;
                var bgColor = Convert.ToString(Evaluator.Evaluate(StyleDesigner.ComputedStyle.BackgroundColor));
                if (String.IsNullOrEmpty(bgColor) || String.Compare(bgColor, @"""""", true, CultureInfo.InvariantCulture) == 0 ||
                    String.Compare(bgColor, Color.Transparent.ToString(), true, CultureInfo.InvariantCulture) == 0)
                    _isTransparent = true;
                else
                    _isTransparent = false;
            }
            return _isTransparent;
        }

        protected virtual bool CanAccept() => true;

        protected internal sealed partial class LayoutPanel : Panel
        {
            /// <summary>
            /// IsDirty starts true so ScaleControl does not call FixLayout before FixLayout has run
            /// once and cleared it. With a null designer the panel gets no section or adorner. The
            /// chosen styles stop the control from erasing its own background, because the section
            /// is drawn by LayoutPanelGlyph.Paint.
            /// </summary>
            public LayoutPanel(SectionDesigner sectionDesigner)
            {
                IsDirty = true;
                if (sectionDesigner == null)
                    return;
                section = sectionDesigner;
                PanelAdorner = new Adorner(sectionDesigner.BehaviorService);
                SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
                UpdateStyles();
            }

            /// <summary>
            /// The list is cleared first, so calling this again replaces the glyphs instead of
            /// duplicating them.
            /// </summary>
            public void InitializeGlyphs()
            {
                PanelAdorner.Glyphs.Clear();
                PanelAdorner.Glyphs.AddRange(section.CreateLayoutPanelGlyphs(this));
            }

            public Glyph DefaultGlyph
            {
                get
                {
                    return PanelAdorner.Glyphs.Count == 0 ? null : PanelAdorner.Glyphs[0];
                }
            }

            /// <summary>
            /// After the base scaling, the panel is re-derived from the model size through
            /// FixLayout, unless a FixLayout is already in progress.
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
                /// <summary>
                /// The glyph is bound to the section's SectionBehavior, so mouse and drag events
                /// over the panel reach that behavior.
                /// </summary>
                public LayoutPanelGlyph(LayoutPanel layoutPanel, ReportComponentDesigner designer)
                    : base(layoutPanel.section._behavior)
                {
                    panel = layoutPanel;
                    _designer = designer;
                }

                public override Control ComponentDesigner => panel.section;

                /// <summary>
                /// The panel rectangle in adorner-window coordinates. It is empty while the section
                /// has no parent, which also makes hit tests miss.
                /// </summary>
                public override Rectangle Bounds
                {
                    get
                    {
                        if (panel.section.Parent == null)
                            return new Rectangle();
                        return panel.section.BehaviorService.ControlRectInAdornerWindow(panel);
                    }
                }
                /// <summary>
                /// Widens the bounds by one pixel on each side and one at the bottom, covering the
                /// border lines Paint draws at Left-1, Right and Bottom. For example,
                /// (10,20,100,50) becomes (9,20,102,51).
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

                public override IComponent Component => panel?.section.Component;

                /// <summary>
                /// For reports that IsFplReport does not flag, a 2-pixel strip straddling the
                /// bottom edge gives a vertical resize cursor: SizeNS on the last section, HSplit
                /// between sections. A protected section gets the behavior's cursor there instead.
                /// A 2-pixel strip on the right edge gives SizeWE unless the report is a master
                /// report. A point outside the bounds returns null so other glyphs can answer.
                /// </summary>
                public override Cursor GetHitTest(Point p)
                {
                    if (panel.section != null && !Component.IsFplReport())
                    {
                        var isInMaster = panel.section.MasterContentService != null &&
                                         panel.section.MasterContentService.IsInMasterReport();
                        var isReadOnly = panel.section.MasterContentService.IsItemProtected(panel.section.Component as IReportComponent);
                        Rectangle rc = new Rectangle(Bounds.Left, Bounds.Bottom - 1, Bounds.Width, 2);
                        if (rc.Contains(p))
                        {
                            if (isReadOnly)
                            {
                                return Behavior.Cursor;
                            }
                            return panel.section.IsLast ? Cursors.SizeNS : Cursors.HSplit;
                        }
                        rc = new Rectangle(Bounds.Right - 1, Bounds.Top, 2, Bounds.Height);
                        if (rc.Contains(p) && !isInMaster)
                        {
                            return Cursors.SizeWE;
                        }
                    }
                    if (!Bounds.Contains(p))
                        return null;
                    return Behavior.Cursor;
                }

                /// <summary>
                /// Painting is skipped when the section is detached, when there are no event args,
                /// or when a clip exists and the bounds are not visible in it. A protected section
                /// is filled with the disabled colour; otherwise the section's brush colour is
                /// used, falling back to the window colour.
                /// </summary>
                public override void Paint(PaintEventArgs e)
                {
                    if (panel.section.Parent == null)
                        return;
                    if (e == null)
                        return;
                    if (!e.Graphics.IsClipEmpty)
                    {
                        if (!e.Graphics.IsVisible(Bounds))
                            return;
                    }
                    var backgroundColor = panel.section.MasterContentService.IsItemProtected(panel.section.Component as IReportComponent)
                            ? DesignerHelper.DefaultDisabledBackgroundColor
                            : panel.section.BackgroundBrush?.Color ?? SystemColors.Window;
                    var brush = new SolidBrush(backgroundColor);
                    // The previous clip is restored in finally, so intersecting with the event
                    // rectangle does not affect what is painted after this glyph.
                    RectangleF oldClip = e.Graphics.ClipBounds;
                    try
                    {
                        if (!e.ClipRectangle.IsEmpty)
                            e.Graphics.SetClip(e.ClipRectangle, CombineMode.Intersect);
                        var panelBounds = Bounds;
                        // The rectangle is enlarged by one pixel so the fill reaches the right and
                        // bottom border pixels.
                        panelBounds.Width += 1;
                        panelBounds.Height += 1;
                        e.Graphics.FillRectangle(brush, panelBounds);
                        panel.section.UpdateBackgroundCache(e.Graphics, panelBounds);
                        panel.section.DesignBackgroundImage?.DrawUnscaled(e.Graphics, _designer.MetricsProvider, panelBounds.X, panelBounds.Y);
                        if (panel.section.ReportDesigner != null && panel.section.ReportDesigner.DrawGrid)
                        {
                            // The grid is drawn with its origin moved to the panel's top-left
                            // corner. The saved graphics state undoes that transform even if
                            // drawing fails.
                            var savedState = e.Graphics.Save();
                            try
                            {
                                e.Graphics.TranslateTransform(panelBounds.Left, panelBounds.Top);
                                DesignerHelper.DrawGrid(e.Graphics, new Rectangle(0, 0, panelBounds.Width, panelBounds.Height),
                                panel.section.ReportDesigner, backgroundColor, panel.section.ConversionService, true);
                            }
                            finally
                            {
                                e.Graphics.Restore(savedState);
                            }
                        }
                        // The left and right borders are drawn on every section; the top border
                        // only on the first and the bottom border only on the last. Stacked
                        // sections therefore form a single outer frame.
                        using (var pen = CreateBorderPen())
                        {
                            if (panel.section.IsFirst)
                                e.Graphics.DrawLine(pen, panelBounds.Left, panelBounds.Top, panelBounds.Right, panelBounds.Top);
                            e.Graphics.DrawLine(pen, panelBounds.Left - 1, panelBounds.Top, panelBounds.Left - 1, panelBounds.Bottom);
                            e.Graphics.DrawLine(pen, panelBounds.Right, panelBounds.Top, panelBounds.Right, panelBounds.Bottom);
                            if (panel.section.IsLast)
                                e.Graphics.DrawLine(pen, panelBounds.Left, panelBounds.Bottom, panelBounds.Right, panelBounds.Bottom);
                        }
                        // Between sections, a dashed line is drawn one pixel above the bottom
                        // edge. It falls inside the HSplit strip that GetHitTest reports.
                        if (!panel.section.IsLast)
                        {
                            using (var pen = new Pen(ControlPaint.Dark(Color.Silver)) { DashStyle = DashStyle.Dash })
                            {
                                e.Graphics.DrawLine(pen, panelBounds.Left, panelBounds.Bottom - 1, panelBounds.Right, panelBounds.Bottom - 1);
                            }
                        }
                        var clip = e.Graphics.Clip;
                        e.Graphics.SetClip(panelBounds, CombineMode.Intersect);
                        e.Graphics.Clip = clip;
                    }
                    finally
                    {
                        e.Graphics.SetClip(oldClip);
                    }
                }

                /// <summary>
                /// Empty, so no drag shadow is drawn for a section panel.
                /// </summary>
                internal override void DrawShadow(Rectangle r)
                {
                    // NOP.
                }

                /// <summary>
                /// The border is dotted unless the root designer's VSHosted flag is set, in which
                /// case it is solid. The caller disposes the pen.
                /// </summary>
                private Pen CreateBorderPen()
                {
                    return ! panel.section._rootDesigner.VSHosted ? new Pen(Color.Black) { DashStyle = DashStyle.Dot } : new Pen(Color.Black) { DashStyle = DashStyle.Solid };
                }

                /// <summary>
                /// The panel adds no snap glyphs of its own. Snapping uses the glyphs gathered from
                /// each contained item designer's control glyph.
                /// </summary>
                internal override IEnumerable<Glyph> GetAllSnapGlyphs()
                {
                    return panel.section.Designers.Cast<ReportItemDesigner>().SelectMany(a => a.ControlGlyph.GetAllSnapGlyphs());
                }
            }
        }

        internal partial class SectionBehavior : CompositionControlBehavior
        {
            /// <summary>
            /// _autoScroller stays null until Initilaize runs. Until then, every override below
            /// falls straight through to the base behavior.
            /// </summary>
            public SectionBehavior(SectionDesigner designer)
            {
                _sectionDesigner = designer;
            }

            public void Initilaize(ReportDefinitionDesigner rootDesigner)
            {
                _autoScroller = new AutoScroller(rootDesigner, OnAutoScroll);
                IsEnabled = true;
            }

            /// <summary>
            /// Axes the current tracking cannot size are zeroed, and an empty result does nothing.
            /// Otherwise the panel grows by the scroll amount. For example, a scroll of (0,12)
            /// while sizing vertically from 96 pixels asks for 108 pixels.
            /// </summary>
            void OnAutoScroll(Size scrollSize)
            {
                if (!IsEnabled)
                    return;

                SizeMoveCapabilities capabilities = TrackingInfo.Capabilities;
                if ((capabilities & SizeMoveCapabilities.CanSizeHorizontally) == 0)
                {
                    scrollSize.Width = 0;
                }
                if ((capabilities & SizeMoveCapabilities.CanSizeVertically) == 0)
                {
                    scrollSize.Height = 0;
                }
                if (scrollSize.IsEmpty)
                    return;
                ResizeSection(_sectionDesigner, _sectionDesigner._layoutPanel.Size + scrollSize);
            }

            /// <summary>
            /// In each override below, an enabled auto-scroller sees the event first. Capture and
            /// drag events always reach the base too. A mouse event stops at the auto-scroller when
            /// it reports the event as handled.
            /// </summary>
            internal override void OnMouseSizeCapture(Glyph thumb, SizeCaptureArgs e)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                        _autoScroller.OnMouseSizeCapture(thumb, e);
                }
                base.OnMouseSizeCapture(thumb, e);
            }

            public override void OnLoseCapture(Glyph glyph, EventArgs e)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                        _autoScroller.OnLoseCapture(glyph, e);
                }
                base.OnLoseCapture(glyph, e);
            }

            public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                    {
                        if (_autoScroller.OnMouseDown(g, button, mouseLoc))
                            return true;
                    }
                }
                return base.OnMouseDown(g, button, mouseLoc);
            }

            public override bool OnMouseUp(Glyph g, MouseButtons button)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                    {
                        if (_autoScroller.OnMouseUp(g, button))
                            return true;
                    }
                }
                return base.OnMouseUp(g, button);
            }

            public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLoc)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                    {
                        if (_autoScroller.OnMouseMove(g, button, mouseLoc))
                            return true;
                    }
                }
                return base.OnMouseMove(g, button, mouseLoc);
            }

            public override void OnDragEnter(Glyph glyph, DragEventArgs e)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                        _autoScroller.OnDragEnter(glyph, e);
                }
                base.OnDragEnter(glyph, e);
            }

            public override void OnDragDrop(Glyph glyph, DragEventArgs e)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                        _autoScroller.OnDragDrop(glyph, e);
                }
                base.OnDragDrop(glyph, e);
            }

            public override void OnDragOver(Glyph glyph, DragEventArgs e)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                        _autoScroller.OnDragOver(glyph, e);
                }
                base.OnDragOver(glyph, e);
            }

            public override void OnDragLeave(Glyph glyph, EventArgs e)
            {
                if (IsEnabled)
                {
                    if (_autoScroller != null)
                        _autoScroller.OnDragLeave(glyph, e);
                }
                base.OnDragLeave(glyph, e);
            }

            /// <summary>
            /// Only resizes while the tracker is sizing and the glyph belongs to a SectionDesigner.
            /// The target size comes from the mouse offset.
            /// </summary>
            protected override bool ResizeComponentDesigner(Glyph g, Point mouseLoc)
            {
                if (!TrackingInfo.TrackSize || g == null || !(g.ComponentDesigner is SectionDesigner designer))
                    return false;
                var newControlSize = GetNewPanelSize(designer, mouseLoc);
                return ResizeSection(designer, newControlSize);
            }

            /// <summary>
            /// The requested size is first clamped to fit this section's own items, then widened to
            /// fit the other sections' items. If clamping lands back on the old size, nothing
            /// changes and false is returned. The deltas sent on include EmptySpaceLength on both
            /// axes, even for an axis that did not change. For example, old 300x100 and a request
            /// of 280x130 with own items needing 290 gives 290x130; another section's item ending
            /// at 320 makes it 320x130.
            /// </summary>
            private static bool ResizeSection(SectionDesigner designer, Size newControlSize)
            {
                var oldControlSize = designer._layoutPanel.Size;
                if (oldControlSize == newControlSize)
                {
                    return false;
                }
                var bounds = new Rectangle(designer._layoutPanel.Location, newControlSize);
                newControlSize = designer.Designers.EnsureFitMinimalDesignersBounds(bounds).Size;
                newControlSize.Width = designer.GetMinimalReportWidth(newControlSize.Width);

                if (newControlSize == oldControlSize)
                {
                    return false;
                }
                designer._layoutPanel.Size = newControlSize;
                // The control height keeps the one-pixel border row that GetPreferedHeight adds.
                if (oldControlSize.Height != newControlSize.Height)
                    designer.Height = newControlSize.Height + 1;
                if (oldControlSize.Width != newControlSize.Width)
                    designer.Width = newControlSize.Width;
                designer.UpdateAllSections(newControlSize.Width - oldControlSize.Width + SectionDesigner.EmptySpaceLength,
                    newControlSize.Height - oldControlSize.Height + SectionDesigner.EmptySpaceLength);
                return true;
            }

            /// <summary>
            /// The new size starts from the model size converted to pixels, not from the current
            /// panel size, and adds the tracker's horizontal and vertical change. A null designer
            /// gives an empty size.
            /// </summary>
            private Size GetNewPanelSize(SectionDesigner designer, Point mouseLoc)
            {
                if (designer == null)
                    return new Size();
                var oldSize = designer.ConversionService.ToDisplaySize(designer.ComponentWidth, designer.ComponentHeight);
                int dw = TrackingInfo.GetHorizontalSizeChange(mouseLoc);
                int dh = TrackingInfo.GetVerticalSizeChange(mouseLoc);
                var newSize = oldSize + new Size(dw, dh);
                return newSize;
            }

            /// <summary>
            /// Sizing is disabled without a glyph or when the designer is locked. The HSplit cursor
            /// between sections allows only vertical sizing; any other cursor is left to the base
            /// class.
            /// </summary>
            internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph g, Point mouseLoc, Cursor cursor)
            {
                if (g == null)
                {
                    return SizeMoveCapabilities.None;
                }
                if (Behavior.Behavior.GetDesignerLock(g))
                {
                    return SizeMoveCapabilities.None;
                }
                if (cursor == Cursors.HSplit)
                {
                    return SizeMoveCapabilities.CanSizeVertically;
                }
                return base.GetSizeMoveCapabilities(g, mouseLoc, cursor);
            }
        }
    }
}
