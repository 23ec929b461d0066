/*
 * A design-time base for custom report items. It paints each item as a white box with a silver
 * border and leaves the glyph inside it to subclasses. It merges descriptors that subclasses add
 * into the property grid, and it evaluates style expressions into line, fill and text styles.
 * Initialize calls AddCustomProperties, which fills the shared descriptor collection, and
 * PostFilterProperties later copies that collection, so only descriptors added by then appear. The
 * change service and the expression evaluator are fetched from the component's site on first use
 * and cached. With no evaluator, every evaluation yields null, and the typed helpers then convert
 * that null.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract partial class ReportItemDesignerBase : CustomReportItemDesigner
    {
        #region Fields

        /// <summary>
        /// Filled by subclasses in AddCustomProperties and read by PostFilterProperties; created
        /// once in the constructor, so it is never null.
        /// </summary>
        private readonly DesignerPropertyCollection _properties;
        private IComponentChangeService _componentChangeService;
        private IExpressionEvaluatorService _evaluator;
        /// <summary>
        /// Reference value for IsEmptyExpression: an expression is treated as empty when it equals
        /// the one built from a null string.
        /// </summary>
        private static readonly ExpressionInfo EmptyExpression = ExpressionInfo.FromString(null);

        internal const string DocumentMapLabelPropertyName = "Label";
        internal const string BookmarkIDPropertyName = "Bookmark";
        internal const string NamePropertyName = "Name";
        internal const string TooltipPropertyName = "ToolTip";
        internal const string DataElementNamePropertyName = "DataElementName";
        internal const string DataElementOutputPropertyName = "DataElementOutput";

        #endregion

        #region Constructor

        protected ReportItemDesignerBase()
        {
            _properties = new DesignerPropertyCollection();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base property so callers in this assembly get the item as a CustomReportItem
        /// without casting.
        /// </summary>
        internal new CustomReportItem ReportItem
        {
            get { return base.ReportItem; }
        }

        internal DesignerPropertyCollection DesignerCustomProperties
        {
            get { return _properties; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Called once per component lifetime to set the component this designer is parented to.
        /// </summary>
        /// <param name="component">The IComponent this designer is attached to.</param>
        public override void Initialize(IComponent component)
        {
            // Reads the site name before base initialization, so the component must already be
            // sited or this line throws a NullReferenceException.
            this.AccessibleName = component.Site.Name;
            base.Initialize(component);
            // Runs after base initialization, so subclass code in AddCustomProperties that reads
            // ReportItem or site services sees the attached component.
            AddCustomProperties();
        }

        /// <summary>
        /// Called when the designer is initialized at design-time.
        /// This method makes it simple to add or remove custom properties from the underlying Component.
        /// </summary>
        protected abstract void AddCustomProperties();

        /// <summary>
        /// Adds the designer's custom property descriptors to the given properties.
        /// </summary>
        public sealed override void PostFilterProperties(IDictionary properties)
        {
            base.PostFilterProperties(properties);
            foreach (PropertyDescriptor property in DesignerCustomProperties.PropertyDescriptors)
            {
                // Assignment by name replaces any descriptor the base already put under the same
                // key, so a custom property overrides a standard one instead of being added twice.
                properties[property.Name] = property;
            }
        }

        protected IComponentChangeService ComponentChangeService
        {
            get
            {
                // Lookup is retried on each access while the item has no site, because only a
                // found service is cached.
                if (_componentChangeService == null)
                {
                    ISite site = ReportItem.Site;
                    if (site != null)
                    {
                        _componentChangeService = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
                    }
                }
                return _componentChangeService;
            }
        }
        #endregion

        #region OnItemPaint
        protected sealed override bool OnItemPaint(PaintEventArgs pe)
        {
            // An empty or inverted clip area means there is nothing to draw, so the method returns
            // false before touching the graphics state.
            if (pe.ClipRectangle.Width <= 0 || pe.ClipRectangle.Height <= 0) return false;
            // State is saved so the clip set below is undone in finally, even when the subclass's
            // DrawGlyph throws.
            System.Drawing.Drawing2D.GraphicsState state = pe.Graphics.Save();
            try
            {
                pe.Graphics.SetClip(pe.ClipRectangle, System.Drawing.Drawing2D.CombineMode.Intersect);
                pe.Graphics.FillRectangle(Brushes.White, pe.ClipRectangle);
                Rectangle interiorRect = pe.ClipRectangle;
                // GDI+ DrawRectangle covers width+1 by height+1 pixels, so shrinking by one keeps
                // the border inside the clip; a 100x50 clip at (0,0) draws a border on columns 0
                // to 99 and rows 0 to 49.
                interiorRect.Width--;
                interiorRect.Height--;
                pe.Graphics.DrawRectangle(Pens.Silver, interiorRect);
                Rectangle imgRect = pe.ClipRectangle;
                // Shrinks the area by 2 pixels on each side so the glyph stays clear of the
                // border: a 100x50 clip at (0,0) gives the glyph (2,2) with size 96x46.
                imgRect.Inflate(-2, -2);
                DrawGlyph(pe.Graphics, imgRect);
            }
            finally
            {
                pe.Graphics.Restore(state);
            }
            return true;
        }

        protected abstract void DrawGlyph(Graphics graphics, Rectangle bounds);
        /// <summary>
        /// Switches the graphics to twips (points at scale 0.05, or 1/1440 inch) and converts pixel
        /// bounds to match: at 96 dpi the factor is 1440/96 = 15, so a 100-pixel width becomes
        /// 1500. The bounds then go through ConversionService.ReverseScale, and the graphics is
        /// scaled by ConversionService.ScalingFactor. Callers pass bounds in pixels and draw in
        /// twips afterward.
        /// </summary>
        protected void ScaleToTwipsGraphicsAndBound(Graphics graphics, ref RectangleF bounds)
        {
            graphics.PageUnit = GraphicsUnit.Point;
            graphics.PageScale = 0.05f;

            float scaleX = 1440f / graphics.DpiX;
            float scaleY = 1440f / graphics.DpiY;

            bounds.X *= scaleX;
            bounds.Y *= scaleY;

            bounds.Width *= scaleX;
            bounds.Height *= scaleY;

            bounds = ConversionService.ReverseScale(bounds);

            float factor = ConversionService.ScalingFactor;
            graphics.ScaleTransform(factor, factor);
        }

        #endregion

        internal static bool IsEmptyExpression(ExpressionInfo expr)
        {
            return EmptyExpression.Equals(expr);
        }

        #region Evaluate
        /// <summary>
        /// Resolved from the component's site on first use; stays null, and is looked up again,
        /// while there is no site or the site has no such service.
        /// </summary>
        protected IExpressionEvaluatorService Evaluator
        {
            get
            {
                if (_evaluator == null)
                {
                    _evaluator = GetEvaluatorService(Component);
                }
                return _evaluator;
            }
        }

        private static IExpressionEvaluatorService GetEvaluatorService(IComponent reportItem)
        {
            IExpressionEvaluatorService service = null;
            if (reportItem != null)
            {
                if (reportItem.Site != null)
                {
                    service = reportItem.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
                }
            }
            return service;
        }

        protected object EvaluateExpression(ExpressionInfo expression)
        {
            // Without an evaluator the result is null, which the typed helpers below receive
            // through Convert.
            if (Evaluator == null)
            {
                return null;
            }
            return Evaluator.Evaluate(expression);
        }

        protected string EvaluateStringExpression(ExpressionInfo expression)
        {
            // Convert.ToString turns a null result into an empty string, so this method never
            // returns null.
            return Convert.ToString(EvaluateExpression(expression), CultureInfo.InvariantCulture);
        }

        protected int EvaluateInt32Expression(ExpressionInfo expression)
        {
            // Empty text, including the case with no evaluator, makes Convert.ToInt32 throw a
            // FormatException; "12" gives 12.
            return Convert.ToInt32(EvaluateStringExpression(expression), CultureInfo.InvariantCulture);
        }

        protected double EvaluateDoubleExpression(ExpressionInfo expression)
        {
            // Empty text gives 0 instead of an exception; otherwise the text is parsed with
            // invariant rules, so "2.5" gives 2.5. The expression is evaluated a second time for
            // the parse.
            return EvaluateStringExpression(expression).Length > 0 ? Convert.ToDouble(EvaluateStringExpression(expression), CultureInfo.InvariantCulture) : 0;
        }

        protected bool EvaluateBooleanExpression(ExpressionInfo expression)
        {
            // Accepts "True" or "False" in any letter case; any other text, empty text included,
            // throws a FormatException.
            return Convert.ToBoolean(EvaluateStringExpression(expression), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Enum.IsDefined matches a string only against member names, case-sensitively, so numeric
        /// text or a name in the wrong case returns defaultValue. The type comes from defaultValue,
        /// which therefore must not be null.
        /// </summary>
        protected Enum EvaluateEnumExpression(ExpressionInfo expression, Enum defaultValue)
        {
            string text = EvaluateStringExpression(expression);
            Enum result = defaultValue;
            Type type = defaultValue.GetType();
            if (Enum.IsDefined(type, text))
            {
                result = (Enum)Enum.Parse(type, text);
            }
            return result;
        }
        #endregion
        #region Convert
        /// <summary>
        /// The colour starts from DefaultLineColor (Transparent if that does not parse) and is
        /// replaced by LineColor when it is set, with the earlier colour as the fallback. The width
        /// is replaced only by a constant LineWidth that parses as a valid Length, so data-bound
        /// widths show the default at design time.
        /// </summary>
        internal LineStyle EvaluateDesignLineStyle(LineProperties boxProperties)
        {
            var lineColor = ColorExtension.ToColor(DesignerHelpers.Evaluate<string>(Evaluator, boxProperties.DefaultLineColor), Color.Transparent);
            if (boxProperties.LineColor != null)
            {
                lineColor = ColorExtension.ToColor(DesignerHelpers.Evaluate<string>(Evaluator, boxProperties.LineColor), lineColor);
            }

            string lineWidth = EvaluateStringExpression((boxProperties.DefaultLineWidth));
            if (boxProperties.LineWidth != null && boxProperties.LineWidth.IsConstant)
            {
                Length tmpLen = (Length)EvaluateStringExpression(boxProperties.LineWidth);
                if (tmpLen.IsValid)
                {
                    lineWidth = tmpLen.ToString(CultureInfo.InvariantCulture);
                }
            }
            return new LineStyle(lineColor, (Length)lineWidth);
        }

        /// <summary>
        /// The gradient style and colours follow the same order of default first, then override.
        /// The override style is used only when it is a constant expression, while FillColor is
        /// evaluated whenever it is present. With GradientType.None the end colours are never
        /// evaluated and a solid fill is returned.
        /// </summary>
        internal FillStyle EvaluateDesignFillStyle(GradientProperties fill)
        {
            GradientType gradientStyle = (GradientType)EvaluateEnumExpression(fill.DefaultGradientStyle, GradientType.None);
            if (fill.GradientStyle != null && fill.GradientStyle.IsConstant)
            {
                gradientStyle = (GradientType)EvaluateEnumExpression(fill.GradientStyle, gradientStyle);
            }
            Color color = ColorExtension.ToColor(DesignerHelpers.Evaluate<string>(Evaluator, fill.DefaultFillColor), Color.Transparent);
            color = ColorExtension.ToColor(DesignerHelpers.Evaluate<string>(Evaluator, fill.FillColor), color);
            if (gradientStyle == GradientType.None)
            {
                return new FillStyle(color);
            }
            Color gradientEndColor = ColorExtension.ToColor(DesignerHelpers.Evaluate<string>(Evaluator, fill.DefaultGradientEndColor), Color.Transparent);
            gradientEndColor = ColorExtension.ToColor(DesignerHelpers.Evaluate<string>(Evaluator, fill.GradientEndColor), gradientEndColor);
            return new FillStyle(gradientStyle, color, gradientEndColor);
        }

        /// <summary>
        /// Family, size and style each fall back to their defaults unless the override is a
        /// constant expression, and the size also needs a valid Length. The font colour defaults to
        /// Black, and a non-null FontColor is trimmed before parsing, with the previous colour as
        /// the fallback.
        /// </summary>
        internal TextStyle EvaluateDesignTextStyle(FontProperties textProperties)
        {
            string fontFamily = EvaluateStringExpression(textProperties.DefaultFontFamily);
            if (textProperties.FontFamily != null && textProperties.FontFamily.IsConstant)
            {
                fontFamily = EvaluateStringExpression(textProperties.FontFamily);
            }
            string fontSize = EvaluateStringExpression(textProperties.DefaultFontSize);
            if (textProperties.FontSize != null && textProperties.FontSize.IsConstant)
            {
                if (((Length)EvaluateStringExpression(textProperties.FontSize)).IsValid)
                    fontSize = EvaluateStringExpression(textProperties.FontSize);
            }
            FontStyleEx fontStyle = (FontStyleEx)EvaluateEnumExpression(textProperties.DefaultFontStyle, FontStyleEx.Regular);
            if (textProperties.FontStyle != null && textProperties.FontStyle.IsConstant)
            {
                fontStyle = (FontStyleEx)EvaluateEnumExpression(textProperties.FontStyle, fontStyle);
            }
            Color fontColor = ColorExtension.ToColor(DesignerHelpers.Evaluate<string>(Evaluator, textProperties.DefaultFontColor), Color.Black);
            string fontColorValue = DesignerHelpers.Evaluate<string>(Evaluator, textProperties.FontColor);
            fontColor = fontColorValue == null ? fontColor : ColorExtension.ToColor(fontColorValue.Trim(), fontColor);
            return new TextStyle(fontFamily, (Length)fontSize, fontStyle, fontColor);
        }
        #endregion
    }
}
