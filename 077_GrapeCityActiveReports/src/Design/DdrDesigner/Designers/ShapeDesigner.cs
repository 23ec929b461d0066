/*
 * Provides design-time behaviour for a shape report item. It paints the body, exposes rounding
 * radius, shape style and accessible text as designer properties, and supplies a smart-panel
 * action list and a wizard. The nested glyph clips each paint to an ellipse or to a path from
 * DesignerHelpers, then layers the background fill, the parent or see-through fill and the item's
 * own image. OnComponentChanged reacts to size-sync and ShapeStyle changes by rewriting the radius
 * through SetRoundingRadius, which records an undo unit before writing the shadow property. The
 * same handler also marks the background cache dirty after changes to the item or its style.
 */
using System.Drawing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Themes.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.DesignBehavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Events;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Designer class for AR Shape control.
    /// </summary>
    [
        ToolboxItem(false),
        EditorBrowsable(EditorBrowsableState.Never),
    ]
    internal sealed class ShapeDesigner
        : ReportItemDesigner, IRoundingRadiusHolder,
          GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider
    {
        #region Styles

        /// <summary>
        /// Collection of supported style properties.
        /// </summary>
        private static readonly Styles[] StylesArray =
        {
            Styles.BackgroundColor,
            Styles.BackgroundImage,
            Styles.StyleName,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth
        };

        #endregion

        /// <summary>
        /// Primary control glyph.
        /// </summary>
        private ShapeGlyph _controlGlyph;

        /// <summary>
        /// Specialized glyph for Shape control.
        /// </summary>
        private sealed class ShapeGlyph : ControlBodyGlyph
        {
            /// <summary>
            /// ShapeDesigner instance.
            /// </summary>
            private readonly ShapeDesigner _designer;

            /// <summary>
            /// Constructs a Shape glyph
            /// using the specified ShapeDesigner.
            /// </summary>
            /// <param name="designer">
            /// ShapeDesigner instance.
            /// </param>
            public ShapeGlyph(ShapeDesigner designer)
                : base(designer.BehaviorService, designer, null)
            {
                _designer = designer;
                // Mouse handling over the shape body is delegated to a cursor behaviour bound to
                // the same designer.
                Behavior = new LayerItemCursorBehavior(designer);
            }

            /// <summary>
            /// Draws the glyph.
            /// </summary>
            /// <param name="pe">
            /// A PaintEventArgs that contains the event data.
            /// </param>
            public override void Paint(PaintEventArgs pe)
            {
                // When only the selection needs repainting, the base glyph draws it and the whole
                // body fill below is skipped.
                if (PaintSelectionOnly(pe))
                {
                    base.Paint(pe);
                    return;
                }

                // The style expression is evaluated once per paint; anything other than Ellipse,
                // including text that does not parse, takes the designer clip path.
                bool isEllipse = _designer.IsEllipse;

                // Refreshes the designer's background cache for the current bounds before any of
                // the fills below run.
                _designer.UpdateBackgroundCache(pe.Graphics, Bounds);

                System.Drawing.Drawing2D.GraphicsPath path;

                if (isEllipse)
                {
                    path = new System.Drawing.Drawing2D.GraphicsPath();
                    // The ellipse is inscribed in the paint clip rectangle handed to this call.
                    path.AddEllipse(pe.ClipRectangle);
                }
                else
                {
                    // This may return null, in which case no clip is applied and the fill below
                    // covers the whole ControlBounds instead of the clip rectangle.
                    path = DesignerHelpers.GetClipPathForDesigner(_designer, pe.Graphics, pe.ClipRectangle);
                }

                System.Drawing.Drawing2D.GraphicsState gState = null;
                // Graphics state is saved only when a clip path exists, so the Restore further
                // down is paired with exactly this Save.
                if (path != null)
                {
                    gState = pe.Graphics.Save();
                    pe.Graphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
                }

                // With a clip active, the clip rectangle is filled and the path trims it to the
                // shape; without one, the full ControlBounds is filled.
                pe.Graphics.FillRectangle(BackgroundBrush, path != null ? pe.ClipRectangle : ControlBounds);

                // For a transparent shape with transparent parents, the body's background image is
                // drawn through this rectangle so the shape shows what lies beneath it.
                if (_designer.IsTransparent && _designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
                {
                    // section is transparent, so get bitmap from underlying report surface
                    // using metricsprovider
                    DesignerHelpers.FillBackgroundThroughRectangle(
                        pe.Graphics,
                        _designer.MetricsProvider,
                        _designer.BodyDesigner.DesignBackgroundImage,
                        pe.ClipRectangle,
                        ControlBounds);
                }
                else
                {
                    // Otherwise the clip area is covered with the brush GetParentBrush resolves
                    // for this designer.
                    pe.Graphics.FillRectangle(GetParentBrush(_designer), pe.ClipRectangle);
                }

                // The item's own background image is drawn last, over the parent fill, and is
                // passed Bounds where the see-through case passes ControlBounds.
                if (_designer.DesignBackgroundImage != null)
                {
                    DesignerHelpers.FillBackgroundThroughRectangle(
                        pe.Graphics,
                        _designer.MetricsProvider,
                        _designer.DesignBackgroundImage,
                        pe.ClipRectangle,
                        Bounds);
                }

                if (gState != null)
                {
                    // The shape clip is dropped before the base glyph paints, so the base drawing
                    // is not limited to the shape path.
                    pe.Graphics.Restore(gState);
                }

                base.Paint(pe);
            }
        }

        /// <summary>
        /// Provides specialized UI actions.
        /// </summary>
        private sealed class ShapeActionList : FontCommandDesigner
        {
            /// <summary>
            /// ShapeDesigner instance.
            /// </summary>
            private readonly ShapeDesigner _shapeDesigner;

            /// <summary>
            /// Creates a new action list with the specified
            /// ShapeDesigner.
            /// </summary>
            /// <param name="designer">
            /// ShapeDesigner instance.
            /// </param>
            public ShapeActionList(ShapeDesigner designer)
                : base(designer?.Component)
            {
                _shapeDesigner = designer;
            }

            /// <summary>
            /// Returns the sorted action items supported
            /// by the Shape report control.
            /// </summary>
            /// <returns>
            /// A DesignerActionItemCollection of the supported
            /// action items.
            /// </returns>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                // The two category headers go in first; every property and general item is
                // appended after them.
                DesignerActionItemCollection items = new DesignerActionItemCollection
                {
                    new ActionCategoryItem("Appearance"),
                    new ActionCategoryItem("Data")
                };

                // Only shadow properties that IsDesignerProperty accepts for Shape become items.
                // Each is bound to the designer when declared on ShapeDesigner and to the Shape
                // item otherwise, so edits reach whichever object owns the property.
                foreach (PropertyDescriptor pd in _shapeDesigner.ShadowProperties.PropertyDescriptors)
                {
                    if (!IsDesignerProperty(pd, typeof(Shape)))
                        continue;

                    items.Add(new PropertyActionItem(pd,
                        pd.ComponentType == typeof(ShapeDesigner) ? _shapeDesigner : (IComponent)_shapeDesigner.ReportItem));
                }

                // Items from GetGeneralActionList are appended after the shape-specific property
                // items.
                foreach (DesignerActionItem item in _shapeDesigner.GetGeneralActionList(this))
                {
                    items.Add(item);
                }

                // InferCommandItems receives the collection only after every property and general
                // item is in it.
                InferCommandItems(this, items);
                return items;
            }

            /// <summary>
            /// Status handler for the command bound by the attribute: for command IDs 397 and 28 it
            /// opens the smart panel for the shape, and in every case it reports NoError with a
            /// null result.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnReportProperties(ICollection selection, out ICollection result)
            {
                result = null;

                // Without a CommandID on the execution context there is no ID to check, so nothing
                // is shown.
                if (!(PeekExecutionContext() is CommandID command))
                {
                    return CommandStatus.NoError;
                }

                if (command.ID == 397 || command.ID == 28)
                {
                    // Without a site there is no service provider to find the action UI service,
                    // so no panel is shown.
                    if (Component != null && Component.Site != null)
                    {
                        DesignerActionUIService service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                        service?.ShowUI(Component);
                    }
                }

                return CommandStatus.NoError;
            }
        }

        /// <summary>
        /// Provides base method
        /// for initializing a component associated with this designer.
        /// </summary>
        /// <param name="component">
        /// The component to initialize the designer with.
        /// </param>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The site name is read directly, so the component must already be sited; a null Site
            // throws NullReferenceException here.
            AccessibleName = component.Site.Name;
            // The action list keeps a reference to this designer and reads its shadow properties
            // only when items are requested.
            ActionLists.Add(new ShapeActionList(this));
        }

        protected override void InitializeStyleDesigner()
        {
            StyleDesigner.SetRdl2008();
            StyleDesigner.SetBordersNotExpandableTypeConverters();
        }

        /// <summary>
        /// Gets the primary control glyph.
        /// </summary>
        public override Glyph ControlGlyph
        {
            // Created lazily on first access and reused for the rest of the designer's lifetime.
            get { return _controlGlyph ?? (_controlGlyph = new ShapeGlyph(this)); }
        }

        public GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizard()
        {
            return RectangleWizard.CreateHomePageShapeWizard(this);
        }

        internal override bool IsTransparent
        {
            get { return IsTransparentItem(); }
        }

        internal override bool IsTransparentParent
        {
            get { return IsParentsTransparent(); }
        }

        protected override ComponentBorders InitializeBorderStyles()
        {
            // Only the Default width, colour and style are evaluated, and the same values go to
            // all four sides. Width is converted once as a display width for left and right, and
            // once as a display height for top and bottom.
            Length borderWidth = new Length(Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.BorderWidth.Default));

            int left = ConversionService.ToDisplayWidth(borderWidth);
            int top = ConversionService.ToDisplayHeight(borderWidth);
            int right = ConversionService.ToDisplayWidth(borderWidth);
            int bottom = ConversionService.ToDisplayHeight(borderWidth);

            Color leftColor = GetColorFromExpression(StyleDesigner.ComputedStyle.BorderColor.Default);
            string leftStyleExpr = GetBorderStyleFromExpression(StyleDesigner.ComputedStyle.BorderStyle.Default);

            return new ComponentBorders(left, top, right, bottom,
                leftStyleExpr, leftStyleExpr, leftStyleExpr, leftStyleExpr,
                leftColor, leftColor, leftColor, leftColor, true);
        }

        private string GetBorderStyleFromExpression(ExpressionInfo expr)
        {
            // The evaluated string is returned as is, with no check that it names a known border
            // style.
            return Evaluator.EvaluateAsString(expr);
        }

        private Color GetColorFromExpression(ExpressionInfo expr)
        {
            // A null expression gives Color.Empty, and so does an expression that evaluates to
            // null or empty text.
            if (expr == null)
            {
                return Color.Empty;
            }

            string colorStr = Evaluator.EvaluateAsString(expr);

            if (!String.IsNullOrEmpty(colorStr))
            {
                // FromHtml parses forms such as "#FF0000" or a colour name, so "Red" gives
                // Color.Red.
                return ColorTranslator.FromHtml(colorStr);
            }

            return Color.Empty;
        }

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Three independent passes follow: radius clipping on a size-sync change, a full
            // radius reset on ShapeStyle, and cache invalidation on own or style changes; the base
            // handler runs last in every case.
            if (e != null
                && e.Component == Component
                && e.Member != null)
            {
                // For members GetSynchSize accepts, every constant radius is clamped to half the
                // shorter side so corners cannot overlap.
                if (DesignerHelpers.GetSynchSize(e.Member))
                {
                    // Example: an item 1440 twips wide and 720 twips high gives minLength 360
                    // twips, so a 720-twip radius is clipped to 360.
                    float minLength = Math.Min(ReportItem.Width.ToTwips(), ReportItem.Height.ToTwips()) / 2.0f;

                    bool changed = false;

                    // This is a copy; edits to it reach the item only through SetRoundingRadius
                    // below.
                    DesignRoundingRadius roundingRadius = RoundingRadius;

                    ExpressionInfo expr = roundingRadius.Default;
                    // Corners are properties, so each is copied into a local for the ref call and
                    // written back only when clipped. The changed flag accumulates across all five
                    // calls so that at most one undo unit is recorded.
                    if (ClipRoundingRadius(minLength, ref expr, ref changed))
                    {
                        roundingRadius.Default = expr;
                    }

                    expr = roundingRadius.TopLeft;
                    if (ClipRoundingRadius(minLength, ref expr, ref changed))
                    {
                        roundingRadius.TopLeft = expr;
                    }

                    expr = roundingRadius.TopRight;
                    if (ClipRoundingRadius(minLength, ref expr, ref changed))
                    {
                        roundingRadius.TopRight = expr;
                    }

                    expr = roundingRadius.BottomLeft;
                    if (ClipRoundingRadius(minLength, ref expr, ref changed))
                    {
                        roundingRadius.BottomLeft = expr;
                    }

                    expr = roundingRadius.BottomRight;
                    if (ClipRoundingRadius(minLength, ref expr, ref changed))
                    {
                        roundingRadius.BottomRight = expr;
                    }

                    // Written back only if at least one value was clipped, so a resize that needs
                    // no clipping adds no undo unit.
                    if (changed)
                    {
                        SetRoundingRadius(roundingRadius);
                    }
                }
            }

            if (e != null
                && e.Component == Component
                && e.Member != null
                && String.Compare(e.Member.Name, "ShapeStyle", true,
                        System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                DesignRoundingRadius roundingRadius = RoundingRadius;
                // A ShapeStyle change clears the default and all four corners to a single empty
                // expression.
                ExpressionInfo expr = ExpressionInfo.FromString(string.Empty);

                roundingRadius.Default = roundingRadius.TopLeft =
                    roundingRadius.TopRight = roundingRadius.BottomLeft =
                        roundingRadius.BottomRight = expr;

                SetRoundingRadius(roundingRadius);
            }

            // True when the changed component is this control's own style designer, as the comment
            // below notes.
            bool isStyleChanged = e != null && IsComponentStyleDesigner(e.Component);

            // A stylesheet change matters here only when the item names a style, which
            // HasStyleName checks.
            if (e != null &&
                (e.Component == Component
                || isStyleChanged
                || e.Component is StyleSheetDesigner && HasStyleName()))
            {
                // Any matching change marks the cached background stale, so it is not reused on
                // the next paint.
                SetBackgroundCacheDirty();

                if (isStyleChanged
                    || e.Component is StyleSheetDesigner)
                {
                    // The flag is set for both the item's own style designer and any stylesheet
                    // change; only the former also deletes rendering objects.
                    _styleChanged = true;

                    if (isStyleChanged)
                    {
                        // style designer associated with this control changed
                        // so we want to recreate rendering object
                        DeleteRenderingObjects();
                    }
                }
            }

            base.OnComponentChanged(sender, e);
        }

        private void SetRoundingRadius(DesignRoundingRadius radius)
        {
            // The undo unit takes the current RoundingRadius as the old value before the shadow
            // property is overwritten, so both old and new values are captured.
            if (UndoService != null)
            {
                // No unit is added while an undo is in progress.
                if (!UndoService.UndoInProgress)
                {
                    // Undo is switched on for this one unit and then put back to whatever enabled
                    // state it had.
                    bool enabled = UndoService.Enabled;
                    UndoService.Enabled = true;
                    UndoService.AddUndoUnit(
                        new PropertyUndoUnit(Component,
                                             ShadowProperties["RoundingRadius"],
                                             RoundingRadius,
                                             radius));
                    UndoService.Enabled = enabled;
                }
            }
            // The shadow property is written even when no undo service is available.
            SetShadowProperty("RoundingRadius", radius);
        }

        private bool ClipRoundingRadius(float minLength, ref ExpressionInfo expr, ref bool changed)
        {
            // Only constant expressions are clipped, and only when their length in twips exceeds
            // minLength; anything else is left untouched. changed is set on a clip but never
            // reset, so the caller can OR results across corners.
            if (expr != null
                && expr.IsConstant
                && Evaluator.EvaluateAsLength(expr).ToTwips() > minLength)
            {
                // The clipped value keeps the original unit: a 720-twip radius given in inches,
                // with minLength 360, becomes 0.25 inch. Invariant culture keeps "." as the
                // decimal separator whatever the locale.
                expr = Length.FromTwips(minLength, Evaluator.EvaluateAsLength(expr).OriginalUnit)
                    .ToString(System.Globalization.CultureInfo.InvariantCulture);
                changed = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the Shape report item.
        /// </summary>
        internal Shape ReportItem => base.ReportItem as Shape;

        /// <summary>
        /// Copies properties of the control
        /// to the specified ReportItem.
        /// </summary>
        /// <param name="reportItem">
        /// ReportItem instance.
        /// </param>
        public override void CopyReportItemProperties(ReportItem reportItem)
        {
        }

        /// <summary>
        /// Gets the style properties supported by the Shape control.
        /// </summary>
        /// <returns>
        /// A Styles Enum value of supported style properties.
        /// </returns>
        public override Styles[] StyleProperties
        {
            get { return StylesArray; }
        }

        /// <summary>
        /// Gets or sets the rounding radius of control.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "As established early on complexity is acceptable")]
        [
            Category("Appearance"),
            DisplayName("RoundingRadius"),
            ShadowProperty("PropertyRoundingRadius",
                "PropertyRoundingRadiusDescription")
        ]
        public DesignRoundingRadius RoundingRadius
        {
            get
            {
                // A new DesignRoundingRadius is built from the item's values on each read, so
                // callers get a copy rather than the model object.
                return new DesignRoundingRadius(
                    ReportItem.RoundingRadius.Default,
                    ReportItem.RoundingRadius.TopLeft,
                    ReportItem.RoundingRadius.TopRight,
                    ReportItem.RoundingRadius.BottomLeft,
                    ReportItem.RoundingRadius.BottomRight);
            }
            set
            {
                // Each part is copied onto the model's existing RoundingRadius object, then the
                // behaviour service is invalidated so glyphs repaint with the new corners.
                ReportItem.RoundingRadius.Default = value.Default;
                ReportItem.RoundingRadius.TopLeft = value.TopLeft;
                ReportItem.RoundingRadius.TopRight = value.TopRight;
                ReportItem.RoundingRadius.BottomLeft = value.BottomLeft;
                ReportItem.RoundingRadius.BottomRight = value.BottomRight;
                BehaviorService.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the expression which define which text should be read
        /// by assistant screen reader tools.
        /// </summary>
        [ShadowProperty("PropertyAccessibleDescription", "PropertyAccessibleDescriptionDescription")]
        internal ExpressionInfo AccessibleInfo
        {
            get => ReportItem.AccessibleDescription;
            set => ReportItem.AccessibleDescription = value;
        }

        /// <summary>
        /// Exposes the model's own RoundingRadius object, unlike RoundingRadius, which returns a
        /// copy.
        /// </summary>
        public GrapeCity.ActiveReports.PageReportModel.RoundingRadius RoundingRadiusDefinition => ReportItem.RoundingRadius;

        /// <summary>
        /// Gets or sets the shape style of Shape control.
        /// </summary>
        [
            Category("Appearance"),
            DisplayName("ShapeStyle"),
            ShadowProperty("PropertyShapeStyle", "PropertyShapeStyleDescription")
        ]
        public ExpressionInfo ShapeStyle
        {
            get { return ReportItem.ShapeStyle; }
            set { ReportItem.ShapeStyle = value; }
        }

        internal bool IsEllipse
        {
            get
            {
                GrapeCity.ActiveReports.PageReportModel.ShapeStyle style;
                // Enum.TryParse is case-sensitive here, so the evaluated text must match the enum
                // name exactly. Text that does not parse makes both IsEllipse and IsRectangle
                // false.
                return Enum.TryParse<GrapeCity.ActiveReports.PageReportModel.ShapeStyle>(Evaluator.EvaluateAsString(ShapeStyle), out style)
                    && style == GrapeCity.ActiveReports.PageReportModel.ShapeStyle.Ellipse;
            }
        }

        internal bool IsRectangle
        {
            get
            {
                GrapeCity.ActiveReports.PageReportModel.ShapeStyle style;
                // Uses the same parse as IsEllipse, so both can be false together when the style
                // text parses to neither value.
                return Enum.TryParse<GrapeCity.ActiveReports.PageReportModel.ShapeStyle>(Evaluator.EvaluateAsString(ShapeStyle), out style)
                    && style == GrapeCity.ActiveReports.PageReportModel.ShapeStyle.Rectangle;
            }
        }
    }
}
