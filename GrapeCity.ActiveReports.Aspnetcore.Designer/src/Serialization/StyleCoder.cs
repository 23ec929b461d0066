/*
 * Converts style sheet rules to and from the JSON object that the designer exchanges. Encoding
 * reads the property names present in the rule's CSS text and, for each recognised name, writes a
 * JSON key whose value comes from the rule's typed property rather than from the CSS text.
 * Decoding creates a rule from the class name and parent, then copies back every key it finds.
 * Several keys are renamed along the way, and the character set is carried as a name from a fixed
 * table.
 */
using MivoVia;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

#pragma warning disable

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class StyleCoder
    {
        /// <summary>
        /// Maps the numeric character-set value kept on the rule to the name sent in JSON; the
        /// decoder's reverse lookup searches by value, so the names must stay distinct.
        /// </summary>
        private static Dictionary<int, string> scriptsDictionary = new Dictionary<int, string>
        {
            {186, "Baltic"},
            {161, "Greek"},
            {204, "Cyrillic"},
            {163, "Vietnamese"},
            {162, "Turkish"},
            {177, "Arab"},
            {178, "Hebrew"},
            {238, "Central European"},
            {0,   "Western"},
        };

        public static JsonObject EncodeStyle(StyleSheetRule rule, string defaultClassName = null)
        {
            // The class name is omitted only when a default class name is given and matches; the
            // Encoder field calls this without one, so there the class name is always written.
            var jStyle = defaultClassName != null && rule.ClassName == defaultClassName
                ? JsonValue.Object()
                : JsonValue.Object(new[] { new Tuple<string, JsonValue>(
                    nameof(rule.ClassName), Encoders.String(rule.ClassName)) });
            // Only the property names are taken from the CSS text. For example, "color:red;
            // font-size:10pt;" splits into two entries, and the text before each colon gives
            // "color" and "font-size".
            var props = rule.CSSText
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s=>s.Substring(0, s.IndexOf(':')).Trim()) .ToArray();
            foreach (var prop in props)
            {
                switch (prop)
                {
                    case "background-color":
                        jStyle.Props[nameof(rule.BackColor)] = Encoders.HtmlColor(rule.BackColor);
                        break;
                    case "color":
                        jStyle.Props[nameof(rule.ForeColor)] = Encoders.HtmlColor(rule.ForeColor);
                        break;
                    case "ddo-char-set":
                        // continue moves to the next CSS property, so an unparsable charset leaves
                        // DdoCharSet out; a parsed byte with no table entry is sent as "Baltic".
                        if (!byte.TryParse(rule.DdCharset, out var charset))
                            continue;
                        jStyle.Props["DdoCharSet"] = Encoders.String(scriptsDictionary.ContainsKey(charset)? scriptsDictionary[charset] :"Baltic");
                        break;
                    case "ddo-font-vertical":
                        jStyle.Props["VerticalText"] = Encoders.Bool(rule.DdVerticalFont == ddVerticalFontStyles.True);
                        break;
                    case "ddo-shrink-to-fit":
                        jStyle.Props[nameof(rule.ShrinkToFit)] = Encoders.Bool(rule.ShrinkToFit == ddShrinkToFitTypes.True);
                        break;
                    case "ddo-wrap-mode":
                        // An inherited wrap mode is not written, so decoding leaves the wrap mode
                        // the new rule was created with.
                        if (rule.WrapMode == ddWrapModeTypes.Inherit)
                            continue;
                        jStyle.Props["WordWrap"] = Encoders.Enum<ddWrapModeTypes>()(rule.WrapMode);
                        break;
                    case "font-family":
                        // Quotes around the family name are stripped, and decoding writes the
                        // string back without them.
                        jStyle.Props[nameof(rule.FontFamily)] = Encoders.String(rule.FontFamily.Trim('"'));
                        break;
                    case "font-weight":
                        // Weight and style come from the Font object's Bold and Italic flags,
                        // encoded as "Bold"/"Normal" and "Italic"/"Normal".
                        jStyle.Props[nameof(rule.FontWeight)] = Coders.BoolAsString("Normal", "Bold").Encode(rule.Font.Bold);
                        break;
                    case "font-style":
                        jStyle.Props[nameof(rule.FontStyle)] = Coders.BoolAsString("Normal", "Italic").Encode(rule.Font.Italic);
                        break;
                    case "font-size":
                        jStyle.Props[nameof(rule.FontSize)] = StringPt.Encode(rule.Font.Size);
                        break;
                    case "text-align":
                        jStyle.Props[nameof(rule.TextAlign)] = Encoders.Enum<ddTextAlignTypes>()(rule.TextAlign);
                        break;
                    case "text-decoration":
                        // One text-decoration entry yields two booleans, which decoding recombines
                        // into a single flag value.
                        jStyle.Props["FontUnderline"] = Encoders.Bool(rule.Font.Underline);
                        jStyle.Props["FontLinethrough"] = Encoders.Bool(rule.Font.Strikeout);
                        break;
                    case "text-justify":
                        jStyle.Props[nameof(rule.TextJustify)] = Encoders.Enum<ddTextJustifyTypes>()(rule.TextJustify);
                        break;
                    case "vertical-align":
                        jStyle.Props[nameof(rule.VerticalAlign)] = Encoders.Enum<ddVerticalAlignTypes>()(rule.VerticalAlign);
                        break;
                }
            }

            return jStyle;
        }

        /// <summary>
        /// Font sizes travel as invariant-culture strings with a pt suffix. For example, 12.5
        /// encodes to "12.5pt", and decoding trims trailing p and t characters before parsing,
        /// giving 12.5 back.
        /// </summary>
        public static readonly Coder<float> StringPt = new Coder<float>(
            i => Encoders.String(i.ToString(CultureInfo.InvariantCulture) + "pt"),
            v => float.Parse(Decoders.String(v).TrimEnd('p', 't'), CultureInfo.InvariantCulture));

        public static readonly Encoder<StyleSheetRule> Encoder =
            rule =>
            {
                var jObj = EncodeStyle(rule);
                // Every rule except the one named Normal also names its parent class.
                if (rule.ClassName != "Normal")
                    jObj.Props["Parent"] = Encoders.String(rule.ParentStyleSheetRule?.ClassName);

                return jObj;
            };

        /// <summary>
        /// Builds a new StyleSheet each time it is read and returns its rule named Normal, or null
        /// if there is none.
        /// </summary>
        private static StyleSheetRule _normalStyle => new StyleSheet(true).OfType<StyleSheetRule>()
            .FirstOrDefault(b => b.ClassName == "Normal");

        private static StyleSheetRule CreateStyleSheetRule(string className, string parent, bool isReportStyle)
        {
            // For report styles, the Normal class reuses that built-in rule instead of an empty
            // one. Other classes get a new rule with empty CSS text, linked to the parent when one
            // is given.
            return className == "Normal" && isReportStyle
                ? _normalStyle
                : parent != null
                    ? new StyleSheetRule("", className, parent)
                    : new StyleSheetRule("", className);
        }

        public static StyleSheetRule DecodeControlStyle(JsonObject jStyle, bool isReportStyle = false)
        {
            // Both the class name and the parent are decoded through Coders.Default with "Normal"
            // as the fallback value.
            var className = Coders.Default(Coders.String, "Normal").Decode(jStyle[nameof(StyleSheetRule.ClassName)]);
            var parent = Coders.Default(Coders.String, "Normal").Decode(jStyle["Parent"]);
            var style = CreateStyleSheetRule(className, parent, isReportStyle);

            // Only keys present in the JSON are applied; every other property keeps the value the
            // created rule already has.
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.BackColor), out var  backColor))
                style.BackColor = Decoders.HtmlColor(backColor);
            if (jStyle.Props.TryGetValue("DdoCharSet", out var charset))
            {
                // Does a reverse lookup by name. Exactly one match gives its key, so "Greek" gives
                // "161"; no match falls back to 186, the table's "Baltic" entry, which mirrors the
                // encoder's fallback.
                var getKey = scriptsDictionary.Where(b => b.Value == ((JsonString)charset).Value);
                style.DdCharset = getKey.Count() == 1
                    ? getKey.First().Key.ToString()
                    : 186.ToString();
            }
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.ForeColor), out var foreColor))
                style.ForeColor = Decoders.HtmlColor(foreColor);
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.FontFamily), out var fontFamily))
                style.FontFamily = Decoders.String(fontFamily);
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.FontWeight), out var fontWeight))
                style.FontWeight = Decoders.Enum<ddFontWeightTypes>()(fontWeight);
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.FontStyle), out var fontStyle))
                style.FontStyle = Decoders.Enum<ddFontStyleTypes>()(fontStyle);
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.FontSize), out var fontSize))
                style.FontSize = StringPt.Decode(fontSize);
            // Order matters here: underline assigns TextDecoration outright and line-through is
            // OR-ed onto it, so both true gives Underline | Linethrough. Reversing the two steps
            // would lose line-through.
            if (jStyle.Props.TryGetValue("FontUnderline", out var fontUnderline))
                style.TextDecoration = Decoders.Bool(fontUnderline) ? ddTextDecorationTypes.Underline : ddTextDecorationTypes.None;
            if (jStyle.Props.TryGetValue("FontLinethrough", out var fontLinethrough))
                style.TextDecoration |= Decoders.Bool(fontLinethrough) ? ddTextDecorationTypes.Linethrough : ddTextDecorationTypes.None;
            // A false value maps to None, not to a False member.
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.ShrinkToFit), out var shrinkToFit))
                style.ShrinkToFit = Decoders.Bool(shrinkToFit) ? ddShrinkToFitTypes.True : ddShrinkToFitTypes.None;
            if (jStyle.Props.TryGetValue("VerticalText", out var vertical))
                style.DdVerticalFont = Decoders.Bool(vertical) ? ddVerticalFontStyles.True : ddVerticalFontStyles.False;
            if (jStyle.Props.TryGetValue("WordWrap", out var wordWrap))
                style.WrapMode = Decoders.Enum<ddWrapModeTypes>()(wordWrap);
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.TextAlign), out var textAlign))
                style.TextAlign = Decoders.Enum<ddTextAlignTypes>()(textAlign);
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.TextJustify), out var textJustify))
                style.TextJustify = Decoders.Enum<ddTextJustifyTypes>()(textJustify);
            if (jStyle.Props.TryGetValue(nameof(StyleSheetRule.VerticalAlign), out var verticalAlign))
                style.VerticalAlign = Decoders.Enum<ddVerticalAlignTypes>()(verticalAlign);

            return style;
        }
    }
}
