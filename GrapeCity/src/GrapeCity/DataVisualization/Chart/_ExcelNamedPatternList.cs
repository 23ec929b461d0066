/*
 * Builds one shared table that maps fill-pattern names, such as "Dotted-50%" or "Weave", to lists
 * of path strings in SVG path syntax. In that syntax M moves to a point, L draws a straight line
 * to the next point and Z closes the shape. The static constructor creates the single instance,
 * whose private constructor makes an empty dictionary and then fills it through
 * InitializePatterns. Every coordinate is a small integer between 0 and 16, and most entries stay
 * within 8 or 4. The dictionary is exposed through a public read-write property, so every reader
 * of the shared instance sees whatever that property holds at the time.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    /// <summary>
    /// Holds the name-to-outlines table. With only a private constructor, instances can be made
    /// only from inside the class, and the shown code makes exactly one.
    /// </summary>
    public class _ExcelNamedPatternList
    {
        /// <summary>
        /// The single shared instance, assigned once in the static constructor. Being static
        /// readonly it cannot be replaced, but the dictionary inside it can still be edited or
        /// swapped through pattern.
        /// </summary>
        public static readonly _ExcelNamedPatternList defaultExcelPattern;
        /// <summary>
        /// Backing store for pattern: the key is the pattern name and the value is that name's list
        /// of path strings. It stays null until the instance constructor assigns it.
        /// </summary>
        private Dictionary<string, List<string>> patternMap;
        /// <summary>
        /// Plain pass-through to patternMap with no copying or checks. Callers get the live
        /// dictionary, so any edit to it or to its lists is seen by everyone using
        /// defaultExcelPattern. Assigning a different dictionary, or null, replaces the table for
        /// all of them.
        /// </summary>
        public Dictionary<string, List<string>> pattern
        {
            get
            {
                return patternMap;
            }
            set
            {
                patternMap = value;
            }
        }
        /// <summary>
        /// The runtime runs a static constructor once, before the type's static members are first
        /// used. So defaultExcelPattern is fully built, with its dictionary created and every entry
        /// added, before any caller can read it.
        /// </summary>
        static _ExcelNamedPatternList()
        {
            defaultExcelPattern = new _ExcelNamedPatternList();
        }
        /// <summary>
        /// Private, so the static constructor is the only place in the shown code that builds a
        /// table.
        /// </summary>
        private _ExcelNamedPatternList()
        {
            // Must come before InitializePatterns, because every entry is written into
            // this.pattern. Swapping the two calls would hand DictionaryExtension.@set a null map.
            this.pattern = new Dictionary<string, List<string>>();
            this.InitializePatterns();
        }
        /// <summary>
        /// Adds one entry per name through DictionaryExtension.@set, each with a freshly built
        /// list. Every name used below is distinct, so no key is written twice.
        /// </summary>
        private void InitializePatterns()
        {
            // Each string is a list of corner points. "M 6 6 L 8 6 L 8 8 L 6 8 Z" starts at (6,6),
            // runs to (8,6), (8,8) and (6,8), then closes back to (6,6), giving a 2-by-2 square.
            // This entry holds two such squares, the second at (14,14), so its coordinates reach
            // 16.
            DictionaryExtension.@set(this.pattern, "Dotted-5%", new List<string> {
            "M 6 6 L 8 6 L 8 8 L 6 8 Z",
            "M 14 14 L 16 14 L 16 16 L 14 16 Z"
});
            DictionaryExtension.@set(this.pattern, "Dotted-10%", new List<string> {
            "M 6 2 L 8 2 L 8 4 L 6 4 Z",
            "M 14 6 L 16 6 L 16 8 L 14 8 Z",
            "M 6 10 L 8 10 L 8 12 L 6 12 Z",
            "M 14 14 L 16 14 L 16 16 L 14 16 Z"
});
            DictionaryExtension.@set(this.pattern, "Dotted-20%", new List<string> {
            "M 1 1 L 2 1 L 2 2 L 1 2 Z",
            "M 5 1 L 6 1 L 6 2 L 5 2 Z",
            "M 1 5 L 2 5 L 2 6 L 1 6 Z",
            "M 5 5 L 6 5 L 6 6 L 5 6 Z",
            "M 3 3 L 4 3 L 4 4 L 3 4 Z",
            "M 7 3 L 8 3 L 8 4 L 7 4 Z",
            "M 3 7 L 4 7 L 4 8 L 3 8 Z",
            "M 7 7 L 8 7 L 8 8 L 7 8 Z"
});
            // Four 1-by-1 squares inside a 4-by-4 extent cover 4 of its 16 unit cells, which is 25
            // percent. They sit at (1,0), (3,1), (1,2) and (3,3), so neighbouring rows are offset
            // by two columns.
            DictionaryExtension.@set(this.pattern, "Dotted-25%", new List<string> {
            "M 1 0 L 2 0 L 2 1 L 1 1 Z",
            "M 3 1 L 4 1 L 4 2 L 3 2 Z",
            "M 1 2 L 2 2 L 2 3 L 1 3 Z",
            "M 3 3 L 4 3 L 4 4 L 3 4 Z"
});
            // Rows 0, 2, 4 and 6 of an 8-unit extent get a unit square at every even column. Each
            // odd row gets two squares, at columns 1 and 5 or at 3 and 7 in turn, for 24 squares
            // in all.
            DictionaryExtension.@set(this.pattern, "Dotted-30%", new List<string> {
            "M 0 0 L 1 0 L 1 1 L 0 1 Z",
            "M 2 0 L 3 0 L 3 1 L 2 1 Z",
            "M 4 0 L 5 0 L 5 1 L 4 1 Z",
            "M 6 0 L 7 0 L 7 1 L 6 1 Z",
            "M 1 1 L 2 1 L 2 2 L 1 2 Z",
            "M 5 1 L 6 1 L 6 2 L 5 2 Z",
            "M 0 2 L 1 2 L 1 3 L 0 3 Z",
            "M 2 2 L 3 2 L 3 3 L 2 3 Z",
            "M 4 2 L 5 2 L 5 3 L 4 3 Z",
            "M 6 2 L 7 2 L 7 3 L 6 3 Z",
            "M 0 4 L 1 4 L 1 5 L 0 5 Z",
            "M 2 4 L 3 4 L 3 5 L 2 5 Z",
            "M 4 4 L 5 4 L 5 5 L 4 5 Z",
            "M 6 4 L 7 4 L 7 5 L 6 5 Z",
            "M 0 6 L 1 6 L 1 7 L 0 7 Z",
            "M 2 6 L 3 6 L 3 7 L 2 7 Z",
            "M 4 6 L 5 6 L 5 7 L 4 7 Z",
            "M 6 6 L 7 6 L 7 7 L 6 7 Z",
            "M 3 3 L 4 3 L 4 4 L 3 4 Z",
            "M 7 3 L 8 3 L 8 4 L 7 4 Z",
            "M 1 5 L 2 5 L 2 6 L 1 6 Z",
            "M 5 5 L 6 5 L 6 6 L 5 6 Z",
            "M 3 7 L 4 7 L 4 8 L 3 8 Z",
            "M 7 7 L 8 7 L 8 8 L 7 8 Z"
});
            // Unit squares laid out along diagonal runs, such as (0,0) through (7,7) and (2,0)
            // through (7,5). They are listed run by run rather than row by row.
            DictionaryExtension.@set(this.pattern, "Dotted-40%", new List<string> {
            "M 0 0 L 1 0 L 1 1 L 0 1 Z", 
            "M 1 1 L 2 1 L 2 2 L 1 2 Z", 
            "M 2 2 L 3 2 L 3 3 L 2 3 Z", 
            "M 3 3 L 4 3 L 4 4 L 3 4 Z", 
            "M 4 4 L 5 4 L 5 5 L 4 5 Z", 
            "M 5 5 L 6 5 L 6 6 L 5 6 Z", 
            "M 6 6 L 7 6 L 7 7 L 6 7 Z", 
            "M 7 7 L 8 7 L 8 8 L 7 8 Z", 
            "M 2 0 L 3 0 L 3 1 L 2 1 Z", 
            "M 3 1 L 4 1 L 4 2 L 3 2 Z", 
            "M 4 2 L 5 2 L 5 3 L 4 3 Z", 
            "M 5 3 L 6 3 L 6 4 L 5 4 Z", 
            "M 6 4 L 7 4 L 7 5 L 6 5 Z", 
            "M 7 5 L 8 5 L 8 6 L 7 6 Z", 
            "M 4 0 L 5 0 L 5 1 L 4 1 Z", 
            "M 5 1 L 6 1 L 6 2 L 5 2 Z", 
            "M 6 2 L 7 2 L 7 3 L 6 3 Z", 
            "M 7 3 L 8 3 L 8 4 L 7 4 Z", 
            "M 6 0 L 7 0 L 7 1 L 6 1 Z", 
            "M 0 2 L 1 2 L 1 3 L 0 3 Z", 
            "M 1 3 L 2 3 L 2 4 L 1 4 Z", 
            "M 2 4 L 3 4 L 3 5 L 2 5 Z", 
            "M 4 6 L 5 6 L 5 7 L 4 7 Z", 
            "M 5 7 L 6 7 L 6 8 L 5 8 Z", 
            "M 0 4 L 1 4 L 1 5 L 0 5 Z", 
            "M 1 5 L 2 5 L 2 6 L 1 6 Z", 
            "M 2 6 L 3 6 L 3 7 L 2 7 Z", 
            "M 3 7 L 4 7 L 4 8 L 3 8 Z", 
            "M 0 6 L 1 6 L 1 7 L 0 7 Z", 
            "M 1 7 L 2 7 L 2 8 L 1 8 Z"
});
            // Thirty-two unit squares in a checkerboard over an 8-by-8 extent. Even rows start at
            // column 1 and odd rows at column 0, so exactly half of the 64 cells are covered.
            DictionaryExtension.@set(this.pattern, "Dotted-50%", new List<string> {
            "M 1 0 L 2 0 L 2 1 L 1 1 Z", 
            "M 3 0 L 4 0 L 4 1 L 3 1 Z", 
            "M 5 0 L 6 0 L 6 1 L 5 1 Z", 
            "M 7 0 L 8 0 L 8 1 L 7 1 Z", 
            "M 1 2 L 2 2 L 2 3 L 1 3 Z", 
            "M 3 2 L 4 2 L 4 3 L 3 3 Z", 
            "M 5 2 L 6 2 L 6 3 L 5 3 Z", 
            "M 7 2 L 8 2 L 8 3 L 7 3 Z", 
            "M 1 4 L 2 4 L 2 5 L 1 5 Z", 
            "M 3 4 L 4 4 L 4 5 L 3 5 Z", 
            "M 5 4 L 6 4 L 6 5 L 5 5 Z", 
            "M 7 4 L 8 4 L 8 5 L 7 5 Z", 
            "M 1 6 L 2 6 L 2 7 L 1 7 Z", 
            "M 3 6 L 4 6 L 4 7 L 3 7 Z", 
            "M 5 6 L 6 6 L 6 7 L 5 7 Z", 
            "M 7 6 L 8 6 L 8 7 L 7 7 Z", 
            "M 0 1 L 1 1 L 1 2 L 0 2 Z", 
            "M 2 1 L 3 1 L 3 2 L 2 2 Z", 
            "M 4 1 L 5 1 L 5 2 L 4 2 Z", 
            "M 6 1 L 7 1 L 7 2 L 6 2 Z", 
            "M 0 3 L 1 3 L 1 4 L 0 4 Z", 
            "M 2 3 L 3 3 L 3 4 L 2 4 Z", 
            "M 4 3 L 5 3 L 5 4 L 4 4 Z", 
            "M 6 3 L 7 3 L 7 4 L 6 4 Z", 
            "M 0 5 L 1 5 L 1 6 L 0 6 Z", 
            "M 2 5 L 3 5 L 3 6 L 2 6 Z", 
            "M 4 5 L 5 5 L 5 6 L 4 6 Z", 
            "M 6 5 L 7 5 L 7 6 L 6 6 Z", 
            "M 0 7 L 1 7 L 1 8 L 0 8 Z", 
            "M 2 7 L 3 7 L 3 8 L 2 8 Z", 
            "M 4 7 L 5 7 L 5 8 L 4 8 Z", 
            "M 6 7 L 7 7 L 7 8 L 6 8 Z"
});
            // From here on, lists mix unit squares with multi-cell outlines. The third path traces
            // an L covering the three cells (3,2), (3,3) and (2,3). The fourth traces a plus shape
            // of five cells centred on (1,1).
            DictionaryExtension.@set(this.pattern, "Dotted-60%", new List<string> {
            "M 3 0 L 4 0 L 4 1 L 3 1 Z", 
            "M 0 3 L 1 3 L 1 4 L 0 4 Z", 
            "M 3 2 L 4 2 L 4 4 L 2 4 L 2 3 L 3 3 Z", 
            "M 1 0 L 2 0 L 2 1 L 3 1 L 3 2 L 2 2 L 2 3 L 1 3 L 1 2 L 0 2 L 0 1 L 1 1 Z"
});
            DictionaryExtension.@set(this.pattern, "Dotted-70%", new List<string> {
            "M 0 0 L 3 0 L 3 1 L 4 1 L 4 2 L 2 2 L 2 1 L 1 1 L 1 2 L 0 2 Z", 
            "M 0 2 L 3 2 L 3 3 L 4 3 L 4 4 L 2 4 L 2 3 L 1 3 1 4 L 0 4 Z"
});
            DictionaryExtension.@set(this.pattern, "Dotted-75%", new List<string> {
            "M 1 0 L 4 0 L 4 2 L 0 2 L 0 1 L 1 1 Z", 
            "M 0 2 L 2 2 L 2 3 L 3 3 L 3 2 L 4 2 L 4 4 L 0 4 Z"
});
            // Each path is one polygon with notches cut into its edge. The first runs from (1,0)
            // to (4,0) and down to (4,8). It leaves the cell (0,0)-(1,1) empty at its top-left
            // corner and the cell (0,4)-(1,5) empty on its left side.
            DictionaryExtension.@set(this.pattern, "Dotted-80%", new List<string> {
            "M 1 0 L 4 0 L 4 8 L 0 8 L 0 5 L 1 5 L 1 4 L 0 4 L 0 1 L 1 1 Z", 
            "M 4 0 L 4 2 L 5 2 L 5 3 L 4 3 L 4 6 L 5 6 L 5 7 L 4 7 L 4 8 L 8 8 L 8 0 Z"
});
            DictionaryExtension.@set(this.pattern, "Dotted-90%", new List<string> {
            "M 1 0 L 4 0 L 4 8 L 0 8 L 0 1 L 1 1 Z", 
            "M 4 0 L 4 4 L 5 4 L 5 5 L 4 5 L 4 8 L 8 8 L 8 0 Z"
});
            // Four unit squares on the main diagonal of a 4-by-4 extent, from (0,0)-(1,1) to
            // (3,3)-(4,4). The upward variant below mirrors them, starting at (3,0).
            DictionaryExtension.@set(this.pattern, "DiagonalStripes-LightDownward", new List<string> {
            "M 0 0 L 1 0 L 1 1 L 0 1 Z", 
            "M 1 1 L 2 1 L 2 2 L 1 2 Z", 
            "M 2 2 L 3 2 L 3 3 L 2 3 Z", 
            "M 3 3 L 4 3 L 4 4 L 3 4 Z"
});
            DictionaryExtension.@set(this.pattern, "DiagonalStripes-LightUpward", new List<string> {
            "M 3 0 L 4 0 L 4 1 L 3 1 Z", 
            "M 2 1 L 3 1 L 3 2 L 2 2 Z", 
            "M 1 2 L 2 2 L 2 3 L 1 3 Z", 
            "M 0 3 L 1 3 L 1 4 L 0 4 Z"
});
            // The first path is a staircase two cells wide that runs from the top-left corner to
            // the bottom-right, and is one cell wide in its last row. The lone square at (0,3)
            // fills the bottom-left corner cell that the staircase does not reach.
            DictionaryExtension.@set(this.pattern, "DiagonalStripes-DarkDownward", new List<string> {
            "M 0 0 L 2 0 L 2 1 L 3 1 L 3 2 L 4 2 L 4 4 L 3 4 L 3 3 L 2 3 L 2 2 L 1 2 L 1 1 L 0 1 Z", 
            "M 0 3 L 1 3 L 1 4 L 0 4 Z"
});
            DictionaryExtension.@set(this.pattern, "DiagonalStripes-DarkUpward", new List<string> {
            "M 4 0 L 2 0 L 2 1 L 1 1 L 1 2 L 0 2 L 0 4 L 1 4 L 1 3 L 2 3 L 2 2 L 3 2 L 3 1 L 4 1 Z", 
            "M 3 3 L 4 3 L 4 4 L 3 4 Z"
});
            DictionaryExtension.@set(this.pattern, "DiagonalStripes-WideDownward", new List<string> {
            "M 0 0 L 3 0 L 3 1 L 4 1 L 4 2 L 5 2 L 5 3 L 6 3 L 6 4 L 7 4 L 7 5 L 8 5 L 8 8 L 7 8 L 7 7 L 6 7 L 6 6 L 5 6 L 5 5 L 4 5 L 4 4 L 3 4 L 3 3 L 2 3 L 2 2 L 1 2 L 1 1 L 0 1 Z", 
            "M 0 6 L 1 6 L 1 7 L 2 7 L 2 8 L 0 8 Z"
});
            DictionaryExtension.@set(this.pattern, "DiagonalStripes-WideUpward", new List<string> {
            "M 8 0 L 5 0 L 5 1 L 4 1 L 4 2 L 3 2 L 3 3 L 2 3 L 2 4 L 1 4 L 1 5 L 0 5 L 0 8 L 1 8 L 1 7 L 2 7 L 2 6 L 3 6 L 3 5 L 4 5 L 4 4 L 5 4 L 5 3 L 6 3 L 6 2 L 7 2 L 7 1 L 8 1 Z", 
            "M 7 6 L 8 6 L 8 8 L 6 8 L 6 7 L 7 7 Z"
});
            // Bars one unit wide at x = 3, 7, 11 and 15, each spanning the full height from 0 to
            // 16.
            DictionaryExtension.@set(this.pattern, "VerticalStripes-Light", new List<string> {
            "M 3 0 L 4 0 L 4 16 L 3 16 Z", 
            "M 7 0 L 8 0 L 8 16 L 7 16 Z", 
            "M 11 0 L 12 0 L 12 16 L 11 16 Z", 
            "M 15 0 L 16 0 L 16 16 L 15 16 Z"
});
            DictionaryExtension.@set(this.pattern, "HorizontalStripes-Light", new List<string> {
            "M 0 3 L 4 3 L 4 4 L 0 4"
});
            DictionaryExtension.@set(this.pattern, "VerticalStripes-Narrow", new List<string> {
            "M 1 0 L 2 0 L 2 4 L 1 4 Z", 
            "M 3 0 L 4 0 L 4 4 L 3 4 Z"
});
            DictionaryExtension.@set(this.pattern, "HorizontalStripes-Narrow", new List<string> {
            "M 0 1 L 4 1 L 4 2 L 0 2 Z", 
            "M 0 3 L 4 3 L 4 4 L 0 4 Z"
});
            // A single 2-by-4 bar covering the right half (x from 2 to 4) of a 4-unit extent.
            // HorizontalStripes-Dark below is the same shape turned to cover the bottom half.
            DictionaryExtension.@set(this.pattern, "VerticalStripes-Dark", new List<string> {
            "M 2 0 L 4 0 L 4 4 L 2 4 Z"
});
            DictionaryExtension.@set(this.pattern, "HorizontalStripes-Dark", new List<string> {
            "M 0 2 L 4 2 L 4 4 L 0 4 Z"
});
            DictionaryExtension.@set(this.pattern, "VerticalStripes-AlternatingVerticalLines", new List<string> {
            "M 3 0 L 4 0 L 4 4 L 3 4 Z", 
            "M 7 4 L 8 4 L 8 8 L 7 8 Z"
});
            DictionaryExtension.@set(this.pattern, "HorizontalStripes-AlternatingHorizontalLines", new List<string> {
            "M 0 3 L 4 3 L 4 4 L 0 4 Z", 
            "M 4 7 L 8 7 L 8 8 L 4 8 Z"
});
            DictionaryExtension.@set(this.pattern, "Stripes-Backslashes", new List<string> {
            "M 0 4 L 1 4 L 1 5 L 0 5 Z", 
            "M 1 5 L 2 5 L 2 6 L 1 6 Z", 
            "M 2 6 L 3 6 L 3 7 L 2 7 Z", 
            "M 3 7 L 4 7 L 4 8 L 3 8 Z", 
            "M 4 4 L 5 4 L 5 5 L 4 5 Z", 
            "M 5 5 L 6 5 L 6 6 L 5 6 Z", 
            "M 6 6 L 7 6 L 7 7 L 6 7 Z", 
            "M 7 7 L 8 7 L 8 8 L 7 8 Z"
});
            DictionaryExtension.@set(this.pattern, "Stripes-Slashes", new List<string> {
            "M 0 7 L 1 7 L 1 8 L 0 8 Z", 
            "M 1 6 L 2 6 L 2 7 L 1 7 Z", 
            "M 2 5 L 3 5 L 3 6 L 2 6 Z", 
            "M 3 4 L 4 4 L 4 5 L 3 5 Z", 
            "M 4 7 L 5 7 L 5 8 L 4 8 Z", 
            "M 5 6 L 6 6 L 6 7 L 5 7 Z", 
            "M 6 5 L 7 5 L 7 6 L 6 6 Z", 
            "M 7 4 L 8 4 L 8 5 L 7 5 Z"
});
            // Eight unit squares placed so that each row and each column of the 8-unit extent
            // holds exactly one of them.
            DictionaryExtension.@set(this.pattern, "SmallConfetti", new List<string> {
            "M 2 0 L 3 0 L 3 1 L 2 1 Z", 
            "M 3 2 L 4 2 L 4 3 L 3 3 Z", 
            "M 6 1 L 7 1 L 7 2 L 6 2 Z", 
            "M 0 3 L 1 3 L 1 4 L 0 4 Z", 
            "M 7 7 L 8 7 L 8 8 L 7 8 Z", 
            "M 4 6 L 5 6 L 5 7 L 4 7 Z", 
            "M 5 4 L 6 4 L 6 5 L 5 5 Z", 
            "M 1 5 L 2 5 L 2 6 L 1 6 Z"
});
            // Six 2-by-2 squares. The first two, (0,0)-(2,2) and (2,2)-(4,4), touch only at their
            // shared corner (2,2).
            DictionaryExtension.@set(this.pattern, "LargeConfetti", new List<string> {
            "M 0 0 L 2 0 L 2 2 L 0 2 Z", 
            "M 2 2 L 4 2 L 4 4 L 2 4 Z", 
            "M 5 1 L 7 1 L 7 3 L 5 3 Z", 
            "M 1 5 L 3 5 L 3 7 L 1 7 Z", 
            "M 4 6 L 6 6 L 6 8 L 4 8 Z", 
            "M 6 4 L 8 4 L 8 6 L 6 6 Z"
});
            DictionaryExtension.@set(this.pattern, "ZigZag", new List<string> {
            "M 0 2 L 1 2 L 1 3 L 0 3 Z", 
            "M 1 1 L 2 1 L 2 2 L 1 2 Z", 
            "M 4 1 L 5 1 L 5 2 L 4 2 Z", 
            "M 5 2 L 6 2 L 6 3 L 5 3 Z", 
            "M 2 0 L 4 0 L 4 1 L 2 1 Z", 
            "M 6 3 L 8 3 L 8 4 L 6 4 Z", 
            "M 0 6 L 1 6 L 1 7 L 0 7 Z", 
            "M 1 5 L 2 5 L 2 6 L 1 6 Z", 
            "M 4 5 L 5 5 L 5 6 L 4 6 Z", 
            "M 5 6 L 6 6 L 6 7 L 5 7 Z", 
            "M 2 4 L 4 4 L 4 5 L 2 5 Z", 
            "M 6 7 L 8 7 L 8 8 L 6 8 Z"
});
            DictionaryExtension.@set(this.pattern, "Wave", new List<string> {
            "M 5 1 L 7 1 L 7 2 L 5 2 Z",
            "M 2 3 L 4 3 L 4 4 L 2 4 Z",
            "M 2 7 L 4 7 L 4 8 L 2 8 Z",
            "M 5 5 L 7 5 L 7 6 L 5 6 Z",
            "M 1 2 L 2 2 L 2 3 L 1 3 Z",
            "M 4 2 L 5 2 L 5 3 L 4 3 Z",
            "M 7 2 L 8 2 L 8 3 L 7 3 Z",
            "M 1 6 L 2 6 L 2 7 L 1 7 Z",
            "M 4 6 L 5 6 L 5 7 L 4 7 Z",
            "M 7 6 L 8 6 L 8 7 L 7 7 Z"
});
            // A single outline made of two bands one unit thick that span the full width, at y 3
            // to 4 and y 7 to 8. These are joined by a vertical piece at x 6 to 7 above the first
            // band and another at x 2 to 3 between the bands.
            DictionaryExtension.@set(this.pattern, "HorizontalBrick", new List<string> {
            "M 6 0 L 6 3 L 0 3 L 0 4 L 2 4 L 2 7 L 0 7 L 0 8 L 8 8 L 8 7 L 3 7 L 3 4 L 8 4 L 8 3 L 7 3 L 7 0 Z"
});
            DictionaryExtension.@set(this.pattern, "DiagonalBrick", new List<string> {
            "M 7 0 L 8 0 L 8 1 L 7 1 Z",
            "M 6 1 L 7 1 L 7 2 L 6 2 Z",
            "M 3 4 L 4 4 L 4 5 L 3 5 Z",
            "M 2 5 L 3 5 L 3 6 L 2 6 Z",
            "M 6 4 L 7 4 L 7 5 L 6 5 Z",
            "M 7 5 L 8 5 L 8 6 L 7 6 Z",
            "M 5 2 L 6 2 L 6 4 L 4 4 L 4 3 L 5 3 Z",
            "M 0 6 L 2 6 L 2 7 L 1 7 L 1 8 L 0 8 Z"
});
            DictionaryExtension.@set(this.pattern, "Weave", new List<string> {
            "M 0 0 L 1 0 L 1 1 L 0 1 Z", 
            "M 4 0 L 5 0 L 5 1 L 4 1 Z", 
            "M 3 1 L 4 1 L 4 2 L 3 2 Z", 
            "M 2 2 L 3 2 L 3 3 L 2 3 Z", 
            "M 1 3 L 2 3 L 2 4 L 1 4 Z", 
            "M 0 4 L 1 4 L 1 5 L 0 5 Z", 
            "M 5 1 L 6 1 L 6 2 L 5 2 Z", 
            "M 6 2 L 7 2 L 7 3 L 6 3 Z", 
            "M 7 3 L 8 3 L 8 4 L 7 4 Z", 
            "M 3 3 L 4 3 L 4 4 L 3 4 Z", 
            "M 4 4 L 5 4 L 5 5 L 4 5 Z", 
            "M 5 5 L 6 5 L 6 6 L 5 6 Z", 
            "M 6 6 L 7 6 L 7 7 L 6 7 Z", 
            "M 7 7 L 8 7 L 8 8 L 7 8 Z", 
            "M 5 7 L 6 7 L 6 8 L 5 8 Z", 
            "M 1 5 L 2 5 L 2 6 L 1 6 Z", 
            "M 2 6 L 3 6 L 3 7 L 2 7 Z", 
            "M 3 5 L 4 5 L 4 6 L 3 6 Z", 
            "M 1 7 L 2 7 L 2 8 L 1 8 Z"
});
            // The first path is a solid 4-by-4 block in the top-left quarter. The other sixteen
            // unit squares form a checkerboard over rows 4 to 7.
            DictionaryExtension.@set(this.pattern, "Plaid", new List<string> {
            "M 0 0 L 4 0 L 4 4 L 0 4 Z", 
            "M 0 4 L 1 4 L 1 5 L 0 5 Z", 
            "M 2 4 L 3 4 L 3 5 L 2 5 Z", 
            "M 4 4 L 5 4 L 5 5 L 4 5 Z", 
            "M 6 4 L 7 4 L 7 5 L 6 5 Z", 
            "M 1 5 L 2 5 L 2 6 L 1 6 Z", 
            "M 3 5 L 4 5 L 4 6 L 3 6 Z", 
            "M 5 5 L 6 5 L 6 6 L 5 6 Z", 
            "M 7 5 L 8 5 L 8 6 L 7 6 Z", 
            "M 0 6 L 1 6 L 1 7 L 0 7 Z", 
            "M 2 6 L 3 6 L 3 7 L 2 7 Z", 
            "M 4 6 L 5 6 L 5 7 L 4 7 Z", 
            "M 6 6 L 7 6 L 7 7 L 6 7 Z", 
            "M 1 7 L 2 7 L 2 8 L 1 8 Z", 
            "M 3 7 L 4 7 L 4 8 L 3 8 Z", 
            "M 5 7 L 6 7 L 6 8 L 5 8 Z", 
            "M 7 7 L 8 7 L 8 8 L 7 8 Z"
});
            DictionaryExtension.@set(this.pattern, "Divot", new List<string> {
            "M 3 1 L 4 1 L 4 2 L 3 2 Z", 
            "M 2 2 L 3 2 L 3 3 L 2 3 Z", 
            "M 3 3 L 4 3 L 4 4 L 3 4 Z", 
            "M 6 5 L 7 5 L 7 6 L 6 6 Z", 
            "M 7 6 L 8 6 L 8 7 L 7 7 Z", 
            "M 6 7 L 7 7 L 7 8 L 6 8 Z"
});
            DictionaryExtension.@set(this.pattern, "DottedGrid", new List<string> {
            "M 7 1 L 8 1 L 8 2 L 7 2 Z", 
            "M 7 3 L 8 3 L 8 4 L 7 4 Z", 
            "M 7 5 L 8 5 L 8 6 L 7 6 Z", 
            "M 7 7 L 8 7 L 8 8 L 7 8 Z", 
            "M 1 7 L 2 7 L 2 8 L 1 8 Z", 
            "M 3 7 L 4 7 L 4 8 L 3 8 Z", 
            "M 5 7 L 6 7 L 6 8 L 5 8 Z"
});
            DictionaryExtension.@set(this.pattern, "DottedDiamondGrid", new List<string> {
            "M 1 1 L 2 1 L 2 2 L 1 2 Z", 
            "M 3 3 L 4 3 L 4 4 L 3 4 Z", 
            "M 5 5 L 6 5 L 6 6 L 5 6 Z", 
            "M 7 7 L 8 7 L 8 8 L 7 8 Z", 
            "M 5 1 L 6 1 L 6 2 L 5 2 Z", 
            "M 1 5 L 2 5 L 2 6 L 1 6 Z"
});
            DictionaryExtension.@set(this.pattern, "Shingle", new List<string> {
            "M 2 1 L 3 1 L 3 2 L 2 2 Z", 
            "M 4 5 L 5 5 L 5 6 L 4 6 Z", 
            "M 5 6 L 6 6 L 6 7 L 5 7 Z", 
            "M 1 5 L 2 5 L 2 6 L 1 6 Z", 
            "M 0 6 L 1 6 L 1 7 L 0 7 Z", 
            "M 0 0 L 2 0 L 2 1 L 0 1 Z", 
            "M 6 7 L 8 7 L 8 8 L 6 8 Z", 
            "M 3 2 L 4 2 L 4 5 L 2 5 L 2 4 L 3 4 Z"
});
            DictionaryExtension.@set(this.pattern, "Trellis", new List<string> {
            "M 0 0 L 4 0 L 4 3 L 2 3 L 2 4 L 0 4 L 0 2 L 2 2 L 2 1 L 0 1 Z"
});
            // The first path runs around a 5-by-5 block with notched corners. Without a new M, it
            // then traces the rectangle (1,1)-(3,2) in the opposite turning direction. Under both
            // SVG fill rules, nonzero and even-odd, that inner rectangle is left unfilled. The
            // fourth path does the same with (5,5)-(7,6) inside its own outline.
            DictionaryExtension.@set(this.pattern, "Sphere", new List<string> {
            "M 1 0 L 4 0 L 4 1 L 5 1 L 5 4 L 4 4 L 4 5 L 1 5 L 1 4 L 0 4 L 0 1 L 1 1 L 1 2 L 3 2 L 3 1 L 1 1 Z", 
            "M 0 5 L 1 5 L 1 8 L 0 8 Z", 
            "M 5 0 L 5 1 L 8 1 L 8 0 Z", 
            "M 5 4 L 8 4 L 8 8 L 4 8 L 4 5 L 5 5 L 5 6 L 7 6 L 7 5 L 5 5 Z"
});
            // An L-shaped band one unit thick along the top and left edges of a 4-unit extent.
            // LargeGrid below is the same shape at twice the size.
            DictionaryExtension.@set(this.pattern, "SmallGrid", new List<string> {
            "M 0 0 L 4 0 L 4 1 L 1 1 L 1 4 L 0 4 Z"
});
            DictionaryExtension.@set(this.pattern, "LargeGrid", new List<string> {
            "M 0 0 L 8 0 L 8 1 L 1 1 L 1 8 L 0 8 Z"
});
            DictionaryExtension.@set(this.pattern, "SmallCheckerBoard", new List<string> {
            "M 0 0 L 0 2 L 2 2 L 2 0 Z", 
            "M 2 2 L 2 4 L 4 4 L 4 2 Z"
});
            // Two 8-by-8 squares at opposite corners of a 16-unit extent. This is the layout of
            // SmallCheckerBoard at four times the size.
            DictionaryExtension.@set(this.pattern, "LargeCheckerBoard", new List<string> {
            "M 0 0 L 0 8 L 8 8 L 8 0 Z", 
            "M 8 8 L 8 16 L 16 16 L 16 8 Z"
});
            DictionaryExtension.@set(this.pattern, "OutlinedDiamondGrid", new List<string> {
            "M 0 0 L 1 0 L 1 1 L 0 1 Z", 
            "M 1 1 L 2 1 L 2 2 L 1 2 Z", 
            "M 2 2 L 3 2 L 3 3 L 2 3 Z", 
            "M 3 3 L 4 3 L 4 4 L 3 4 Z", 
            "M 4 4 L 5 4 L 5 5 L 4 5 Z", 
            "M 5 5 L 6 5 L 6 6 L 5 6 Z", 
            "M 6 6 L 7 6 L 7 7 L 6 7 Z", 
            "M 7 7 L 8 7 L 8 8 L 7 8 Z", 
            "M 7 1 L 8 1 L 8 2 L 7 2 Z", 
            "M 6 2 L 7 2 L 7 3 L 6 3 Z", 
            "M 5 3 L 6 3 L 6 4 L 5 4 Z", 
            "M 3 5 L 4 5 L 4 6 L 3 6 Z", 
            "M 2 6 L 3 6 L 3 7 L 2 7 Z", 
            "M 1 7 L 2 7 L 2 8 L 1 8 Z"
});
            // A single diamond traced cell by cell in one-unit steps. Its top edge is (4,1)-(5,1),
            // its right point is at x 8, its left point at x 1 and its bottom at y 8.
            DictionaryExtension.@set(this.pattern, "SolidDiamondGrid", new List<string> {
            "M 4 1 L 5 1 L 5 2 L 6 2 L 6 3 L 7 3 L 7 4 L 8 4 L 8 5 L 7 5 L 7 6 L 6 6 L 6 7 L 5 7 L 5 8 L 4 8 L 4 7 L 3 7 L 3 6 L 2 6 L 2 5 L 1 5 L 1 4 L 2 4 L 2 3 L 3 3 L 3 2 L 4 2 Z"
});
        }
    }
}
