/*
 * Defines the JSON coder for input text field controls. A Control and Location base is extended
 * with one Prop entry per property, and each entry pairs a JSON key with a getter and a value
 * coder that carries the default. Most properties map directly. The currency culture travels as
 * its culture name, and the control's single Font is split into six JSON keys whose setters each
 * rebuild the Font from the current one. End closes the chain into the finished coder.
 */
using System.Globalization;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.JsonCoders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coders;
using static GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.ReportControlCoders;
using Encoder = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.Coder<GrapeCity.ActiveReports.SectionReportModel.InputFieldText>;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    internal static class InputFieldTextMap
    {
        /// <summary>
        /// The CurrencyCulture entry writes the culture's name, or null when no culture is set. On
        /// decode it passes the name through Culture, so an unknown name gives a null culture
        /// instead of an exception. Each font setter builds a new Font from the current name, size
        /// and style with one part replaced. Bold, italic, underline and strikeout are set or
        /// cleared as flags, so with a Bold|Italic style a false FontWeight leaves Italic.
        /// FontWeight and FontStyle are written as the strings Normal/Bold and Normal/Italic.
        /// </summary>
        public static readonly Encoder Instance = ReportControlCoders.Location(ReportControlCoders.Control(Class<InputFieldText>(), "InputFieldText"))
                .Prop("TabIndex", c => c.TabIndex, Int32DefZero)
                .Prop("FieldName", c => c.FieldName, OptionalString)
                .Prop("Required", c => c.Required, BoolDefFalse)
                .Prop("ReadOnly", c => c.ReadOnly, BoolDefFalse)
                .Prop("BackColor", c => c.BackColor, Color(System.Drawing.Color.Transparent))
                .Prop("ForeColor", c => c.ForeColor, Color(System.Drawing.Color.Black))
                .Prop("BorderColor", c => c.BorderColor, Color(System.Drawing.Color.Black))
                .Prop("BorderWidth", c => c.BorderWidth, Coders.Default(Float, 1f))
                .Prop("BorderStyle", c => c.BorderStyle, Enum(InputBorderStyle.Solid))
                .Prop("Text", c => c.Text, OptionalString)
                .Prop("OutputFormat", c => c.OutputFormat, OptionalString)
                .Prop("Alignment", c => c.Alignment, Enum(InputTextAlign.Left))
                .Prop("Password", c => c.Password, BoolDefFalse)
                .Prop("CurrencyCulture", c => c.CurrencyCulture?.Name, (b, i) => b.CurrencyCulture = Culture(i), OptionalString)
                .Prop("MaxLength", c => c.MaxLength, Int32DefZero)
                .Prop("MultiLine", c => c.MultiLine, BoolDefFalse)
                .Prop("SpellCheck", c => c.SpellCheck, BoolDefFalse)
                .Prop("Readonly", x => x.ReadOnly, BoolDefFalse)

                //Font

                .Prop(
                    "FontFamily",
                    c => c.Font.Name,
                    (b, i) => b.Font = new GrapeCity.ActiveReports.Document.Drawing.Font(
                        i,
                        b.Font.Size,
                        b.Font.Style),
                    Coders.Default<string>(String, "Arial"))

                .Prop(
                    "FontSize",
                    c => c.Font.Size,
                    (b, i) => b.Font = (new GrapeCity.ActiveReports.Document.Drawing.Font(
                        b.Font.Name,
                        i,
                        b.Font.Style)),
                    Coders.Default(StyleCoder.StringPt, 8f))

                .Prop(
                    "FontWeight",
                    c => c.Font.Bold,
                    (b, i) => b.Font = new GrapeCity.ActiveReports.Document.Drawing.Font(
                    b.Font.Name,
                    b.Font.Size,
                    i ?
                        b.Font.Style | FontStyle.Bold :
                        b.Font.Style & ~FontStyle.Bold),
                    Coders.Default(BoolAsString("Normal", "Bold"), false))

                .Prop(
                    "FontStyle",
                    c => c.Font.Italic,
                    (b, i) => b.Font = new GrapeCity.ActiveReports.Document.Drawing.Font(
                    b.Font.Name,
                    b.Font.Size,
                    i ?
                        b.Font.Style | FontStyle.Italic :
                        b.Font.Style & ~FontStyle.Italic),
                    Coders.Default(BoolAsString("Normal", "Italic"), false))

                .Prop(
                    "FontUnderline",
                    c => c.Font.Underline,
                    (b, i) => b.Font = new GrapeCity.ActiveReports.Document.Drawing.Font(
                    b.Font.Name,
                    b.Font.Size,
                    i ?
                        b.Font.Style | FontStyle.Underline :
                        b.Font.Style & ~FontStyle.Underline),
                    BoolDefFalse)

                .Prop(
                    "FontLinethrough",
                    c => c.Font.Strikeout,
                    (b, i) => b.Font = new GrapeCity.ActiveReports.Document.Drawing.Font(
                    b.Font.Name,
                    b.Font.Size,
                    i ?
                        b.Font.Style | FontStyle.Strikeout :
                        b.Font.Style & ~FontStyle.Strikeout),
                    BoolDefFalse)

                .End();

        #region Culture

        /// <summary>
        /// Turns a culture name into a CultureInfo and returns null for any name the constructor
        /// rejects, including null. A bad CurrencyCulture value in the JSON therefore cannot make
        /// this property's decode throw.
        /// </summary>
        private static CultureInfo Culture(string name)
        {
            try
            {
                return new CultureInfo(name);
            }
            catch
            {
                // Catch any and all exceptions and simply return a default value instead
            }

            // Reached only when the CultureInfo constructor threw.
            return null;
        }
        #endregion
    }
}
