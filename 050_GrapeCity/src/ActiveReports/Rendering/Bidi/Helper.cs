/*
 * Provides static helpers for the Unicode bidirectional algorithm. They classify code points by
 * bidi class and group those classes into strong, weak and neutral categories. They also convert
 * between strings and CharType arrays, cut CharType arrays into runs wherever the resolved level
 * changes, shift MapEntry ranges after a removal, and swap paired characters such as brackets for
 * their mirrored partners. Text is handled by code point, so a surrogate pair becomes one class
 * lookup or one CharType element. As a result, CharType indices fall behind UTF-16 indices after
 * each pair. The mirroring table is built on first use and then shared by every caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Defines a set of methods for use in bidirectional calculations.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Maps a code point to its mirrored partner. It stays null until the first
        /// MirrorUnicodeString call builds it under syncRoot. LoadMirrorCharacters fills a separate
        /// local dictionary and assigns it here only at the end, so a non-null value is already
        /// fully populated and is never modified afterwards.
        /// </summary>
        private static IDictionary<int, int> BidiMirroring;

        /// <summary>
        /// Determines whether a character has a specified Unicode class.
        /// </summary>
        /// <param name="unicodeCharacter">String comprising one or two chars.</param>
        /// <param name="unicodeClass">The desired Unicode class.</param>
        /// <returns>A <see cref="bool"/> value indicating whether the character has the specified Unicode class.</returns>
        public static bool DetermineUnicodeClassIs(string unicodeCharacter, UnicodeClass unicodeClass)
        {
            // Reads only the first code point. A surrogate pair at index 0 becomes one scalar
            // value, and anything after it is ignored. An empty string makes char.ConvertToUtf32
            // throw ArgumentOutOfRangeException, and a lone surrogate at index 0 makes it throw
            // ArgumentException.
            int c = char.ConvertToUtf32(unicodeCharacter, 0);
            return DetermineUnicodeClassIs(c, unicodeClass);
        }

        /// <summary>
        /// Determines whether a character has a specified Unicode class.
        /// </summary>
        /// <param name="unicodeValue">The <see cref="int">32-bit Unicode scalar value</see> you need to examine.</param>
        /// <param name="unicodeClass">The desired Unicode class.</param>
        /// <returns>A <see cref="bool"/> value indicating whether the character has the specified Unicode class.</returns>
        public static bool DetermineUnicodeClassIs(int unicodeValue, UnicodeClass unicodeClass)
        {
            // Classify receives the full scalar value, so a supplementary character from the
            // string overload is classified as one character. The result must match unicodeClass
            // exactly; no grouping into categories happens here.
            UnicodeClass charClass = BidiClassTable.Classify(unicodeValue);
            return charClass == unicodeClass;
        }

        /// <summary>
        /// Defines the value specifying the Unicode class of a character.
        /// </summary>
        /// <param name="unicodeCharacter">String comprising one or two chars.</param>
        public static UnicodeClass DetermineUnicodeClass(string unicodeCharacter)
        {
            int c = char.ConvertToUtf32(unicodeCharacter, 0);
            // The same first-code-point rule as the string overload of DetermineUnicodeClassIs
            // applies. Characters after the first code point do not affect the result.
            return BidiClassTable.Classify(c);
        }

        /// <summary>
        /// Defines the value specifying the Unicode class of a character.
        /// </summary>
        /// <param name="high">The high surrogate.</param>
        /// <param name="low">The low surrogate.</param>
        /// <returns>The Unicode symbol class.</returns>
        internal static UnicodeClass DetermineUnicodeClass(char high, char low)
        {
            // When high is a high surrogate, the two chars are combined into one scalar value and
            // looked up with Classify. Otherwise low is ignored and high alone goes to
            // GetUnicodeClass; for example, ('A', '\0') takes the second branch.
            // char.ConvertToUtf32 throws ArgumentOutOfRangeException if high is a high surrogate
            // but low is not a low surrogate, so that case needs a real partner.
            return char.IsHighSurrogate(high) ? BidiClassTable.Classify(char.ConvertToUtf32(high, low)) : BidiClassTable.GetUnicodeClass(high);
        }

        /// <summary>
        /// Determines the category of the Unicode class.
        /// </summary>
        public static UnicodeCharacterCategory DetermineCategory(UnicodeClass unicodeClass)
        {
            // Strong covers the directional letter classes plus the explicit embedding and
            // override codes. Weak covers Pop, the number and separator classes, non-spacing marks
            // and boundary neutrals. OtherNeutral and every class not listed fall through to
            // Neutral. Unlike DetermineStrongTextCategory, EuropeanNumber and ArabicNumber are
            // Weak here.
            switch (unicodeClass)
            {
                    case UnicodeClass.LeftToRight:
                    case UnicodeClass.EmbedLtr:
                    case UnicodeClass.OverrideLtr:
                    case UnicodeClass.RightToLeft:
                    case UnicodeClass.ArabicLetter:
                    case UnicodeClass.EmbedRtl:
                    case UnicodeClass.OverrideRtl:
                return UnicodeCharacterCategory.Strong;
                    case UnicodeClass.Pop:
                    case UnicodeClass.EuropeanNumber:
                    case UnicodeClass.EuropeanSeparator:
                    case UnicodeClass.EuropeanTerminator:
                    case UnicodeClass.ArabicNumber:
                    case UnicodeClass.CommonSeparator:
                    case UnicodeClass.NonSpacingMark:
                    case UnicodeClass.BoundaryNeutral:
                return UnicodeCharacterCategory.Weak;
                    case UnicodeClass.OtherNeutral:
                default:
                return UnicodeCharacterCategory.Neutral;
            }
        }

        /// <summary>
        /// Determines strong text to calculate paragraph level in accordance with UAX (Unicode Annex) 9.
        /// </summary>
        /// <param name="unicodeClass">The Unicode class of character.</param>
        /// <returns>Type: <see cref="UnicodeCharacterCategory"/>.
        /// The strong category if the character class is PDF, Pop Directional Format. There is <see cref="UnicodeCharacterCategory.Strong"/> only for first occurence.
        /// <see cref="UnicodeCharacterCategory.Weak"/> or <see cref="UnicodeCharacterCategory.Neutral"/> in other cases.</returns>
        public static UnicodeCharacterCategory DetermineStrongTextCategory(UnicodeClass unicodeClass)
        {
            // Groups classes the same way as DetermineCategory, except that EuropeanNumber and
            // ArabicNumber count as Strong, so digits are treated like letters when looking for
            // strong text. For example, EuropeanNumber gives Strong here but Weak from
            // DetermineCategory. Pop stays Weak in both methods.
            switch (unicodeClass)
            {
                    case UnicodeClass.LeftToRight:
                    case UnicodeClass.EmbedLtr:
                    case UnicodeClass.OverrideLtr:
                    case UnicodeClass.RightToLeft:
                    case UnicodeClass.ArabicLetter:
                    case UnicodeClass.EmbedRtl:
                    case UnicodeClass.OverrideRtl:
                    case UnicodeClass.EuropeanNumber:
                    case UnicodeClass.ArabicNumber:
                return UnicodeCharacterCategory.Strong;
                    case UnicodeClass.Pop:
                    case UnicodeClass.EuropeanSeparator:
                    case UnicodeClass.EuropeanTerminator:
                    case UnicodeClass.CommonSeparator:
                    case UnicodeClass.NonSpacingMark:
                    case UnicodeClass.BoundaryNeutral:
                return UnicodeCharacterCategory.Weak;
                    case UnicodeClass.OtherNeutral:
                default:
                return UnicodeCharacterCategory.Neutral;
            }
        }

        /// <summary>
        /// Creates the string from an array of <see cref="CharType"/> instances.
        /// </summary>
        /// <param name="types">The character data to build the string.</param>
        /// <param name="start">The start index in <paramref name="types"/>.</param>
        /// <param name="length">The substring length.</param>
        /// <returns>The string comprising the Unicode symbols from the specified range of <paramref name="types"/>.</returns>
        public static string StringFromCharType(CharType[] types, int start, int length)
        {
            // caller is responsible for parameters validation
            StringBuilder stringBuilder = new StringBuilder();
            // Walks CharType elements rather than UTF-16 units, so start and length count
            // elements. Each element contributes HighValue, plus LowValue only when HighValue is a
            // high surrogate, so the string can be longer than length. For example, a plain letter
            // followed by one surrogate-pair element gives three chars from two elements. The
            // LowValue of a non-surrogate element is never appended.
            for (int i = start; i < start + length; i++)
            {
                char ch = types[i].HighValue;
                stringBuilder.Append(ch);
                if (char.IsHighSurrogate(ch))
                {
                    stringBuilder.Append(types[i].LowValue);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Creates the string from an array of <see cref="CharType"/> instances.
        /// </summary>
        /// <param name="types">The character data to build the string.</param>
        /// <returns>The string comprising all the Unicode symbols from the specified <paramref name="types"/>.</returns>
        public static string StringFromCharType(CharType[] types) => StringFromCharType(types, 0, types.Length);

        /// <summary>
        /// Determines whether <see cref="LevelRun"/> instance needs to be split.
        /// </summary>
        /// <param name="types">The array of <see cref="LevelRun.Characters"/>.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="types"/> must be split.
        /// <para>Otherwise, <see langword="false"/>.</para>
        /// </returns>
        public static bool NeedsSplit(CharType[] types)
        {
            // An empty array has nothing to split. A single element also gives false, because the
            // loop below never runs.
            if (types.Length == 0)
            {
                return false;
            }

            // Only Level is compared, so a difference in OverrideStatus alone never causes a
            // split. The method returns at the first element whose level differs from element 0;
            // for example, levels [1, 1, 2] return true at index 2.
            int level = types[0].LevelOverride.Level;
            for (int i = 1; i < types.Length; i++)
            {
                if (types[i].LevelOverride.Level != level)
                {
                    return true;
                }
            }

            // Every element has element 0's level, so the array forms a single run.
            return false;
        }

        /// <summary>
        /// Gets the split ranges of <paramref name="types"/>.
        /// </summary>
        /// <param name="types">The array of <see cref="LevelRun.Characters"/>.</param>
        /// <returns>
        /// The <see cref="List{MapEntry}"/> ranges.
        /// </returns>
        public static List<MapEntry> GetSplitRanges(CharType[] types)
        {
            // Cuts the array into maximal runs of equal LevelOverride.Level and returns one
            // (start, length) entry per run, in order. The entries are contiguous and their
            // lengths add up to types.Length. The array must be non-empty, because reading
            // types[0] here throws IndexOutOfRangeException on an empty array.
            List<MapEntry> ranges = new List<MapEntry>();

            int level = types[0].LevelOverride.Level;
            // start stays -1 until the first matching element. Because level is seeded from
            // element 0, that happens at i == 0.
            int start = -1;
            int length = 0;

            // Example with levels [0, 0, 1, 1, 0]: indices 0 and 1 extend the first run. Index 2
            // stores (0, 2) and opens a new run, and index 4 stores (2, 2). The check after the
            // loop then adds (4, 1).
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i].LevelOverride.Level == level)
                {
                    if (start == -1)
                    {
                        start = i;
                    }

                    length++;
                }
                else
                {
                    // The level changed at i, so the finished run is stored. A new run starts at i
                    // with length 1, because element i already belongs to it.
                    if (length > 0)
                    {
                        ranges.Add(new MapEntry(start, length));
                    }
                    level = types[i].LevelOverride.Level;
                    length = 1;
                    start = i;
                }
            }

            // The last run is never closed inside the loop, so it is added here.
            if (length > 0)
            {
                ranges.Add(new MapEntry(start, length));
            }

            return ranges;
        }

        /// <summary>
        /// Gets the array of Unicode class codes for the string.
        /// </summary>
        /// <param name="text">The string.</param>
        /// <returns>The array of Unicode symbol class codes.</returns>
        public static byte[] GetCodes(string text)
        {
            // codes is indexed by UTF-16 position, one byte per char, and each class value is
            // narrowed to a byte.
            byte[] codes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // For a high surrogate that is not the last char, the next char is consumed as its
                // partner, and i advances before codes[i] is written. The class of the pair is
                // therefore stored at the low half's position, while the high half's slot keeps 0.
                // For example, for "a" followed by one pair, codes[0] is the class of 'a',
                // codes[1] is 0 and codes[2] is the class of the pair. A high surrogate at the end
                // gets '\0' as its partner, and DetermineUnicodeClass then throws when it combines
                // the two.
                char d = char.IsHighSurrogate(c) && i < text.Length - 1 ? text[++i] : default;
                codes[i] = (byte)DetermineUnicodeClass(c, d);
            }

            return codes;
        }

        /// <summary>
        /// Determines whether <paramref name="unicodeClass"/> can be the first strong character.
        /// </summary>
        /// <param name="unicodeClass">The class of character.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="unicodeClass"/> is <see cref="UnicodeClass.LeftToRight"/>,
        /// <see cref="UnicodeClass.RightToLeft"/> or <see cref="UnicodeClass.ArabicLetter"/>.
        /// <para>Otherwise, <see langword="false"/>.</para>
        /// </returns>
        public static bool IsFirstStrongCharacterType(UnicodeClass unicodeClass)
            => unicodeClass == UnicodeClass.LeftToRight
            || unicodeClass == UnicodeClass.RightToLeft
            || unicodeClass == UnicodeClass.ArabicLetter;

        /// <summary>
        /// Creates the array of <see cref="CharType"/> instances with the specified value of <see cref="CharType.LevelOverride"/> property for each element.
        /// </summary>
        /// <param name="text">The unicode string.</param>
        /// <param name="paragraphLevel">The <see cref="LevelOverride"/> the <see cref="CharType.LevelOverride"/> property of resulting array elements will be set to.</param>
        /// <returns>The <see cref="CharType"/> array comprising all Unicode symbols from Unicode <paramref name="text"/>.</returns>
        public static CharType[] CreateCharTypesFromText(string text, LevelOverride paragraphLevel)
        {
            // Copies the list from CreateCharTypesFromTextInternal into an array with one element
            // per code point.
            return CreateCharTypesFromTextInternal(text, paragraphLevel).ToArray();
        }

        /// <summary>
        /// Builds one CharType per code point: a surrogate pair becomes one element holding both
        /// halves, and any other char is paired with '\0'. Every element gets the same
        /// paragraphLevel. Because pairs collapse, element indices fall behind UTF-16 indices; for
        /// example, "a", one pair and then "b" gives three elements from four chars, with 'b' at
        /// element 2 but char 3.
        /// </summary>
        internal static List<CharType> CreateCharTypesFromTextInternal(string text, LevelOverride paragraphLevel)
        {
            // text.Length is an upper bound on the element count, so the list never has to grow.
            List<CharType> types = new List<CharType>(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // Uses the same pairing rule as GetCodes. The char after a high surrogate is taken
                // as its partner without checking that it is a low surrogate, and a trailing high
                // surrogate is paired with '\0'.
                char d = char.IsHighSurrogate(c) && i < text.Length - 1 ? text[++i] : default;
                types.Add(new CharType(c, d, paragraphLevel));
            }

            return types;
        }

        /// <summary>
        /// Updates the <paramref name="map"/> removing index from the map.
        /// </summary>
        /// <param name="indexRemoved">The index removed.</param>
        /// <param name="map">The map.</param>
        public static void UpdateMap(int indexRemoved, IList<MapEntry> map)
        {
            // Adjusts every entry for the removal of one position. Entries wholly after
            // indexRemoved shift left by one, the entry containing it shrinks by one, and entries
            // ending at or before it are left unchanged. Example: (0,2), (2,2), (4,1) with
            // indexRemoved 2 becomes (0,2), (2,1), (3,1). An entry that shrinks to length 0 stays
            // in the map.
            int i = 0;
            while (i < map.Count)
            {
                MapEntry entry = map[i];
                if (indexRemoved < entry.Start + entry.Length)
                {
                    if (indexRemoved < entry.Start)
                    {
                        entry.Start--;
                        // MapEntry is a struct, so entry is a copy of the list element. Writing it
                        // back through the indexer is what actually changes the map, here and in
                        // the length branch.
                        map[i] = entry;
                    }
                    else
                    {
                        entry.Length--;
                        map[i] = entry;
                    }
                }

                i++;
            }
        }

        /// <summary>
        /// Mirrors unicode string according Unicode Bidirectional algorithm.
        /// </summary>
        /// <param name="s">String for mirroring.</param>
        /// <returns>System.String.</returns>
        public static string MirrorUnicodeString(string s)
        {
            // Uses double-checked lazy initialization. The unlocked check skips the lock once the
            // table exists, and the second check inside the lock stops a thread that waited on the
            // lock from building the table again.
            if (BidiMirroring == null)
            {
                lock (syncRoot)
                {
                    if (BidiMirroring == null)
                    {
                        LoadMirrorCharacters();
                    }
                }
            }

            // If any position's class code equals 4, the string is returned without any mirroring.
            // High-surrogate positions hold 0 from GetCodes, so they never trigger this return.
            byte[] codes = GetCodes(s);
            if (codes.Any(x => x == 4))
            {
                return s;
            }

            // Swaps each code point found in BidiMirroring for its partner and leaves character
            // order and every other character alone; for example, "(a]" becomes ")a[". Every key
            // in the table is below 0x10000, so supplementary characters always pass through
            // unchanged.
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                // c starts as the UTF-16 unit. For a high surrogate with a following char, the two
                // are combined and i skips the low half.
                int c = s[i];
                if (char.IsHighSurrogate(s[i]) && i < s.Length - 1)
                {
                    c = char.ConvertToUtf32(s[i], s[i + 1]);
                    i++;
                }

                if (BidiMirroring.TryGetValue(c, out int m))
                {
                    c = m;
                }

                // char.ConvertFromUtf32 expands the value back into one or two chars. It throws
                // ArgumentOutOfRangeException for a surrogate value, so a lone low surrogate
                // reaching this point raises an exception.
                sb.Append(char.ConvertFromUtf32(c));
            }

            return sb.ToString();
        }

        private static void LoadMirrorCharacters()
        {
            // Fills a local that shadows the static field, so other threads cannot see the
            // dictionary until it is complete. The preset capacity holds every entry without
            // resizing. Dictionary.Add throws on a repeated key, so each code point can appear as
            // a key only once.
            IDictionary<int, int> BidiMirroring = new Dictionary<int, int>(333);
            // Pairs are entered in both directions, as 0x0028 and 0x0029 are here. A pair entered
            // this way mirrors back to the original character when applied twice.
            BidiMirroring.Add(0x0028, 0x0029);
            BidiMirroring.Add(0x0029, 0x0028);
            BidiMirroring.Add(0x003C, 0x003E);
            BidiMirroring.Add(0x003E, 0x003C);
            BidiMirroring.Add(0x005B, 0x005D);
            BidiMirroring.Add(0x005D, 0x005B);
            BidiMirroring.Add(0x007B, 0x007D);
            BidiMirroring.Add(0x007D, 0x007B);
            BidiMirroring.Add(0x00AB, 0x00BB);
            BidiMirroring.Add(0x00BB, 0x00AB);
            BidiMirroring.Add(0x2039, 0x203A);
            BidiMirroring.Add(0x203A, 0x2039);
            BidiMirroring.Add(0x2045, 0x2046);
            BidiMirroring.Add(0x2046, 0x2045);
            BidiMirroring.Add(0x207D, 0x207E);
            BidiMirroring.Add(0x207E, 0x207D);
            BidiMirroring.Add(0x208D, 0x208E);
            BidiMirroring.Add(0x208E, 0x208D);
            BidiMirroring.Add(0x2208, 0x220B);
            BidiMirroring.Add(0x2209, 0x220C);
            BidiMirroring.Add(0x220A, 0x220D);
            BidiMirroring.Add(0x220B, 0x2208);
            BidiMirroring.Add(0x220C, 0x2209);
            BidiMirroring.Add(0x220D, 0x220A);
            // Partners need not be adjacent: 0x2215 maps to 0x29F5, and its reverse entry appears
            // further down among the 0x29xx values.
            BidiMirroring.Add(0x2215, 0x29F5);
            BidiMirroring.Add(0x223C, 0x223D);
            BidiMirroring.Add(0x223D, 0x223C);
            BidiMirroring.Add(0x2243, 0x22CD);
            BidiMirroring.Add(0x2252, 0x2253);
            BidiMirroring.Add(0x2253, 0x2252);
            BidiMirroring.Add(0x2254, 0x2255);
            BidiMirroring.Add(0x2255, 0x2254);
            BidiMirroring.Add(0x2264, 0x2265);
            BidiMirroring.Add(0x2265, 0x2264);
            BidiMirroring.Add(0x2266, 0x2267);
            BidiMirroring.Add(0x2267, 0x2266);
            BidiMirroring.Add(0x2268, 0x2269);
            BidiMirroring.Add(0x2269, 0x2268);
            BidiMirroring.Add(0x226A, 0x226B);
            BidiMirroring.Add(0x226B, 0x226A);
            BidiMirroring.Add(0x226E, 0x226F);
            BidiMirroring.Add(0x226F, 0x226E);
            BidiMirroring.Add(0x2270, 0x2271);
            BidiMirroring.Add(0x2271, 0x2270);
            BidiMirroring.Add(0x2272, 0x2273);
            BidiMirroring.Add(0x2273, 0x2272);
            BidiMirroring.Add(0x2274, 0x2275);
            BidiMirroring.Add(0x2275, 0x2274);
            BidiMirroring.Add(0x2276, 0x2277);
            BidiMirroring.Add(0x2277, 0x2276);
            BidiMirroring.Add(0x2278, 0x2279);
            BidiMirroring.Add(0x2279, 0x2278);
            BidiMirroring.Add(0x227A, 0x227B);
            BidiMirroring.Add(0x227B, 0x227A);
            BidiMirroring.Add(0x227C, 0x227D);
            BidiMirroring.Add(0x227D, 0x227C);
            BidiMirroring.Add(0x227E, 0x227F);
            BidiMirroring.Add(0x227F, 0x227E);
            BidiMirroring.Add(0x2280, 0x2281);
            BidiMirroring.Add(0x2281, 0x2280);
            BidiMirroring.Add(0x2282, 0x2283);
            BidiMirroring.Add(0x2283, 0x2282);
            BidiMirroring.Add(0x2284, 0x2285);
            BidiMirroring.Add(0x2285, 0x2284);
            BidiMirroring.Add(0x2286, 0x2287);
            BidiMirroring.Add(0x2287, 0x2286);
            BidiMirroring.Add(0x2288, 0x2289);
            BidiMirroring.Add(0x2289, 0x2288);
            BidiMirroring.Add(0x228A, 0x228B);
            BidiMirroring.Add(0x228B, 0x228A);
            BidiMirroring.Add(0x228F, 0x2290);
            BidiMirroring.Add(0x2290, 0x228F);
            BidiMirroring.Add(0x2291, 0x2292);
            BidiMirroring.Add(0x2292, 0x2291);
            BidiMirroring.Add(0x2298, 0x29B8);
            BidiMirroring.Add(0x22A2, 0x22A3);
            BidiMirroring.Add(0x22A3, 0x22A2);
            BidiMirroring.Add(0x22A6, 0x2ADE);
            BidiMirroring.Add(0x22A8, 0x2AE4);
            BidiMirroring.Add(0x22A9, 0x2AE3);
            BidiMirroring.Add(0x22AB, 0x2AE5);
            BidiMirroring.Add(0x22B0, 0x22B1);
            BidiMirroring.Add(0x22B1, 0x22B0);
            BidiMirroring.Add(0x22B2, 0x22B3);
            BidiMirroring.Add(0x22B3, 0x22B2);
            BidiMirroring.Add(0x22B4, 0x22B5);
            BidiMirroring.Add(0x22B5, 0x22B4);
            BidiMirroring.Add(0x22B6, 0x22B7);
            BidiMirroring.Add(0x22B7, 0x22B6);
            BidiMirroring.Add(0x22C9, 0x22CA);
            BidiMirroring.Add(0x22CA, 0x22C9);
            BidiMirroring.Add(0x22CB, 0x22CC);
            BidiMirroring.Add(0x22CC, 0x22CB);
            BidiMirroring.Add(0x22CD, 0x2243);
            BidiMirroring.Add(0x22D0, 0x22D1);
            BidiMirroring.Add(0x22D1, 0x22D0);
            BidiMirroring.Add(0x22D6, 0x22D7);
            BidiMirroring.Add(0x22D7, 0x22D6);
            BidiMirroring.Add(0x22D8, 0x22D9);
            BidiMirroring.Add(0x22D9, 0x22D8);
            BidiMirroring.Add(0x22DA, 0x22DB);
            BidiMirroring.Add(0x22DB, 0x22DA);
            BidiMirroring.Add(0x22DC, 0x22DD);
            BidiMirroring.Add(0x22DD, 0x22DC);
            BidiMirroring.Add(0x22DE, 0x22DF);
            BidiMirroring.Add(0x22DF, 0x22DE);
            BidiMirroring.Add(0x22E0, 0x22E1);
            BidiMirroring.Add(0x22E1, 0x22E0);
            BidiMirroring.Add(0x22E2, 0x22E3);
            BidiMirroring.Add(0x22E3, 0x22E2);
            BidiMirroring.Add(0x22E4, 0x22E5);
            BidiMirroring.Add(0x22E5, 0x22E4);
            BidiMirroring.Add(0x22E6, 0x22E7);
            BidiMirroring.Add(0x22E7, 0x22E6);
            BidiMirroring.Add(0x22E8, 0x22E9);
            BidiMirroring.Add(0x22E9, 0x22E8);
            BidiMirroring.Add(0x22EA, 0x22EB);
            BidiMirroring.Add(0x22EB, 0x22EA);
            BidiMirroring.Add(0x22EC, 0x22ED);
            BidiMirroring.Add(0x22ED, 0x22EC);
            BidiMirroring.Add(0x22F0, 0x22F1);
            BidiMirroring.Add(0x22F1, 0x22F0);
            BidiMirroring.Add(0x22F2, 0x22FA);
            BidiMirroring.Add(0x22F3, 0x22FB);
            BidiMirroring.Add(0x22F4, 0x22FC);
            BidiMirroring.Add(0x22F6, 0x22FD);
            BidiMirroring.Add(0x22F7, 0x22FE);
            BidiMirroring.Add(0x22FA, 0x22F2);
            BidiMirroring.Add(0x22FB, 0x22F3);
            BidiMirroring.Add(0x22FC, 0x22F4);
            BidiMirroring.Add(0x22FD, 0x22F6);
            BidiMirroring.Add(0x22FE, 0x22F7);
            BidiMirroring.Add(0x2308, 0x2309);
            BidiMirroring.Add(0x2309, 0x2308);
            BidiMirroring.Add(0x230A, 0x230B);
            BidiMirroring.Add(0x230B, 0x230A);
            BidiMirroring.Add(0x2329, 0x232A);
            BidiMirroring.Add(0x232A, 0x2329);
            BidiMirroring.Add(0x2768, 0x2769);
            BidiMirroring.Add(0x2769, 0x2768);
            BidiMirroring.Add(0x276A, 0x276B);
            BidiMirroring.Add(0x276B, 0x276A);
            BidiMirroring.Add(0x276C, 0x276D);
            BidiMirroring.Add(0x276D, 0x276C);
            BidiMirroring.Add(0x276E, 0x276F);
            BidiMirroring.Add(0x276F, 0x276E);
            BidiMirroring.Add(0x2770, 0x2771);
            BidiMirroring.Add(0x2771, 0x2770);
            BidiMirroring.Add(0x2772, 0x2773);
            BidiMirroring.Add(0x2773, 0x2772);
            BidiMirroring.Add(0x2774, 0x2775);
            BidiMirroring.Add(0x2775, 0x2774);
            BidiMirroring.Add(0x27C3, 0x27C4);
            BidiMirroring.Add(0x27C4, 0x27C3);
            BidiMirroring.Add(0x27C5, 0x27C6);
            BidiMirroring.Add(0x27C6, 0x27C5);
            BidiMirroring.Add(0x27D5, 0x27D6);
            BidiMirroring.Add(0x27D6, 0x27D5);
            BidiMirroring.Add(0x27DD, 0x27DE);
            BidiMirroring.Add(0x27DE, 0x27DD);
            BidiMirroring.Add(0x27E2, 0x27E3);
            BidiMirroring.Add(0x27E3, 0x27E2);
            BidiMirroring.Add(0x27E4, 0x27E5);
            BidiMirroring.Add(0x27E5, 0x27E4);
            BidiMirroring.Add(0x27E6, 0x27E7);
            BidiMirroring.Add(0x27E7, 0x27E6);
            BidiMirroring.Add(0x27E8, 0x27E9);
            BidiMirroring.Add(0x27E9, 0x27E8);
            BidiMirroring.Add(0x27EA, 0x27EB);
            BidiMirroring.Add(0x27EB, 0x27EA);
            BidiMirroring.Add(0x2983, 0x2984);
            BidiMirroring.Add(0x2984, 0x2983);
            BidiMirroring.Add(0x2985, 0x2986);
            BidiMirroring.Add(0x2986, 0x2985);
            BidiMirroring.Add(0x2987, 0x2988);
            BidiMirroring.Add(0x2988, 0x2987);
            BidiMirroring.Add(0x2989, 0x298A);
            BidiMirroring.Add(0x298A, 0x2989);
            BidiMirroring.Add(0x298B, 0x298C);
            BidiMirroring.Add(0x298C, 0x298B);
            BidiMirroring.Add(0x298D, 0x2990);
            BidiMirroring.Add(0x298E, 0x298F);
            BidiMirroring.Add(0x298F, 0x298E);
            BidiMirroring.Add(0x2990, 0x298D);
            BidiMirroring.Add(0x2991, 0x2992);
            BidiMirroring.Add(0x2992, 0x2991);
            BidiMirroring.Add(0x2993, 0x2994);
            BidiMirroring.Add(0x2994, 0x2993);
            BidiMirroring.Add(0x2995, 0x2996);
            BidiMirroring.Add(0x2996, 0x2995);
            BidiMirroring.Add(0x2997, 0x2998);
            BidiMirroring.Add(0x2998, 0x2997);
            BidiMirroring.Add(0x29B8, 0x2298);
            BidiMirroring.Add(0x29C0, 0x29C1);
            BidiMirroring.Add(0x29C1, 0x29C0);
            BidiMirroring.Add(0x29C4, 0x29C5);
            BidiMirroring.Add(0x29C5, 0x29C4);
            BidiMirroring.Add(0x29CF, 0x29D0);
            BidiMirroring.Add(0x29D0, 0x29CF);
            BidiMirroring.Add(0x29D1, 0x29D2);
            BidiMirroring.Add(0x29D2, 0x29D1);
            BidiMirroring.Add(0x29D4, 0x29D5);
            BidiMirroring.Add(0x29D5, 0x29D4);
            BidiMirroring.Add(0x29D8, 0x29D9);
            BidiMirroring.Add(0x29D9, 0x29D8);
            BidiMirroring.Add(0x29DA, 0x29DB);
            BidiMirroring.Add(0x29DB, 0x29DA);
            BidiMirroring.Add(0x29F5, 0x2215);
            BidiMirroring.Add(0x29F8, 0x29F9);
            BidiMirroring.Add(0x29F9, 0x29F8);
            BidiMirroring.Add(0x29FC, 0x29FD);
            BidiMirroring.Add(0x29FD, 0x29FC);
            BidiMirroring.Add(0x2A2B, 0x2A2C);
            BidiMirroring.Add(0x2A2C, 0x2A2B);
            BidiMirroring.Add(0x2A2D, 0x2A2E);
            BidiMirroring.Add(0x2A2E, 0x2A2D);
            BidiMirroring.Add(0x2A34, 0x2A35);
            BidiMirroring.Add(0x2A35, 0x2A34);
            BidiMirroring.Add(0x2A3C, 0x2A3D);
            BidiMirroring.Add(0x2A3D, 0x2A3C);
            BidiMirroring.Add(0x2A64, 0x2A65);
            BidiMirroring.Add(0x2A65, 0x2A64);
            BidiMirroring.Add(0x2A79, 0x2A7A);
            BidiMirroring.Add(0x2A7A, 0x2A79);
            BidiMirroring.Add(0x2A7D, 0x2A7E);
            BidiMirroring.Add(0x2A7E, 0x2A7D);
            BidiMirroring.Add(0x2A7F, 0x2A80);
            BidiMirroring.Add(0x2A80, 0x2A7F);
            BidiMirroring.Add(0x2A81, 0x2A82);
            BidiMirroring.Add(0x2A82, 0x2A81);
            BidiMirroring.Add(0x2A83, 0x2A84);
            BidiMirroring.Add(0x2A84, 0x2A83);
            BidiMirroring.Add(0x2A8B, 0x2A8C);
            BidiMirroring.Add(0x2A8C, 0x2A8B);
            BidiMirroring.Add(0x2A91, 0x2A92);
            BidiMirroring.Add(0x2A92, 0x2A91);
            BidiMirroring.Add(0x2A93, 0x2A94);
            BidiMirroring.Add(0x2A94, 0x2A93);
            BidiMirroring.Add(0x2A95, 0x2A96);
            BidiMirroring.Add(0x2A96, 0x2A95);
            BidiMirroring.Add(0x2A97, 0x2A98);
            BidiMirroring.Add(0x2A98, 0x2A97);
            BidiMirroring.Add(0x2A99, 0x2A9A);
            BidiMirroring.Add(0x2A9A, 0x2A99);
            BidiMirroring.Add(0x2A9B, 0x2A9C);
            BidiMirroring.Add(0x2A9C, 0x2A9B);
            BidiMirroring.Add(0x2AA1, 0x2AA2);
            BidiMirroring.Add(0x2AA2, 0x2AA1);
            BidiMirroring.Add(0x2AA6, 0x2AA7);
            BidiMirroring.Add(0x2AA7, 0x2AA6);
            BidiMirroring.Add(0x2AA8, 0x2AA9);
            BidiMirroring.Add(0x2AA9, 0x2AA8);
            BidiMirroring.Add(0x2AAA, 0x2AAB);
            BidiMirroring.Add(0x2AAB, 0x2AAA);
            BidiMirroring.Add(0x2AAC, 0x2AAD);
            BidiMirroring.Add(0x2AAD, 0x2AAC);
            BidiMirroring.Add(0x2AAF, 0x2AB0);
            BidiMirroring.Add(0x2AB0, 0x2AAF);
            BidiMirroring.Add(0x2AB3, 0x2AB4);
            BidiMirroring.Add(0x2AB4, 0x2AB3);
            BidiMirroring.Add(0x2ABB, 0x2ABC);
            BidiMirroring.Add(0x2ABC, 0x2ABB);
            BidiMirroring.Add(0x2ABD, 0x2ABE);
            BidiMirroring.Add(0x2ABE, 0x2ABD);
            BidiMirroring.Add(0x2ABF, 0x2AC0);
            BidiMirroring.Add(0x2AC0, 0x2ABF);
            BidiMirroring.Add(0x2AC1, 0x2AC2);
            BidiMirroring.Add(0x2AC2, 0x2AC1);
            BidiMirroring.Add(0x2AC3, 0x2AC4);
            BidiMirroring.Add(0x2AC4, 0x2AC3);
            BidiMirroring.Add(0x2AC5, 0x2AC6);
            BidiMirroring.Add(0x2AC6, 0x2AC5);
            BidiMirroring.Add(0x2ACD, 0x2ACE);
            BidiMirroring.Add(0x2ACE, 0x2ACD);
            BidiMirroring.Add(0x2ACF, 0x2AD0);
            BidiMirroring.Add(0x2AD0, 0x2ACF);
            BidiMirroring.Add(0x2AD1, 0x2AD2);
            BidiMirroring.Add(0x2AD2, 0x2AD1);
            BidiMirroring.Add(0x2AD3, 0x2AD4);
            BidiMirroring.Add(0x2AD4, 0x2AD3);
            BidiMirroring.Add(0x2AD5, 0x2AD6);
            BidiMirroring.Add(0x2AD6, 0x2AD5);
            BidiMirroring.Add(0x2ADE, 0x22A6);
            BidiMirroring.Add(0x2AE3, 0x22A9);
            BidiMirroring.Add(0x2AE4, 0x22A8);
            BidiMirroring.Add(0x2AE5, 0x22AB);
            BidiMirroring.Add(0x2AEC, 0x2AED);
            BidiMirroring.Add(0x2AED, 0x2AEC);
            BidiMirroring.Add(0x2AF7, 0x2AF8);
            BidiMirroring.Add(0x2AF8, 0x2AF7);
            BidiMirroring.Add(0x2AF9, 0x2AFA);
            BidiMirroring.Add(0x2AFA, 0x2AF9);
            BidiMirroring.Add(0x2E02, 0x2E03);
            BidiMirroring.Add(0x2E03, 0x2E02);
            BidiMirroring.Add(0x2E04, 0x2E05);
            BidiMirroring.Add(0x2E05, 0x2E04);
            BidiMirroring.Add(0x2E09, 0x2E0A);
            BidiMirroring.Add(0x2E0A, 0x2E09);
            BidiMirroring.Add(0x2E0C, 0x2E0D);
            BidiMirroring.Add(0x2E0D, 0x2E0C);
            BidiMirroring.Add(0x2E1C, 0x2E1D);
            BidiMirroring.Add(0x2E1D, 0x2E1C);
            BidiMirroring.Add(0x3008, 0x3009);
            BidiMirroring.Add(0x3009, 0x3008);
            BidiMirroring.Add(0x300A, 0x300B);
            BidiMirroring.Add(0x300B, 0x300A);
            BidiMirroring.Add(0x300C, 0x300D);
            BidiMirroring.Add(0x300D, 0x300C);
            BidiMirroring.Add(0x300E, 0x300F);
            BidiMirroring.Add(0x300F, 0x300E);
            BidiMirroring.Add(0x3010, 0x3011);
            BidiMirroring.Add(0x3011, 0x3010);
            BidiMirroring.Add(0x3014, 0x3015);
            BidiMirroring.Add(0x3015, 0x3014);
            BidiMirroring.Add(0x3016, 0x3017);
            BidiMirroring.Add(0x3017, 0x3016);
            BidiMirroring.Add(0x3018, 0x3019);
            BidiMirroring.Add(0x3019, 0x3018);
            BidiMirroring.Add(0x301A, 0x301B);
            BidiMirroring.Add(0x301B, 0x301A);
            BidiMirroring.Add(0xFF08, 0xFF09);
            BidiMirroring.Add(0xFF09, 0xFF08);
            BidiMirroring.Add(0xFF1C, 0xFF1E);
            BidiMirroring.Add(0xFF1E, 0xFF1C);
            BidiMirroring.Add(0xFF3B, 0xFF3D);
            BidiMirroring.Add(0xFF3D, 0xFF3B);
            BidiMirroring.Add(0xFF5B, 0xFF5D);
            BidiMirroring.Add(0xFF5D, 0xFF5B);
            BidiMirroring.Add(0xFF5F, 0xFF60);
            BidiMirroring.Add(0xFF60, 0xFF5F);
            BidiMirroring.Add(0xFF62, 0xFF63);
            BidiMirroring.Add(0xFF63, 0xFF62);
            // Volatile.Write keeps every earlier Add from being reordered after this assignment. A
            // thread that reads a non-null field therefore sees the complete table.
            Volatile.Write(ref Helper.BidiMirroring, BidiMirroring);
        }

        /// <summary>
        /// Lock object for the BidiMirroring table.
        /// </summary>
        private static readonly object syncRoot = new object();
    }
}
