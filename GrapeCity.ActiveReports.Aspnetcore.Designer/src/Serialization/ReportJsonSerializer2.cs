/*
 * Converts a SectionReport to and from JSON by chaining per-property coders into the single
 * Instance coder. The three public methods pass a stream and Instance's Decode or Encode to
 * JsonHelper. Each JSON key gets its own coder, and many of those coders carry a default value.
 * Nested coders handle report parameters, calculated fields and page settings. Page settings run
 * through a pipe that adds a PaperSize object on top of their generic properties.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.SectionReportModel;
using PaperKind = GrapeCity.ActiveReports.Printing.PaperKind;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class ReportJsonSerializer2
    {
        /// <summary>
        /// Asynchronous load; the whole report tree is built by Instance.Decode, which JsonHelper
        /// applies to the stream's JSON.
        /// </summary>
        public static Task<SectionReport> LoadReportFromJsonAsync(Stream stream)
        {
            return JsonHelper.LoadFromJsonAsync(stream, Instance.Decode);
        }

        /// <summary>
        /// Synchronous counterpart of LoadReportFromJsonAsync, using the same Instance.Decode.
        /// </summary>
        public static SectionReport LoadReportFromJson(Stream stream)
        {
            return JsonHelper.LoadFromJson(stream, Instance.Decode);
        }

        /// <summary>
        /// Writes the report through Instance.Encode, so its JSON keys match what the two load
        /// methods read.
        /// </summary>
        public static void SaveReportToJson(SectionReport report, Stream stream)
        {
            JsonHelper.SaveToJson(stream, Instance.Encode, report);
        }

        /// <summary>
        /// The parameter's Type is stored under the key "ParameterType", with String given as the
        /// enum default. The two flags use the false-defaulting bool coder.
        /// </summary>
        private static readonly Coder<SectionReportModel.Parameter> ParameterCoder = JsonCoders.Class<SectionReportModel.Parameter>()
            .Prop("Key", p => p.Key, Coders.String)
            .Prop("ParameterType", p => p.Type, Coders.Enum(SectionReportModel.Parameter.DataType.String))
            .Prop("Prompt", p => p.Prompt, Coders.OptionalString)
            .Prop("DisplayFormat", p => p.DisplayFormat, Coders.OptionalString)
            .Prop("DefaultValue", p => p.DefaultValue, Coders.OptionalString)
            .Prop("PromptUser", p => p.PromptUser, Coders.BoolDefFalse)
            .Prop("QueryCreated", p => p.QueryCreated, Coders.BoolDefFalse)
            .End();

        /// <summary>
        /// Calculated fields keep only name, type, formula and default value; FieldType uses None
        /// as its enum default.
        /// </summary>
        private static readonly Coder<GrapeCity.ActiveReports.Data.Field> CalculatedFieldCoder = JsonCoders.Class<GrapeCity.ActiveReports.Data.Field>()
            .Prop("Name", p => p.Name, Coders.String)
            .Prop("FieldType", p => p.FieldType, Coders.Enum(FieldTypeEnum.None))
            .Prop("Formula", p => p.Formula, Coders.OptionalString)
            .Prop("DefaultValue", p => p.DefaultValue, Coders.OptionalString)
            .End();
        
        /// <summary>
        /// Multiplies by 1440 twips per inch when encoding and divides when decoding, so 8.5 inches
        /// is written as 12240 and 12240 reads back as 8.5.
        /// </summary>
        private static Coder<float> InchesToTwips = new Coder<float>(
            f => Coders.FloatDefZero.Encode(f * 1440f),
            m => Coders.FloatDefZero.Decode(m) / 1440f
        );

        /// <summary>
        /// Margins default to one inch and the gutter to zero. The two lambdas after the class
        /// coder add the PaperSize handling on both the encode and the decode side.
        /// </summary>
        private static readonly Coder<PageSettings> PageSettingsCoder = Coders.Pipe(
            JsonCoders.Class<PageSettings>()
                .Prop("TopMargin",    s => s.Margins.Top,    InchToTwipsConversion.InchToTwipsDef(1f))
                .Prop("RightMargin",  s => s.Margins.Right,  InchToTwipsConversion.InchToTwipsDef(1f))
                .Prop("BottomMargin", s => s.Margins.Bottom, InchToTwipsConversion.InchToTwipsDef(1f))
                .Prop("LeftMargin",   s => s.Margins.Left,   InchToTwipsConversion.InchToTwipsDef(1f))
                .Prop("GutterMargin", s => s.Gutter,         InchToTwipsConversion.InchToTwipsDefZero)
                .Prop("MirrorMargins",s => s.MirrorMargins,  Coders.BoolDefFalse)
                .Prop("Orientation",  s => s.Orientation,    Coders.Enum(PageOrientation.Default))
                .Prop("Collate",      s => s.Collate,        Coders.Enum(default(PageSettings.PrinterCollate)))
                .Prop("Duplex",       s => s.Duplex,         Coders.Enum(Duplex.Default))
                .End(),
            (settings, json) =>
            {
                // When the printer's default paper size is in use, no PaperSize key is written;
                // the decoder reads a missing key as that same default.
                if (settings.DefaultPaperSize) return;
                JsonObject target = (JsonObject)json;
                // Builds a nested object holding the paper kind and the width and height in twips,
                // so an 8.5 by 11 inch page gives 12240 and 15840.
                JsonObject res = JsonValue.Object(null);
                res.Props.Add("Size", Coders.Enum<PaperKind>().Encode(settings.PaperKind));
                res.Props.Add("Width",  InchesToTwips.Encode(settings.PaperWidth));
                res.Props.Add("Height", InchesToTwips.Encode(settings.PaperHeight));
                target.Props.Add("PaperSize", res);
            },
            (settings, json) =>
            {
                // The cast assumes the page settings JSON is an object, which the class coder
                // above produces.
                var sizeProp = ((JsonObject)json)["PaperSize"];
                // A missing PaperSize key matches the encoder's early return and restores the
                // printer default.
                if(sizeProp is JsonMissing) 
                {
                    settings.DefaultPaperSize = true;
                    return;
                }
                if(sizeProp is JsonObject size)
                {
                    // A missing Size value decodes as "PrinterDefault", so an object without Size
                    // also selects the default paper size.
                    if(Coders.Default(Coders.String, "PrinterDefault").Decode(size["Size"]) == "PrinterDefault")
                    {
                        settings.DefaultPaperSize = true;
                        return;
                    }
                    // An explicit size clears the default flag and converts width and height back
                    // from twips. A PaperSize value that is neither missing nor an object leaves
                    // the settings unchanged.
                    settings.DefaultPaperSize = false;
                    settings.PaperKind = Coders.Enum<PaperKind>().Decode(size["Size"]);
                    settings.PaperWidth  = InchesToTwips.Decode(size["Width"]);
                    settings.PaperHeight = InchesToTwips.Decode(size["Height"]);
                }
            });
        
        /// <summary>
        /// Several keys differ from the property they hold, such as ExprError, ParamUI and
        /// DocumentName, which maps to Document.Name. Defaults such as zero MaxPages, an empty
        /// Script and ShowParameterUI true are applied by the wrapping coders.
        /// </summary>
        public static readonly Coder<SectionReport> Instance = JsonCoders.Class<SectionReport>()
            .Prop("StyleSheet", 
                report => Encoders.Collection(StyleCoder.Encoder)(report.StyleSheet),
                (report, json) => 
                {
                    // Only an array replaces the style sheet; existing rules are cleared first, so
                    // decoding overwrites rules instead of appending to them. Any other value
                    // keeps the current sheet, and a non-object element fails the cast in the
                    // loop.
                    if (json is JsonArray jsonArray)
                    {
                        report.StyleSheet.Clear();
                        foreach (JsonObject jsonRule in jsonArray.Value)
                        {
                            report.StyleSheet.Add(StyleCoder.DecodeControlStyle(jsonRule, true));
                        }
                    }
                })
            .Prop("PrintWidth", report => report.PrintWidth, InchToTwipsConversion.InchToTwips)
            .Prop("MaxPages", report => report.MaxPages, Coders.Default(Coders.Long, 0L))
            .Prop("ScriptLanguage", report => report.ScriptLanguage, Coders.String)
            .Prop("Script", report => report.Script, Coders.Default(Coders.String, ""))
            .Prop("ExprError", report => report.ExpressionErrorMessage, Coders.Default(Coders.String, null))
            .Prop("DocumentName", report => report.Document.Name, Coders.String)
            .Prop("UserData", report => report.UserData, Coders.AsString)
            .Prop("ParamUI", report => report.ShowParameterUI, Coders.Default(Coders.Bool, true))
            .Prop("MasterReport", report => report.MasterReport, Coders.BoolDefFalse)
            .Prop("Culture", report => report.Culture, CultureInfoMap.Optional)
            .Prop("CompatibilityMode", report => report.CompatibilityMode, Coders.Enum(CompatibilityModes.CrossPlatform))
            .Prop("Sections", report => report.Sections, Coders.DefaultEmpty(Coders.Collection(SectionSchema.Instance)))
            .Prop("Parameters", report => report.Parameters, Coders.DefaultEmpty(Coders.Collection(ParameterCoder)))
            .Prop("CalculatedFields", report => report.CalculatedFields, Coders.DefaultEmpty(Coders.Collection(CalculatedFieldCoder)))
            .Prop("PageSettings", report => report.PageSettings, Coders.DefaultObject(PageSettingsCoder))
            .Prop("DataSource", report => report.DataSource, DataSourceCoders.Instance)
            .Prop("Watermark",
                report => report.Watermark == null
                    ? JsonValue.Nothing
                    : JsonValue.Object(new[]
                    {
                        Tuple.Create("Image", Encoders.Base64String(report.Watermark.Data)),
                        Tuple.Create("SizeMode", Encoders.Enum(SizeModes.Clip)(report.WatermarkSizeMode)),
                        Tuple.Create("Alignment",
                            Encoders.Enum(PictureAlignment.Center)(report.WatermarkAlignment)),
                        Tuple.Create("PrintOnPages", Encoders.StringOption(report.WatermarkPrintOnPages))
                    }),
                (report, json) =>
                {
                    // A null watermark is encoded as Nothing, and only an object is decoded, so
                    // absence leaves the watermark as it is. SizeMode falls back to Clip and
                    // Alignment to Center, and the image is rebuilt from the Base64 bytes in a
                    // MemoryStream.
                    if (json is JsonObject o)
                    {
                        report.WatermarkSizeMode = Decoders.Enum(SizeModes.Clip)(o["SizeMode"]);
                        report.WatermarkAlignment = Decoders.Enum(PictureAlignment.Center)(o["Alignment"]);
                        report.WatermarkPrintOnPages = Decoders.OptionalString(o["PrintOnPages"]);
                        report.Watermark = Image.FromStream(new MemoryStream(Decoders.Base64String(o["Image"])));
                    }
                })
            .End();
    }
}
