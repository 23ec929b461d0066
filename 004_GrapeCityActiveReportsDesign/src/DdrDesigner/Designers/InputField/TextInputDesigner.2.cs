/*
 * Provides the designer for a text input field. Multiline, Password, Value, MaxLength and
 * SpellCheck are stored as custom properties on the report item, and booleans and integers are
 * written back as strings. Initialize creates a TextGlyph and registers it with the behavior
 * service's default adorner so the field can be painted. GetValue and SetValue connect the same
 * "Value" entry that the glyph displays.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
    [ToolboxItem(false)]
    [Win.Internal.DesignerName("InputField")]
    [global::System.Runtime.InteropServices.Guid("21E487A7-0F8E-4E84-B4B5-CB7E590A40CF")]
    internal partial class TextInputDesigner : BaseTextInputFieldDesigner
    {
        /// <summary>
        /// Fixes the style list offered for this designer; it is assigned once for the type.
        /// </summary>
        static TextInputDesigner()
        {
            StylesArray = new Design.Styles[]
            {
                Design.Styles.BackgroundColor,
                Design.Styles.BorderColor,
                Design.Styles.BorderStyle,
                Design.Styles.BorderWidth,
                Design.Styles.Font,
                Design.Styles.Format,
                Design.Styles.TextAlign,
                Design.Styles.Color,
            };
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The glyph is created after base.Initialize because it uses this designer's
            // BehaviorService and ReportItem.
            _controlGlyph = new TextGlyph(BehaviorService, this);
            BehaviorService.AddToDefaultAdorner(_controlGlyph);
            // Invalidating right away makes the newly registered glyph paint without waiting for
            // another change.
            BehaviorService.Invalidate();
        }

        #region DesignTime Properties

        [ShadowProperty("PropertyInputMultiline", "PropertyInputMultilineDescription")]
        [DefaultValue(false)]
        [LocalizedCategory("ExportedPdf")]
        public bool Multiline
        {
            // Stored as the text of bool.ToString ("True" or "False") and read back with false as
            // the default when absent, matching DefaultValue(false).
            get { return ReportItem.GetCustomPropertyAsBoolean("Multiline", false); }
            set { ReportItem.SetCustomProperty("Multiline", value.ToString()); }
        }

        [ShadowProperty("PropertyInputPassword", "PropertyInputPasswordDescription")]
        [DefaultValue(false)]
        [LocalizedCategory("ExportedPdf")]
        public bool Password
        {
            get { return ReportItem.GetCustomPropertyAsBoolean("Password", false); }
            set { ReportItem.SetCustomProperty("Password", value.ToString()); }
        }

        [ShadowProperty("PropertyInputValue", "PropertyInputValueDescription")]
        [TypeConverter(typeof(VariantExpressionInfoConverter))]
        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Value
        {
            // The value is kept as a string custom property and exposed as an expression.
            get { return ReportItem.GetCustomPropertyAsString("Value"); }
            set { ReportItem.SetCustomProperty("Value", value); }
        }

        [ShadowProperty("PropertyInputMaxLength", "PropertyInputMaxLengthDescription")]
        [TypeConverter(typeof(MaxLengthConverter))]
        [DefaultValue(0)]
        [LocalizedCategory("ExportedPdf")]
        public int MaxLength
        {
            // A missing entry reads as 0, matching DefaultValue(0).
            get { return ReportItem.GetCustomPropertyAsInteger("MaxLength", 0); }
            set { ReportItem.SetCustomProperty("MaxLength", value.ToString()); }
        }

        [ShadowProperty("PropertyInputSpellCheck", "PropertyInputSpellCheckDescription")]
        [DefaultValue(false)]
        [LocalizedCategory("ExportedPdf")]
        public bool SpellCheck
        {
            get { return ReportItem.GetCustomPropertyAsBoolean("SpellCheck", false); }
            set { ReportItem.SetCustomProperty("SpellCheck", value.ToString()); }
        }

        #endregion

        public override Styles[] StyleProperties => StylesArray;

        public override string GetValue()
        {
            // An empty expression is returned as an empty string instead of its expression text.
            return !Win.Internal.DesignerHelper.IsEmptyExpression(Value) ? Value.ToString() : string.Empty;
        }

        public override void SetValue(ExpressionInfo value)
        {
            // Writes through the "Value" shadow property, the same entry TextGlyph reads when it
            // paints the field.
            SetShadowProperty("Value", value);
        }
    }
}
