/*
 * Holds one process-wide table of CSS property definitions, each with an inherited flag, a default
 * and a validation regex, and turns a raw name/value pair into declarations. The table is built
 * once, on the first read of Instance, and is filled under a lock by RegisterEngineProperties.
 * CreateDeclarations lowercases the name and checks the value through IsValidValue. For a
 * shorthand name it then calls an Expand method, which splits the value with one of the
 * precompiled static regexes into per-side or per-aspect CssDeclaration2 entries.
 * GetKnownColorsPattern builds a colour alternation once, caches it, and several registered
 * patterns reuse it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents the actual set of properties supported by the rendering engine.
    /// </summary>
    internal class CssPropertyRegistry
    {
        /// <summary>
        /// The actual one.
        /// Locked for writing while reading instance property.
        /// </summary>
        private static volatile CssPropertyRegistry _instance;
        /// <summary>
        /// The sync object.
        /// </summary>
        private static readonly object _syncRootInstance = new object();
        /// <summary>
        /// Set once the registry has been filled.
        /// </summary>
        private static volatile bool _isRegistered;

        /// <summary>
        /// The supported properties by name.
        /// </summary>
        private readonly Dictionary<string, CssPropertyDefinition> _properties = new Dictionary<string, CssPropertyDefinition>();

        /// <summary>
        /// Prevents the <see cref="CssPropertyRegistry"/> class
        /// from being created from outside.
        /// </summary>
        private CssPropertyRegistry()
        {
        }

        /// <summary>
        /// Gets the single instance of the registry.
        /// </summary>
        internal static CssPropertyRegistry Instance
        {
            get
            {
                // This first check skips the lock once the registry is filled. The second check,
                // inside the lock, keeps two threads from both building the registry.
                if (!_isRegistered)
                {
                    lock (_syncRootInstance)
                    {
                        if (!_isRegistered)
                        {
                            // The instance is assigned before RegisterEngineProperties runs
                            // because that method adds every entry through the static _instance,
                            // not through a local reference.
                            _instance = new CssPropertyRegistry();
                            RegisterEngineProperties();
                            // The flag is set only after the table is complete, so a thread that
                            // takes the unlocked fast path never gets a half-filled dictionary.
                            _isRegistered = true;
                        }
                    }
                }

                return _instance;
            }
        }

        #region Internal
        #region Engine properties

        /// <summary>
        /// Called only from Instance, inside the lock, and at most once, because AddProperty uses
        /// Dictionary.Add, which throws on a repeated name. The second argument of each call is the
        /// inherited flag that IsInherited later returns. The fourth is the pattern that
        /// IsValidValue matches case-insensitively.
        /// </summary>
        private static void RegisterEngineProperties()
        {
            // Create the list of supported HTML4 CSS style properties
            _instance.AddProperty("background", false, string.Empty, string.Empty);
            // The pattern is anchored only at the start, with no trailing $, so IsValidValue
            // accepts any value whose leading text matches one alternative of the colour pattern:
            // rgb(...), a listed name, or 8-, 6- or 3-digit hex.
            _instance.AddProperty("background-color", false, "transparent", "^" + GetKnownColorsPattern());
            // The value is none or a CssPatterns.URIPattern match, again anchored only at the
            // start.
            _instance.AddProperty("background-image", false, "none", "^((none)|" + CssPatterns.URIPattern + ")");
            // This pattern has neither ^ nor $, so a match anywhere inside the value is enough to
            // pass.
            _instance.AddProperty("background-repeat", false, "repeat", "(repeat|repeat-x|repeat-y|no-repeat)");
            _instance.AddProperty("background-attachment", false, "scroll", "(scroll|fixed)");
            // An empty pattern makes IsValidValue return true for any value of this property.
            _instance.AddProperty("background-position", false, "0% 0%", string.Empty);
            _instance.AddProperty("color", true, "black", "^" + GetKnownColorsPattern());
            // The default family comes from the resource string. The pattern accepts a
            // comma-separated list whose items are either quoted text or runs of characters that
            // are neither whitespace nor commas.
            _instance.AddProperty("font-family", true, GrapeCity.ActiveReports.Rendering.Properties.Resources.FormattedTextDefaultFontFamily, @"^(([""'].*[""'])|([^\s,]))+(\s*,\s*(([""'].*[""'])|([^\s,]))+)*");
            _instance.AddProperty("font-style", true, "normal", "^(italic|oblique|normal)$");
            _instance.AddProperty("font-variant", true, "normal", "^(small-caps|normal)$");
            // Anchored at both ends, so the whole value must be one keyword or one of the nine
            // numeric weights. Because of IgnoreCase, "BOLD" also passes.
            _instance.AddProperty("font-weight", true, "normal", "^(bolder|bold|lighter|100|200|300|400|500|600|700|800|900|normal)$");
            // A size keyword or a positive length. Within the alternation the longer keywords are
            // listed before their prefixes, for example larger before large.
            _instance.AddProperty("font-size", true, "medium", "^((larger|smaller|xx-small|x-small|small|medium|xx-large|x-large|large)|" + CssPatterns.PositiveLengthPattern + ")$");
            _instance.AddProperty("font", true, string.Empty, string.Empty);
            // Like background and font, the margin, padding, border-width, border-color,
            // border-style, border, border-top/right/bottom/left and list-style shorthands have
            // empty patterns. IsValidValue therefore accepts any value for them, and only the
            // Expand method decides what is produced.
            _instance.AddProperty("margin", false, "0", string.Empty);
            _instance.AddProperty("margin-top", false, "0", "^((" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("margin-bottom", false, "0", "^((" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("margin-left", false, "0", "^((" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("margin-right", false, "0", "^((" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("padding", false, "0", string.Empty);
            _instance.AddProperty("padding-top", false, "0", "^((" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("padding-bottom", false, "0", "^((" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("padding-left", false, "0", "^((" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("padding-right", false, "0", "^((" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("border-width", false, "medium", string.Empty);
            _instance.AddProperty("border-top-width", false, "medium", "^(((thin|medium|thick)|" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("border-right-width", false, "medium", "^(((thin|medium|thick)|" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("border-bottom-width", false, "medium", "^(((thin|medium|thick)|" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("border-left-width", false, "medium", "^(((thin|medium|thick)|" + CssPatterns.LengthPattern + "))");
            _instance.AddProperty("border-color", false, "transparent", string.Empty);
            _instance.AddProperty("border-top-color", false, "transparent", "^" + GetKnownColorsPattern());
            _instance.AddProperty("border-right-color", false, "transparent", "^" + GetKnownColorsPattern());
            _instance.AddProperty("border-bottom-color", false, "transparent", "^" + GetKnownColorsPattern());
            _instance.AddProperty("border-left-color", false, "transparent", "^" + GetKnownColorsPattern());
            _instance.AddProperty("border-style", false, "none", string.Empty);
            _instance.AddProperty("border-top-style", false, "none", "^(none|hidden|dotted|dashed|solid|double|groove|ridge|inset|outset)$");
            _instance.AddProperty("border-right-style", false, "none", "^(none|hidden|dotted|dashed|solid|double|groove|ridge|inset|outset)$");
            _instance.AddProperty("border-bottom-style", false, "none", "^(none|hidden|dotted|dashed|solid|double|groove|ridge|inset|outset)$");
            _instance.AddProperty("border-left-style", false, "none", "^(none|hidden|dotted|dashed|solid|double|groove|ridge|inset|outset)$");
            _instance.AddProperty("border", false, "none", string.Empty);
            _instance.AddProperty("border-top", false, "none", string.Empty);
            _instance.AddProperty("border-right", false, "none", string.Empty);
            _instance.AddProperty("border-bottom", false, "none", string.Empty);
            _instance.AddProperty("border-left", false, "none", string.Empty);
            _instance.AddProperty("display", false, "inline", "^(inline|block|list-item|run-in|inline-block|table|inline-table|table-row-group|table-header-group|table-footer-group|table-row|table-column-group|table-column|table-cell|table-caption|none)$");
            _instance.AddProperty("position", false, "static", "^(static|relative|absolute|fixed)$");
            _instance.AddProperty("top", false, "auto", "^(auto|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("right", false, "auto", "^(auto|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("bottom", false, "auto", "^(auto|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("left", false, "auto", "^(auto|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("float", false, "none", "^(left|right|none)$");
            _instance.AddProperty("clear", false, "none", "^(left|right|both|none)$");
            // Only auto or a run of decimal digits passes, so a negative or signed z-index is
            // rejected.
            _instance.AddProperty("z-index", false, "auto", "^(auto|[0-9]+)$");
            _instance.AddProperty("direction", true, "ltr", "^(ltr|rtl)$");
            _instance.AddProperty("unicode-bidi", false, "normal", "^(normal|embed|bidi-override)$");
            _instance.AddProperty("width", false, "auto", "^(auto|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("min-width", false, "0", "^((" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("max-width", false, "none", "^(none|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("height", false, "auto", "^(auto|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("min-height", false, "0", "^((" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("max-height", false, "none", "^(none|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("line-height", true, "normal", "^(none|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("vertical-align", false, "baseline", "^(baseline|sub|super|top|text-top|middle|bottom|text-bottom|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("overflow", false, "visible", "^(visible|hidden|scroll|auto)$");
            // Either auto or a CssPatterns.RectPattern match, with nothing else allowed on either
            // side.
            _instance.AddProperty("clip", false, "auto", "^((auto)|(" + CssPatterns.RectPattern + "))$");
            _instance.AddProperty("visibility", true, "visible", "^(visible|hidden|collapse)$");
            // A quoted string is matched lazily and may span newlines through (.|\n). Because the
            // pattern is anchored, the closing quote must be the last character.
            _instance.AddProperty("content", false, "normal", "^(normal|open-quote|close-quote|no-open-quote|no-close-quote|(?<string>[\"'](?<stringvalue>(.|\\n)*?)[\"']))$");
            // Each group needs exactly two quoted strings and the whole group repeats, so the
            // number of strings must be even: "'a' 'b'" passes, while "'a'" or "'a' 'b' 'c'"
            // fails.
            _instance.AddProperty("quotes", true, "none", "^((?<string>[\"'](?<stringvalue>(.|\\n)*?)[\"']\\s*){2})+$");
            _instance.AddProperty("list-style-type", true, "disc", "^(disc|circle|square|decimal|decimal-leading-zero|lower-roman|upper-roman|lower-greek|lower-latin|upper-latin|upper-alpha|lower-alpha|armenian|georgian|none)$");
            _instance.AddProperty("list-style-image", true, "none", "^(none)$");
            _instance.AddProperty("list-style-position", true, "outside", "^(inside|outside)$");
            _instance.AddProperty("list-style", true, string.Empty, string.Empty);
            _instance.AddProperty("text-indent", true, "0", "^((" + CssPatterns.LengthPattern + "))$");
            // The default is an empty string rather than a keyword, so GetDefaultValue returns ""
            // for text-align.
            _instance.AddProperty("text-align", true, string.Empty, "^(left|right|center|justify|justify-all)$");
            // One or more decoration keywords with optional whitespace between them, for example
            // "underline line-through", or the single word none.
            _instance.AddProperty("text-decoration", true, "none", @"^(none|((underline|overline|line-through|blink)\s*)+)$");
            _instance.AddProperty("letter-spacing", true, "normal", "^(normal|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("word-spacing", true, "normal", "^(normal|(" + CssPatterns.LengthPattern + "))$");
            _instance.AddProperty("text-transform", true, "none", "^(capitalize|uppercase|lowercase|none)$");
            _instance.AddProperty("white-space", true, "normal", "^(normal|pre-line|nowrap|pre-wrap|pre)$");
            _instance.AddProperty("word-wrap", true, "normal", "^(normal|break-word)$");
            _instance.AddProperty("word-break", true, "normal", "^(normal|keep-all|break-word|break-all)$");
            _instance.AddProperty("caption-side", true, "top", "^(top|bottom)$");
            _instance.AddProperty("table-layout", false, "auto", "^(auto|fixed)$");
            _instance.AddProperty("border-collapse", true, "separate", "^(collapse|separate)$");
            // One length, or two lengths separated by optional whitespace. ExpandBorderSpacing
            // later splits the value into the horizontal and vertical entries registered next.
            _instance.AddProperty("border-spacing", true, "0", "^(" + CssPatterns.LengthPattern + "|(" + CssPatterns.LengthPattern + "\\s*){2})$");
            // This entry and the next are registered so that the declarations produced by
            // ExpandBorderSpacing name known properties and get their own default and inherited
            // flag.
            _instance.AddProperty("border-spacing-vertical", true, "0", "^(" + CssPatterns.LengthPattern + ")$");
            _instance.AddProperty("border-spacing-horizontal", true, "0", "^(" + CssPatterns.LengthPattern + ")$");
            _instance.AddProperty("empty-cells", true, "show", "^(show|hide)$");
            _instance.AddProperty("page-break-before", true, "auto", "^(auto|always|avoid|left|right)$");
            _instance.AddProperty("page-break-after", false, "auto", "^(auto|always|avoid|left|right)$");
            _instance.AddProperty("page-break-inside", true, "avoid", "^(avoid|auto)$");
            // The value and the default for orphans and widows are validated against
            // CssPatterns.NumberPattern alone.
            _instance.AddProperty("orphans", true, "2", "^(" + CssPatterns.NumberPattern + ")$");
            _instance.AddProperty("widows", true, "2", "^(" + CssPatterns.NumberPattern + ")$");
        }
        #endregion

        /// <summary>
        /// Returns the amws value stored for the name, or null when the name was never registered.
        /// Lookups are case-sensitive because the dictionary uses the default string comparer.
        /// </summary>
        internal string GetDefaultValue(string name)
        {
            CssPropertyDefinition definition;
            if (!_properties.TryGetValue(name, out definition))
            {
                return null;
            }

            return definition.amws;
        }

        /// <summary>
        /// Checks run in this order: unknown name, the exact lowercase keyword inherit, an empty
        /// pattern, then the regex. An unregistered name is rejected even for inherit.
        /// </summary>
        internal bool IsValidValue(string name, string value)
        {
            // We're writing just the set of CSS style properties supported by this engine.
            if (!_properties.ContainsKey(name))
            {
                return false;
            }

            // The inherit keyword is always accepted.
            if (value == "inherit")
            {
                // The comparison is ordinal, so "Inherit" or "INHERIT" skips this shortcut and
                // must pass the property's own pattern.
                return true;
            }

            string pattern = GetValuePattern(name);
            // Shorthands and background-position land here, because their registered pattern is an
            // empty string.
            if (string.IsNullOrEmpty(pattern))
            {
                return true;
            }

            // A new Regex is constructed on every call. IgnoreCase lets upper-case keywords and
            // hex digits match lowercase alternatives.
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            // Regex.Match looks for a match anywhere in the value, so a pattern without ^ and $
            // accepts extra text around the matching part.
            return regex.Match(value).Success;
        }

        /// <summary>
        /// Returns null for an unregistered name and the stored amwu value otherwise. For
        /// shorthands that value is the empty string given at registration.
        /// </summary>
        internal string GetValuePattern(string name)
        {
            CssPropertyDefinition definition;
            if (!_properties.TryGetValue(name, out definition))
            {
                return null;
            }

            return definition.amwu;
        }

        /// <summary>
        /// An unregistered name counts as inherited. Only a registered property returns its own
        /// amwr flag.
        /// </summary>
        internal bool IsInherited(string name)
        {
            CssPropertyDefinition definition;
            return !_properties.TryGetValue(name, out definition) || definition.amwr;
        }

        /// <summary>
        /// Duplicate names make Dictionary.Add throw ArgumentException. Names are stored exactly as
        /// given, and every registered one is lowercase.
        /// </summary>
        internal void AddProperty(
            string name,
            bool inherited,
            string defaultValue,
            string pattern)
        {
            _properties.Add(name, new CssPropertyDefinition(inherited, defaultValue, pattern));
        }

        /// <summary>
        /// Returns an empty list when the name is unknown or the value fails validation. Otherwise
        /// the list holds any longhands from the expansion plus, last, the declaration for the name
        /// as given. All entries carry the caller's priority and sheet type.
        /// </summary>
        internal static ArrayList CreateDeclarations(string name, string value, PropertyPriority propertyPriority, CssStyleSheetType type)
        {
            // Lowercasing here matches the lowercase dictionary keys and the switch labels in
            // ExpandShorthand. The value is passed on unchanged.
            name = name.ToLower();
            ArrayList properties = new ArrayList();

            if (!Instance.IsValidValue(name, value))
                return properties;

            // ExpandShorthand returns false for every name, so the original declaration is always
            // appended, after any longhands a shorthand produced. For example, "margin: 0" yields
            // the four margin-* entries followed by margin itself.
            if (!ExpandShorthand(properties, name, value, type, propertyPriority))
                properties.Add(new CssDeclaration2(name, value, propertyPriority, type));

            return properties;
        }
        #endregion

        #region Private
        #region Properties and Methods

        /// <summary>
        /// Each repetition of the + group adds one Capture to the paddingvalue group, and
        /// ExpandPadding uses the number of captures to pick the one-to-four-value layout. The
        /// non-verbatim tail turns "\\s" into the regex \s, so lengths may be separated by
        /// whitespace or directly adjacent.
        /// </summary>
        static string PaddingValues = @"((?<paddingvalue>(" + CssPatterns.LengthPattern + "))\\s*)+";
        static Regex PaddingRegex = new Regex(PaddingValues, RegexOptions.Compiled);

        static string MarginValues = @"((?<marginvalue>(" + CssPatterns.LengthPattern + "))\\s*)+";
        static Regex MarginRegex = new Regex(MarginValues, RegexOptions.Compiled);

        static string BorderWidthValues = @"((?<borderwidthvalue>((thin|medium|thick)|" + CssPatterns.LengthPattern + "))\\s*)+";
        static Regex BorderWidthRegex = new Regex(BorderWidthValues, RegexOptions.Compiled);

        static string BorderSpacingValues = @"(?<borderspacevalue>(" + CssPatterns.LengthPattern + ")\\s*)+";
        static Regex BorderSpacingRegex = new Regex(BorderSpacingValues, RegexOptions.Compiled);

        /// <summary>
        /// A colour token is rgb(...), a run of letters, or #hex with 8, 6 or 3 digits. The longer
        /// hex forms are listed first so that "#112233" becomes one capture rather than "#112" with
        /// "233" left over.
        /// </summary>
        static string BorderColorValues = @"((?<bordercolorvalue>(((rgb)\(([^\)]+)\))|(?<colorIdent>([A-Za-z]+)|(\#[A-Fa-f0-9]{8})|(\#[A-Fa-f0-9]{6})|(\#[A-Fa-f0-9]{3}))))\s*)+";
        static Regex BorderColorRegex = new Regex(BorderColorValues, RegexOptions.Compiled);

        static string BorderStyleValues = @"((?<borderstylevalue>((none|hidden|dotted|dashed|solid|double|groove|ridge|inset|outset)))\s*)+";
        static Regex BorderStyleRegex = new Regex(BorderStyleValues, RegexOptions.Compiled);

        /// <summary>
        /// Each token is tried as a style, then a width, then a colour. A word such as solid or
        /// none therefore becomes a style, and thin, medium or thick becomes a width, never a
        /// colour, even though the colour branch would accept any run of letters.
        /// </summary>
        static string BorderValues = @"((?<bordervalue>(((?<borderstylevalue>(none|hidden|dotted|dashed|solid|double|groove|ridge|inset|outset))|(?<borderwidthvalue>((thin|medium|thick)|" + CssPatterns.LengthPattern + "))|(?<bordercolorvalue>(((rgb)\\(([^\\)]+)\\))|(?<colorIdent>([A-Za-z]+)|(\\#[A-Fa-f0-9]{8})|(\\#[A-Fa-f0-9]{6})|(\\#[A-Fa-f0-9]{3})))))))\\s*)+";
        static Regex BorderRegex = new Regex(BorderValues, RegexOptions.Compiled);

        /// <summary>
        /// Each token is tried as style, variant, size (with an optional /line-height), weight,
        /// then family. The first alternative that fits claims it, so "normal" always becomes a
        /// variant and italic never reaches the family branch.
        /// </summary>
        static string FontValues = @"((?<fontvalue>(((?<fontstylevalue>(italic|oblique))|(?<fontvariantvalue>(normal|small-caps)))|((?<fontsizevalue>(larger|smaller|xx-small|x-small|small|medium|xx-large|x-large|large)|" + CssPatterns.LengthPattern + ")(/(?<lineheightvalue>(" + CssPatterns.LengthPattern + ")))?)|(?<fontweightvalue>(bolder|bold|lighter|100|200|300|400|500|600|700|800|900))|(?<fontfamilyvalue>(([\"'].*[\"'])|([^\\s,]))+(\\s*,\\s*(([\"'].*[\"'])|([^\\s,]))+)*)))\\s*)+";
        static Regex FontRegex = new Regex(FontValues, RegexOptions.Compiled);

        /// <summary>
        /// The hex, rgb and hsl alternatives sit inside a ^ anchor, so they are recognised only
        /// when the colour is the first token of the value. Named colours go to the separate
        /// colorIdent group wherever they appear.
        /// </summary>
        static string BackgroundValues = @"((?<backgroundvalue>((?<backgroundcolorvalue>(^(#[A-Fa-f0-9]{8}|#[A-Fa-f0-9]{6}|#[A-Fa-f0-9]{3}|#(?:[A-Fa-f0-9]{2}){2,4}|(rgb|hsl)a?\((-?\d+%?[,\s]+){2,3}\s*[\d\.]+%?\))))|(?<colorIdent>(black|transparent|silver|gray|white|maroon|red|purple|fuchsia|green|lime|olive|yellow|navy|blue|teal|aqua|orange|aliceblue|antiquewhite|aquamarine|azure|beige|bisque|blanchedalmond|blueviolet|brown|burlywood|cadetblue|chartreuse|chocolate|coral|cornflowerblue|cornsilk|crimson|darkblue|darkcyan|darkgoldenrod|darkgray|darkgreen|darkgrey|darkkhaki|darkmagenta|darkolivegreen|darkorange|darkorchid|darkred|darksalmon|darkseagreen|darkslateblue|darkslategray|darkslategrey|darkturquoise|darkviolet|deeppink|deepskyblue|dimgray|dimgrey|dodgerblue|firebrick|floralwhite|forestgreen|gainsboro|ghostwhite|gold|goldenrod|greenyellow|grey|honeydew|hotpink|indianred|indigo|ivory|khaki|lavender|lavenderblush|lawngreen|lemonchiffon|lightblue|lightcoral|lightcyan|lightgoldenrodyellow|lightgray|lightgreen|lightgrey|lightpink|lightsalmon|lightseagreen|lightskyblue|lightslategray|lightslategrey|lightsteelblue|lightyellow|limegreen|linen|mediumaquamarine|mediumblue|mediumorchid|mediumpurple|mediumseagreen|mediumslateblue|mediumspringgreen|mediumturquoise|mediumvioletred|midnightblue|mintcream|mistyrose|moccasin|navajowhite|oldlace|olivedrab|orangered|orchid|palegoldenrod|palegreen|paleturquoise|palevioletred|papayawhip|peachpuff|peru|pink|plum|powderblue|rosybrown|royalblue|saddlebrown|salmon|sandybrown|seagreen|seashell|sienna|skyblue|slateblue|slategray|slategrey|snow|springgreen|steelblue|tan|thistle|tomato|turquoise|violet|wheat|whitesmoke|yellowgreen|rebeccapurple))|(?<backgroundimagevalue>((none)|" + CssPatterns.URIPattern + "))|(?<backgroundrepeatvalue>((repeat|repeat-x|repeat-y|no-repeat)))|(?<backgroundattachmentvalue>((scroll|fixed)))))\\s*)+";
        static Regex BackgroundRegex = new Regex(BackgroundValues, RegexOptions.Compiled);

        /// <summary>
        /// The type alternatives are tried first and include none, so a bare "none" sets
        /// list-style-type and never list-style-image.
        /// </summary>
        static string ListStyleValues = @"((?<liststylevalue>(((?<listtypevalue>(disc|circle|square|decimal|decimal-leading-zero|lower-roman|upper-roman|lower-greek|lower-latin|upper-latin|lower-alpha|upper-alpha|armenian|georgian|none)))|(?<listpositionvalue>(inside|outside))|(?<listimagevalue>((none)|" + CssPatterns.URIPattern + "))))\\s*)+";
        static Regex ListStyleRegex = new Regex(ListStyleValues, RegexOptions.Compiled);

        /// <summary>
        /// Cache for GetKnownColorsPattern. The empty string means the pattern has not been built
        /// yet.
        /// </summary>
        static string KnownColors = string.Empty;

        /// <summary>
        /// Routes each shorthand name to its Expand method, which appends longhand declarations to
        /// properties. Other names fall through untouched. The method returns false whatever
        /// happens, and CreateDeclarations relies on that result to decide whether to add the
        /// unexpanded declaration.
        /// </summary>
        private static bool ExpandShorthand(ArrayList properties, string name, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            switch (name.ToLowerInvariant())
            {
                #region Margin Shorthand
                case "margin":
                    ExpandMargin(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Padding Shorthand
                case "padding":
                    ExpandPadding(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Border Width Shorthand
                case "border-width":
                    ExpandBorderWidth(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Border Spacing Shorthand
                case "border-spacing":
                    ExpandBorderSpacing(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Border Color Shorthand
                case "border-color":
                    ExpandBorderColor(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Border Style Shorthand
                case "border-style":
                    ExpandBorderStyle(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Border Shorthand
                case "border":
                    ExpandBorder(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Border-Left Shorthand
                case "border-left":
                    ExpandBorderLeft(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Border-Right Shorthand
                case "border-right":
                    ExpandBorderRight(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Border-Top Shorthand
                case "border-top":
                    ExpandBorderTop(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Border-Bottom Shorthand
                case "border-bottom":
                    ExpandBorderBottom(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Font Shorthand
                case "font":
                    ExpandFont(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region Background Shorthand
                case "background":
                    ExpandBackground(properties, value, type, propertyPriority);
                    break;
                #endregion
                #region List-Style Shorthand
                case "list-style":
                    ExpandListStyle(properties, value, type, propertyPriority);
                    break;
                #endregion
            }
            return false;
        }

        /// <summary>
        /// Applies the CSS box rule to up to four lengths. With one value all sides share it. With
        /// two, the first is top/bottom and the second right/left. With three, the order is top,
        /// right/left, bottom. With four, it is top, right, bottom, left. For example, "1px 2px
        /// 3px" gives top 1px, right 2px, bottom 3px, left 2px.
        /// </summary>
        private static void ExpandPadding(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            int indexTop = 0;
            int indexBottom = 0;
            int indexRight = 0;
            int indexLeft = 0;

            // Match takes only the first run of lengths it finds. Every length in that run is a
            // separate Capture of the group, in source order.
            Group g = PaddingRegex.Match(value).Groups["paddingvalue"];

            // Each index starts at 0, so any side not reassigned below reuses the first value.
            switch (g.Captures.Count)
            {
                case 1:
                    break;
                case 2:
                    indexRight = 1;
                    indexLeft = 1;
                    break;
                case 3:
                    indexRight = 1;
                    indexLeft = 1;
                    indexBottom = 2;
                    break;
                case 4:
                    indexRight = 1;
                    indexLeft = 3;
                    indexBottom = 2;
                    break;
                // No match (zero captures) or more than four values adds nothing for padding,
                // although CreateDeclarations still appends the raw padding declaration.
                default:
                    return;
            }

            // Declarations are always added in top, right, bottom, left order, whatever order the
            // values were written in.
            properties.Add(new CssDeclaration2("padding-top", g.Captures[indexTop].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("padding-right", g.Captures[indexRight].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("padding-bottom", g.Captures[indexBottom].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("padding-left", g.Captures[indexLeft].Value, propertyPriority, type));
        }

        /// <summary>
        /// Same one-to-four-value mapping as ExpandPadding, using MarginRegex and writing the
        /// margin-* names.
        /// </summary>
        private static void ExpandMargin(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            int indexTop = 0;
            int indexBottom = 0;
            int indexRight = 0;
            int indexLeft = 0;

            Group g = MarginRegex.Match(value).Groups["marginvalue"];

            switch (g.Captures.Count)
            {
                case 1:
                    break;
                case 2:
                    indexRight = 1;
                    indexLeft = 1;
                    break;
                case 3:
                    indexRight = 1;
                    indexLeft = 1;
                    indexBottom = 2;
                    break;
                case 4:
                    indexRight = 1;
                    indexLeft = 3;
                    indexBottom = 2;
                    break;
                default:
                    return;
            }

            properties.Add(new CssDeclaration2("margin-top", g.Captures[indexTop].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("margin-right", g.Captures[indexRight].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("margin-bottom", g.Captures[indexBottom].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("margin-left", g.Captures[indexLeft].Value, propertyPriority, type));
        }

        /// <summary>
        /// Same one-to-four-value mapping as ExpandPadding. Captures can also be the keywords thin,
        /// medium or thick as well as lengths.
        /// </summary>
        private static void ExpandBorderWidth(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            int indexTop = 0;
            int indexBottom = 0;
            int indexRight = 0;
            int indexLeft = 0;

            Group g = BorderWidthRegex.Match(value).Groups["borderwidthvalue"];

            switch (g.Captures.Count)
            {
                case 1:
                    break;
                case 2:
                    indexRight = 1;
                    indexLeft = 1;
                    break;
                case 3:
                    indexRight = 1;
                    indexLeft = 1;
                    indexBottom = 2;
                    break;
                case 4:
                    indexRight = 1;
                    indexLeft = 3;
                    indexBottom = 2;
                    break;
                default:
                    return;
            }

            properties.Add(new CssDeclaration2("border-top-width", g.Captures[indexTop].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-right-width", g.Captures[indexRight].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-bottom-width", g.Captures[indexBottom].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-left-width", g.Captures[indexLeft].Value, propertyPriority, type));
        }

        /// <summary>
        /// One value sets both the horizontal and vertical spacing. With two values, the first is
        /// horizontal and the second vertical. Zero values or more than two add nothing.
        /// </summary>
        private static void ExpandBorderSpacing(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            int indexHorizontal = 0;
            int indexVertical = 0;

            Group g = BorderSpacingRegex.Match(value).Groups["borderspacevalue"];

            // Only the vertical index moves, so the first capture always feeds
            // border-spacing-horizontal.
            switch (g.Captures.Count)
            {
                case 1:
                    break;
                case 2:
                    indexVertical = 1;
                    break;
                default:
                    return;
            }

            properties.Add(new CssDeclaration2("border-spacing-horizontal", g.Captures[indexHorizontal].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-spacing-vertical", g.Captures[indexVertical].Value, propertyPriority, type));
        }

        /// <summary>
        /// Same mapping as ExpandPadding for colour tokens. For example, "red blue" gives top and
        /// bottom red, right and left blue.
        /// </summary>
        private static void ExpandBorderColor(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            int indexTop = 0;
            int indexBottom = 0;
            int indexRight = 0;
            int indexLeft = 0;

            Group g = BorderColorRegex.Match(value).Groups["bordercolorvalue"];

            switch (g.Captures.Count)
            {
                case 1:
                    break;
                case 2:
                    indexRight = 1;
                    indexLeft = 1;
                    break;
                case 3:
                    indexRight = 1;
                    indexLeft = 1;
                    indexBottom = 2;
                    break;
                case 4:
                    indexRight = 1;
                    indexLeft = 3;
                    indexBottom = 2;
                    break;
                default:
                    return;
            }

            properties.Add(new CssDeclaration2("border-top-color", g.Captures[indexTop].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-right-color", g.Captures[indexRight].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-bottom-color", g.Captures[indexBottom].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-left-color", g.Captures[indexLeft].Value, propertyPriority, type));
        }

        /// <summary>
        /// Same one-to-four-value mapping as ExpandPadding, using the ten border style keywords.
        /// </summary>
        private static void ExpandBorderStyle(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            int indexTop = 0;
            int indexBottom = 0;
            int indexRight = 0;
            int indexLeft = 0;

            Group g = BorderStyleRegex.Match(value).Groups["borderstylevalue"];

            switch (g.Captures.Count)
            {
                case 1:
                    break;
                case 2:
                    indexRight = 1;
                    indexLeft = 1;
                    break;
                case 3:
                    indexRight = 1;
                    indexLeft = 1;
                    indexBottom = 2;
                    break;
                case 4:
                    indexRight = 1;
                    indexLeft = 3;
                    indexBottom = 2;
                    break;
                default:
                    return;
            }

            properties.Add(new CssDeclaration2("border-top-style", g.Captures[indexTop].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-right-style", g.Captures[indexRight].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-bottom-style", g.Captures[indexBottom].Value, propertyPriority, type));
            properties.Add(new CssDeclaration2("border-left-style", g.Captures[indexLeft].Value, propertyPriority, type));
        }

        /// <summary>
        /// Applies each found part to all four sides. Group.Value is the last capture of that kind,
        /// so "thin solid red" sets width thin, style solid and colour red on every side, while
        /// "solid dashed" sets only dashed styles. Kinds that are absent add nothing, so existing
        /// widths and colours are left as they were.
        /// </summary>
        private static void ExpandBorder(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            Match m = BorderRegex.Match(value);

            if (m.Groups["borderstylevalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-top-style", m.Groups["borderstylevalue"].Value, propertyPriority, type));
                properties.Add(new CssDeclaration2("border-right-style", m.Groups["borderstylevalue"].Value, propertyPriority, type));
                properties.Add(new CssDeclaration2("border-bottom-style", m.Groups["borderstylevalue"].Value, propertyPriority, type));
                properties.Add(new CssDeclaration2("border-left-style", m.Groups["borderstylevalue"].Value, propertyPriority, type));
            }
            if (m.Groups["borderwidthvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-top-width", m.Groups["borderwidthvalue"].Value, propertyPriority, type));
                properties.Add(new CssDeclaration2("border-right-width", m.Groups["borderwidthvalue"].Value, propertyPriority, type));
                properties.Add(new CssDeclaration2("border-bottom-width", m.Groups["borderwidthvalue"].Value, propertyPriority, type));
                properties.Add(new CssDeclaration2("border-left-width", m.Groups["borderwidthvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["bordercolorvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-top-color", m.Groups["bordercolorvalue"].Value, propertyPriority, type));
                properties.Add(new CssDeclaration2("border-right-color", m.Groups["bordercolorvalue"].Value, propertyPriority, type));
                properties.Add(new CssDeclaration2("border-bottom-color", m.Groups["bordercolorvalue"].Value, propertyPriority, type));
                properties.Add(new CssDeclaration2("border-left-color", m.Groups["bordercolorvalue"].Value, propertyPriority, type));
            }
        }

        /// <summary>
        /// Parses the value the same way as ExpandBorder but writes only the left side, adding up
        /// to three declarations: style, width, colour.
        /// </summary>
        private static void ExpandBorderLeft(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            Match m = BorderRegex.Match(value);
            if (m.Groups["borderstylevalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-left-style", m.Groups["borderstylevalue"].Value, propertyPriority, type));
            }
            if (m.Groups["borderwidthvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-left-width", m.Groups["borderwidthvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["bordercolorvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-left-color", m.Groups["bordercolorvalue"].Value, propertyPriority, type));
            }
        }

        /// <summary>
        /// Same single-side parse as ExpandBorderLeft, written to the right side.
        /// </summary>
        private static void ExpandBorderRight(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            Match m = BorderRegex.Match(value);
            if (m.Groups["borderstylevalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-right-style", m.Groups["borderstylevalue"].Value, propertyPriority, type));
            }
            if (m.Groups["borderwidthvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-right-width", m.Groups["borderwidthvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["bordercolorvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-right-color", m.Groups["bordercolorvalue"].Value, propertyPriority, type));
            }
        }

        /// <summary>
        /// Same single-side parse as ExpandBorderLeft, written to the top side.
        /// </summary>
        private static void ExpandBorderTop(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            Match m = BorderRegex.Match(value);
            if (m.Groups["borderstylevalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-top-style", m.Groups["borderstylevalue"].Value, propertyPriority, type));
            }
            if (m.Groups["borderwidthvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-top-width", m.Groups["borderwidthvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["bordercolorvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-top-color", m.Groups["bordercolorvalue"].Value, propertyPriority, type));
            }
        }

        /// <summary>
        /// Same single-side parse as ExpandBorderLeft, written to the bottom side.
        /// </summary>
        private static void ExpandBorderBottom(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            Match m = BorderRegex.Match(value);
            if (m.Groups["borderstylevalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-bottom-style", m.Groups["borderstylevalue"].Value, propertyPriority, type));
            }
            if (m.Groups["borderwidthvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-bottom-width", m.Groups["borderwidthvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["bordercolorvalue"].Success)
            {
                properties.Add(new CssDeclaration2("border-bottom-color", m.Groups["bordercolorvalue"].Value, propertyPriority, type));
            }
        }

        /// <summary>
        /// Adds one declaration per part the regex found, in the order style, weight, variant,
        /// size, line-height, family. Parts that are absent add nothing. For example, "italic
        /// small-caps" gives font-style italic and font-variant small-caps. Apart from family, each
        /// part uses the last value of its kind.
        /// </summary>
        private static void ExpandFont(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            Match m = FontRegex.Match(value);

            if (m.Groups["fontstylevalue"].Success)
            {
                properties.Add(new CssDeclaration2("font-style", m.Groups["fontstylevalue"].Value, propertyPriority, type));
            }
            if (m.Groups["fontweightvalue"].Success)
            {
                properties.Add(new CssDeclaration2("font-weight", m.Groups["fontweightvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["fontvariantvalue"].Success)
            {
                properties.Add(new CssDeclaration2("font-variant", m.Groups["fontvariantvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["fontsizevalue"].Success)
            {
                properties.Add(new CssDeclaration2("font-size", m.Groups["fontsizevalue"].Value, propertyPriority, type));
            }
            // The line height is set only when it follows a size after a slash, because that is
            // the only place the regex captures lineheightvalue.
            if (m.Groups["lineheightvalue"].Success)
            {
                properties.Add(new CssDeclaration2("line-height", m.Groups["lineheightvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["fontfamilyvalue"].Success)
            {
                // A comma-separated list such as "Arial, serif" is a single capture. Only family
                // runs separated by whitespace become separate captures, and each one adds its own
                // font-family declaration in order.
                foreach (Capture c in m.Groups["fontfamilyvalue"].Captures)
                {
                    properties.Add(new CssDeclaration2("font-family", c.Value, propertyPriority, type));
                }
            }
        }

        /// <summary>
        /// Adds background-color, background-image, background-repeat and background-attachment for
        /// whatever parts matched. For example, "red fixed" gives background-color red and
        /// background-attachment fixed.
        /// </summary>
        private static void ExpandBackground(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            Match m = BackgroundRegex.Match(value);

            // Present only when a hex, rgb or hsl colour begins the value, because of the ^ inside
            // the group.
            if (m.Groups["backgroundcolorvalue"].Success)
            {
                properties.Add(new CssDeclaration2("background-color", m.Groups["backgroundcolorvalue"].Value, propertyPriority, type));
            }

            // A named colour also produces background-color. If both this group and the one above
            // matched, two background-color entries are added, with the named one second.
            if (m.Groups["colorIdent"].Success)
            {
                properties.Add(new CssDeclaration2("background-color", m.Groups["colorIdent"].Value, propertyPriority, type));
            }
            if (m.Groups["backgroundimagevalue"].Success)
            {
                properties.Add(new CssDeclaration2("background-image", m.Groups["backgroundimagevalue"].Value, propertyPriority, type));
            }
            if (m.Groups["backgroundrepeatvalue"].Success)
            {
                properties.Add(new CssDeclaration2("background-repeat", m.Groups["backgroundrepeatvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["backgroundattachmentvalue"].Success)
            {
                properties.Add(new CssDeclaration2("background-attachment", m.Groups["backgroundattachmentvalue"].Value, propertyPriority, type));
            }
        }

        /// <summary>
        /// Adds list-style-type, list-style-position and list-style-image for whichever parts
        /// matched. For example, "square inside" gives list-style-type square and
        /// list-style-position inside.
        /// </summary>
        private static void ExpandListStyle(ArrayList properties, string value, CssStyleSheetType type, PropertyPriority propertyPriority)
        {
            Match m = ListStyleRegex.Match(value);

            if (m.Groups["listtypevalue"].Success)
            {
                properties.Add(new CssDeclaration2("list-style-type", m.Groups["listtypevalue"].Value, propertyPriority, type));
            }

            if (m.Groups["listpositionvalue"].Success)
            {
                properties.Add(new CssDeclaration2("list-style-position", m.Groups["listpositionvalue"].Value, propertyPriority, type));
            }
            if (m.Groups["listimagevalue"].Success)
            {
                properties.Add(new CssDeclaration2("list-style-image", m.Groups["listimagevalue"].Value, propertyPriority, type));
            }
        }

        /// <summary>
        /// Builds the colour alternation used by the registered colour patterns: an rgb(...) group,
        /// then every entry of CssColorNames.boxj joined by |, then 8-, 6- and 3-digit hex. After
        /// the first call the result is returned from KnownColors without being rebuilt.
        /// </summary>
        private static string GetKnownColorsPattern()
        {
            // The cache is reused whenever it is non-empty. During registration this method is
            // first reached inside the Instance lock.
            if (!string.IsNullOrEmpty(KnownColors))
            {
                return KnownColors;
            }

            string key = "(((rgb)\\(([^\\)]+)\\))|(";
            bool first = true;

            // The first name is appended with no leading bar, and every later name gets one. An
            // empty boxj would leave an empty alternative inside the name group.
            foreach (string colorName in CssColorNames.boxj)
            {
                if (!first)
                {
                    key += "|" + colorName;
                }
                else
                {
                    first = false;
                    key += colorName;
                }
            }

            // The hex forms are listed longest first, so a 6- or 8-digit value is matched whole
            // rather than as its first three digits.
            key += @")|(\#[A-Fa-f0-9]{8})|(\#[A-Fa-f0-9]{6})|(\#[A-Fa-f0-9]{3}))";

            // Stores the pattern in the cache and returns it in the same expression.
            return KnownColors = key;
        }
        #endregion
        #endregion
    }
}
