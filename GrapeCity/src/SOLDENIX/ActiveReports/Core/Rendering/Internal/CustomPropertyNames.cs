/*
 * Names the custom property keys that input field items read from their report item definitions.
 * InputFieldBase and TextInputField pass these strings to the custom-property readers and to the
 * expression evaluator, so changing a value changes which property is looked up.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class CustomPropertyNames
    {
        public const string FieldName = "FieldName";

        public const string Readonly = "Readonly";

        public const string Required = "Required";

        public const string InputType = "InputType";

        public const string TabIndex = "TabIndex";

        public const string Text = "Text";

        public const string Checked = "Checked";

        public const string Multiline = "Multiline";

        public const string Password = "Password";

        public const string Value = "Value";

        public const string CheckStyle = "CheckStyle";

        public const string SpellCheck = "SpellCheck";

        public const string MaxLength = "MaxLength";
    }
}
