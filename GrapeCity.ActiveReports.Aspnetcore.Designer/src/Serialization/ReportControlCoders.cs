/*
 * Converts section-report controls to and from JSON. Encoding picks a per-control coder from the
 * control's runtime type. Decoding reads the node's "Type" string and sends it to the coder
 * registered under that name, throwing when the name is unknown. The extension helpers add shared
 * property groups to per-control coder builders: the type and name header, position and size, the
 * border block, and the CSS style. The "Type" string that a per-control coder writes through
 * Control must equal one of the constants in the decoder's switch, or its output cannot be read
 * back.
 */
using System;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.SectionReportModel;
using DrawingColor = System.Drawing.Color;
// The control coders under the names ComponentMap.cs and the Bindings files give them.
using ReportInfoMap = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.ReportInfoBindings;
using RichTextBoxMap = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.RichTextBoxBindings;
using ShapeMap = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.ShapeCoder;
using SubReportMap = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.SubReportCoder;
using TextBoxMap = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.TextBoxCoder;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class ReportControlCoders
    {

        // Control Type codes
        public const string BarcodeTypeName = "Barcode";
        public const string ChartTypeName = "Chart";
        public const string CheckBoxTypeName = "CheckBox";
        public const string CrossSectionBoxTypeName = "CrossSectionBox";
        public const string CrossSectionLineTypeName = "CrossSectionLine";
        public const string LabelTypeName = "Label";
        public const string LineTypeName = "Line";
        public const string PageBreakTypeName = "PageBreak";
        public const string PictureTypeName = "Picture";
        public const string ReportInfoTypeName = "ReportInfo";
        public const string RichTextBoxTypeName = "RichTextBox";
        public const string ShapeTypeName = "Shape";
        public const string SubReportTypeName = "SubReport";
        public const string TextBoxTypeName = "TextBox";
        public const string InputFieldTextName = "InputFieldText";
        public const string InputFieldCheckBoxName = "InputFieldCheckBox";

        /// <summary>
        /// Switch arms are tested from top to bottom, so a control class that derives from another
        /// listed class must come before its base to reach its own coder. A control of any unlisted
        /// type encodes to JsonValue.Nothing instead of throwing, unlike the decoder.
        /// </summary>
        private static readonly Encoder<ARControl> Encoder = b => b switch
        {
            Barcode a => BarcodePropertyMap.Instance.Encode(a),
            ChartControl a => ChartCoders.Instance.Encode(a),
            CheckBox a => CheckBoxMapping.Instance.Encode(a),
            CrossSectionBox a => CrossSectionBoxMetadata.Instance.Encode(a),
            CrossSectionLine a => CrossSectionLineMetadata.Instance.Encode(a),
            Label a => LabelMap.Instance.Encode(a),
            Line a => LineMap.Instance.Encode(a),
            PageBreak a => PageBreakMap.Instance.Encode(a),
            Picture a => PictureMap.Instance.Encode(a),
            ReportInfo a => ReportInfoMap.Instance.Encode(a),
            RichTextBox a => RichTextBoxMap.Instance.Encode(a),
            Shape a => ShapeMap.Instance.Encode(a),
            SubReport a => SubReportMap.Instance.Encode(a),
            TextBox a => TextBoxMap.Instance.Encode(a),
            InputFieldText a => InputFieldTextMap.Instance.Encode(a),
            InputFieldCheckBox a => InputFieldCheckBoxMetadata.Instance.Encode(a),
            _ => JsonValue.Nothing
        };

        /// <summary>
        /// Dispatch here depends only on the "Type" string and not on any other property of the
        /// node.
        /// </summary>
        private static readonly Projection2<ARControl> Decoder = b =>
        {
            // The node must be a JSON object: any other JSON value makes this cast throw before
            // the type name is read.
            var i = (JsonObject)b;
            var typeName = Coders.String.Decode(i["Type"]);
            // The match is an exact, case-sensitive string comparison against the constants above,
            // so "textbox" does not match "TextBox" and ends in the UnknownReportItem exception
            // for that name.
            return typeName switch
            {
                BarcodeTypeName => BarcodePropertyMap.Instance.Decode(b),
                PictureTypeName => PictureMap.Instance.Decode(b),
                TextBoxTypeName => TextBoxMap.Instance.Decode(b),
                ChartTypeName => ChartCoders.Instance.Decode(b),
                LabelTypeName => LabelMap.Instance.Decode(b),
                ShapeTypeName => ShapeMap.Instance.Decode(b),
                PageBreakTypeName => PageBreakMap.Instance.Decode(b),
                SubReportTypeName => SubReportMap.Instance.Decode(b),
                CheckBoxTypeName => CheckBoxMapping.Instance.Decode(b),
                CrossSectionBoxTypeName => CrossSectionBoxMetadata.Instance.Decode(b),
                CrossSectionLineTypeName => CrossSectionLineMetadata.Instance.Decode(b),
                LineTypeName => LineMap.Instance.Decode(b),
                ReportInfoTypeName => ReportInfoMap.Instance.Decode(b),
                RichTextBoxTypeName => RichTextBoxMap.Instance.Decode(b),
                InputFieldTextName => InputFieldTextMap.Instance.Decode(b),
                InputFieldCheckBoxName => InputFieldCheckBoxMetadata.Instance.Decode(b),
                _ => throw ReportItemException.UnknownReportItem(typeName),
            };
        };

        /// <summary>
        /// Single shared coder that pairs the type-based encoder with the name-based decoder, so a
        /// control written by Encode can be read back by Decode when both sides use the same name.
        /// </summary>
        public static readonly Coder<ARControl> Instance = new Coder<ARControl>(Encoder, Decoder);

        /// <summary>
        /// The control coder
        /// </summary>
        public static JsonCoders.CoderBuilderBase<T> Control<T>(this JsonCoders.CoderBuilderBase<T> builder, string typeName)
            where T : ARControl, new() =>
            builder.Prop("Type", _ => JsonValue.String(typeName), (_, __) => { })
                .Prop("Name", c => c.Name, Coders.String)
                .Prop("Visible", c => c.Visible, Coders.BoolDefTrue)
                .Prop("DataField", c => c.DataField, Coders.OptionalString)
                .Prop("Tag", c => c.Tag, Coders.AsString);

        /// <summary>
        /// The location coder
        /// </summary>       
        public static JsonCoders.CoderBuilderBase<T> Location<T>(this JsonCoders.CoderBuilderBase<T> builder)
            where T : ARControl, new() =>
            builder.Prop("Left", c => c.Left, InchToTwipsConversion.InchToTwipsDefZero)
                .Prop("Top", c => c.Top, InchToTwipsConversion.InchToTwipsDefZero)
                .Prop("Width", c => c.Width, InchToTwipsConversion.InchToTwipsDefZero)
                .Prop("Height", c => c.Height, InchToTwipsConversion.InchToTwipsDefZero);

        /// <summary>
        /// The border coder
        /// </summary>      
        public static JsonCoders.CoderBuilderBase<T> Border<T>(this JsonCoders.CoderBuilderBase<T> builder)
            where T : ARControl, new() =>
            ((JsonCoders.CoderBuilder<T>)builder).Sub("Border", b => b.Prop("Shadow", c => c.Border.Shadow, Coders.BoolDefFalse)
               .Prop("TopColor", c => c.Border.TopColor, Coders.Color(DrawingColor.Black))
               .Prop("RightColor", c => c.Border.RightColor, Coders.Color(DrawingColor.Black))
               .Prop("BottomColor", c => c.Border.BottomColor, Coders.Color(DrawingColor.Black))
               .Prop("LeftColor", c => c.Border.LeftColor, Coders.Color(DrawingColor.Black))
               .Prop("TopStyle", c => c.Border.TopStyle, Coders.Enum(BorderLineStyle.None))
               .Prop("RightStyle", c => c.Border.RightStyle, Coders.Enum(BorderLineStyle.None))
               .Prop("BottomStyle", c => c.Border.BottomStyle, Coders.Enum(BorderLineStyle.None))
               .Prop("LeftStyle", c => c.Border.LeftStyle, Coders.Enum(BorderLineStyle.None)));
        /// <summary>
        /// The style coder. This is a generic coder to handle CSS style for ARControls
        /// </summary>
        public static Coder<T> Style<T>(this Coder<T> coder, Func<T, (string, string)> @get, Action<T, string, string> @set) =>
            Coders.Pipe(coder,
            (c, n) =>
            {
                // The getter supplies the control's raw CSS text and its class name as a pair, and
                // both are encoded into one style node.
                var (cssText, className) = @get(c);
                // "Normal" is passed as the second argument here, and it is also the class name
                // the decoder falls back to when ClassName is absent.
                var style = StyleCoder.EncodeStyle(new MivoVia.StyleSheetRule(cssText, className), "Normal");
                // "Style" is written only when the encoded style has at least one property, so an
                // unstyled control produces no "Style" key. The cast requires the wrapped coder to
                // emit a JSON object.
                if (style.Props.Count > 0) ((JsonObject)n).Props.Add("Style", style);
            },
             (c, n) =>
             {
                 // When the key is absent, the else branch calls set with empty CSS and the
                 // "Normal" class, so a decoded control gets those values instead of keeping
                 // whatever it held before.
                 if (((JsonObject)n).Props.TryGetValue("Style", out var styleNode))
                 {
                     // A "Style" value that is not a JSON object makes this cast throw.
                     var style = (JsonObject)styleNode;
                     // CSS text comes from the decoded rule, but the class name is read separately
                     // from the node's "ClassName" entry with a fallback. For example,
                     // {"ClassName":"Heading1"} gives set(c, css, "Heading1"), while a style node
                     // without ClassName gives set(c, css, "Normal").
                     var rule = StyleCoder.DecodeControlStyle(style, false);
                     set(c, rule.CSSText, (Decoders.Default(Decoders.String, "Normal").Invoke(style["ClassName"])));
                 }
                 else
                 {
                     set(c, "", "Normal");
                 }
             }
        );
    }
}
