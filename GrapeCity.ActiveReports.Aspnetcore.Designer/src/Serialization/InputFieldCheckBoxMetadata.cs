/*
 * Maps fillable check-box input fields to JSON through one static coder that stacks the common
 * control entries, location entries and check-box properties. Each property has a fallback: zero
 * tab index, false flags, transparent background, black text and border, border width 1, check
 * size 10, and the default value of each enum for border and check style.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization {
    using System;
    using GrapeCity.ActiveReports.Document.Section;
    using GrapeCity.ActiveReports.SectionReportModel;
    using System.Drawing;

    internal static class InputFieldCheckBoxMetadata {
        /// <summary>
        /// Unlike the cross-section coders, this one wraps the control coder in
        /// ReportControlCoders.Location before the entries below are added. FieldName uses the
        /// optional string coder rather than Coders.String.
        /// </summary>
        public static readonly Coder<InputFieldCheckBox> Instance = ReportControlCoders.Location(ReportControlCoders.Control<InputFieldCheckBox>(JsonCoders.Class<InputFieldCheckBox>(), "InputFieldCheckBox"))
            .Prop<int>("TabIndex", c => c.TabIndex, Coders.Int32DefZero)
            .Prop<string>("FieldName", c => c.FieldName, Coders.OptionalString)
            .Prop<bool>("Required", c => c.Required, Coders.BoolDefFalse)
            .Prop<bool>("ReadOnly", c => c.ReadOnly, Coders.BoolDefFalse)
            .Prop<Color>("BackColor", c => c.BackColor, Coders.Color(Color.Transparent))
            .Prop<Color>("ForeColor", c => c.ForeColor, Coders.Color(Color.Black))
            .Prop<Color>("BorderColor", c => c.BorderColor, Coders.Color(Color.Black))
            .Prop<float>("BorderWidth", c => c.BorderWidth, Coders.Default(Coders.Float, 1F))
            .Prop<InputBorderStyle>("BorderStyle", c => c.BorderStyle, Coders.Enum(default(InputBorderStyle)))
            .Prop<bool>("Checked", c => c.Checked, Coders.BoolDefFalse)
            .Prop<float>("CheckSize", c => c.CheckSize, Coders.Default(Coders.Float, 10F))
            .Prop<InputCheckStyle>("CheckStyle", c => c.CheckStyle, Coders.Enum(default(InputCheckStyle)))
            .Prop<bool>("Readonly", x => x.ReadOnly, Coders.BoolDefFalse)
            .End();
    }
}
