/*
 * Provides design-time behaviour for a Shape report item. Shadow properties for rounding radius,
 * shape style and accessible description read and write the underlying Shape model, and a lazily
 * built glyph paints the body clipped to an ellipse or the designer clip path. OnComponentChanged
 * keeps the model consistent after edits: it clamps constant corner radii to half the shorter side
 * when GetSynchSize flags the changed member, resets the radii when ShapeStyle changes, and
 * invalidates cached background and style state. Radius changes go through SetRoundingRadius so
 * they become one undo unit. A nested action list builds the smart panel items and reopens the
 * panel on two command IDs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class ShapeDesigner : ReportItemDesigner, IReportItemDesignerHost, IWizardProvider
    {
        /// <summary>
        /// StyleProperties returns this one static array on every call, so all instances and
        /// callers share it.
        /// </summary>
        private static readonly Styles[] StylesArray = new[]
        {
            Styles.BackgroundColor,
            Styles.BackgroundImage,
            Styles.StyleName,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth,
        };
        /// <summary>
        /// Created on the first ControlGlyph read and reused after that.
        /// </summary>
        private ShapeGlyph _controlGlyph;
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The component must be sited here, because its site name becomes the accessible name.
            AccessibleName = component.Site.Name;
            // Supplies the smart panel entries built by ShapeActionList.
            ActionLists.Add(new ShapeActionList(this));
        }

        protected override void InitializeStyleDesigner()
        {
            StyleDesigner.SetRdl2008();
            StyleDesigner.SetBordersNotExpandableTypeConverters();
        }

        #region Override
        public override Glyph ControlGlyph
        {
            get
            {
                // Lazy creation means the glyph is built only after Initialize has given the
                // designer its BehaviorService.
                return _controlGlyph ?? (_controlGlyph = new ShapeGlyph(this));
            }
        }

        private sealed class ShapeGlyph : ControlBodyGlyph
        {
            private readonly ShapeDesigner _designer;

            public ShapeGlyph(ShapeDesigner shapeDesigner)
                : base(shapeDesigner.BehaviorService, shapeDesigner, null)
            {
                _designer = shapeDesigner;
                Behavior = new PlaceHolderBehavior(shapeDesigner);
            }

            public override void Paint(PaintEventArgs pe)
            {
                // A selection-only pass skips the shape fill entirely and lets the base glyph draw
                // the selection.
                if (PaintSelectionOnly(pe))
                {
                    base.Paint(pe);
                    return;
                }
                var isEllipse = _designer.IsEllipse;

                // Refreshes the designer's cached background for the current Bounds before any
                // fill below.
                _designer.UpdateBackgroundCache(pe.Graphics, Bounds);

                GraphicsPath path;
                if (isEllipse)
                {
                    path = new GraphicsPath();
                    // The ellipse is fitted to the clip rectangle of this paint pass, not to
                    // ControlBounds.
                    path.AddEllipse(pe.ClipRectangle);
                }
                else
                {
                    // The result may be null, and the null check below then paints without any
                    // extra clip.
                    path = DesignerUtilities.GetClipPathForDesigner(_designer, pe.Graphics, pe.ClipRectangle);
                }
                GraphicsState gs = null;
                if (path != null)
                {
                    // The state is saved before SetClip so the Restore further down removes the
                    // intersected clip; gs stays null when there is no path, so nothing is
                    // restored.
                    gs = pe.Graphics.Save();
                    pe.Graphics.SetClip(path, CombineMode.Intersect);
                }

                if (!_designer.IsTransparent)
                    pe.Graphics.FillRectangle(BackgroundBrush, path != null ? pe.ClipRectangle : ControlBounds);

                // A transparent item with transparent parents has the body's background image
                // painted through its bounds, so the item shows what lies behind it.
                if (_designer.IsTransparent && _designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
                {
                    DesignerUtilities.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, pe.ClipRectangle, ControlBounds);
                }
                else if (!_designer.IsTransparent)
                    pe.Graphics.FillRectangle(GetParentBrush(_designer), pe.ClipRectangle);

                // The item's own background image is drawn last, positioned against Bounds rather
                // than ControlBounds.
                if (_designer.DesignBackgroundImage != null)
                {
                    DesignerUtilities.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.DesignBackgroundImage, pe.ClipRectangle, Bounds);
                }

                if (gs != null)
                {
                    pe.Graphics.Restore(gs);
                }
                // Runs after the graphics state is restored, so the base drawing is not limited to
                // the shape path.
                base.Paint(pe);
            }
        }

        internal override bool IsTransparent
        {
            get
            {
                return IsTransparentItem();
            }
        }

        internal override bool IsTransparentParent
        {
            get
            {
                return IsParentsTransparent();
            }
        }

        /// <summary>
        /// Evaluates the default border width once, converts it to display width for the left and
        /// right sides and to display height for the top and bottom, and uses one colour and one
        /// style for all four sides.
        /// </summary>
        protected override ComponentBorders InitializeBorderStyles()
        {
            var defWidth = new Length(Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.BorderWidth.Default));
            var left = ConversionService.ToDisplayWidth(defWidth);
            var top = ConversionService.ToDisplayHeight(defWidth);
            var right = ConversionService.ToDisplayWidth(defWidth);
            var bottom = ConversionService.ToDisplayHeight(defWidth);
            var color = GetColorFromExpression(StyleDesigner.ComputedStyle.BorderColor.Default);
            var borderStyle = GetBorderStyleFromExpression(StyleDesigner.ComputedStyle.BorderStyle.Default);
            return new ComponentBorders(left, top, right, bottom, borderStyle, borderStyle, borderStyle,
                borderStyle, color, color, color, color, true);
        }

        private string GetBorderStyleFromExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expressionInfo)
        {
            return Evaluator.EvaluateAsString(expressionInfo);
        }

        /// <summary>
        /// A null expression, or one that evaluates to an empty string, gives Color.Empty; any
        /// other string goes through ColorTranslator.FromHtml, which accepts both named colours and
        /// hex forms.
        /// </summary>
        private Color GetColorFromExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo borderColor)
        {
            if (borderColor == null)
            {
                return Color.Empty;
            }
            var color = Evaluator.EvaluateAsString(borderColor);
            if (!string.IsNullOrEmpty(color))
            {
                return ColorTranslator.FromHtml(color);
            }
            return Color.Empty;
        }

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            bool isComponentChangedEvent;
            if (e != null && e.Component == Component && e.Member != null)
            {
                // Example: Width 2880 twips and Height 1440 twips give maxRadius 720; a constant 1
                // inch corner (1440 twips) is rewritten as 720 twips, that is 0.5 inch, in its
                // original unit.
                if (DesignerUtilities.GetSynchSize(e.Member))
                {
                    var maxRadius = Math.Min(ReportItem.Width.ToTwips(), ReportItem.Height.ToTwips()) / 2f;
                    // Set by any corner that is clipped, so SetRoundingRadius runs at most once
                    // and records a single undo unit for all five values.
                    var commit = false;
                    // The getter builds a new DesignRoundingRadius, so the edits below change this
                    // copy and reach the model only through SetRoundingRadius.
                    var radius = RoundingRadius;
                    var expression = radius.Default;
                    if (ClipRoundingRadius(maxRadius, ref expression, ref commit))
                    {
                        radius.Default = expression;
                    }
                    expression = radius.TopLeft;
                    if (ClipRoundingRadius(maxRadius, ref expression, ref commit))
                    {
                        radius.TopLeft = expression;
                    }
                    expression = radius.TopRight;
                    if (ClipRoundingRadius(maxRadius, ref expression, ref commit))
                    {
                        radius.TopRight = expression;
                    }
                    expression = radius.BottomLeft;
                    if (ClipRoundingRadius(maxRadius, ref expression, ref commit))
                    {
                        radius.BottomLeft = expression;
                    }
                    expression = radius.BottomRight;
                    if (ClipRoundingRadius(maxRadius, ref expression, ref commit))
                    {
                        radius.BottomRight = expression;
                    }
                    if (commit)
                    {
                        SetRoundingRadius(radius);
                    }
                }
            }
            // Runs after the clamping step; on a ShapeStyle change, matched case-insensitively,
            // the reset below wins over any clamped values.
            if (e != null && e.Component == Component && e.Member != null &&
                string.Compare(e.Member.Name, "ShapeStyle", true, CultureInfo.InvariantCulture) == 0)
            {
                var roundingRadius = RoundingRadius;
                // A single expression instance is shared by the default and all four corners.
                var defaultExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty);
                roundingRadius.Default = defaultExpression;
                roundingRadius.TopLeft = roundingRadius.TopRight = roundingRadius.BottomLeft = roundingRadius.BottomRight = defaultExpression;
                SetRoundingRadius(roundingRadius);
            }
            // True only when the changed component is this item's own style designer.
            isComponentChangedEvent = e != null && IsComponentStyleDesigner(e.Component);
            // Because && binds tighter than ||, HasStyleName limits only the style sheet case;
            // changes to the item itself or to its style designer always mark the background cache
            // dirty.
            if (e != null && (e.Component == Component || isComponentChangedEvent || e.Component is StyleSheetDesigner && HasStyleName()))
            {
                SetBackgroundCacheDirty();
                if (isComponentChangedEvent || e.Component is StyleSheetDesigner)
                {
                    // Set for a style designer change or a style sheet change; rendering objects
                    // are dropped only for this item's own style designer.
                    _styleChanged = true;
                    if (isComponentChangedEvent)
                    {
                        DeleteRenderingObjects();
                    }
                }
            }

            // The base handler runs last, after any radius values have been written back.
            base.OnComponentChanged(sender, e);
        }

        private void SetRoundingRadius(DesignRoundingRadius roundingRadius)
        {
            if (UndoService != null)
            {
                // Recording is skipped while an undo is being replayed, so the replay does not
                // push a new unit.
                if (!UndoService.UndoInProgress)
                {
                    //save state of the undo / redo engine
                    var undoEnabled = UndoService.Enabled;
                    //set undo engine on
                    UndoService.Enabled = true;
                    // The old value is read from the model before SetShadowProperty writes the new
                    // one; the engine is switched on only for this call and then returned to its
                    // earlier state.
                    UndoService.AddUndoUnit(new PropertyChangeUndoUnit(Component, ShadowProperties["RoundingRadius"], RoundingRadius, roundingRadius));
                    //restore saved state of the undo / redo engine
                    UndoService.Enabled = undoEnabled;
                }
            }
            // The value is written whether or not an undo unit was recorded.
            SetShadowProperty("RoundingRadius", roundingRadius);
        }

        /// <summary>
        /// Returns true and sets commit only when a constant radius is strictly greater than
        /// maxRadius in twips; null or non-constant expressions and values equal to the limit are
        /// left unchanged.
        /// </summary>
        private bool ClipRoundingRadius(float maxRadius, ref GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression, ref bool commit)
        {
            if (expression != null)
            {
                if (expression.IsConstant)
                {
                    var radius = Evaluator.EvaluateAsLength(expression);
                    if (radius.ToTwips() > maxRadius)
                    {
                        expression = GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(maxRadius, radius.OriginalUnit).ToString(CultureInfo.InvariantCulture);
                        commit = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gives null when the base report item is not a Shape.
        /// </summary>
        internal GrapeCity.ActiveReports.PageReportModel.Shape ReportItem => base.ReportItem as GrapeCity.ActiveReports.PageReportModel.Shape;

        /// <summary>
        /// Lists the section headers first, then the Shape designer properties, then the general
        /// items, and finally inferred command items.
        /// </summary>
        private sealed class ShapeActionList : TextFormatCommandsBase
        {
            private readonly ShapeDesigner _shapeDesigner;

            public ShapeActionList(ShapeDesigner shapeDesigner)
                : base(shapeDesigner?.Component)
            {
                _shapeDesigner = shapeDesigner;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection
                {
                    new PlainActionItem("Appearance"),
                    new PlainActionItem("Data"),
                };

                foreach (PropertyDescriptor item in _shapeDesigner.ShadowProperties.PropertyDescriptors)
                {
                    if (IsDesignerProperty(item, typeof(Shape)))
                        items.Add(new PropertyDescriptorActionItem(item, ((item.ComponentType == typeof(ShapeDesigner)) ? _shapeDesigner : (IComponent)_shapeDesigner.ReportItem)));
                }

                foreach (DesignerActionItem generalActionListItem in _shapeDesigner.GetGeneralActionList(this))
                    items.Add(generalActionListItem);

                InferCommandItems(this, items);
                return items;
            }

            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnReportProperties(ICollection paramsIn, out ICollection paramsOut)
            {
                paramsOut = null;
                // Without a CommandID in the execution context there is nothing to dispatch, and
                // the method still reports NoError.
                CommandID command = PeekExecutionContext() as CommandID;
                if (command == null)
                    return CommandStatus.NoError;
                if (command.ID == 397 || command.ID == 28)
                {
                    if (Component != null && Component.Site != null)
                    {
                        // If the component is unsited or the service is not found, the command
                        // does nothing.
                        DesignerActionUIService actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                        if (actionUIService != null)
                        {
                            actionUIService.ShowUI(Component);
                        }
                    }
                }
                return CommandStatus.NoError;
            }
        }

        [ShadowProperty("PropertyRoundingRadius", "PropertyRoundingRadiusDescription")]
        [Category(nameof(SRCategory.Appearance))]
        [DisplayName(nameof(SROverride.RoundingRadius))]
        public DesignRoundingRadius RoundingRadius
        {
            get
            {
                // Each read copies the five model expressions into a new object.
                return new DesignRoundingRadius(ReportItem.RoundingRadius.Default, ReportItem.RoundingRadius.TopLeft, ReportItem.RoundingRadius.TopRight, ReportItem.RoundingRadius.BottomLeft, ReportItem.RoundingRadius.BottomRight);
            }
            set
            {
                ReportItem.RoundingRadius.Default = value.Default;
                ReportItem.RoundingRadius.TopLeft = value.TopLeft;
                ReportItem.RoundingRadius.TopRight = value.TopRight;
                ReportItem.RoundingRadius.BottomLeft = value.BottomLeft;
                ReportItem.RoundingRadius.BottomRight = value.BottomRight;
                // Invalidates the behavior service so that glyphs repaint with the new corners.
                BehaviorService.Invalidate();
            }
        }

        [ShadowProperty("PropertyAccessibleDescription", "PropertyAccessibleDescriptionDescription")]
        internal GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleInfo
        {
            get { return ReportItem.AccessibleDescription; }
            set { ReportItem.AccessibleDescription = value; }
        }

        /// <summary>
        /// Unlike RoundingRadius, this exposes the live model object itself rather than a copy.
        /// </summary>
        public RoundingRadius RoundingRadiusDefinition => ReportItem.RoundingRadius;

        [ShadowProperty("PropertyShapeStyle", "PropertyShapeStyleDescription")]
        [Category(nameof(SRCategory.Appearance))]
        [DisplayName(nameof(SROverride.ShapeStyle))]
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ShapeStyle
        {
            get
            {
                return ReportItem.ShapeStyle;
            }
            set
            {
                ReportItem.ShapeStyle = value;
            }
        }

        internal bool IsEllipse
        {
            get
            {
                // An empty result or a string that Enum.TryParse cannot map, case-sensitively,
                // gives false; numeric strings also parse.
                var shapeStyle = Evaluator.EvaluateAsString(ShapeStyle);
                if(!string.IsNullOrEmpty(shapeStyle))
                {
                    if (Enum.TryParse(shapeStyle, out GrapeCity.ActiveReports.PageReportModel.ShapeStyle result))
                    {
                        return result == GrapeCity.ActiveReports.PageReportModel.ShapeStyle.Ellipse;
                    }
                }
                return false;
            }
        }

        internal bool IsRectangle
        {
            get
            {
                // Same evaluation as IsEllipse, so both properties are false for any other style
                // or any style that cannot be parsed.
                var shapeStyle = Evaluator.EvaluateAsString(ShapeStyle);
                if(!string.IsNullOrEmpty(shapeStyle))
                {
                    GrapeCity.ActiveReports.PageReportModel.ShapeStyle style;
                    if(Enum.TryParse(shapeStyle, out style))
                    {
                        return style == GrapeCity.ActiveReports.PageReportModel.ShapeStyle.Rectangle;
                    }
                }

                return false;
            }
        }

        public override void CopyReportItemProperties(GrapeCity.ActiveReports.PageReportModel.ReportItem fromItem)
        {
        }

        public override Styles[] StyleProperties
        {
            get
            {
                // Returns the shared static array.
                return StylesArray;
            }
        }

        #endregion Override
        public IWizardNavigator CreateWizard()
        {
            // Passes this designer to the home-page shape wizard factory.
            return RectangleWizard.CreateHomePageShapeWizard(this);
        }
    }
}
