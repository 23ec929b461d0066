/*
 * Holds a fixed table that maps lowercase CSS color names to rgb(...) strings, and shares it
 * through one instance. The static constructor creates that instance, and its constructor fills
 * the whole dictionary before the instance is assigned. After that the table is only read.
 * _toCssRgbaColor lowercases the name it is given, reads the table and returns the stored string
 * exactly as written, spacing included. Both spellings of the gray shades and a few synonym names
 * are stored as separate keys with identical values.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Maps named CSS colors to their rgb values.
    /// </summary>
    public class _NamedNativeColor
    {
        /// <summary>
        /// The shared instance is readonly and assigned once, so every caller reads the same table
        /// for the life of the process.
        /// </summary>
        public static readonly _NamedNativeColor _namedNativeColor;
        /// <summary>
        /// Every key is a lowercase color name and every value is a literal rgb string. No entry is
        /// added or removed after the constructor finishes.
        /// </summary>
        private readonly Dictionary<string, string> colors;
        
        
        /// <summary>
        /// The static constructor runs before the type's first use, so _namedNativeColor is already
        /// populated whenever it is read.
        /// </summary>
        static _NamedNativeColor()
        {
            // The instance constructor completes the full table before this assignment, so no
            // caller can see a partly filled instance.
            _namedNativeColor = new _NamedNativeColor();
        }
        
        /// <summary>
        /// The constructor is protected rather than private, so derived types can build their own
        /// instance, and each instance fills its own separate dictionary.
        /// </summary>
        protected _NamedNativeColor()
        {
            colors = new Dictionary<string, string>();
            // Each call stores one name with its string. Lookups only succeed because every key is
            // lowercase, matching the lowercasing done in _toCssRgbaColor.
            colors.set("aliceblue", "rgb(240, 248, 255)");
            colors.set("antiquewhite", "rgb(250, 235, 215)");
            // Some entries pad the first channel with a space, as in "rgb( 0, 255, 255)". Lookups
            // return these strings unchanged, so any code that parses them must allow that
            // spacing.
            colors.set("aqua", "rgb( 0, 255, 255)");
            colors.set("aquamarine", "rgb(127, 255, 212)");
            colors.set("azure", "rgb(240, 255, 255)");
            colors.set("beige", "rgb(245, 245, 220)");
            colors.set("bisque", "rgb(255, 228, 196)");
            colors.set("black", "rgb( 0, 0, 0)");
            colors.set("blanchedalmond", "rgb(255, 235, 205)");
            colors.set("blue", "rgb( 0, 0, 255)");
            colors.set("blueviolet", "rgb(138, 43, 226)");
            colors.set("brown", "rgb(165, 42, 42)");
            colors.set("burlywood", "rgb(222, 184, 135)");
            colors.set("cadetblue", "rgb( 95, 158, 160)");
            colors.set("chartreuse", "rgb(127, 255, 0)");
            colors.set("chocolate", "rgb(210, 105, 30)");
            colors.set("coral", "rgb(255, 127, 80)");
            colors.set("cornflowerblue", "rgb(100, 149, 237)");
            colors.set("cornsilk", "rgb(255, 248, 220)");
            colors.set("crimson", "rgb(220, 20, 60)");
            // cyan holds the same value as aqua, so either name resolves to the same string.
            colors.set("cyan", "rgb( 0, 255, 255)");
            colors.set("darkblue", "rgb( 0, 0, 139)");
            colors.set("darkcyan", "rgb( 0, 139, 139)");
            colors.set("darkgoldenrod", "rgb(184, 134, 11)");
            colors.set("darkgray", "rgb(169, 169, 169)");
            colors.set("darkgreen", "rgb( 0, 100, 0)");
            // The gray and grey spellings are both stored here and for every other gray shade, so
            // either spelling finds a value.
            colors.set("darkgrey", "rgb(169, 169, 169)");
            colors.set("darkkhaki", "rgb(189, 183, 107)");
            colors.set("darkmagenta", "rgb(139, 0, 139)");
            colors.set("darkolivegreen", "rgb( 85, 107, 47)");
            colors.set("darkorange", "rgb(255, 140, 0)");
            colors.set("darkorchid", "rgb(153, 50, 204)");
            colors.set("darkred", "rgb(139, 0, 0)");
            colors.set("darksalmon", "rgb(233, 150, 122)");
            colors.set("darkseagreen", "rgb(143, 188, 143)");
            colors.set("darkslateblue", "rgb( 72, 61, 139)");
            colors.set("darkslategray", "rgb( 47, 79, 79)");
            colors.set("darkslategrey", "rgb( 47, 79, 79)");
            colors.set("darkturquoise", "rgb( 0, 206, 209)");
            colors.set("darkviolet", "rgb(148, 0, 211)");
            colors.set("deeppink", "rgb(255, 20, 147)");
            colors.set("deepskyblue", "rgb( 0, 191, 255)");
            colors.set("dimgray", "rgb(105, 105, 105)");
            colors.set("dimgrey", "rgb(105, 105, 105)");
            colors.set("dodgerblue", "rgb( 30, 144, 255)");
            colors.set("firebrick", "rgb(178, 34, 34)");
            colors.set("floralwhite", "rgb(255, 250, 240)");
            colors.set("forestgreen", "rgb( 34, 139, 34)");
            colors.set("fuchsia", "rgb(255, 0, 255)");
            colors.set("gainsboro", "rgb(220, 220, 220)");
            colors.set("ghostwhite", "rgb(248, 248, 255)");
            colors.set("gold", "rgb(255, 215, 0)");
            colors.set("goldenrod", "rgb(218, 165, 32)");
            colors.set("gray", "rgb(128, 128, 128)");
            colors.set("grey", "rgb(128, 128, 128)");
            colors.set("green", "rgb( 0, 128, 0)");
            colors.set("greenyellow", "rgb(173, 255, 47)");
            colors.set("honeydew", "rgb(240, 255, 240)");
            colors.set("hotpink", "rgb(255, 105, 180)");
            colors.set("indianred", "rgb(205, 92, 92)");
            colors.set("indigo", "rgb( 75, 0, 130)");
            colors.set("ivory", "rgb(255, 255, 240)");
            colors.set("khaki", "rgb(240, 230, 140)");
            colors.set("lavender", "rgb(230, 230, 250)");
            colors.set("lavenderblush", "rgb(255, 240, 245)");
            colors.set("lawngreen", "rgb(124, 252, 0)");
            colors.set("lemonchiffon", "rgb(255, 250, 205)");
            colors.set("lightblue", "rgb(173, 216, 230)");
            colors.set("lightcoral", "rgb(240, 128, 128)");
            colors.set("lightcyan", "rgb(224, 255, 255)");
            colors.set("lightgoldenrodyellow", "rgb(250, 250, 210)");
            colors.set("lightgray", "rgb(211, 211, 211)");
            colors.set("lightgreen", "rgb(144, 238, 144)");
            colors.set("lightgrey", "rgb(211, 211, 211)");
            colors.set("lightpink", "rgb(255, 182, 193)");
            colors.set("lightsalmon", "rgb(255, 160, 122)");
            colors.set("lightseagreen", "rgb( 32, 178, 170)");
            colors.set("lightskyblue", "rgb(135, 206, 250)");
            colors.set("lightslategray", "rgb(119, 136, 153)");
            colors.set("lightslategrey", "rgb(119, 136, 153)");
            colors.set("lightsteelblue", "rgb(176, 196, 222)");
            colors.set("lightyellow", "rgb(255, 255, 224)");
            colors.set("lime", "rgb( 0, 255, 0)");
            colors.set("limegreen", "rgb( 50, 205, 50)");
            colors.set("linen", "rgb(250, 240, 230)");
            // magenta repeats the value stored for fuchsia, so the two names are interchangeable
            // for lookup.
            colors.set("magenta", "rgb(255, 0, 255)");
            colors.set("maroon", "rgb(128, 0, 0)");
            colors.set("mediumaquamarine", "rgb(102, 205, 170)");
            colors.set("mediumblue", "rgb( 0, 0, 205)");
            colors.set("mediumorchid", "rgb(186, 85, 211)");
            colors.set("mediumpurple", "rgb(147, 112, 219)");
            colors.set("mediumseagreen", "rgb( 60, 179, 113)");
            colors.set("mediumslateblue", "rgb(123, 104, 238)");
            colors.set("mediumspringgreen", "rgb( 0, 250, 154)");
            colors.set("mediumturquoise", "rgb( 72, 209, 204)");
            colors.set("mediumvioletred", "rgb(199, 21, 133)");
            colors.set("midnightblue", "rgb( 25, 25, 112)");
            colors.set("mintcream", "rgb(245, 255, 250)");
            colors.set("mistyrose", "rgb(255, 228, 225)");
            colors.set("moccasin", "rgb(255, 228, 181)");
            colors.set("navajowhite", "rgb(255, 222, 173)");
            colors.set("navy", "rgb( 0, 0, 128)");
            colors.set("oldlace", "rgb(253, 245, 230)");
            colors.set("olive", "rgb(128, 128, 0)");
            colors.set("olivedrab", "rgb(107, 142, 35)");
            colors.set("orange", "rgb(255, 165, 0)");
            colors.set("orangered", "rgb(255, 69, 0)");
            colors.set("orchid", "rgb(218, 112, 214)");
            colors.set("palegoldenrod", "rgb(238, 232, 170)");
            colors.set("palegreen", "rgb(152, 251, 152)");
            colors.set("paleturquoise", "rgb(175, 238, 238)");
            colors.set("palevioletred", "rgb(219, 112, 147)");
            colors.set("papayawhip", "rgb(255, 239, 213)");
            colors.set("peachpuff", "rgb(255, 218, 185)");
            colors.set("peru", "rgb(205, 133, 63)");
            colors.set("pink", "rgb(255, 192, 203)");
            colors.set("plum", "rgb(221, 160, 221)");
            colors.set("powderblue", "rgb(176, 224, 230)");
            colors.set("purple", "rgb(128, 0, 128)");
            colors.set("red", "rgb(255, 0, 0)");
            colors.set("rosybrown", "rgb(188, 143, 143)");
            colors.set("royalblue", "rgb( 65, 105, 225)");
            colors.set("saddlebrown", "rgb(139, 69, 19)");
            colors.set("salmon", "rgb(250, 128, 114)");
            colors.set("sandybrown", "rgb(244, 164, 96)");
            colors.set("seagreen", "rgb( 46, 139, 87)");
            colors.set("seashell", "rgb(255, 245, 238)");
            colors.set("sienna", "rgb(160, 82, 45)");
            colors.set("silver", "rgb(192, 192, 192)");
            colors.set("skyblue", "rgb(135, 206, 235)");
            colors.set("slateblue", "rgb(106, 90, 205)");
            colors.set("slategray", "rgb(112, 128, 144)");
            colors.set("slategrey", "rgb(112, 128, 144)");
            colors.set("snow", "rgb(255, 250, 250)");
            colors.set("springgreen", "rgb( 0, 255, 127)");
            colors.set("steelblue", "rgb( 70, 130, 180)");
            colors.set("tan", "rgb(210, 180, 140)");
            colors.set("teal", "rgb( 0, 128, 128)");
            colors.set("thistle", "rgb(216, 191, 216)");
            colors.set("tomato", "rgb(255, 99, 71)");
            colors.set("turquoise", "rgb( 64, 224, 208)");
            colors.set("violet", "rgb(238, 130, 238)");
            colors.set("wheat", "rgb(245, 222, 179)");
            colors.set("white", "rgb(255, 255, 255)");
            colors.set("whitesmoke", "rgb(245, 245, 245)");
            colors.set("yellow", "rgb(255, 255, 0)");
            colors.set("yellowgreen", "rgb(154, 205, 50)");
        }
        
        /// <summary>
        /// The lookup ignores case because the argument is lowercased before the read. For example,
        /// "AliceBlue", "ALICEBLUE" and "aliceblue" all yield "rgb(240, 248, 255)". The result for
        /// a name not in the table depends on the dictionary get helper.
        /// </summary>
        public string _toCssRgbaColor(string name)
        {
            // Lowercasing has to happen before get, because every key was stored in lowercase and
            // a mixed-case name would otherwise miss.
            return colors.get(name.toLowerCase());
        }
    }
}
