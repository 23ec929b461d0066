/*
 * Provides the designer for shape report items: it paints them on the design surface, builds their
 * smart-panel action list, and keeps their corner rounding radii consistent with their size and
 * shape style. ShapeGlyph draws the body through the designer's background cache, clip helpers and
 * transparency checks. ShapeActionList gathers the Shape's designer properties and general actions
 * for the action panel. RoundingRadius reads and writes the Shape's five corner expressions, and
 * OnComponentChanged rewrites them through SetRoundingRadius so each automatic change is recorded
 * for undo. Two small editors at the end open the same action panel from a property grid.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
    using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
    using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
    using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
    using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
    [ToolboxItem(false)]
    public sealed class ShapeDesigner : ReportItemDesigner, IRoundingRadiusHolder, IWizardProvider
    {
        public override void Initialize(global::System.ComponentModel.IComponent component)
        {
            // The base call runs first, before the site name is read; the component must already
            // be sited here, or reading Site.Name throws.
            base.Initialize(component);
            AccessibleName = component.Site.Name;
            ActionLists.Add(new ShapeActionList(this));
        }

        protected override void InitializeStyleDesigner()
        {
            // Sets up the style designer with the two configuration calls the shape needs, instead
            // of the base setup.
            this.StyleDesigner.SetRdl2008();
            this.StyleDesigner.SetBordersNotExpandableTypeConverters();
        }

        public override Glyph ControlGlyph
        {
            get
            {
                // Created on first access and then reused, so every caller gets the same glyph
                // instance.
                return _controlGlyph ?? (_controlGlyph = new ShapeGlyph(this));
            }
        }

        private ShapeGlyph _controlGlyph;

        private sealed class ShapeGlyph : ControlBodyGlyph
        {
            private readonly ShapeDesigner _designer;

            public ShapeGlyph(ShapeDesigner designer)
                : base(designer.BehaviorService, designer, null)
            {
                _designer = designer;
                // Dragging the body uses move-cursor behavior, so the shape can be moved by
                // grabbing anywhere inside it.
                Behavior = new MoveCursorBehavior(designer);
            }

            public override void Paint(PaintEventArgs pe)
            {
                // When only the selection needs drawing, the base class handles it and the body
                // fill is skipped.
                if (PaintSelectionOnly(pe))
                {
                    base.Paint(pe);
                    return;
                }

                bool isEllipse = _designer.IsEllipse;

                // Refreshes the background cache for the current bounds before BackgroundBrush is
                // read below.
                _designer.UpdateBackgroundCache(pe.Graphics, Bounds);

                GraphicsPath borderClipPath;
                if (isEllipse)
                {
                    borderClipPath = new GraphicsPath();
                    // An ellipse clips to the ellipse inscribed in the clip rectangle; other
                    // styles get their clip path, possibly rounded, from the shared helper, which
                    // may return null.
                    borderClipPath.AddEllipse(pe.ClipRectangle);
                }
                else
                {
                    borderClipPath = ReportDesignHelpers.GetClipPathForDesigner(_designer, pe.Graphics, pe.ClipRectangle);
                }
                GraphicsState state = null;
                if (borderClipPath != null)
                {
                    // The graphics state is saved before the clip is narrowed and restored after
                    // the fills, so base.Paint draws without the shape clip.
                    state = pe.Graphics.Save();
                    pe.Graphics.SetClip(borderClipPath, CombineMode.Intersect);
                }

                // With a clip path the fill covers the clip rectangle and the path limits it;
                // without one the fill is limited to ControlBounds.
                pe.Graphics.FillRectangle(BackgroundBrush, borderClipPath != null ? pe.ClipRectangle : ControlBounds);

                // A transparent shape shows the body's design image when its parents are
                // transparent too. Otherwise GetParentBrush, which starts at the shape itself,
                // fills the area.
                if (_designer.IsTransparent && _designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
                {
                    ReportDesignHelpers.FillBackgroundThroughRectangle(
                        pe.Graphics,
                        _designer.MetricsProvider,
                        _designer.BodyDesigner.DesignBackgroundImage,
                        pe.ClipRectangle,
                        ControlBounds);
                }
                else
                {
                    pe.Graphics.FillRectangle(ControlBodyGlyph.GetParentBrush(_designer), pe.ClipRectangle);
                }

                // The shape's own design background image is drawn last, over the parent or body
                // fill, stretched across Bounds.
                if (_designer.DesignBackgroundImage != null)
                {
                    ReportDesignHelpers.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage, pe.ClipRectangle, Bounds);
                }

                if (state != null)
                {
                    pe.Graphics.Restore(state);
                }

                base.Paint(pe);
            }
        }

        private sealed class ShapeActionList : TextFormattingDesigner
        {
            private readonly ShapeDesigner _shapeDesigner;

            public ShapeActionList(ShapeDesigner designer)
                : base(designer == null ? null : designer.Component)
            {
                _shapeDesigner = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                // The two header items come first, so property items can be grouped under
                // "Appearance" and "Data".
                DesignerActionItemCollection items = new DesignerActionItemCollection
                                                         {
                                                             new DesignerActionHeaderItem("Appearance"),
                                                             new DesignerActionHeaderItem("Data")
                                                         };
                foreach (PropertyDescriptor pd in _shapeDesigner.ShadowProperties.PropertyDescriptors)
                {
                    // Only descriptors that count as designer properties of Shape are shown.
                    // Shadow properties declared on ShapeDesigner, such as RoundingRadius, are
                    // bound to the designer; all others are bound to the Shape itself.
                    if (ReportComponentDesigner.IsDesignerProperty(pd, typeof (Shape)))
                    {
                        items.Add(new DesignerActionPropertyItem(pd,
                                                                 pd.ComponentType == typeof (ShapeDesigner)
                                                                     ? (IComponent)_shapeDesigner
                                                                     : _shapeDesigner.ReportItem));
                    }
                }

                foreach (DesignerActionItem item in _shapeDesigner.GetGeneralActionList(this))
                {
                    items.Add(item);
                }

                // Command items found on this action list, such as OnReportProperties, are added
                // after the property and general items.
                InferCommandItems(this, items);
                return items;
            }

            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnReportProperties(ICollection inArgs, out ICollection outResult)
            {
                outResult = null;
                // Without a CommandID in the execution context there is nothing to act on, and the
                // handler reports no error.
                CommandID cmdID = PeekExecutionContext() as CommandID;
                if (cmdID == null)
                    return CommandStatus.NoError;

                // Only command IDs 397 and 28 open the action panel. Nothing happens when the
                // component has no site or the service is missing, and the result is NoError in
                // every case.
                if (cmdID.ID == 397 || cmdID.ID == 28)
                {
                    if (Component != null && Component.Site != null)
                    {
                        DesignerActionUIService verbsService = Component.Site.GetService(typeof (DesignerActionUIService)) as DesignerActionUIService;
                        verbsService?.ShowUI(Component);
                    }
                }
                return CommandStatus.NoError;
            }
        }

        /// <summary>
        /// Style properties the shape exposes; StyleProperties returns this one shared static
        /// array.
        /// </summary>
        private static readonly Styles[] StylesArray = new[]
        {
            Styles.BackgroundColor,
            Styles.BackgroundImage,
            Styles.StyleName,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth
        };

        protected override ComponentBorders InitializeBorderStyles()
        {
            // One default border width is evaluated from its expression and converted to display
            // units for all four sides; color and style are likewise taken from single defaults
            // and repeated for every side.
            Length defaultBorderWidth = new Length(Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.BorderWidth.Default));
            int top = ConversionService.ToDisplayWidth(defaultBorderWidth);
            int bottom = ConversionService.ToDisplayHeight(defaultBorderWidth);
            int right = ConversionService.ToDisplayWidth(defaultBorderWidth);
            int left = ConversionService.ToDisplayHeight(defaultBorderWidth);
            Color color = GetColorFromExpression(StyleDesigner.ComputedStyle.BorderColor.Default);
            string style = GetBorderStyleFromExpression(StyleDesigner.ComputedStyle.BorderStyle.Default);

            return new ComponentBorders(top, bottom, right, left, style, style, style, style, 
                                        color, color, color, color, true);
        }

        private string GetBorderStyleFromExpression(ExpressionInfo expr)
        {
            return Evaluator.EvaluateAsString(expr);
        }

        private Color GetColorFromExpression(ExpressionInfo expr)
        {
            // A null expression or one that evaluates to null or empty text gives Color.Empty.
            // Other text goes through ColorTranslator.FromHtml, so "#FF0000" or "Red" both give
            // red.
            if (expr == null)
            {
                return Color.Empty;
            }
            string value = Evaluator.EvaluateAsString(expr);
            if (!string.IsNullOrEmpty(value))
            {
                return ColorTranslator.FromHtml(value);
            }
            return Color.Empty;
        }

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e != null)
                if (e.Component == Component && e.Member != null)
                    if (ReportDesignHelpers.GetSynchSize(e.Member))
                    {
                        float half = System.Math.Min(ReportItem.Width.ToTwips(), ReportItem.Height.ToTwips()) / 2;
                        bool changed = false;

                        // The getter returns a new copy, so the edits below reach the Shape only
                        // through SetRoundingRadius.
                        DesignRoundingRadius roundingRadius = RoundingRadius;

                        ExpressionInfo designRoundingRadus = roundingRadius.Default;
                        if (ClipRoundingRadius(half, ref designRoundingRadus, ref changed))
                            roundingRadius.Default = designRoundingRadus;

                        designRoundingRadus = roundingRadius.TopLeft;
                        if (ClipRoundingRadius(half, ref designRoundingRadus, ref changed))
                            roundingRadius.TopLeft = designRoundingRadus;

                        designRoundingRadus = roundingRadius.TopRight;
                        if (ClipRoundingRadius(half, ref designRoundingRadus, ref changed))
                            roundingRadius.TopRight = designRoundingRadus;

                        designRoundingRadus = roundingRadius.BottomLeft;
                        if (ClipRoundingRadius(half, ref designRoundingRadus, ref changed))
                            roundingRadius.BottomLeft = designRoundingRadus;

                        designRoundingRadus = roundingRadius.BottomRight;
                        if (ClipRoundingRadius(half, ref designRoundingRadus, ref changed))
                            roundingRadius.BottomRight = designRoundingRadus;

                        // The radius is written, and an undo unit recorded, only when at least one
                        // corner was actually clipped.
                        if (changed)
                            SetRoundingRadius(roundingRadius);
                    }

            if (e != null && e.Component == Component && e.Member != null && string.Compare(e.Member.Name, "ShapeStyle", true, CultureInfo.InvariantCulture) == 0)
            {
                DesignRoundingRadius roundingRadius = RoundingRadius;
                // Changing ShapeStyle resets the default and all four corners to empty
                // expressions, so radii set for one style do not carry over to another.
                roundingRadius.Default = roundingRadius.TopLeft = roundingRadius.TopRight = roundingRadius.BottomLeft = roundingRadius.BottomRight = ExpressionInfo.FromString(string.Empty);

                SetRoundingRadius(roundingRadius);
            }


            // The background cache is marked dirty on changes to this component, to its style
            // designer, or to a style sheet while the shape uses a named style, so the next Paint
            // rebuilds it.
            bool isComponentStyleDesigner = e != null && IsComponentStyleDesigner(e.Component);

            if (e != null && (e.Component == Component || isComponentStyleDesigner || (e.Component is StyleSheetDesigner && HasStyleName())))
            {
                SetBackgroundCacheDirty();
                
                if (isComponentStyleDesigner || e.Component is StyleSheetDesigner)
                {
                    _styleChanged = true;
                    if (isComponentStyleDesigner)
                    {
                        // Only a change in the shape's own style designer also discards the
                        // rendering objects; a style sheet change just sets the style-changed
                        // flag.
                        DeleteRenderingObjects();
                    }
                }
            }
            
            base.OnComponentChanged(sender, e);
        }

        private void SetRoundingRadius(DesignRoundingRadius roundingRadius)
        {
            if (UndoService != null)
            {
                // No undo unit is added while an undo is running. Otherwise the service is
                // switched on for the call and then set back to its earlier Enabled value.
                if (!UndoService.UndoInProgress)
                {
                    bool enabled = UndoService.Enabled;
                    UndoService.Enabled = true;
                    // The unit is built before SetShadowProperty, so the RoundingRadius getter
                    // here still gives the old value and the unit holds both old and new radii.
                    UndoService.AddUndoUnit(new ComponentChangeUndoUnit(Component, ShadowProperties["RoundingRadius"], RoundingRadius, roundingRadius));
                    UndoService.Enabled = enabled;
                }
            }
            SetShadowProperty("RoundingRadius", roundingRadius);
        }

        private bool ClipRoundingRadius(float max, ref ExpressionInfo current, ref bool changed)
        {
            // Only non-null constant expressions are clipped; computed expressions stay as
            // written, since their length is not known at design time.
            if (current != null)
                if (current.IsConstant)
                {
                    Length val = Evaluator.EvaluateAsLength(current);
                    if (val.ToTwips() > max)
                    {
                        // The capped length keeps the original unit and is stored as
                        // invariant-culture text, so it parses the same way under any locale.
                        current = Length.FromTwips(max, val.OriginalUnit).ToString(CultureInfo.InvariantCulture);
                        changed = true;
                        return true;
                    }
                }
            return false;
        }

        internal new Shape ReportItem
        {
            get { return base.ReportItem as Shape; }
        }

        public override void CopyReportItemProperties(ReportItem fromItem)
        {
        }

        public override Styles[] StyleProperties => StylesArray;

        [ShadowProperty("PropertyRoundingRadius", "PropertyRoundingRadiusDescription")]
        [Category("Appearance")]
        [DisplayName("RoundingRadius")]
        public DesignRoundingRadius RoundingRadius
        {
            get
            {
                // Each read builds a fresh DesignRoundingRadius from the Shape's five corner
                // expressions.
                return new DesignRoundingRadius(
                    ReportItem.RoundingRadius.Default, 
                    ReportItem.RoundingRadius.TopLeft, 
                    ReportItem.RoundingRadius.TopRight, 
                    ReportItem.RoundingRadius.BottomLeft, 
                    ReportItem.RoundingRadius.BottomRight);
            }
            set
            {
                ReportItem.RoundingRadius.Default = value.Default;
                ReportItem.RoundingRadius.TopLeft = value.TopLeft;
                ReportItem.RoundingRadius.TopRight = value.TopRight;
                ReportItem.RoundingRadius.BottomLeft = value.BottomLeft;
                ReportItem.RoundingRadius.BottomRight = value.BottomRight;

                // The surface is invalidated after all five corners are assigned, so the next
                // paint shows the new corners.
                BehaviorService.Invalidate();
            }
        }

        [ShadowProperty("PropertyAccessibleDescriptionName", "PropertyAccessibleDescriptionDescription")]
        [Category("Misc")]
        internal ExpressionInfo AccessibleInfo
        {
            get { return ReportItem.AccessibleDescription; }
            set { ReportItem.AccessibleDescription = value; }
        }

        /// <summary>
        /// Exposes the Shape's own RoundingRadius object directly, unlike the RoundingRadius
        /// property, which returns a copy.
        /// </summary>
        public RoundingRadius RoundingRadiusDefinition => ReportItem.RoundingRadius;

        [ShadowProperty("PropertyShapeStyle", "PropertyShapeStyleDescription")]
        [Category("Appearance")]
        [DisplayName("ShapeStyle")]
        public ExpressionInfo ShapeStyle
        {
            get { return ReportItem.ShapeStyle; }
            set { ReportItem.ShapeStyle = value; }
        }

        // Rendering not properties items, but the designer need them
        internal bool IsEllipse
        {
            get
            {
                PageReportModel.ShapeStyle style;
                // ShapeStyle is evaluated to text and parsed case-sensitively. Text that does not
                // parse, or any other style, gives false, so IsEllipse and IsRectangle can both be
                // false.
                return Enum.TryParse(Evaluator.EvaluateAsString(ShapeStyle), out style) && style == PageReportModel.ShapeStyle.Ellipse;
            }
        }

        internal bool IsRectangle
        {
            get
            {
                PageReportModel.ShapeStyle style;
                return Enum.TryParse(Evaluator.EvaluateAsString(ShapeStyle), out style) && style == PageReportModel.ShapeStyle.Rectangle;
            }
        }

        /// <summary>
        /// Both transparency checks are evaluated on every call, and ShapeGlyph.Paint uses them to
        /// choose between the body image and the parent brush.
        /// </summary>
        internal override bool IsTransparent => IsTransparentItem();

        internal override bool IsTransparentParent => IsParentsTransparent();

        public IWizardNavigator CreateWizard()
        {
            // The wizard comes from the rectangle wizard factory's shape entry point, with this
            // designer passed in.
            return RectangleWizard.CreateHomePageShapeWizard(this);
        }
    }

    /// <summary>
    /// Opens the action panel for a component when it is edited through the component editor
    /// mechanism.
    /// </summary>
    internal class SmartPanelComponentEditor : ComponentEditor
    {
        public override bool EditComponent(ITypeDescriptorContext context, object component)
        {
            IComponent component2 = component as IComponent;
            // Anything that is not an IComponent is rejected with false. For a component the
            // result is true even when no action service is available.
            if (!(component2 is IComponent))
                return false;
            InvokeSmartPanel(component2.Site, component2);
            return true;
        }

        private void InvokeSmartPanel(IServiceProvider host, IComponent component)
        {
            DesignerActionUIService service = host.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            if (service == null)
                return;
            service.ShowUI(component);
        }
    }

    internal class SmartPanelUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// A modal style makes the property grid show an ellipsis button, and clicking it calls
        /// EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IComponent comp = value as IComponent;
            // When the edited value is not a component, the grid's instance is used instead. If
            // neither is a component, false is returned as the new value.
            if (!(comp is IComponent))
            {
                if (context.Instance is IComponent)
                    comp = context.Instance as IComponent;
                else
                    return false;
            }
            InvokeSmartPanel(comp.Site, comp);
            // After the panel opens, the base editor returns the value unchanged, so the property
            // itself is not edited here.
            return base.EditValue(context, provider, value);
        }

        private void InvokeSmartPanel(IServiceProvider host, IComponent component)
        {
            // A host without an action service leaves the call with no effect.
            DesignerActionUIService service = host.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            if (service == null)
                return;
            service.ShowUI(component);
        }
    }
}
