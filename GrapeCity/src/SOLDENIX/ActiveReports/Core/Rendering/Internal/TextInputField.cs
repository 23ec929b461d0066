/*
 * Models a text input field: it adds text-specific options read from custom properties and turns
 * the evaluated Value expression into display text. ContentValue passes Value through
 * TranslateContentValue, which chooses between extended style formatting and the formatting
 * service, while DataElementValue gives the raw value's ToString. Each of these getters evaluates
 * Value again on every read.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TextInputField : InputFieldBase, IInputTextField
    {
        public TextInputField(
            GrapeCity.ActiveReports.Rendering.Components.IReportItemProgram<GrapeCity.ActiveReports.PageReportModel.ReportItem> program,
            GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
            : base(program, dataScope)
        {
        }

        /// <summary>
        /// Defaults to an empty-string expression when no Value property is set.
        /// </summary>
        public object Value { get { return EvaluateExpression(CustomPropertyNames.Value, ExpressionInfo.EmptyString); } }

        public string ContentValue { get { return TranslateContentValue(Value); } }

        public bool Multiline { get { return CustomItem.GetCustomPropertyAsBoolean(CustomPropertyNames.Multiline, false); } }

        public bool Password { get { return CustomItem.GetCustomPropertyAsBoolean(CustomPropertyNames.Password, false); } }

        public bool SpellCheck { get { return CustomItem.GetCustomPropertyAsBoolean(CustomPropertyNames.SpellCheck, false); } }

        /// <summary>
        /// Defaults to 0 when the property is absent.
        /// </summary>
        public int MaxLength { get { return CustomItem.GetCustomPropertyAsInteger(CustomPropertyNames.MaxLength, 0); } }

        /// <summary>
        /// Hides the base member; it returns null when Value is null, and otherwise the ToString
        /// result of Value.
        /// </summary>
        public new string DataElementValue { get { return Value?.ToString(); } }

        /// <summary>
        /// Converts the value to its display text, using the extended style formatting when IStyleExtended is available
        /// and the formatting service otherwise.
        /// </summary>
        private string TranslateContentValue(object value)
        {
            // Null and database null both render as an empty string rather than being formatted.
            if (value == null || value is System.DBNull)
            {
                return string.Empty;
            }
            // String values are returned as they are, skipping any format set in the style.
            string text = value as string;
            if (text != null)
            {
                return text;
            }
            else
            {
                var fullStyle = Style;
                var extended = fullStyle as IStyleExtended;
                if (extended != null)
                {
                    // When the extended style reports that no formatting is needed, the plain
                    // ToString result is used.
                    if (!extended.NeedsFormatting)
                    {
                        return value.ToString();
                    }

                    // Formats with the style's own format and culture, without going through the
                    // formatting service.
                    return ValueFormatter.ApplyFormat(value, extended.Format, extended.Culture);
                }
                else
                {
                    // Styles that lack IStyleExtended fall back to the formatting service.
                    return Formatting.Format(value, fullStyle);
                }
            }
        }

        /// <summary>
        /// Looked up through GetService on each access rather than cached.
        /// </summary>
        private GrapeCity.ActiveReports.Rendering.Components.Interfaces.IFormattingService Formatting =>
            (GrapeCity.ActiveReports.Rendering.Components.Interfaces.IFormattingService)GetService(typeof(GrapeCity.ActiveReports.Rendering.Components.Interfaces.IFormattingService));
    }
}
