/*
 * Designs a shape report item. It paints the shape as an ellipse or a clipped rectangle, offers
 * the shape's properties in an action panel, and keeps the corner radii consistent with the
 * shape's size and style. ShapeGlyph paints by reading the designer's state: IsEllipse, the
 * background cache, transparency and design background images. The designer exposes RoundingRadius
 * and ShapeStyle as shadow properties that read and write the underlying shape. In
 * OnComponentChanged, a size change clamps constant radii to half the shorter side and a
 * ShapeStyle change clears all radii; both write back through SetRoundingRadius, which records an
 * undo unit before applying the value.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Globalization;
using static System.Math;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Represents a designer for the shape report item.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed class ShapeDesigner : ReportItemDesigner, IDesignerSurfaceExtension, IWizardProvider
    {
        /// <summary>
        /// Paints the shape body in layers: first the item's BackgroundBrush, then the parent brush
        /// or the body's design image, then the item's own design background image, all inside the
        /// shape's clip.
        /// </summary>
        private sealed class ShapeGlyph : ControlBodyGlyph
        {
            private readonly ShapeDesigner _designer;

            public ShapeGlyph(ShapeDesigner designer) : base(designer.BehaviorService, designer, null)
            {
                _designer = designer;
                Behavior = new DesignerGlyphBehavior(designer);
            }

            /// <override></override>
            public override void Paint(PaintEventArgs pe)
            {
                // When only the selection needs repainting, the base glyph draws it and the body
                // fill is skipped.
                if (PaintSelectionOnly(pe))
                {
                    base.Paint(pe);
                    return;
                }
                var isEllipse = _designer.IsEllipse;
                // Refreshes the designer's background cache for the current bounds before any
                // filling happens.
                _designer.UpdateBackgroundCache(pe.Graphics, Bounds);
                GraphicsPath path;
                // Ellipses clip to the ellipse inscribed in the clip rectangle. Other styles take
                // their clip path from DesignerHelper, which may return null; in that case no clip
                // is set and the first fill covers ControlBounds instead of the clip rectangle.
                if (isEllipse)
                {
                    path = new GraphicsPath();
                    path.AddEllipse(pe.ClipRectangle);
                }
                else
                    path = DesignerHelper.GetClipPathForDesigner(_designer, pe.Graphics, pe.ClipRectangle);

                GraphicsState state = null;
                // Graphics state is saved only when a clip is set, so the later restore undoes
                // exactly that clip.
                if (path != null)
                {
                    state = pe.Graphics.Save();
                    pe.Graphics.SetClip(path, CombineMode.Intersect);
                }
                pe.Graphics.FillRectangle(BackgroundBrush, path != null ? pe.ClipRectangle : ControlBounds);
                // A transparent item under transparent parents shows the body's design background
                // image; otherwise GetParentBrush, which starts at this item, fills the clip area.
                if (_designer.IsTransparent && _designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
                    DesignerHelper.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, 
                        _designer.BodyDesigner.DesignBackgroundImage,
                        pe.ClipRectangle, ControlBounds);
                else
                    pe.Graphics.FillRectangle(GetParentBrush(_designer), pe.ClipRectangle);
                // The item's own design background image is drawn last, over Bounds, and is still
                // limited by the clip.
                if (_designer.DesignBackgroundImage != null)
                    DesignerHelper.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, 
                        _designer.DesignBackgroundImage,
                        pe.ClipRectangle, Bounds);
                // The clip is removed before base.Paint, so whatever the base glyph draws is not
                // cut to the shape's outline.
                if (state != null)
                    pe.Graphics.Restore(state);
                base.Paint(pe);
            }
        }
        #region ReportItemDesigner Members
        /// <summary>
        /// Initializes the designer with the specified component.
        /// </summary>
        /// <param name="component">The shape component to design.</param>
        public override void Initialize(IComponent component)
        {
            // AccessibleName comes from the site name, so the component must already be sited when
            // this runs.
            base.Initialize(component);
            AccessibleName = component.Site.Name;
            // Registers the shape's action list, which builds the action panel items below.
            ActionLists.Add(new ShapeActionList(this));
        }

        /// <override></override>
        protected override void InitializeStyleDesigner()
        {
            StyleDesigner.SetRdl2008();
            StyleDesigner.SetBordersNotExpandableTypeConverters();
        }

        /// <override></override>
        public override Behavior.Glyph ControlGlyph
        {
            // The glyph is created on first access and then reused on every later access.
            get { return _controlGlyph ?? (_controlGlyph = new ShapeGlyph(this));}
        }

        #endregion

        #region IWizardProvider Members

        /// <summary>
        /// Create a wizard for a shape (Home page)
        /// </summary>
        /// <returns>IWizardNavigator</returns>
        public IWizardNavigator CreateWizard()
        {
            return RectangleWizard.CreateHomePageShapeWizard(this);
        }
        #endregion

        #region Nested Class definitions:
        /// <summary>
        /// Builds the action panel for a shape and answers the properties-window commands by
        /// showing that panel.
        /// </summary>
        private sealed class ShapeActionList : ComponentActionList2
        {
            private const int PropertiesWindowCommandId = 397;
            private const int PropertiesWindow2010CommandId = 28;

            private readonly ShapeDesigner _shapeDesigner;

            public ShapeActionList(ShapeDesigner psa) : base(psa != null ? psa.Component : null)
            {
                _shapeDesigner = psa;
            }

            /// <summary>
            /// Starts the list with the Appearance and Data headers. It then adds one item per
            /// shadow property that passes IsDesignerProperty for Shape, then the general items,
            /// and finally calls InferCommandItems on the complete list.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var actionItems = new DesignerActionItemCollection
                    {
                        new ActionHeaderItem("Appearance"),
                        new ActionHeaderItem("Data")
                    };
                foreach (PropertyDescriptor propertyDescriptor in _shapeDesigner.ShadowProperties.PropertyDescriptors)
                {
                    // Properties declared on ShapeDesigner itself, such as RoundingRadius and
                    // ShapeStyle, are edited on the designer; all other properties are edited on
                    // the Shape item.
                    if (IsDesignerProperty(propertyDescriptor, typeof (Shape)))
                        actionItems.Add(new PropertyActionItem(propertyDescriptor,
                                                                                 propertyDescriptor.ComponentType ==
                                                                                 typeof (ShapeDesigner) ? _shapeDesigner : (IComponent) _shapeDesigner.ReportItem)
                            );
                }
                // General items shared with other report items come after the shape-specific
                // property items.
                foreach (DesignerActionItem item in _shapeDesigner.GetGeneralActionList(this))
                    actionItems.Add(item);

                InferCommandItems(this, actionItems);
                return actionItems;
            }

            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", PropertiesWindowCommandId, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnReportProperties(ICollection selection, out ICollection output)
            {
                output = null;
                // Without a CommandID on the execution context, the command reports NoError and
                // does nothing.
                var cmdId = PeekExecutionContext() as CommandID;
                if (cmdId == null)
                    return CommandStatus.NoError;

                // Either of the two command IDs opens the action panel for this shape. Nothing
                // happens if the component is unsited or its site lacks the action UI service, and
                // NoError is returned in every case.
                if (cmdId.ID == PropertiesWindowCommandId || cmdId.ID == PropertiesWindow2010CommandId)
                {
                    if (this.Component != null && this.Component.Site != null)
                    {
                        var svc = this.Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                        if (svc != null)
                            svc.ShowUI(this.Component);
                    }
                }
                return CommandStatus.NoError;
            }

        }

        #endregion
        #region Non-designer methods

        /// <summary>
        /// Gets or sets the rounding radius of the shape's corners.
        /// </summary>
        [ShadowProperty("PropertyRoundingRadius", "PropertyRoundingRadiusDescription"), Category("Appearance"), DisplayName("RoundingRadius")]
        public DesignRoundingRadius RoundingRadius
        {
            // Each read builds a new DesignRoundingRadius from the shape's five corner
            // expressions: Default, TopLeft, TopRight, BottomLeft and BottomRight.
            get
            {
                return new DesignRoundingRadius(((ShapeBase) ReportItem).RoundingRadius.Default,
                                                ((ShapeBase) ReportItem).RoundingRadius.TopLeft,
                                                ((ShapeBase) ReportItem).RoundingRadius.TopRight,
                                                ((ShapeBase) ReportItem).RoundingRadius.BottomLeft,
                                                ((ShapeBase) ReportItem).RoundingRadius.BottomRight);
            }
            // Copies all five expressions onto the shape, then invalidates the behavior service so
            // the glyph repaints with the new corners.
            set
            {
                ((ShapeBase) ReportItem).RoundingRadius.Default = value.Default;
                ((ShapeBase) ReportItem).RoundingRadius.TopLeft = value.TopLeft;
                ((ShapeBase) ReportItem).RoundingRadius.TopRight = value.TopRight;
                ((ShapeBase) ReportItem).RoundingRadius.BottomLeft = value.BottomLeft;
                ((ShapeBase) ReportItem).RoundingRadius.BottomRight = value.BottomRight;
                BehaviorService.Invalidate();
            }
        }

        /// <summary>
        /// Shadow property that reads and writes the shape's AccessibleDescription expression
        /// directly.
        /// </summary>
        [ShadowProperty("PropertyAccessibleDescription", "PropertyAccessibleDescriptionDescription")]
        internal ExpressionInfo AccessibleInfo
        {
            get { return ReportItem.AccessibleDescription; }
            set { ReportItem.AccessibleDescription = value; }
        }

        /// <summary>
        /// The six style properties reported for a shape through StyleProperties.
        /// </summary>
        private readonly static Styles[] StylesArray = {
                                                           Styles.BackgroundColor,Styles.BackgroundImage, Styles.StyleName, Styles.BorderColor, Styles.BorderStyle,
                                                           Styles.BorderWidth
                                                       };

        #endregion

        #region Properties
        /// <summary>
        /// Null if the designed item is not a Shape.
        /// </summary>
        internal Shape ReportItem
        {
            get { return base.ReportItem as Shape; }
        }

        /// <summary>
        /// Overrides the base implementation so that no properties are copied.
        /// </summary>
        /// <param name="sourceReportItem">The source element used for copying.</param>
        public override void CopyReportItemProperties(ReportItem sourceReportItem) { }

        /// <override></override>
        public override Styles[] StyleProperties
        {
            get { return StylesArray; }
        }

        /// <summary>
        /// Unlike RoundingRadius, this returns the shape's own radius object instead of a newly
        /// built DesignRoundingRadius.
        /// </summary>
        public RoundingRadius RoundingRadiusDefinition
        {
            get { return ((ShapeBase) ReportItem).RoundingRadius; }
        }

        [ShadowProperty("PropertyShapeStyle", "PropertyShapeStyleDescription"), Category("Appearance"), DisplayName("ShapeStyle")]
        public ExpressionInfo ShapeStyle
        {
            get { return ((ShapeBase) ReportItem).ShapeStyle; }
            set { ((ShapeBase) ReportItem).ShapeStyle = value; }
        }

        #endregion
        /// <summary>
        /// Evaluates ShapeStyle to text and parses it as a ShapeStyle value, with case-sensitive
        /// matching. "Ellipse" gives true, while "ellipse", a null or empty result, or text naming
        /// no member gives false.
        /// </summary>
        internal bool IsEllipse
        {
            get
            {
                var shapeStyle = Evaluator.EvaluateAsString(ShapeStyle);
                return Enum.TryParse(shapeStyle, out PageReportModel.ShapeStyle parsedStyle) ? parsedStyle == PageReportModel.ShapeStyle.Ellipse : false;
            }
        }

        /// <summary>
        /// Uses the same evaluation as IsEllipse but is true only for Rectangle; both properties
        /// are false when the style text does not parse.
        /// </summary>
        internal bool IsRectangle
        {
            get
            {
                var shapeStyle = Evaluator.EvaluateAsString(ShapeStyle);
                return Enum.TryParse(shapeStyle, out PageReportModel.ShapeStyle parsedStyle) ? parsedStyle == PageReportModel.ShapeStyle.Rectangle : false;
            }
        }

        /// <override></override>
        internal override bool IsTransparent
        {
            get { return IsTransparentItem(); }
        }

        /// <override></override>
        internal override bool IsTransparentParent
        {
            get { return IsParentsTransparent(); }
        }

        /// <override></override>
        protected override ComponentBorders InitializeBorderStyles()
        {
            // All four sides use the default border width converted to display units: left and
            // right as widths, top and bottom as heights. The same color and style apply to every
            // side.
            var width = new Length(Evaluator.EvaluateAsString(this.StyleDesigner.ComputedStyle.BorderWidth.Default));
            var left = ConversionService.ToDisplayWidth(width);
            var top = ConversionService.ToDisplayHeight(width);
            var right = ConversionService.ToDisplayWidth(width);
            var bottom = ConversionService.ToDisplayHeight(width);
            var color = GetColorFromExpression(this.StyleDesigner.ComputedStyle.BorderColor.Default);
            var style = GetBorderStyleFromExpression(this.StyleDesigner.ComputedStyle.BorderStyle.Default);
            return new ComponentBorders(left, top, right, bottom, style, style, style, style, color, color, color, color, true);
        }

        /// <summary>
        /// Returns the evaluated text unchanged, with no check that it names a valid border style.
        /// </summary>
        private string GetBorderStyleFromExpression(ExpressionInfo info)
        {
            return Evaluator.EvaluateAsString(info);
        }

        /// <summary>
        /// A null expression, or one that evaluates to empty text, gives Color.Empty. Any other
        /// text goes to ColorTranslator.FromHtml, which accepts forms such as "#FF0000" or named
        /// colors such as "Red".
        /// </summary>
        private Color GetColorFromExpression(ExpressionInfo info)
        {
            if (info == null)
                return Color.Empty;
            string value = Evaluator.EvaluateAsString(info);
            if (!string.IsNullOrEmpty(value))
                return ColorTranslator.FromHtml(value);

            return Color.Empty;
        }

        /// <override></override>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Radius clamping applies only to changes of this component's own members that
            // DesignerHelper.GetSynchSize reports as size-related.
            if (e != null && e.Component == Component && e.Member != null)
            { 
                if (DesignerHelper.GetSynchSize(e.Member))
                {
                    // The largest allowed radius is half the shorter side, in twips. For a 2in by
                    // 1in shape, 2880 and 1440 twips give a limit of 720 twips, which is 0.5in.
                    var min = Min(ReportItem.Width.ToTwips(), ReportItem.Height.ToTwips()) / 2f;
                    var changeColorValues = false;
                    // rr is built by the RoundingRadius getter. Each corner that
                    // ClipRoundingRadius shortens is replaced in rr, and changeColorValues becomes
                    // true as soon as any corner changes.
                    var rr = RoundingRadius;
                    ExpressionInfo expression = rr.Default;
                    if (ClipRoundingRadius(min, ref expression, ref changeColorValues))
                    {
                        rr.Default = expression;
                    }
                    expression = rr.TopLeft;
                    if (ClipRoundingRadius(min, ref expression, ref changeColorValues))
                    {
                        rr.TopLeft = expression;
                    }
                    expression = rr.TopRight;
                    if (ClipRoundingRadius(min, ref expression, ref changeColorValues))
                    {
                        rr.TopRight = expression;
                    }
                    expression = rr.BottomLeft;
                    if (ClipRoundingRadius(min, ref expression, ref changeColorValues))
                    {
                        rr.BottomLeft = expression;
                    }
                    expression = rr.BottomRight;
                    if (ClipRoundingRadius(min, ref expression, ref changeColorValues))
                    {
                        rr.BottomRight = expression;
                    }
                    
                    // A single SetRoundingRadius call writes all clamped corners, so one undo unit
                    // covers every one of them.
                    if (changeColorValues)
                        SetRoundingRadius(rr);
                }
            }
            if (e != null && e.Component == Component && e.Member != null)
            {
                // A ShapeStyle change, matched case-insensitively by member name, sets all five
                // radii to empty expressions and writes them through SetRoundingRadius.
                if (String.Compare(e.Member.Name, "ShapeStyle", true, CultureInfo.InvariantCulture) == 0)
                {
                    var rr = RoundingRadius;
                    rr.Default = rr.BottomLeft = rr.BottomRight = rr.TopRight = rr.TopLeft = ExpressionInfo.FromString(String.Empty);
                    SetRoundingRadius(rr);
                }
            }
            // The background cache is marked dirty when this component changes, when its style
            // designer changes, or when a style sheet designer changes while the item has a style
            // name.
            var styleDesignerChanged = e != null && IsComponentStyleDesigner(e.Component);
            if (e != null && (e.Component == Component || styleDesignerChanged ||
                e.Component is StyleSheetDesigner && HasStyleName()))
            {
                SetBackgroundCacheDirty();

                // Style and style sheet changes both set _styleChanged, but rendering objects are
                // deleted only when the item's own style designer changed.
                if (styleDesignerChanged || e.Component is StyleSheetDesigner)
                {
                    _styleChanged = true;
                    if (styleDesignerChanged)
                        DeleteRenderingObjects();
                }
            }
            // Base handling runs after all of the shape-specific updates above.
            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// Unless an undo is being applied, this records an undo unit holding the current radii,
        /// read through RoundingRadius, and the new rr. The unit must be built before
        /// SetShadowProperty runs, because after that the getter returns the new values.
        /// </summary>
        private void SetRoundingRadius(DesignRoundingRadius rr)
        {
            if (UndoService != null)
            {
                if (!UndoService.UndoInProgress)
                {
                    // Undo recording is forced on for this one unit, and the previous Enabled
                    // value is restored afterwards.
                    bool savedValue = UndoService.Enabled;
                    UndoService.Enabled = true;
                    UndoService.AddUndoUnit(new RoundingRadiusUndoUnit(Component, ShadowProperties["RoundingRadius"], RoundingRadius, rr));
                    UndoService.Enabled = savedValue;
                }
            }
            SetShadowProperty("RoundingRadius", rr);
        }

        /// <summary>
        /// Shortens a constant radius expression to clipValue twips, keeping its original unit, and
        /// returns true only in that case; null or non-constant expressions are left alone. changed
        /// is only ever set and never cleared, so across several calls it reports whether any of
        /// them clipped.
        /// </summary>
        private bool ClipRoundingRadius(float clipValue, ref ExpressionInfo info, ref bool changed)
        {
            if (info != null)
            {
                if (info.IsConstant)
                {
                    var value = Evaluator.EvaluateAsLength(info);
                    // With clipValue at 720 twips, "1in" (1440 twips) is rewritten as 720 twips
                    // expressed in inches, while "0.25in" (360 twips) is kept as it is.
                    if (value.ToTwips() > clipValue)
                    {
                        info = (ExpressionInfo)Length.FromTwips(clipValue, value.OriginalUnit).ToString(CultureInfo.InvariantCulture);
                        changed = true;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
