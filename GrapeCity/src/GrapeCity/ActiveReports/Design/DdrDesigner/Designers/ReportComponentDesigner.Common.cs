/*
 * Provides the design-time control behind one report component on the design surface. Initialize
 * binds the designer to its sited component and fetches services from that component's site.
 * Designer-facing values live in a shadow property collection and are written to the component
 * through SetShadowProperty. The background brush and border styles are built lazily from the
 * StyleDesigner's computed style and dropped when change notifications arrive. Size helpers grow
 * the component and its ancestors within the parent's maximal size, a stack of host transactions
 * groups edits, and a nested action list handles background, border and style-name commands.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using Microsoft.VisualStudio.Shell;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionListCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionListCollection;
using DesignerActionMethodItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionMethodItem;
using DesignerActionService = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
using BorderStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using BackgroundRepeat = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundRepeat;
    /// <summary>
    /// Base class for componet designer.
    /// </summary>
    public abstract partial class ReportComponentDesigner : Control, IDesigner, IDesignerFilter
    {
        #region Fields

        /// <summary>
        /// Cached by FontsFactory on first access; once set it is never refreshed, even if the host
        /// later offers a different factory.
        /// </summary>
        private IFontsFactory _fontsFactory;
        /// <summary>
        /// Cached by MetricsProvider on first access; holds either the host's service or a provider
        /// built locally.
        /// </summary>
        private ITextMetricsProvider _metricsProvider;
        
        /// <summary>
        /// Created in Initialize only when a DesignerActionService is reachable through the
        /// component's site; otherwise it stays null and ActionLists returns null.
        /// </summary>
        private DesignerActionListCollection _actionLists;
        /// <summary>
        /// Created lazily by ControlGlyph with whatever BehaviorService is set at that moment.
        /// </summary>
        private ControlBodyGlyph controlGlyph;
        /// <summary>
        /// Set by UpdateRenderingObjects and cleared by DeleteRenderingObjects;
        /// EnsureRenderingObjects reads it to decide whether bgBrush and cachedBorderStyles must be
        /// rebuilt.
        /// </summary>
        private bool renderingObjectsInitialized;
        /// <summary>
        /// Null when the background is empty, transparent or rejected by BackColor; a null brush
        /// means the designer draws no fill of its own.
        /// </summary>
        protected SolidBrush bgBrush;
        /// <summary>
        /// Border widths, styles and colors computed by InitializeBorderStyles; read through
        /// BorderStyles, which rebuilds it when the rendering flag is clear.
        /// </summary>
        protected ComponentBorders cachedBorderStyles;
        /// <summary>
        /// Built once on the first Verbs access; later changes to the action lists are not
        /// reflected.
        /// </summary>
        private DesignerVerbCollection _verbs;
        /// <summary>
        /// Guards Dispose so cleanup runs at most once.
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// Last selection state seen by SynchronizeSelectionHandler; compared with the selection
        /// service to detect a change.
        /// </summary>
        private bool isComponentSelected;
        /// <summary>
        /// Created for Component on first use of Evaluator and reused for every later expression
        /// evaluation.
        /// </summary>
        private ExpressionEvaluator _expressionEvaluator;
        private IImageLocator _imageLocator;
        /// <summary>
        /// Rendered background bitmap owned by this designer; disposed and rebuilt by
        /// UpdateBackgroundCache.
        /// </summary>
        private DesignImage _designBackgroundImage;
        #endregion

        #region Constructors

        /// <summary>
        /// Starts true so the first UpdateBackgroundCache call renders the background image;
        /// SetBackgroundCacheDirty sets it again.
        /// </summary>
        bool _updateBackgroundCache = true;

        /// <summary>
        /// The shadow property collection and transaction stack are created here because other
        /// members use them before and after Initialize. DesignerCultureService comes from global
        /// services, since GetService returns null until Initialize assigns a sited component.
        /// </summary>
        protected ReportComponentDesigner()
        {
            // Lets the control's BackColor take colors with an alpha channel; BackColor throws
            // ArgumentException for such colors without this style.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            ShadowProperties = new ShadowPropertyCollection();
            _transactionStack = new Stack();
            DesignerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
        }

        #endregion

        /// <summary>
        /// Prefers the designer host's IFontsFactory and falls back to the shared
        /// FontsFactoryProvider instance. The result is cached, so an access made before Initialize
        /// (no host yet) fixes the shared instance for the designer's lifetime.
        /// </summary>
        internal IFontsFactory FontsFactory => _fontsFactory ?? (
            _fontsFactory = GetDesignerHost()?.GetService(typeof(IFontsFactory)) as IFontsFactory
                ?? FontsFactoryProvider.Instance);

        /// <summary>
        /// Resolves the host's ITextMetricsProvider first; when none is registered, builds a
        /// TextMetricsProvider over FontsFactory with the configured line-breaking setting and
        /// caches it.
        /// </summary>
        internal ITextMetricsProvider MetricsProvider
        {
            get
            {
                if (_metricsProvider != null)
                {
                    return _metricsProvider;
                }
                _metricsProvider = GetDesignerHost()?.GetService(typeof(ITextMetricsProvider)) as ITextMetricsProvider;
                if (_metricsProvider == null)
                {
                    // The configuration manager supplies the line-breaking option used to measure
                    // text when the host offers no metrics provider.
                    var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
                    _metricsProvider = new TextMetricsProvider(FontsFactory,
                        new TextMetricsProvider.TextSettings
                        {
                            LineBreaking = configurationManager.GetLineBreaking()
                        });
                }
                return _metricsProvider;
            }
        }

        /// <summary>
        /// Looked up once in the constructor from global services; can be null if no such service
        /// is registered.
        /// </summary>
        internal DesignerCultureService DesignerCultureService { get; }

        /// <summary>
        /// Gets a collection of designer action lists.
        /// </summary>
        public virtual DesignerActionListCollection ActionLists => _actionLists;

        #region Propertes

        /// <summary>
        /// Gets the parent component designer instance.
        /// </summary>
        public ReportComponentDesigner Parent
        {
            get
            {
                // Walks up the Windows Forms parent chain and skips any intermediate control that
                // is not a designer, so the result is the nearest enclosing
                // ReportComponentDesigner or null at the top.
                for (Control parent = base.Parent; parent != null; parent = parent.Parent)
                {
                    ReportComponentDesigner componentDesigner = parent as ReportComponentDesigner;
                    if (componentDesigner != null)
                    {
                        return componentDesigner;
                    }
                }
                return null;
            }
        }

        internal bool IsParentGrid
        {
            get
            {
                // True when the nearest designer ancestor lays children out in cells, either as an
                // IGridDesigner or as a TablixDesigner.
                return (Parent is IGridDesigner) || (Parent is TablixDesigner);
            }
        }

        /// <summary>
        /// Reports the size of the cell that holds this component. For a tablix the cell is found
        /// by matching its ReportItem to Component, and First throws InvalidOperationException if
        /// no cell matches. Width spans the cell's columns from start to end index, height its
        /// rows.
        /// </summary>
        internal void GetParentCellSize(out Length width, out Length height)
        {
            if (Parent is TablixDesigner)
            {
                var tablix = (Parent as TablixDesigner);
                var cell   = tablix.ViewModel.Cells.First(cg => cg.ReportItem == Component);
                width      = tablix.ViewModel.GetColumnIntervalLength(cell.StartColumnIndex, cell.EndColumnIndex);
                height     = tablix.ViewModel.GetRowIntervalLength(cell.StartRowIndex, cell.EndRowIndex);
            }
            else if (Parent is IGridDesigner && Component is ReportItem)
            {
                // Grid parents give the cell as a first column or row plus a count, so the size is
                // the sum of that many widths or heights.
                var ctx    = (Parent as IGridDesigner);
                var cell   = ctx.GridUI.GetIemCell(Component as ReportItem);
                width      = ctx.GridUI.GetColumnsWidthLength(cell.FirstColumn, cell.NumberOfColumns);
                height     = ctx.GridUI.GetRowsHeightLength(cell.FirstRow, cell.NumberOfRows);
            }
            else
            {
                // Any other parent has no cell, so both sizes are zero.
                width = height = Length.Zero;
            }
        }

        /// <summary>
        /// Refreshes the layout of this designer when it is itself a grid or a tablix; the two
        /// checks are independent, and a plain designer does nothing.
        /// </summary>
        internal void UpdateGrid()
        {
            if (this is IGridDesigner)
            {
                (this as IGridDesigner).Update();
            }

            if (this is TablixDesigner)
            {
                (this as TablixDesigner).ViewModel.Update(false);
            }
        }

        /// <summary>
        /// Grows the component and never shrinks it: each dimension becomes the larger of the
        /// current and requested value. Example: component 2in x 1in, request 1in x 3in gives 2in x
        /// 3in. Unlike the Length overload, it does not move the component to stay within
        /// MaximalSize.
        /// </summary>
        internal virtual void EnsureBounds(DesignSize size)
        {
            if (ComponentHeight >= size.Height && ComponentWidth >= size.Width)
            {
                return;
            }
            size = new DesignSize(
                ComponentWidth < size.Width ? size.Width : ComponentWidth,
                ComponentHeight < size.Height ? size.Height : ComponentHeight);
            // The size goes through the shadow property so the usual change path runs;
            // SynchronizeWithComponent then lets a derived designer refresh from the component.
            SetShadowProperty("ComponentSize", size);
            SynchronizeWithComponent();
        }

        /// <summary>
        /// Grows the component to at least the given width and height. Returns false when it is
        /// already large enough or when EnsureLocation refuses. Returns true only after
        /// UpdateComponentSize has applied the new size.
        /// </summary>
        internal virtual bool EnsureBounds(Length width, Length height)
        {
            if (ComponentHeight >= height && ComponentWidth >= width)
            {
                return false;
            }
            Length h = ComponentHeight < height ? height : ComponentHeight;
            Length w = ComponentWidth < width ? width : ComponentWidth;
            var size = new DesignSize(w, h);
            if (!EnsureLocation(size))
            {
                return false;
            }
            UpdateComponentSize(size);
            return true;
        }

        /// <summary>
        /// Makes room for a new size inside MaximalSize by moving the component up or left by the
        /// overflow. Example: maximal width 5in, requested 6in, left 2in moves left to 1in. With
        /// left 0.5in the result would be -0.5in, so it returns false. DesignSize.Empty means there
        /// is no limit.
        /// </summary>
        protected bool EnsureLocation(DesignSize size)
        {
            var maximalSize = MaximalSize;
            if (maximalSize == DesignSize.Empty || size.Width <= maximalSize.Width 
                && size.Height <= maximalSize.Height)
            {
                return true;
            }
            Length left = ComponentLeft;
            Length top = ComponentTop;
            if (size.Width > maximalSize.Width)
            {
                left -= size.Width - maximalSize.Width;
                // The shifted position is checked in twips; a negative edge would put the
                // component outside its parent, so the move is refused.
                if (left.ToTwips() < 0)
                {
                    return false;
                }
            }
            if (size.Height > maximalSize.Height)
            {
                top -= size.Height - maximalSize.Height;
                if (top.ToTwips() < 0)
                {
                    return false;
                }
            }
            // Both shifts are written together as one ComponentLocation value after both checks
            // have passed, so a refused height never leaves a half-applied width shift.
            if (left != ComponentLeft || top != ComponentTop)
            {
                SetShadowProperty("ComponentLocation", new DesignPoint(left, top));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the size through the shadow property, then pushes the full bounds to a composite
        /// parent so the parent's own layout picks up the change.
        /// </summary>
        protected void UpdateComponentSize(DesignSize size)
        {
            SetShadowProperty("ComponentSize", size);
            var parentGlyph = Parent as IReportItemCompositeDesigner;
            if (parentGlyph != null)
            {
                parentGlyph.SetBounds(new DesignPoint(ComponentLeft, ComponentTop), size);
            }
        }

        /// <summary>
        /// Gets the value representing whethe the component
        /// has transparent background.
        /// </summary>
        internal virtual bool IsTransparent
        {
            get
            {
                // Base designers report an opaque background; GetDesignerBackColor climbs past
                // ancestors that override this to return true.
                return false;
            }
        }

        /// <summary>
        /// Gets the value representing whethe the parent of the
        /// component has transparent background.
        /// </summary>
        internal virtual bool IsTransparentParent
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets or sets whether the report component supports
        /// bounds, behavior, selection, moving, sizing, and similar
        /// composition model properties and behavior semantics.
        /// </summary>
        public virtual bool SupportsComposition
        {
            get
            {
                // Computed from the component on every read; the setter below ignores assigned
                // values, so the answer depends only on the component.
                return ReportDesignHelpers.ItemSupportsComposition(Component as IReportComponent);
            }
            set
            {
                // no code
            }
        }

        /// <summary>
        /// Gets a glyph displayed in design surface by component designer.
        /// </summary>
        public virtual Glyph ControlGlyph
        {
            get
            {
                // Created on first access and reused afterwards; derived designers may override
                // ControlGlyph to return null, which GetDefaultGlyphs and UpdateComponent check.
                return controlGlyph ?? (controlGlyph = new ControlBodyGlyph(BehaviorService, this, null));
            }
        }

        /// <summary>
        /// Returns default glyph for report component.
        /// </summary>
        /// <returns>GlyphCollection.</returns>
        public virtual GlyphCollection GetDefaultGlyphs()
        {
            // The default set holds at most the body glyph and is empty when ControlGlyph is null.
            GlyphCollection glyphs = new GlyphCollection();

            if (ControlGlyph != null)
            {
                glyphs.Add(ControlGlyph);
            }

            return glyphs;
        }

        /// <summary>
        /// Synchonizes properties in render model from designer's shadow properties.
        /// </summary>
        public virtual void SynchronizeWithDesigner() { }

        /// <summary>
        /// Synchronizes properties between shadow properties and
        /// properties in corresponding render model.
        /// </summary>
        public virtual void SynchronizeWithComponent() { }

        /// <summary>
        /// Makes associated glyph invalidated.
        /// </summary>
        protected virtual void InvalidateSelectionGlyph()
        {
            // Repaints only the selection frame area rather than the whole surface; does nothing
            // when the glyph is not a ControlBodyGlyph or no BehaviorService is set.
            ControlBodyGlyph bodyGlyph = ControlGlyph as ControlBodyGlyph;
            if (bodyGlyph != null)
            {
                if (BehaviorService != null)
                {
                    BehaviorService.Invalidate(bodyGlyph.GetSelectionFrameBounds());
                }
            }
        }

        /// <summary>
        /// Gets a value represents the minimal size for the report compoenent.
        /// </summary>
        protected internal virtual DesignSize MinimalSize
        {
            get
            {
                // The base designer imposes no minimum and returns a default-constructed size.
                return new DesignSize();
            }
        }

        /// <summary>
        /// Gets a value represents the maximum size for the report compoenent.
        /// </summary>
        protected internal virtual DesignSize MaximalSize
        {
            get
            {
                // A designer with no parent designer has no limit and returns a
                // default-constructed size.
                var parentDesigner = Parent;
                if (parentDesigner == null)
                {
                    return new DesignSize();
                }

                // Recursive: the parent's limit is itself derived from its own parent, so an
                // unlimited ancestor makes every descendant unlimited.
                var parentMaximalSize = parentDesigner.MaximalSize;
                if (parentMaximalSize == DesignSize.Empty)
                {
                    return new DesignSize();
                }

                // The room left from this component's offset to the parent's limit. Example:
                // parent maximal width 8in, component left 3in gives maximal width 5in.
                return new DesignSize(
                    parentMaximalSize.Width - ComponentLeft,
                    parentMaximalSize.Height - ComponentTop);
            }
        }

        /// <summary>
        /// Furthest top-left position at which the component still fits inside the parent's maximal
        /// size. Example: parent maximal width 8in and fixed width 2in give a maximal left of 6in.
        /// It returns a default point when there is no parent or no parent limit.
        /// </summary>
        internal virtual DesignPoint MaximalLocation
        {
            get
            {
                var parentDesigner = Parent;
                if (parentDesigner == null)
                {
                    return new DesignPoint();
                }
                var parentMaximalSize = parentDesigner.MaximalSize;
                if (parentMaximalSize == DesignSize.Empty)
                {
                    return new DesignPoint();
                }
                // GetFixedSize adjusts the current width and height for the component; that
                // adjusted size, not the raw one, is subtracted from the limit.
                var borderSize = ReportDesignHelpers.GetFixedSize(Component,
                    new DesignSize(ComponentWidth, ComponentHeight));
                return new DesignPoint(
                    parentMaximalSize.Width - borderSize.Width,
                    parentMaximalSize.Height - borderSize.Height);
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Ensures that GDI objects needed for drawing are created.
        /// </summary>
        protected void EnsureRenderingObjects()
        {
            // Rendering objects are built only for a sited component; while unsited,
            // BackgroundBrush returns the current bgBrush and BorderStyles the current struct
            // without rebuilding.
            if (!renderingObjectsInitialized)
            {
                if (Component.Site != null)
                {
                    UpdateRenderingObjects();
                }
            }
        }

        /// <summary>
        /// Updates GDI objects described in derived classes.
        /// </summary>
        protected virtual void UpdateRenderingObjects()
        {
            // Old objects are always released first. Without a StyleDesigner it returns with the
            // flag still false, so every later BackgroundBrush or BorderStyles access tries again.
            DeleteRenderingObjects();

            if (StyleDesigner == null)
                return;

            // initialize background
            var backgroundColorString = GetBackgroundColor();
            // supports transparency and null
            if (!backgroundColorString.IsEmpty && backgroundColorString != Color.Transparent)
            {
                try
                {
                    BackColor = backgroundColorString;
                    bgBrush = new SolidBrush(BackColor);
                }
                catch (ArgumentException)
                {
                    bgBrush = null;
                }
            }
            else
            { // enable background inheritance
                BackColor = Color.Empty;
                bgBrush = null;
            }
            // initialize border styles
            cachedBorderStyles = InitializeBorderStyles();

            renderingObjectsInitialized = true;
        }

        /// <summary>
        /// Deletes GDI objects need for drawing.
        /// </summary>
        internal protected virtual void DeleteRenderingObjects()
        {
            // Disposes the brush and clears the flag, so the next BackgroundBrush or BorderStyles
            // access rebuilds both from the current style. UpdateComponent calls this on forced
            // updates and Dispose calls it on cleanup.
            if (bgBrush != null)
            {
                bgBrush.Dispose();
                bgBrush = null;
            }

            renderingObjectsInitialized = false;
        }

        /// <summary>
        /// Gets <see cref="System.Drawing.SolidBrush"/> object for rendering
        /// background color of the report component on disgn time.
        /// Can be null.
        /// </summary>
        public virtual System.Drawing.SolidBrush BackgroundBrush
        {
            get
            {
                // The brush can be null for a transparent, empty or invalid background.
                EnsureRenderingObjects();
                return bgBrush;
            }
        }

        /// <summary>
        /// Gets the background color for the report component.
        /// </summary>
        /// <returns><see cref="System.Drawing.Color"/> structure object.</returns>
        public virtual Color GetBackgroundColor()
        {
            // The BackgroundColor shadow property only gates the lookup; the value itself is taken
            // from the StyleDesigner's computed style and evaluated as an expression. An empty
            // string is handed to ColorFromString when either piece is missing.
            string value = string.Empty;
            if (ShadowProperties["BackgroundColor"] != null)
            {
                if (StyleDesigner != null)
                {
                    value = Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.BackgroundColor);
                }
            }

            return ReportDesignHelpers.ColorFromString(value);
        }

        #endregion

        #region Drawing support: borders

        /// <summary>
        /// Gets the styles for rendering component borders.
        /// </summary>
        public virtual ComponentBorders BorderStyles
        {
            get
            {
                EnsureRenderingObjects();
                return cachedBorderStyles;
            }
        }

        /// <summary>
        /// Initializes <see cref="ComponentBorders"/> structure.
        /// </summary>
        protected virtual ComponentBorders InitializeBorderStyles()
        {
            // Width, color and style are each read only when the matching shadow property exists
            // and a StyleDesigner is present. Missing parts stay 0, Color.Empty or an empty
            // string, which ComponentBorders treats as an absent border.
            StyleDesigner style = StyleDesigner;
            // create border widths
            IBorderWidth componentBorderWidth = null;
            if (ShadowProperties["BorderWidth"] != null)
            {
                if (StyleDesigner != null)
                {
                    componentBorderWidth = StyleDesigner.ComputedStyle.BorderWidth;
                }
            }
            int leftWidth = 0;
            int topWidth = 0;
            int rightWidth = 0;
            int bottomWidth = 0;
            if (componentBorderWidth != null)
            {
                // Widths are display pixels converted from the style's length strings, one side at
                // a time.
                leftWidth = GetWidthFromStyle(componentBorderWidth, Border.Left);
                topWidth = GetWidthFromStyle(componentBorderWidth, Border.Top);
                rightWidth = GetWidthFromStyle(componentBorderWidth, Border.Right);
                bottomWidth = GetWidthFromStyle(componentBorderWidth, Border.Bottom);
            }

            // create border colors
            IBorderColor componentBorderColor = null;
            if (ShadowProperties["BorderColor"] != null && StyleDesigner != null)
            {
                componentBorderColor = StyleDesigner.ComputedStyle.BorderColor;
            }
            Color leftColor = Color.Empty;
            Color topColor = Color.Empty;
            Color rightColor = Color.Empty;
            Color bottomColor = Color.Empty;
            if (componentBorderColor != null)
            {
                // Each side falls back to the default color when its own expression evaluates to
                // an empty string.
                leftColor = GetColorFromStyle(componentBorderColor, Border.Left);
                topColor = GetColorFromStyle(componentBorderColor, Border.Top);
                rightColor = GetColorFromStyle(componentBorderColor, Border.Right);
                bottomColor = GetColorFromStyle(componentBorderColor, Border.Bottom);
            }

            // create BorderStyle      
            IBorderStyle componentBorderStyle = null;
            if (ShadowProperties["BorderStyle"] != null && StyleDesigner != null)
            {
                componentBorderStyle = StyleDesigner.ComputedStyle.BorderStyle;
            }

            string leftStyle = string.Empty;
            string topStyle = string.Empty;
            string rightStyle = string.Empty;
            string bottomStyle = string.Empty;
            if (componentBorderStyle != null)
            {
                // Each side falls back to the default style when its own style is empty or None.
                leftStyle = EvaluateBorderStyle(componentBorderStyle.Left, componentBorderStyle.Default);
                topStyle = EvaluateBorderStyle(componentBorderStyle.Top, componentBorderStyle.Default);
                rightStyle = EvaluateBorderStyle(componentBorderStyle.Right, componentBorderStyle.Default);
                bottomStyle = EvaluateBorderStyle(componentBorderStyle.Bottom, componentBorderStyle.Default);
            }

            // Section designers pass false, so their absent borders report width 0. Other
            // components report at least 1 pixel so their outline stays visible.
            return new ComponentBorders(leftWidth, topWidth, rightWidth,
                bottomWidth, leftStyle, topStyle, rightStyle, bottomStyle,
                leftColor, topColor, rightColor, bottomColor, !(this is SectionDesigner));
        }

        /// <summary>
        /// Picks the side's color expression and uses Default when the side evaluates to an empty
        /// string. ColorTranslator.FromHtml accepts "#RRGGBB" and named colors; any parse failure
        /// yields Color.Empty instead of an exception.
        /// </summary>
        private Color GetColorFromStyle(IBorderColor c, Border borders)
        {
            ExpressionInfo info;
            switch (borders)
            {
                case Border.Left:
                    info = c.Left;
                    break;
                case Border.Top:
                    info = c.Top;
                    break;
                case Border.Right:
                    info = c.Right;
                    break;
                case Border.Bottom:
                    info = c.Bottom;
                    break;
                default:
                    info = null;
                    break;
            }
            string colorString = Evaluator.EvaluateAsString(info);
            if (colorString.Length == 0)
            {
                colorString = Evaluator.EvaluateAsString(c.Default);
            }
            if (colorString.Length > 0)
            {
                {
                    Color color;
                    try
                    {
                        color = ColorTranslator.FromHtml(colorString);
                    }
                    catch
                    {
                        color = Color.Empty;
                    }
                    return color;
                }
            }
            return Color.Empty;
        }

        /// <summary>
        /// Uses Default when the side's expression is empty, checked on the expression before
        /// evaluation, unlike the color lookup. The evaluated string becomes a Length, for example
        /// "2pt".
        /// </summary>
        private int GetWidthFromStyle(IBorderWidth bw, Border borders)
        {
            ExpressionInfo info = null;
            switch (borders)
            {
                case Border.Left:
                    info = bw.Left;
                    break;
                case Border.Top:
                    info = bw.Top;
                    break;
                case Border.Right:
                    info = bw.Right;
                    break;
                case Border.Bottom:
                    info = bw.Bottom;
                    break;
            }
            if (ReportDesignHelpers.IsEmptyExpression(info))
            {
                info = bw.Default;
            }
            GrapeCity.ActiveReports.PageReportModel.Length lenght = new Length(Evaluator.EvaluateAsString(info));
            // Left and right widths are horizontal distances and top and bottom widths vertical
            // ones, so each uses the matching display conversion.
            if (borders == Border.Left || borders == Border.Right)
            {
                return ConversionService.ToDisplayWidth(lenght);
            }
            else
            {
                return ConversionService.ToDisplayHeight(lenght);
            }
        }

        /// <summary>
        /// A side whose style is empty or "None" (any letter case) takes the default style.
        /// Example: Left="None" with Default="Dashed" yields "Dashed" for the left side.
        /// </summary>
        private string EvaluateBorderStyle(ExpressionInfo specific, ExpressionInfo def)
        {
            string str = Evaluator.EvaluateAsString(specific);
            if (str.Length == 0 || string.Compare(str, "None", true, CultureInfo.InvariantCulture) == 0)
            {
                str = Evaluator.EvaluateAsString(def);
            }
            return str;
        }

        /// <summary>
        /// Gets structure containing information borders need to be drawn.
        /// </summary>
        public struct ComponentBorders
        {
            private readonly int leftWidth;
            private readonly int topWidth;
            private readonly int rightWidth;
            private readonly int bottomWidth;
            private BorderStyle leftStyle;
            private BorderStyle topStyle;
            private BorderStyle bottomStyle;
            private BorderStyle rightStyle;
            private readonly System.Drawing.Color leftColor;
            private readonly System.Drawing.Color topColor;
            private readonly System.Drawing.Color rightColor;
            private readonly System.Drawing.Color bottomColor;
            /// <summary>
            /// 1 when alwaysShow is true and 0 otherwise; the lower bound every width getter
            /// applies.
            /// </summary>
            private readonly int minWidth;

            /// <summary>
            /// Initializes a new instance of the <see cref="ComponentBorders"/> structure.
            /// </summary>
            /// <param name="leftWidth">A width of the left border.</param>
            /// <param name="topWidth">A width of the top border.</param>
            /// <param name="rightWidth">A width of the right border.</param>
            /// <param name="bottomWidth">A width of the bottom border.</param>
            /// <param name="leftStyle">A style of the left border.</param>
            /// <param name="topStyle">A style of the top border.</param>
            /// <param name="rightStyle">A style of the right border.</param>
            /// <param name="bottomStyle">A style of the bottom border.</param>
            /// <param name="leftColor">A color of the left border.</param>
            /// <param name="topColor">A color of the top border.</param>
            /// <param name="rightColor">A color of the right border.</param>
            /// <param name="bottomColor">A color of the bottom border.</param>
            /// <param name="alwaysShow">Symbol representing that border
            /// has minWidth = 1px for component and zero for body and page header.</param>
            public ComponentBorders(int leftWidth, int topWidth, int rightWidth,
                int bottomWidth, string leftStyle,
                string topStyle, string rightStyle,
                string bottomStyle, Color leftColor,
                Color topColor, Color rightColor,
                Color bottomColor, bool alwaysShow)
            {
                // Widths are zeroed here for sides whose style is empty or None, before style
                // strings are mapped to the enum.
                this.leftWidth = FromWidthAndStyle(leftWidth, leftStyle);
                this.topWidth = FromWidthAndStyle(topWidth, topStyle);
                this.rightWidth = FromWidthAndStyle(rightWidth, rightStyle);
                this.bottomWidth = FromWidthAndStyle(bottomWidth, bottomStyle);
                this.leftStyle = StyleFromString(leftStyle);
                this.rightStyle = StyleFromString(rightStyle);
                this.topStyle = StyleFromString(topStyle);
                this.bottomStyle = StyleFromString(bottomStyle);
                this.leftColor = leftColor;
                this.topColor = topColor;
                this.rightColor = rightColor;
                this.bottomColor = bottomColor;
                // Sections pass alwaysShow false so they show no outline when they have no border.
                this.minWidth = alwaysShow ? 1 : 0;
            }
            /// <summary>
            /// Initializes a new instance of the <see cref="ComponentBorders"/> structure.
            /// </summary>
            /// <param name="leftWidth">A width of the left border.</param>
            /// <param name="topWidth">A width of the top border.</param>
            /// <param name="rightWidth">A width of the right border.</param>
            /// <param name="bottomWidth">A width of the bottom border.</param>
            /// <param name="leftStyle">A style of the left border.</param>
            /// <param name="topStyle">A style of the top border.</param>
            /// <param name="rightStyle">A style of the right border.</param>
            /// <param name="bottomStyle">A style of the bottom border.</param>
            /// <param name="leftColor">A color of the left border.</param>
            /// <param name="topColor">A color of the top border.</param>
            /// <param name="rightColor">A color of the right border.</param>
            /// <param name="bottomColor">A color of the bottom border.</param>
            public ComponentBorders(int leftWidth, int topWidth, int rightWidth,
                int bottomWidth, string leftStyle,
                string topStyle, string rightStyle,
                string bottomStyle, Color leftColor,
                Color topColor, Color rightColor,
                Color bottomColor)
                : this(leftWidth, topWidth, rightWidth, bottomWidth,
                       leftStyle, topStyle, rightStyle, bottomStyle,
                       leftColor, topColor, rightColor, bottomColor, true)
            {
            }

            /// <summary>
            /// Gets the default border color.
            /// </summary>
            public static readonly System.Drawing.Color DefaultColor = System.Drawing.Color.Silver;

            /// <summary>
            /// Gets the width of the left border.
            /// </summary>
            public int LeftWidth
            {
                get
                {
                    // Example: a side with style None is stored as 0 and reported as 1 for
                    // ordinary items or 0 for sections; a stored 3 is reported as 3.
                    return System.Math.Max(minWidth, leftWidth);
                }
            }

            /// <summary>
            /// Gets the width of the top border.
            /// </summary>
            public int TopWidth
            {
                get
                {
                    return System.Math.Max(minWidth, topWidth);
                }
            }

            /// <summary>
            /// Gets the width of the right border.
            /// </summary>
            public int RightWidth
            {
                get
                {
                    return System.Math.Max(minWidth, rightWidth);
                }
            }

            /// <summary>
            /// Gets the width of the bottom border.
            /// </summary>
            public int BottomWidth
            {
                get
                {
                    return System.Math.Max(minWidth, bottomWidth);
                }
            }

            /// <summary>
            /// Gets the style of the left border.
            /// </summary>
            internal BorderStyle LeftStyle { get { return leftWidth == 0 ? BorderStyle.Solid : leftStyle; } }

            /// <summary>
            /// Gets the style of the top border.
            /// </summary>
            internal BorderStyle TopStyle { get { return topWidth == 0 ? BorderStyle.Solid : topStyle; } }

            /// <summary>
            /// Gets the style of the bottom border.
            /// </summary>
            internal BorderStyle BottomStyle { get { return bottomWidth == 0 ? BorderStyle.Solid : bottomStyle; } }

            /// <summary>
            /// Gets the style of the right border.
            /// </summary>
            internal BorderStyle RightStyle { get { return rightWidth == 0 ? BorderStyle.Solid : rightStyle; } }

            /// <summary>
            /// Gets the color of the left border.
            /// </summary>
            public Color LeftColor
            {
                get
                {
                    // Zero stored width marks an absent border, which is drawn in the default
                    // silver rather than the style color.
                    return leftWidth == 0 ? DefaultColor : leftColor;
                }
            }

            /// <summary>
            /// Gets the color of the top border.
            /// </summary>
            public Color TopColor
            {
                get
                {
                    return topWidth == 0 ? DefaultColor : topColor;
                }
            }

            /// <summary>
            /// Gets the color of the right border.
            /// </summary>
            public Color RightColor
            {
                get
                {
                    return rightWidth == 0 ? DefaultColor : rightColor;
                }
            }

            /// <summary>
            /// Gets the color of the bottom border.
            /// </summary>
            public Color BottomColor
            {
                get
                {
                    return bottomWidth == 0 ? DefaultColor : bottomColor;
                }
            }

            /// <summary>
            /// Values outside the four sides give width 0.
            /// </summary>
            public int GetWidth(Border borders)
            {
                switch (borders)
                {
                    case Border.Left:
                        return LeftWidth;
                    case Border.Top:
                        return TopWidth;
                    case Border.Right:
                        return RightWidth;
                    case Border.Bottom:
                        return BottomWidth;
                    default:
                        return 0;
                }
            }

            /// <summary>
            /// Values outside the four sides give Color.Empty.
            /// </summary>
            public System.Drawing.Color GetColor(Border borders)
            {
                switch (borders)
                {
                    case Border.Left:
                        return LeftColor;
                    case Border.Top:
                        return TopColor;
                    case Border.Right:
                        return RightColor;
                    case Border.Bottom:
                        return BottomColor;
                    default:
                        return System.Drawing.Color.Empty;
                }
            }

            /// <summary>
            /// Values outside the four sides give Solid.
            /// </summary>
            internal BorderStyle GetStyle(Border border)
            {
                switch (border)
                {
                    case Border.Left:
                        return LeftStyle;
                    case Border.Top:
                        return TopStyle;
                    case Border.Right:
                        return RightStyle;
                    case Border.Bottom:
                        return BottomStyle;
                    default:
                        return BorderStyle.Solid;
                }
            }

            /// <summary>
            /// Matches names case-insensitively and accepts "Dot" and "Dash" as short forms.
            /// "Transparent" maps to None, and an empty or unknown name, including "None", gives
            /// Solid; a None side already has width 0 from FromWidthAndStyle.
            /// </summary>
            private static BorderStyle StyleFromString(string str)
            {
                if ((string.IsNullOrEmpty(str)))
                    return BorderStyle.Solid;

                if ((string.Compare("Dotted", str, true, CultureInfo.InvariantCulture) == 0) || (string.Compare("Dot", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.Dotted;

                if ((string.Compare("Dashed", str, true, CultureInfo.InvariantCulture) == 0) || (string.Compare("Dash", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.Dashed;

                if ((string.Compare("Double", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.Double;

                if ((string.Compare("Groove", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.Groove;

                if ((string.Compare("Ridge", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.Ridge;

                if ((string.Compare("Inset", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.Inset;

                if ((string.Compare("WindowInset", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.WindowInset;

                if ((string.Compare("Outset", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.Outset;

                if ((string.Compare("Transparent", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.None;

                if ((string.Compare("DashDot", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.DashDot;

                if ((string.Compare("DashDotDot", str, true, CultureInfo.InvariantCulture) == 0))
                    return BorderStyle.DashDotDot;

                return BorderStyle.Solid;
            }

            /// <summary>
            /// An empty or "None" style (any letter case) forces the width to 0 whatever the width
            /// expression said; any other style keeps the width.
            /// </summary>
            private static int FromWidthAndStyle(int width, string str)
            {
                if ((string.IsNullOrEmpty(str)) || (string.Compare(str, "None", true, CultureInfo.InvariantCulture) == 0))
                    return 0;
                return width;
            }
        }

        /// <summary>
        /// Defines borders of a report component.
        /// </summary>
        public enum Border
        {
            /// <summary>
            /// The left border of a report component.
            /// </summary>
            Left = 0,
            /// <summary>
            /// The top border of a report component.
            /// </summary>
            Top = 1,
            /// <summary>
            /// The right border of a report component.
            /// </summary>
            Right = 2,
            /// <summary>
            /// The bottom border of a report component.
            /// </summary>
            Bottom = 3
        }

        #endregion

        #region Default action and verbs

        /// <summary>
        /// Gets the source component itnerface.
        /// </summary>
        public IComponent Component { get; private set; }

        /// <summary>
        /// Invokes this designer's default action method for the component.
        /// </summary>
        public virtual void DoDefaultAction()
        {
        }

        /// <summary>
        /// Initializes the designer with the specified component.
        /// </summary>
        /// <param name="component"></param>
        public virtual void Initialize(IComponent component)
        {
            // Component must be set first because GetService resolves every service through
            // Component.Site.
            Component = component;
            // The control paints its whole area itself, and Windows Forms does not erase the
            // background before painting.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
            UpdateStyles();

            DesignerActionService d = GetService(typeof(DesignerActionService)) as DesignerActionService;
            // Without a DesignerActionService the method stops here. ActionLists then stays null,
            // the services below stay unset, and no notification events are subscribed.
            if (d == null)
                return;
            _actionLists = new DesignerActionListCollection(component, d);
            // The built-in list supplies the background, border and style-name commands handled by
            // ReportComponentActionList.
            ActionLists.Add(new ReportComponentActionList(this));

            BehaviorService = GetService(typeof(BehaviorService)) as BehaviorService;
            ConversionService = GetService(typeof(ConversionService)) as ConversionService;
            MasterContentService = GetService(typeof(IMasterContentService)) as IMasterContentService;
            SelectionService = GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
            UndoService = GetService(typeof(UndoService)) as UndoService;
            NotificationService = GetService(typeof(CoreNotificationService)) as CoreNotificationService;
            // These handlers are removed in Dispose; ComponentChanged drives undo recording and
            // repainting, SelectionChanged the selection frame.
            if (NotificationService != null)
            {
                NotificationService.ComponentChanged += OnComponentChanged;
                NotificationService.SelectionChanged += SynchronizeSelectionHandler;
                NotificationService.ScaleChanged += OnScaleChanged;
            }
            // Assumes a designer host is reachable; the result is used by UpdateComponent to
            // refresh the property browser.
            _trackSelectionService = GetDesignerHost().GetService(typeof(ITrackSelectionService)) as ITrackSelectionService;
        }

        /// <summary>
        /// This section defines static verb commands. These commands
        /// appear in the task list.
        /// </summary>
        public virtual DesignerVerbCollection Verbs
        {
            get
            {
                // Only method items flagged IncludeAsDesignerVerb become verbs, each reusing the
                // item's display name, handler and command ID.
                if (_verbs == null)
                {
                    _verbs = new DesignerVerbCollection();
                    DesignerActionListCollection actionLists = ActionLists;
                    if (actionLists != null && actionLists.Count > 0)
                    {
                        foreach (DesignerActionList adl in actionLists)
                        {
                            var ai = adl.GetSortedActionItems();
                            foreach (var i in ai)
                            {
                                DesignerActionMethodItem itm = i as DesignerActionMethodItem;
                                if (itm != null)
                                {
                                    if (itm.IncludeAsDesignerVerb)
                                        _verbs.Add(new DesignerVerb(itm.DisplayName,
                                                                   new EventHandler(itm.Handler), itm.CommandID));
                                }
                            }
                        }
                    }

                    // Designers that implement IWizardProvider get one extra verb that opens the
                    // smart panel.
                    if (this is Services.UI.DesignerActionUI.IWizardProvider)
                    {
                        // The package service is captured when the verbs are built. When present,
                        // the panel is opened inside its system-aware DPI scope; otherwise it is
                        // opened directly.
                        IPackageService packageService = GetService(typeof(IPackageService)) as IPackageService;
                        DesignerVerb verb = new DesignerVerb(Resources.CommonResources.OpenSmartPanelLinkText,
                                                    (sender, e) => 
                                                    {
                                                        if (packageService != null)
                                                        {
                                                            packageService.RunInSystemAwareDpiScope(OpenSmartPanel);
                                                        }
                                                        else
                                                        {
                                                            OpenSmartPanel();
                                                        }
                                                    });
                        
                        _verbs.Add(verb);
                    }
                }
                return _verbs;
            }
        }

        /// <summary>
        /// Shows the action UI for this component and then moves focus to this control; nothing
        /// happens without a DesignerActionUIService.
        /// </summary>
        protected virtual void OpenSmartPanel()
        {
            DesignerActionUIService svc = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            if (svc != null)
            {
                svc.ShowUI(Component);
                Focus();
            }
        }

        #endregion

        #region Disposing

        /// <summary>
        /// Pending transactions are popped and cancelled so unfinished edits roll back. Then the
        /// notification handlers are removed, the StyleDesigner disposed and the rendering objects
        /// released. Exceptions raised during this cleanup are swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed) { return; }
            try
            {
                if (disposing)
                {
                    while (_transactionStack.Count > 0)
                    {
                        DesignerTransaction t = _transactionStack.Pop() as DesignerTransaction;
                        if (t != null)
                            t.Cancel();
                    }

                    if (NotificationService != null)
                    {
                        NotificationService.ComponentChanged -= OnComponentChanged;
                        NotificationService.SelectionChanged -= SynchronizeSelectionHandler;
                        NotificationService.ScaleChanged -= OnScaleChanged;
                    }
                    if (StyleDesigner != null)
                    {
                        StyleDesigner.Dispose();
                    }
                    DeleteRenderingObjects();
                }
                isDisposed = true;
                // IsDisposed is the Control's own flag, so the base cleanup is skipped if the
                // control was already disposed elsewhere.
                if (!IsDisposed)
                {
                    base.Dispose(disposing);
                }
            }
            catch { }
        }

        #endregion

        #region protected/private properties: ownerDocument, CreateParams

        /// <summary>
        /// Resolves the designer of the Report inside the host's root PageReport; returns null when
        /// the host, the root report or that designer is missing.
        /// </summary>
        internal ReportDesigner ReportDesigner
        {
            get
            {
                IDesignerHost host = GetDesignerHost();
                if (host == null)
                    return null;
                PageReport rep = host.RootComponent as PageReport;
                if (rep == null)
                    return null;
                ReportDesigner rd = host.GetDesigner(rep.Report) as ReportDesigner;
                if (rd == null)
                    return null;
                return rd;
            }
        }

        /// <summary>
        /// Adds fixed style bits to the base window style each time the control's handle is
        /// created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            [SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style = cp.Style | 0x06010000;
                return cp;
            }
        }

        #endregion

        #region Service and site helpers.

        /// <summary>
        /// Services come from the component's site, not the control's, so every lookup returns null
        /// until Initialize assigns a sited component.
        /// </summary>
        protected override object GetService(Type serviceType)
        {
            if (Component == null || Component.Site == null)
                return null;
            return Component.Site.GetService(serviceType);
        }

        /// <summary>
        /// Gets an IDesignerHost instance associated with the designer.
        /// </summary>
        /// <returns>A DesignerHost instance.</returns>
        protected IDesignerHost GetDesignerHost()
        {
            // The host is looked up on every call rather than cached, so it follows the
            // component's current site.
            return GetService(typeof(IDesignerHost)) as IDesignerHost;
        }

        /// <summary>
        /// A null result is not cached, so the lookup is retried on each access until the service
        /// is found.
        /// </summary>
        internal IARDesignerService EudService
        {
            get
            {
                return _eudService ?? (_eudService = GetService(typeof(IARDesignerService)) as IARDesignerService);
            }
        }

        private IARDesignerService _eudService;

        /// <summary>
        /// resumeLayout starts true and the service may set it to false through the ref argument.
        /// With no service the change always goes ahead.
        /// </summary>
        internal virtual bool RaiseLayoutChanging(LayoutChangeType layoutChangeType, string propertyName,
            object currentValue, object newValue)
        {
            var resumeLayout = true;
            if (EudService != null)
            {
                EudService.OnLayoutChanging(layoutChangeType, SelectionType.Control, propertyName,
                    currentValue, newValue, string.Empty, string.Empty, ref resumeLayout);
            }
            return resumeLayout;
        }

        internal virtual void RaiseLayoutChanged(LayoutChangeType layoutChangeType)
        {
            if (EudService != null)
            {
                EudService.OnLayoutChanged(layoutChangeType);
            }
        }

        /// <summary>
        /// Returns the host's root component when it is a PageReport, otherwise null.
        /// </summary>
        protected PageReport GetReportDefinition()
        {
            var designerHost = GetDesignerHost();
            return designerHost != null ? designerHost.RootComponent as PageReport : null;
        }

        /// <summary>
        /// Converts <see cref="System.Drawing.Size"/> object from
        /// to screen based size values.
        /// </summary>
        /// <param name="width">The width value of the <paramref name="size"/>.</param>
        /// <param name="height">The hight value of the <paramref name="size"/>.</param>
        /// <returns>A <see cref="System.Drawing.Size"/> object 
        /// containing converted screen size.
        /// </returns>
        protected System.Drawing.Size ToDisplaySize(Length width, Length height)
        {
            // ConversionService is assigned in Initialize, so both helpers need an initialized
            // designer.
            return ConversionService.ToDisplaySize(width, height);
        }

        /// <summary>
        /// Converts <see cref="System.Drawing.Point"/> object from
        /// to screen based size values.
        /// </summary>
        /// <param name="x">A value of X coordinate.</param>
        /// <param name="y">A value of Y coordinate.</param>
        /// <returns>A <see cref="System.Drawing.Point"/> object 
        /// containing converted screen point.
        /// </returns>
        protected System.Drawing.Point ToDisplayPoint(Length x, Length y)
        {
            return ConversionService.ToDisplayPoint(x, y);
        }

        /// <summary>
        /// Gets the behavior service implementation.
        /// </summary>
        protected internal BehaviorService BehaviorService { get; private set; }

        /// <summary>
        /// Gets the service containing the logic for conversion from screen
        /// to render model measurement units and back.<br/>
        /// </summary>
        protected internal ConversionService ConversionService { get; private set; }

        /// <summary>
        /// Assigned in Initialize from the component's site; null before that or when the site
        /// lacks it.
        /// </summary>
        protected internal IMasterContentService MasterContentService { get; private set; }
        /// <summary>
        /// Gets the <see cref="SelectionService"/> object. 
        /// </summary>
        internal protected ICoreSelectionTrackService SelectionService { get; private set; }

        /// <summary>
        /// Gets the <see cref="NotificationService"/> object.
        /// </summary>
        internal CoreNotificationService NotificationService { get; private set; }

        /// <summary>
        /// Gets the <see cref="UndoService"/> object.
        /// </summary>
        internal protected UndoService UndoService { get; private set; }

        /// <summary>
        /// Used by UpdateComponent to refresh the property browser after a change.
        /// </summary>
        private ITrackSelectionService _trackSelectionService;
        #endregion

        #region Overlapping
        /// <summary>
        /// Allows any glyph initialization. This method is called once per designer instance lifetime.
        /// </summary>
        internal virtual void OnControlGlyphInitialized() { }

        /// <summary>
        /// Indicates whether the designer item is complitily overlaps
        /// by another control.
        /// </summary>
        internal virtual bool IsOverlapped
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Overlapping - new

        /// <summary>
        /// Only a component that is a container can hold overlapping children, so any other
        /// component returns false.
        /// </summary>
        protected internal virtual bool IsItemOverlapped(ReportItem reportItem)
        {
            if (reportItem == null)
                return false;

            var currentContainer = Component as IReportComponentContainer;
            if (currentContainer == null)
                return false;

            return AreComponentsOverlapped(currentContainer, reportItem);
        }

        /// <summary>
        /// Starts the recursive check with no offset, since the container's children are compared
        /// in its own coordinates.
        /// </summary>
        protected static bool AreComponentsOverlapped(IReportComponentContainer container, ReportItem reportItem)
        {
            return AreComponentsOverlapped(container, reportItem, PointF.Empty);
        }

        /// <summary>
        /// Returns false straight away when the item has the same name as the container
        /// (case-insensitive), so an item is never tested against the container it is being
        /// compared with. Otherwise it returns true as soon as any child, at any depth, overlaps.
        /// </summary>
        static bool AreComponentsOverlapped(IReportComponentContainer container, ReportItem reportItem, PointF offset)
        {
            if (container == null)
                return false;
            if (reportItem == null)
                return false;
            var containerReportItem = container as ReportItem;
            if (containerReportItem != null)
            {
                if (string.Equals(reportItem.Name, containerReportItem.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }
            foreach (var c in container.Components)
            {
                if (AreItemsOverlapped(c as ReportItem, reportItem, offset))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the child with the item unless they are the same object, then recurses into the
        /// child if it is a container. The child's left and top in twips are added to the offset,
        /// so nested children are compared in the outer coordinates. Example: a container at (1440,
        /// 720) twips shifts its children by that amount.
        /// </summary>
        protected static bool AreItemsOverlapped(ReportItem childItem, ReportItem reportItem, PointF offset)
        {
            if (childItem != null && childItem != reportItem)
            {
                if (ReportDesignHelpers.AreItemsOverlapped(childItem, reportItem, offset))
                {
                    return true;
                }
            }
            var childContainer = childItem as IReportComponentContainer;
            if (childContainer != null)
            {
                var childOffset = new PointF(offset.X, offset.Y);
                childOffset.X += childItem.Left.ToTwips();
                childOffset.Y += childItem.Top.ToTwips();
                if (AreComponentsOverlapped(childContainer, reportItem, childOffset))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A child's offset is this component's left and top in twips plus this component's own
        /// offset. Example: a rectangle at (1440, 0) inside a body at the origin gives its children
        /// an offset of (1440, 0).
        /// </summary>
        internal virtual SizeF GetReportOffsetForChild(ReportComponent child)
        {
            return new SizeF(ComponentLeft.ToTwips(), ComponentTop.ToTwips()) + GetReportOffset();
        }

        /// <summary>
        /// Recurses through parent designers, so the result is the absolute offset in twips from
        /// the report origin; the top designer gives zero.
        /// </summary>
        internal virtual SizeF GetReportOffset()
        {
            if (Parent == null)
            {
                return new SizeF();
            }
            return Parent.GetReportOffsetForChild(Component as ReportComponent);
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// <see cref="true"/> if component belongs to selected items; 
        /// otherwise <see cref="false"/> .
        /// </summary>
        internal virtual bool IsComponentSelected
        {
            // The setter only stores the flag; it does not repaint the selection frame.
            get
            {
                return isComponentSelected;
            }
            set
            {
                isComponentSelected = value;
            }
        }

        #endregion

        #region Lazy init
        /// <summary>
        /// Created on first use for the current Component and then shared by style, color and image
        /// evaluation.
        /// </summary>
        internal ExpressionEvaluator Evaluator => _expressionEvaluator ?? (_expressionEvaluator = new ExpressionEvaluator(Component));

        internal bool SuppressValidation { get; set; }

        /// <summary>
        /// Null in the base designer; with no background image, UpdateBackgroundCache builds no
        /// bitmap.
        /// </summary>
        protected virtual GrapeCity.ActiveReports.PageReportModel.BackgroundImage BackgroundImage { get { return null; } }
        internal DesignImage DesignBackgroundImage { get { return _designBackgroundImage; } }

        /// <summary>
        /// Forces the next UpdateBackgroundCache call to rebuild the bitmap even if its size still
        /// matches.
        /// </summary>
        protected void SetBackgroundCacheDirty()
        {
            _updateBackgroundCache = true;
        }

        /// <summary>
        /// Rebuilds when the cache was marked dirty or the cached image differs from the bounds in
        /// pixel size. The image is rendered at the zoomed bounds size: ReverseScale gives unzoomed
        /// bounds, and ScaleTransform by the same factor stretches them back. Example: 200x100 px
        /// bounds at 200% draw into 100x50 units scaled by 2, filling the bitmap.
        /// </summary>
        protected void UpdateBackgroundCache(Graphics graphics, Rectangle bounds)
        {
            if (_designBackgroundImage != null)
            {
                if ((int)_designBackgroundImage.Size.Width != bounds.Width || (int)_designBackgroundImage.Size.Height != bounds.Height)
                {
                    _updateBackgroundCache = true;
                }
            }
            if (!_updateBackgroundCache)
            {
                return;
            }
            // The flag is cleared before the work, so a call with null graphics only disposes the
            // old image and leaves the cache marked clean.
            _updateBackgroundCache = false;
            if (_designBackgroundImage != null)
            {
                _designBackgroundImage.Dispose();
                _designBackgroundImage = null;
            }
            if (graphics == null)
            {
                return;
            }
            // Defaults to NoRepeat and is overridden only when a background image definition
            // exists.
            BackgroundRepeat repeat = BackgroundRepeat.NoRepeat;
            if (Evaluator != null)
            {
                if (BackgroundImage != null)
                {
                    repeat = ReportDesignHelpers.ParseRepeatOption(Evaluator.EvaluateAsString(BackgroundImage.BackgroundRepeat));
                }
            }
            using (var image = GetDesignBackgroundImage(graphics, bounds))
            {
                if (image != null)
                {
                    var scaledBounds = ConversionService.ReverseScale(bounds);
                    // The fill starts at the bitmap origin, not at the control's position.
                    scaledBounds.X = 0;
                    scaledBounds.Y = 0;
                    using (var res = new Bitmap(bounds.Width, bounds.Height, graphics))
                    using (var g = Graphics.FromImage(res))
                    {
                        var factor = ConversionService.ScalingFactor;
                        g.ScaleTransform(factor, factor);
                        image.FillBackground(g, MetricsProvider, repeat, scaledBounds);
                        // The finished bitmap is saved as PNG and reloaded as a DesignImage, which
                        // the designer owns until the next rebuild or clean-up.
                        using(var ms = new MemoryStream())
                        {
                            res.Save(ms, ImageFormat.Png);
                            _designBackgroundImage = DesignImage.FromStream(ms, "image/png", FontsFactory);
                        }
                    }
                }
            }
        }

        internal IImageLocator ImageLocator => _imageLocator ?? (_imageLocator = GetService(typeof(IImageLocator)) as IImageLocator);

        /// <summary>
        /// A background value that evaluates to a DataVisualizerInfo is rendered directly at the
        /// bounds size and device DPI; an unparsable repeat option (case-insensitive parse) falls
        /// back to NoRepeat. Any other value goes to the image locator with its evaluated MIME type
        /// and source. The result is null without a definition, a locator or a value.
        /// </summary>
        private DesignImage GetDesignBackgroundImage(Graphics g, Rectangle bounds)
        {
            if (Evaluator != null && BackgroundImage != null)
            {
                if (Evaluator.Evaluate(BackgroundImage.Value) is DataVisualizerInfo info)
                {
                    if (!Enum.TryParse(Evaluator.EvaluateAsString(BackgroundImage.BackgroundRepeat),
                        true, out BackgroundRepeatOption repeatOption))
                    {
                        repeatOption = BackgroundRepeatOption.NoRepeat;
                    }
                    return DesignImage.FromStream(
                        info.GetImage(bounds.Width, bounds.Height,
                            g.DpiX, g.DpiY, repeatOption).Stream,
                        BackgroundImage.MIMEType.ToString(), FontsFactory);
                }
            }
            if (BackgroundImage == null || ImageLocator == null)
            {
                return null;
            }
            if (ReportDesignHelpers.IsEmptyExpression(BackgroundImage.Value))
            {
                return null;
            }
            string mimeType = Evaluator.EvaluateAsString(BackgroundImage.MIMEType);
            object value = Evaluator.Evaluate(BackgroundImage.Value);
            return ImageLocator.GetImage(BackgroundImage.Source, mimeType, value);
        }

        /// <summary>
        /// Defaults to the control's BackColor, which UpdateRenderingObjects sets from the computed
        /// background.
        /// </summary>
        internal virtual Color BackgroundColor { get { return BackColor; } }

        /// <summary>
        /// An opaque designer returns its own color. Otherwise it climbs to the first
        /// non-transparent ancestor and uses its brush color. Failing that, it keeps climbing and
        /// returns the first non-empty, non-transparent computed background color. A content
        /// placeholder on the way, or the top of the chain, yields the system window color.
        /// </summary>
        internal Color GetDesignerBackColor()
        {
            if (!IsTransparent)
            {
                return BackgroundColor;
            }
            {
                var designer = Parent;
                while (designer != null && designer.IsTransparent)
                {
                    designer = designer.Parent;
                }
                if (designer != null && designer.BackgroundBrush != null)
                {
                    return designer.BackgroundBrush.Color;
                }
                while (designer != null)
                {
                    if (designer is ContentPlaceHolderDesigner)
                        return SystemColors.Window;
                    var backColor = designer.GetBackgroundColor();
                    if (!backColor.IsEmpty && backColor != Color.Transparent)
                    {
                        return backColor;
                    }
                    designer = designer.Parent;
                }
                return Color.FromKnownColor(KnownColor.Window);
            }
        }
        #endregion

        #region Resize Parents

        /// <summary>
        /// Grows each ancestor so the component's right and bottom edges fit, taking whichever
        /// dimensions overflow and keeping the rest. Example: a child at left 1in with new width
        /// 4in inside a 3in-wide parent makes the parent 5in wide. An ancestor that already fits is
        /// left alone; none is shrunk.
        /// </summary>
        protected internal void ResizeParents(DesignSize value)
        {
            ReportComponentDesigner parent = this.Parent;
            var left = ComponentLeft;
            var top = ComponentTop;
            while (parent != null)
            {
                DesignSize size = DesignSize.Empty;
                if ((left + value.Width) > parent.ComponentWidth && (top + value.Height) > parent.ComponentHeight)
                    size = new DesignSize(left + value.Width, top + value.Height);
                else if ((left + value.Width) > parent.ComponentWidth)
                    size = new DesignSize(left + value.Width, parent.ComponentHeight);
                else if ((top + value.Height) > parent.ComponentHeight)
                    size = new DesignSize(parent.ComponentWidth, top + value.Height);
                // DesignSize.Empty marks "no growth needed" for this ancestor.
                if (size != DesignSize.Empty)
                {
                    parent.SetShadowProperty("ComponentSize", size);
                }
                left = parent.ComponentLeft;
                top = parent.ComponentTop;
                parent = parent.Parent;
            }
        }
        #endregion
        #region Visible area

        /// <summary>
        /// Returns an empty size without both services or for designers other than the body and
        /// report items. Otherwise the visible adorner window and the component's bounds are put in
        /// one frame. It returns an empty size if the window's centre lies outside the component,
        /// or else twice the offset from the component's top-left to that centre, in twips.
        /// </summary>
        protected internal virtual SizeF GetVisibleArea()
        {
            if (BehaviorService == null || ConversionService == null)
            {
                return SizeF.Empty;
            }
            var c = GetGlobalBounds();
            SectionDesigner designer;
            if (this is BodyDesigner)
            {
                designer = (BodyDesigner)this;
            }
            else if (this is ReportItemDesigner)
            {
                designer = ((ReportItemDesigner)this).BodyDesigner;
            }
            else
            {
                return SizeF.Empty;
            }
            // The window rectangle is offset by the negated body location, and the component
            // bounds are shifted the same way, so both share one frame.
            var dp = new Point(-designer.Bounds.Location.X, -designer.Bounds.Location.Y);
            var ds = designer.BehaviorService.AdornerWindowControl.Size;
            var r = new Rectangle(dp, ds);
            c.X += r.X;
            c.Y += r.Y;
            var s = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
            if (!c.Contains(s))
            {
                return SizeF.Empty;
            }
            s.X -= c.X;
            s.Y -= c.Y;
            // Doubling the offset gives the size of an area starting at the component origin and
            // centred on the window centre. Example: a centre 300,200 px from the origin yields
            // 600x400 px, converted in the body's width unit.
            var dpp = ConversionService.ToDesignPoint(new Point(s.X * 2, s.Y * 2), designer.ComponentWidth.OriginalUnit);
            return new SizeF(dpp.Left.ToTwips(), dpp.Top.ToTwips());
        }

        /// <summary>
        /// Adds the Location of each ancestor designer up to and including the first body, so the
        /// result is expressed in the body's parent coordinates; a body returns its own bounds.
        /// </summary>
        protected internal Rectangle GetGlobalBounds()
        {
            Rectangle ret = this.Bounds;
            ReportComponentDesigner tmp = this;
            if (tmp is BodyDesigner)
                return ret;
            while ((tmp = tmp.Parent) != null)
            {
                ret.X += tmp.Location.X;
                ret.Y += tmp.Location.Y;
                if (tmp is BodyDesigner)
                    break;
            }
            return ret;
        }

        /// <summary>
        /// The control is hidden while it moves, shown again and then selected.
        /// </summary>
        internal void SetLocation(Point p)
        {
            Visible = false;
            Location = p;
            Visible = true;
            this.Select();
        }

        #endregion
    }

    #region Commands

    // glyphs changes
    partial class ReportComponentDesigner
    {
        /// <summary>
        /// Defines available types of transaction options.
        /// </summary>
        protected enum TransactionOption
        {
            /// <summary>
            /// An option supports both undo-redo
            /// and serialization support.
            /// </summary>
            Default,

            /// <summary>
            /// An option supports serialization only.
            /// </summary>
            CompleteSerialization
        }

        /// <summary>
        /// Holds open DesignerTransactions in LIFO order; each StartTransaction that reaches a host
        /// pushes one, EndTransaction pops the newest, and Dispose cancels any left.
        /// </summary>
        private readonly Stack _transactionStack;

        /// <summary>
        /// Starts a transaction. A transaction collects a set of changes.
        /// The ending of transaction raises <see cref="ComponentChanged"/> event,
        /// otherwise cancels the changes.
        /// </summary>

        protected virtual void StartTransaction(TransactionOption option)
        {
            // Layout stays suspended until EndTransaction pops a transaction and calls
            // ResumeLayout(true).
            SuspendLayout();
            IDesignerHost host = GetDesignerHost();
            if (host == null)
                return;
            _transactionStack.Push(host.CreateTransaction(Guid.NewGuid().ToString()));
            // CompleteSerialization additionally announces a ComponentChanging for the whole
            // component, with no member.
            if (option == TransactionOption.CompleteSerialization)
            {
                if (NotificationService != null)
                {
                    NotificationService.OnComponentChanging(this, new ComponentChangingEventArgs(this.Component, null));
                }
            }
        }

        /// <summary>
        /// Default transactions do not raise ComponentChanging.
        /// </summary>
        internal virtual void StartTransaction()
        {
            StartTransaction(TransactionOption.Default);
        }

        /// <summary>
        /// Ends the transaction.
        /// </summary>
        internal void EndTransaction()
        {
            EndTransaction(true);
        }

        /// <summary>
        /// Pops the most recent transaction and commits it or cancels it; with an empty stack
        /// nothing happens.
        /// </summary>
        internal virtual void EndTransaction(bool commit)
        {
            if (_transactionStack.Count == 0)
                return;

            DesignerTransaction t = _transactionStack.Pop() as DesignerTransaction;
            if (t == null)
                return;
            if (commit)
            {
                t.Commit();
            }
            else
            {
                t.Cancel();
            }
            ResumeLayout(true);
        }

        /// <summary>
        /// The event handler for the event raised by <see cref="SelectionService"/>.
        /// Invalidates glyph if its selection state has been changed.
        /// </summary>
        /// <param name="sender">A sender object.</param>
        /// <param name="e">A <see cref="EventArgs"/> object describing event.</param>
        protected virtual void SynchronizeSelectionHandler(object sender, EventArgs e)
        {
            // Reads the current selection state of the component and stores it when it differs.
            // The frame is repainted on every selection event while the component is selected, and
            // once more on the event that deselects it.
            if (SelectionService == null)
            {
                return;
            }
            bool newIsComponentSelected = SelectionService.GetComponentSelected(Component);
            bool updateSelection = false;
            if (newIsComponentSelected != IsComponentSelected)
            {
                isComponentSelected = newIsComponentSelected;
                updateSelection = true;
            }
            if (newIsComponentSelected || updateSelection)
            {
                InvalidateSelectionGlyph();
            }
        }

        /// <summary>
        /// Requires a named member and old and new values that are different references; boxed
        /// values compare by reference here, so equal boxed numbers still count as changed. Changes
        /// through an ObservableShadowProperty are never recorded.
        /// </summary>
        protected virtual bool ShouldAddUndoUnit(ComponentChangedEventArgs e)
        {
            if (e.Member != null)
            {
                if (e.OldValue != e.NewValue)
                {
                    // to avoid unlimited loop like styles initializing
                    if (!(e.Member is ObservableShadowProperty))
                        return true;

                }
            }
            return false;
        }

        /// <summary>
        /// The event handler for <see cref="NotificationService.ComponentChanged"/> events.
        /// </summary>
        /// <param name="sender">A sender object.</param>
        /// <param name="e">The <see cref="ComponentChangedEventArgs"/> object
        /// that contains change notification.</param>
        protected virtual void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Handles changes to this component or to its style designer. Undo units are recorded
            // only outside host loading and outside a running undo. A change with no member, or
            // any style change, forces the rendering objects to be rebuilt.
            if (e == null) { return; }

            if (e.Component == Component || IsComponentStyleDesigner(e.Component))
            {
                if (e.Member != null)
                {
                    // Assumes a designer host is reachable whenever a change with a member
                    // arrives.
                    if (!GetDesignerHost().Loading && UndoService != null && !UndoService.UndoInProgress)
                    {
                        if (ShouldAddUndoUnit(e))
                            UndoService.AddUndoUnit(new ComponentChangeUndoUnit(e.Component as IComponent, e.Member, e.OldValue, e.NewValue));
                    }
                }

                var forceUpdate = e.Member == null || IsComponentStyleDesigner(e.Component);
                UpdateComponent(forceUpdate);
            }
            // A style-sheet change matters only when the component uses a named style; its
            // computed style is invalidated so border and background are read again.
            if (e.Component is StyleSheetDesigner && HasStyleName())
            {
                if (StyleDesigner != null)
                {
                    StyleDesigner.InvalidateComputedStyle();
                }
                UpdateComponent(true);
            }
        }

        protected virtual void OnScaleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A forced update drops the brush and border cache. The invalidated area is the glyph
        /// bounds inflated by the selection frame height plus 2 on every side and widened by the
        /// fixed-size frame, so handles and frame repaint too. Example: frame height 6 inflates by
        /// 8 px per side.
        /// </summary>
        private void UpdateComponent(bool forceUpdate)
        {
            if (forceUpdate)
            {
                DeleteRenderingObjects();
            }
            if (BehaviorService != null)
            {
                if (ControlGlyph == null)
                {
                    return;
                }
                var bounds = ControlGlyph.Bounds;
                bounds.Inflate(new Size(ControlBodyGlyph.SelectionFrameSize.Height + 2, ControlBodyGlyph.SelectionFrameSize.Height + 2));
                bounds.Size = bounds.Size + FixedSizeGlyph.FixedSizeFrameSize;
                BehaviorService.Invalidate(bounds);
            }
            if(_trackSelectionService != null)
            {
                _trackSelectionService.RefreshPropertyBrowser();
            }
        }

        #endregion

        #region IDesignerFilter Members

        /// <summary>
        /// These pre- and post-filter hooks leave their dictionaries unchanged; derived designers
        /// override them as needed.
        /// </summary>
        public virtual void PreFilterAttributes(IDictionary attributes)
        {
        }

        public virtual void PreFilterEvents(IDictionary events)
        {
        }

        public virtual void PostFilterAttributes(IDictionary attributes)
        {
        }

        public virtual void PreFilterProperties(IDictionary properties)
        {
        }

        public virtual void PostFilterEvents(IDictionary events)
        {
        }

        /// <summary>
        /// All component properties are removed first, so the property grid shows only shadow
        /// properties that pass IsApplicable.
        /// </summary>
        public virtual void PostFilterProperties(IDictionary properties)
        {
            properties.Clear();

            // is used for adding a ShadowProperty a property descriptor list.
            BrowsableFilter.Apply(properties, this.ShadowProperties.Properties, this.IsApplicable, this.GetDesignerHost());
        }

        #endregion

        #region StyleProperties Members
        /// <summary>
        /// Null in the base designer; RegisterStyles then sites the style designer but copies none
        /// of its properties.
        /// </summary>
        public virtual Styles[] StyleProperties { get { return null; } }
        /// <summary>
        /// Null in the base designer, which disables style-driven background, borders and
        /// style-name handling in this class.
        /// </summary>
        internal virtual StyleDesigner StyleDesigner
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region ShadowProperties logic

        /// <summary>
        /// Gets a collection of shadow properties.
        /// </summary>
        internal ShadowPropertyCollection ShadowProperties { get; private set; }

        /// <summary>
        /// Inspect the specified expression "lambda" and creates the <see cref="PropertyDescriptor"/> object.
        /// After that creates and registers the <see cref="ShadowProperty"/> object with <see cref="PropertyDescriptor"/> 
        /// for shadow property collection.
        /// </summary>
        /// <typeparam name="T">A type of the object to create property descriptor with <see cref="TypeDescriptorHelper.CreatePropertyDescriptor{T, TValue}"/> method.</typeparam>
        /// <typeparam name="TValue">A return type.</typeparam>
        /// <param name="owner">The owner used to create <see cref="PropertyDescriptor"/> with <see cref="TypeDescriptorHelper.CreatePropertyDescriptor{T, TValue}"/> method.</param>
        /// <param name="expression">The gpecified mathemtaletical lambda expression.</param>
        /// <param name="attributes">A collection of <see cref="Attribute"/> objects to create <see cref="PropertyDescriptor"/> with.</param>
        protected void AddProperty<T, TValue>(T owner, Expression<Func<T, TValue>> expression, params Attribute[] attributes)
        {
            // The descriptor's name is the key, so registering a property twice replaces the
            // earlier entry. This overload never uses a transaction for changes.
            PropertyDescriptor propertyDescriptor = TypeDescriptorHelper.CreatePropertyDescriptor(owner, expression, attributes);
            ShadowProperties[propertyDescriptor.Name] = new ShadowProperty(propertyDescriptor,
                                                                           propertyDescriptor.DisplayName,
                                                                           false);
        }

        /// <summary>
        /// Inspect the specified expression "lambda" and creates the <see cref="PropertyDescriptor"/> object.
        /// After that creates and registers the <see cref="ShadowProperty"/> object with <see cref="PropertyDescriptor"/> 
        /// for shadow property collection.
        /// </summary>
        /// <typeparam name="T">A type of the object to create property descriptor with <see cref="TypeDescriptorHelper.CreatePropertyDescriptor{T, TValue}"/> method.</typeparam>
        /// <typeparam name="TValue">A return type.</typeparam>
        /// <param name="owner">The owner used to create <see cref="PropertyDescriptor"/> with <see cref="TypeDescriptorHelper.CreatePropertyDescriptor{T, TValue}"/> method.</param>
        /// <param name="expression">The gpecified mathemtaletical lambda expression.</param>
        /// <param name="useTransaction"><see langword="true"/> if transaction is used when value of the shadow property is changed; otherwise <see langword="false"/>.</param>
        /// <param name="attributes">A collection of <see cref="Attribute"/> objects to create <see cref="PropertyDescriptor"/> with.</param>
        protected void AddProperty<T, TValue>(T owner, Expression<Func<T, TValue>> expression, bool useTransaction, params Attribute[] attributes)
        {
            // Same registration, with the caller choosing whether value changes run inside a
            // transaction.
            PropertyDescriptor propertyDescriptor = TypeDescriptorHelper.CreatePropertyDescriptor(owner, expression,
                                                                                                  attributes);
            ShadowProperties[propertyDescriptor.Name] = new ShadowProperty(propertyDescriptor,
                                                                           propertyDescriptor.DisplayName,
                                                                           useTransaction);
        }

        /// <summary>
        /// Inspects the properties of the designer using reflection and adds them 
        /// in shadow properties.
        /// </summary>
        protected void InitializeShadowProperties()
        {
            // Uses the runtime type, so properties declared on derived designers are included.
            this.ShadowProperties.InferShadowProperties(this.GetType());
        }

        #endregion

        #region Shadow property

        /// <summary>
        /// Retrieves property from component by name.
        /// </summary>
        /// <param name="propName"><see cref="string"/> that contains name of property.</param>
        /// <returns>
        /// Return <see cref="PropertyDescriptor"/> for the reqeusted property.
        /// </returns>
        protected PropertyDescriptor GetPropertyByName(string propName)
        {
            // Throws ArgumentException carrying the name when the component type has no such
            // property; it never returns null.
            var descriptor = TypeDescriptor.GetProperties(Component.GetType())[propName];
            if (descriptor == null)
            {
                throw new ArgumentException(propName);
            }
            return descriptor;
        }

        /// <summary>
        /// Assigns a value of the specified shadow property in component.
        /// </summary>
        /// <param name="shadowPropertyName">A name of shadow property.</param>
        /// <param name="value">A new value of the shadow property.</param>
        internal void SetShadowProperty(string shadowPropertyName, object value)
        {
            // Unknown names throw ArgumentException; the value is written to Component through the
            // descriptor.
            var descriptor = ShadowProperties[shadowPropertyName];
            if (descriptor == null)
                throw new ArgumentException(shadowPropertyName);
            descriptor.SetValue(Component, value);
        }

        internal void SetShadowProperties(Dictionary<string, object> shadowPropertiesAndValues)
        {
            // All values are set inside one transaction committed at the end. An entry that is
            // missing or not a ShadowProperty throws ArgumentException before Commit, after
            // earlier entries have already been set.
            var t = ShadowProperty.CreateTransaction(Component);
            foreach (KeyValuePair<string, object> pair in shadowPropertiesAndValues)
            {
                ShadowProperty descriptor = ShadowProperties[pair.Key] as ShadowProperty;
                if (descriptor == null)
                    throw new ArgumentException(pair.Key);
                descriptor.SetValue(Component, pair.Value);
            }
            if (t != null)
                t.Commit();
        }

        /// <summary>
        /// Reads through the shadow descriptor from any component passed in, not only this
        /// designer's; unknown names throw ArgumentException.
        /// </summary>
        internal object GetShadowProperty(IComponent component, string shadowPropertyName)
        {
            var descriptor = ShadowProperties[shadowPropertyName];
            if (descriptor == null)
            {
                throw new ArgumentException(shadowPropertyName);
            }
            return descriptor.GetValue(component);
        }

        /// <summary>
        /// Gets a value of the shadow property from component.
        /// </summary>
        /// <param name="shadowPropertyName">A name of shadow property.</param>
        /// <returns>
        /// Value of the requested shadow property.
        /// </returns>
        internal object GetShadowProperty(string shadowPropertyName)
        {
            return GetShadowProperty(Component, shadowPropertyName);
        }

        /// <summary>
        /// Validates a value of specified shadow property on component.
        /// </summary>
        /// <param name="propertyName">A name of shadow property.</param>
        /// <returns><see langword="true"/> if the shadow property can be used; otherwise <see langword="false"/>.</returns>
        protected virtual bool IsApplicable(string propertyName)
        {
            // Sections accept every property. Other designers accept every property while their
            // glyph behavior can move the glyph; otherwise ComponentSize and ComponentLocation are
            // hidden and the rest stay.
            return this is SectionDesigner
                || (ControlGlyph != null && ControlGlyph.Behavior != null
                    && ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
                || (propertyName != "ComponentSize" && propertyName != "ComponentLocation");
        }

        #endregion

        #region ShadowProperty edits check logic

        /// <summary>
        /// Decides whether a descriptor belongs to the designer of componentType. The designer type
        /// is the first DesignerAttribute that is not the stock ComponentDesigner or
        /// ComponentDocumentDesigner. It is true when the descriptor's type equals componentType or
        /// derives from that designer type. Otherwise only style properties listed in the
        /// designer's StylesArray count; null arguments throw ArgumentNullException.
        /// </summary>
        internal static bool IsDesignerProperty(PropertyDescriptor propertyDescriptor, Type componentType)
        {
            if (propertyDescriptor == null || propertyDescriptor.ComponentType == null)
                throw new ArgumentNullException("propertyDescriptor");

            if (componentType == null)
                throw new ArgumentNullException("componentType");

            Type baseType = null;
            var designerAttribute = TypeDescriptor.GetAttributes(componentType).OfType<DesignerAttribute>().Where(
                cg => {
                    return
                        Type.GetType(cg.DesignerTypeName, false) != typeof(ComponentDesigner) && Type.GetType(cg.DesignerTypeName, false) != typeof(System.Windows.Forms.Design.ComponentDocumentDesigner);
                }).FirstOrDefault();

            // Type.GetType is called with throwOnError false, so an unresolvable designer name
            // leaves baseType null and only the exact-type match applies.
            if (designerAttribute != null)
                baseType = Type.GetType(designerAttribute.DesignerTypeName, false);


            if (propertyDescriptor.ComponentType == componentType || (baseType != null && baseType.IsAssignableFrom(propertyDescriptor.ComponentType)))
                return true;

            return (propertyDescriptor.ComponentType == typeof(StyleDesigner) || propertyDescriptor.ComponentType == typeof(Style)) && IsComponentShadowStyle(propertyDescriptor.Name, baseType);


        }

        /// <summary>
        /// True for this designer's own StyleDesigner or any StyleDesigner whose ReportComponent is
        /// this component.
        /// </summary>
        protected bool IsComponentStyleDesigner(object instance)
        {
            var styleDesigner = instance as StyleDesigner;
            return styleDesigner != null && (StyleDesigner == styleDesigner || Component == styleDesigner.ReportComponent);
        }

        /// <summary>
        /// A style designer still using the default style name counts as having no style name.
        /// </summary>
        protected virtual bool HasStyleName()
        {
            return StyleDesigner != null
                   && StyleDesigner.StyleName != GrapeCity.ActiveReports.PageReportModel.Style.DefaultStyle.StyleName;
        }

        /// <summary>
        /// Reads a static StylesArray field, public or not, from the designer type and matches the
        /// name against each entry's ToString with case-sensitive comparison. A missing field, null
        /// or empty array, or blank name gives false.
        /// </summary>
        private static bool IsComponentShadowStyle(string styleName, Type baseType)
        {
            if (baseType == null || string.IsNullOrEmpty(styleName))
                return false;

            FieldInfo fieldInfo = baseType.GetField("StylesArray", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (fieldInfo == null)
                return false;

            var styles = fieldInfo.GetValue(null) as Styles[];
            if (styles == null || styles.Length == 0)
                return false;

            if (Array.FindIndex(styles, by => { return styleName == by.ToString(); }) >= 0)
                return true;

            return false;
        }
        #endregion

        #region shadowProperties reset methods
        private void GrabProperties<T>(T pd) where T : ItemDesignerBase
        {
            foreach (var p in pd.GetProperties().OfType<PropertyDescriptor>())
                ShadowProperties[p.Name] = p;
        }

        /// <summary>
        /// Copies every property descriptor of the item designer into the shadow collection,
        /// overwriting entries with the same name.
        /// </summary>
        internal void GrabProperties(ItemDesignerBase itemDesigner)
        {
            foreach (var p in itemDesigner.GetProperties().OfType<PropertyDescriptor>())
                ShadowProperties[p.Name] = p;
        }

        /// <summary>
        /// The style designer is sited under the owner with an empty name even when StyleProperties
        /// is null; its properties are copied into the shadow collection only when StyleProperties
        /// is not null.
        /// </summary>
        protected void RegisterStyles(IComponent owner)
        {
            if (StyleDesigner == null)
                return;
            StyleDesigner.Site = new ItemSite(owner, StyleDesigner, string.Empty);
            if (this.StyleProperties == null)
                return;
            GrabProperties(StyleDesigner);
        }
        #endregion

        /// <summary>
        /// Command handlers are methods marked with UICommand; the optional third attribute
        /// argument names a method of this class that reports whether the command is enabled. Each
        /// handler takes an input collection and returns an output collection and a CommandStatus.
        /// </summary>
        private sealed class ReportComponentActionList : DesignerActionList
        {
            private readonly ReportComponentDesigner designer;

            /// <summary>
            /// A null designer passes null to the base and then throws ArgumentNullException.
            /// </summary>
            public ReportComponentActionList(ReportComponentDesigner designer) : base(designer == null ? null : designer.Component)
            {
                if (designer == null)
                    throw new ArgumentNullException("designer");
                this.designer = designer;
            }

            #region DesignerActionList Members

            /// <summary>
            /// Builds a fresh collection on each call from the attributed methods of this instance.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                InferCommandItems(this, items);
                return items;
            }

            /// <summary>
            /// Never shows a dialog; it only queries or sets the background color from input.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 0x00000033,
            "OnBackGroundColorUpdateStatus")]
            private CommandStatus OnBackGroundColor(ICollection input, out ICollection output)
            {
                return DoSetBackColor(input, out output, false);
            }

            /// <summary>
            /// Shows the color dialog when input is null or holds only nulls; otherwise it behaves
            /// like the plain background command.
            /// </summary>
            [UICommand("056846AA-A0F9-4EAF-81AC-62DF4AA6A965", 0x00000712, "OnBackGroundColorUpdateStatus")]
            private CommandStatus OnBackColorDlg(ICollection input, out ICollection output)
            {
                return DoSetBackColor(input, out output, input == null || input.Cast<object>().All(by => by == null));
            }

            /// <summary>
            /// Three modes: with a dialog, the chosen color replaces input, and an empty choice
            /// returns NoError with nothing changed. With null input it returns the current
            /// background color as output. Otherwise exactly one string element is written as the
            /// BackgroundColor expression; other counts or types are ignored with NoError.
            /// </summary>
            private CommandStatus DoSetBackColor(ICollection input, out ICollection output, bool showDialog)
            {
                output = input;
                if (showDialog)
                {
                    var color = GetColorWithDialog("BackgroundColor");

                    if (color.IsEmpty)
                        return CommandStatus.NoError;

                    string strColor = ReportDesignHelpers.ToDdrColor(color);
                    input = new string[] { strColor };
                    output = ReportDesignerCommandHandler.StringToOutputParams(strColor);
                }
                if (input == null)
                {
                    string colorString = string.Empty;
                    if (ContainsShadowProperty("BackgroundColor"))
                    {
                        // Assumes a StyleDesigner exists whenever the BackgroundColor shadow
                        // property does.
                        colorString = designer.Evaluator.EvaluateAsString(designer.StyleDesigner.ComputedStyle.BackgroundColor);
                    }
                    output = ReportDesignerCommandHandler.StringToOutputParams(colorString);
                }
                else
                {
                    if (input.Count != 1)
                        return CommandStatus.NoError;
                    if (designer == null || designer.Component == null)
                        return CommandStatus.CreateExecutionError("Unknown error");
                    object objColor = input.Cast<object>().First();
                    if (!(objColor is string))
                        return CommandStatus.NoError;
                    designer.SetShadowProperty("BackgroundColor", ExpressionInfo.FromString(objColor as string));
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// The chooser starts from Color.FromName of the evaluated current value, and its Color
            /// is returned; without the shadow property the result is Color.Empty.
            /// </summary>
            private Color GetColorWithDialog(string propertyName)
            {
                if (!ContainsShadowProperty(propertyName))
                    return Color.Empty;

                var colorChooser = new ColorChooser(Component.Site);
                var value = designer.Evaluator.EvaluateAsString(designer.GetShadowProperty(propertyName) as ExpressionInfo);
                colorChooser.Color = Color.FromName(value);
                return colorChooser.Color;
            }

            /// <summary>
            /// Always reports the command as unsupported, with no output.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 0x0000018D)]
            private CommandStatus OnProperties(ICollection input, out ICollection output)
            {
                output = null;
                return CommandStatus.UnsupportedCommand;
            }


            /// <summary>
            /// These three command IDs are enabled through the border status method but change
            /// nothing and always succeed.
            /// </summary>
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x00000109, "OnBorderStylesUpdateStatus")]
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x0000010B, "OnBorderStylesUpdateStatus")]
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x0000010D, "OnBorderStylesUpdateStatus")]
            private CommandStatus OnBorderStylesDummy(ICollection input, out ICollection output)
            {
                output = null;
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Reads the component's Style property through its type descriptor and throws when the
            /// component has none.
            /// </summary>
            private Style GetComponentStyle()
            {
                var descriptor = TypeDescriptor.GetProperties(designer.Component.GetType())["Style"];
                if (descriptor == null)
                    throw new Exception("Failed to obtain style descriptor");
                return descriptor.GetValue(designer.Component) as Style;
            }

            /// <summary>
            /// Input is joined to one string, and an empty result is an error. The style is cloned
            /// so the component's own style is not edited in place. Only the default border color
            /// is set, leaving per-side colors as they were. Any exception becomes an execution
            /// error.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 0x00000035, "OnBorderStylesUpdateStatus")]
            private CommandStatus OnBorderColor(ICollection input, out ICollection output)
            {
                output = null;
                try
                {
                    string color = ReportDesignerCommandHandler.InputParamsToString(input);
                    if (string.IsNullOrEmpty(color))
                    {
                        return CommandStatus.CreateExecutionError("Invalid parameters");
                    }
                    GrapeCity.ActiveReports.PageReportModel.Style style = (GrapeCity.ActiveReports.PageReportModel.Style)ReportDesignHelpers.Clone(GetComponentStyle());
                    style.BorderColor.Default = ExpressionInfo.FromString(color);
                    designer.SetShadowProperty("BorderColor", new BorderColorDesigner(style));
                }
                catch
                {
                    return CommandStatus.CreateExecutionError("Failed to change border color properties");
                }
                return CommandStatus.NoError;
            }

            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x00000115, "OnBorderStylesUpdateStatus")]
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x00000110, "OnBorderStylesUpdateStatus")]
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x00000111, "OnBorderStylesUpdateStatus")]
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x00000112, "OnBorderStylesUpdateStatus")]
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x00000113, "OnBorderStylesUpdateStatus")]
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0x00000114, "OnBorderStylesUpdateStatus")]
            private CommandStatus OnBorderStyles(ICollection input, out ICollection output)
            {
                // Input must hold exactly two items, an int command ID and a BorderSpec; anything
                // else is an error. The width goes through BorderDefaults.ValidateWidth before
                // use.
                output = null;
                object[] args = new object[2];
                if (input == null || input.Count != 2)
                {
                    return CommandStatus.CreateExecutionError("Invalid parameters");
                }
                input.CopyTo(args, 0);
                if (!(args[0] is int) || !(args[1] is BorderDefaults.BorderSpec))
                {
                    return CommandStatus.CreateExecutionError("Invalid parameters");
                }

                var cmdId = (int)args[0];
                var borderStyle = (BorderDefaults.BorderSpec)args[1];

                try
                {
                    GrapeCity.ActiveReports.PageReportModel.Style style = (GrapeCity.ActiveReports.PageReportModel.Style)ReportDesignHelpers.Clone(GetComponentStyle());
                    GrapeCity.ActiveReports.PageReportModel.BorderStyle currentBorderStyle = style.BorderStyle;
                    GrapeCity.ActiveReports.PageReportModel.BorderColor currentBorderColor = style.BorderColor;
                    GrapeCity.ActiveReports.PageReportModel.BorderWidth currentBorderWidth = style.BorderWidth;

                    string borderWidth = BorderDefaults.ValidateWidth(borderStyle.Width);
                    // ID 0x110 clears every side and sets the defaults to None, Black and 1pt,
                    // removing the borders. ID 0x115 clears every side and applies the spec to all
                    // four through the defaults. Each single-side ID sets only that side's style,
                    // color and width; unknown IDs are errors. Example: 0x111 with Dashed, Red,
                    // 2pt changes only the top.
                    switch (cmdId)
                    {
                        case 0x00000110: // All
                        case 0x00000115:
                            {
                                currentBorderStyle.Left = currentBorderStyle.Top = currentBorderStyle.Right = currentBorderStyle.Bottom = ExpressionInfo.FromString("");
                                currentBorderColor.Left = currentBorderColor.Top = currentBorderColor.Right = currentBorderColor.Bottom = ExpressionInfo.FromString("");
                                currentBorderWidth.Left = currentBorderWidth.Top = currentBorderWidth.Right = currentBorderWidth.Bottom = ExpressionInfo.FromString("");
                                if (0x00000110 == cmdId)
                                {
                                    currentBorderStyle.Default = ExpressionInfo.FromString("None");
                                    currentBorderColor.Default = ExpressionInfo.FromString("Black");
                                    currentBorderWidth.Default = ExpressionInfo.FromString("1pt");
                                }
                                else
                                {
                                    currentBorderStyle.Default = ExpressionInfo.FromString(borderStyle.Style);
                                    currentBorderColor.Default = ExpressionInfo.FromString(borderStyle.Color);
                                    currentBorderWidth.Default = ExpressionInfo.FromString(borderWidth);
                                }
                                break;
                            }
                        case 0x00000111: // Top
                            currentBorderStyle.Top = ExpressionInfo.FromString(borderStyle.Style);
                            currentBorderColor.Top = ExpressionInfo.FromString(borderStyle.Color);
                            currentBorderWidth.Top = ExpressionInfo.FromString(borderWidth);
                            break;
                        case 0x00000112:// Bottom
                            currentBorderStyle.Bottom = ExpressionInfo.FromString(borderStyle.Style);
                            currentBorderColor.Bottom = ExpressionInfo.FromString(borderStyle.Color);
                            currentBorderWidth.Bottom = ExpressionInfo.FromString(borderWidth);
                            break;
                        case 0x00000113:// Left
                            currentBorderStyle.Left = ExpressionInfo.FromString(borderStyle.Style);
                            currentBorderColor.Left = ExpressionInfo.FromString(borderStyle.Color);
                            currentBorderWidth.Left = ExpressionInfo.FromString(borderWidth);
                            break;
                        case 0x00000114:// Right
                            currentBorderStyle.Right = ExpressionInfo.FromString(borderStyle.Style);
                            currentBorderColor.Right = ExpressionInfo.FromString(borderStyle.Color);
                            currentBorderWidth.Right = ExpressionInfo.FromString(borderWidth);
                            break;
                        default:
                            return CommandStatus.CreateExecutionError("Invalid parameter");
                    }
                    // The whole cloned style is applied in one write through the BorderStyle
                    // shadow property, wrapped in a BorderStyleDesigner.
                    designer.SetShadowProperty("BorderStyle", new BorderStyleDesigner(style));
                }
                catch
                {
                    return CommandStatus.CreateExecutionError("Failed to change border style properties");
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Does nothing without a StyleName shadow property. Null input returns the evaluated
            /// current style name; other input is joined into one string and set as the new
            /// StyleName expression.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 0x00000051, "OnStyleNameUpdateStatus")]
            private CommandStatus OnStyleName(ICollection input, out ICollection output)
            {
                output = null;

                if (!ContainsShadowProperty("StyleName"))
                {
                    return CommandStatus.NoError;
                }

                if (input == null)
                {
                    ExpressionInfo info = designer.GetShadowProperty("StyleName") as ExpressionInfo;
                    string styleName = designer.Evaluator.EvaluateAsString(info);
                    output = ReportDesignerCommandHandler.StringToOutputParams(styleName);
                }
                else
                {
                    ExpressionInfo info = ExpressionInfo.FromString(ReportDesignerCommandHandler.InputParamsToString(input));
                    designer.SetShadowProperty("StyleName", info);
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Enabled only when the StyleName shadow property exists and a style sheet service
            /// with at least one style is available.
            /// </summary>
            private GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState OnStyleNameUpdateStatus(int commandId)
            {
                bool result = ContainsShadowProperty("StyleName");
                if (result)
                {
                    var styleService = GetService(typeof(IStyleSheetService)) as IStyleSheetService;
                    if (styleService == null || styleService.StyleSheet.Count == 0)
                    {
                        result = false;
                    }
                }
				return new CommandState(result, false);
            }

            /// <summary>
            /// Enablement checks the component's type-descriptor property BorderStyle, not the
            /// shadow collection.
            /// </summary>
            private GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState OnBorderStylesUpdateStatus(int commandId)
            {
                return new CommandState(this.ContainsProperty("BorderStyle"), false);
            }

            /// <summary>
            /// An empty or null name is never found; otherwise the component's type-descriptor
            /// properties are searched by name.
            /// </summary>
            private bool ContainsProperty(string propertyName)
            {
                if (string.IsNullOrEmpty(propertyName))
                    return false;
                var propertyDescriptor = TypeDescriptor.GetProperties(Component)[propertyName];
                return propertyDescriptor != null;
            }

            /// <summary>
            /// True when the designer registered a shadow property under this name.
            /// </summary>
            private bool ContainsShadowProperty(string propertyName)
            {
                return designer.ShadowProperties[propertyName] != null;
            }
            #endregion


            /// <summary>
            /// The background commands are enabled only when the BackgroundColor shadow property
            /// exists.
            /// </summary>
            private CommandState OnBackGroundColorUpdateStatus(int commandId)
            {
                return new CommandState(ContainsShadowProperty("BackgroundColor"), false);
            }
        }
    }
}
