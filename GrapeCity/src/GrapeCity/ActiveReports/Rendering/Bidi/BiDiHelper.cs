/*
 * Reorders a string from logical to visual order for bidirectional text, in the manner of the
 * Unicode bidirectional algorithm. ProcessString calls CreateCharTypes, which classifies the text,
 * wraps it in an explicit embedding when needed and passes it to ResolveEmbeddingLevels. That
 * method applies embeddings and overrides, cuts the characters into runs of equal level and
 * resolves weak types, neutral types and implicit levels in each run. ProcessString then reverses
 * a single right-to-left run with ReverseRtlText, or splits the result into ranges and reverses
 * them level by level with ReorderLevels and ReorderLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    public static class BiDiHelper
    {
        /// <summary>
        /// Returns the resolved characters of strIn, or an empty array with ltr set to true when no
        /// reordering is needed. In right-to-left mode the text is always wrapped in an embedding.
        /// In left-to-right mode it is wrapped only when it holds both strong directions, left
        /// unwrapped when it holds only right-to-left letters, and skipped when it holds none.
        /// </summary>
        private static CharType[] CreateCharTypes(string strIn, List<MapEntry> map, bool rightToLeft, out bool ltr)
        {
            var s = string.Empty;
            var hasLtr = false;
            // 8235 is the Unicode right-to-left embedding (U+202B), which ResolveEmbeddingLevels
            // turns into an odd level.
            if (rightToLeft)
                s += char.ConvertFromUtf32(8235);
            else
            {
                var foundLtr = false;
                var foundRtl = false;
                for (var i = 0; i < strIn.Length; i++)
                {
                    var high = strIn[i];
                    // A high surrogate is paired with the next char and i skips past it; at the
                    // last position the low half is '\0'.
                    var low = char.IsHighSurrogate(high) && i < strIn.Length - 1 ? strIn[++i] : '\0';
                    var uc = Helper.DetermineUnicodeClass(high, low);
                    // Only strong characters count, and the scan stops once both directions are
                    // seen, since that alone decides the wrapping.
                    if (Helper.DetermineStrongTextCategory(uc) == UnicodeCharacterCategory.Strong)
                    {
                        if (uc == UnicodeClass.ArabicLetter || uc == UnicodeClass.RightToLeft)
                            foundRtl = true;
                        else if (uc == UnicodeClass.LeftToRight)
                            foundLtr = true;
                        if (foundLtr && foundRtl)
                        {
                            hasLtr = true;
                            break;
                        }
                    }
                }

                // Mixed text gets the left-to-right embedding 8234 (U+202A); on paragraph level 0,
                // ResolveEmbeddingLevels gives it level 2.
                if (hasLtr)
                    s += char.ConvertFromUtf32(8234);
                else
                {
                    // With no strong right-to-left character, ltr tells ProcessString to return
                    // the source unchanged.
                    if (!foundRtl)
                    {
                        ltr = true;
                        return new CharType[0];
                    }
                }
            }

            ltr = false;
            // Records where the source starts inside s (0, or 1 after a prefix) and its length;
            // ResolveEmbeddingLevels passes this map to Helper.UpdateMap for each formatting
            // character it removes.
            map.Add(new MapEntry(s.Length, strIn.Length));
            s += strIn;
            // The closing 8236 (U+202C) ends the embedding opened by the prefix.
            if (rightToLeft || hasLtr)
                s += char.ConvertFromUtf32(8236);
            // Finds the first strong character of s, treating a surrogate pair as one character; a
            // right-to-left one gives level 1. This level is used only in right-to-left mode, so
            // left-to-right mode keeps paragraph level 0 even for text with only right-to-left
            // letters.
            var level = 0;
            if (s.Length > 0)
            {
                var idx = 0;
                var highSurrogate = s[0];
                var lowSurrogate = char.IsHighSurrogate(highSurrogate) && s.Length >= 2 ? s[++idx] : '\0';
                var uniClass = Helper.DetermineUnicodeClass(highSurrogate, lowSurrogate);
                idx++;
                for (; !Helper.IsFirstStrongCharacterType(uniClass) && idx < s.Length; idx++)
                {
                    var high = s[idx];
                    lowSurrogate = char.IsHighSurrogate(high) && idx < s.Length - 1 ? s[++idx] : '\0';
                    uniClass = Helper.DetermineUnicodeClass(high, lowSurrogate);
                }

                if (uniClass == UnicodeClass.ArabicLetter || uniClass == UnicodeClass.RightToLeft)
                    level = 1;
            }

            var paragraphLevel = new LevelOverride(rightToLeft ? level : 0, DirectionalOverrideStatus.Neutral);
            return ResolveEmbeddingLevels(Helper.CreateCharTypesFromTextInternal(s, paragraphLevel),
                paragraphLevel, map);
        }

        /// <summary>
        /// Recurses from level down to 1, and on each pass reverses every maximal stretch of items
        /// whose level is at least the pass level. An item at level L is moved in L passes, so
        /// odd-level items end with their characters reversed and even-level items keep their
        /// order. Example: levels [0,1,1,2] reverse item 3 alone at pass 2, then items 1 to 3 at
        /// pass 1, giving order [0,3,2,1].
        /// </summary>
        internal static void ReorderLevels(IList<string> strings, IList<int> levels, int level, bool rightToLeft)
        {
            if (level <= 0)
                return;
            var start = -1;
            var length = 0;
            for (var i = 0; strings.Count > i; i++)
            {
                if (levels[i] >= level)
                {
                    if (length == 0)
                        start = i;
                    length++;
                }
                else
                {
                    if (length > 0)
                    {
                        ReorderLine(strings, levels, start, length, rightToLeft);
                        start = -1;
                        length = 0;
                    }
                }
            }

            // A stretch that reaches the end of the list is reversed here.
            if (length > 0)
                ReorderLine(strings, levels, start, length, rightToLeft);
            ReorderLevels(strings, levels, --level, rightToLeft);
        }

        /// <summary>
        /// Reverses the range in place by moving the range's last item to position i on each step,
        /// keeping levels aligned with strings. Example: [A,B,C] becomes [C,A,B], then [C,B,A], and
        /// the last step moves A onto itself. Every item is moved once, and an odd-level item has
        /// its characters reversed as it moves.
        /// </summary>
        private static void ReorderLine(IList<string> strings, IList<int> levels, int start, int length,
            bool rightToLeft)
        {
            for (var i = start; i < start + length; i++)
            {
                var j = start + length - 1;
                var item = strings[j];
                var itemLevel = levels[j];
                strings.RemoveAt(j);
                levels.RemoveAt(j);
                if (itemLevel % 2 != 0)
                    item = ReverseCharacters(item);
                strings.Insert(i, item);
                levels.Insert(i, itemLevel);
            }
        }

        private static string ReverseCharacters(string toReverse)
        {
            var charBuilder = new StringBuilder();
            string value;

            value = toReverse;
            for (var i = 0; i < value.Length; i++)
            {
                // A surrogate pair is inserted as one two-char string so its halves stay in order.
                if (char.IsHighSurrogate(value[i]) && i < value.Length - 1 && char.IsLowSurrogate(value[i + 1]))
                {
                    charBuilder.Insert(0, value.Substring(i, 2));
                    i++;
                    continue;
                }
                var c = value[i];
                charBuilder.Insert(0, c);
            }

            return charBuilder.ToString();
        }

        /// <summary>
        /// Builds the visual string when no split is needed and the first level is odd.
        /// Right-to-left characters are inserted at rtlIndex, the start of their stretch, so the
        /// stretch comes out reversed. Other characters go at ltrIndex, which advances, so they
        /// keep their order. Each change of kind starts a new stretch at the current end. Example:
        /// right-to-left letters A and B then digits 1 and 2 give "BA", then "BA12".
        /// </summary>
        private static string ReverseRtlText(CharType[] charTypes)
        {
            var str = new StringBuilder(charTypes.Length); //the bidi-reordered string
            var rtlIndex = -1; //the position last RTL character was added at
            var ltrIndex = -1; //the position last LTR character was added at
            for (var i = 0; i < charTypes.Length; i++)
            {
                var current = charTypes[i];
                var s = char.IsHighSurrogate(current.HighValue)
                    ? char.ConvertFromUtf32(char.ConvertToUtf32(current.HighValue, current.LowValue))
                    : new string(current.HighValue, 1);
                if (current.UnicodeClass == UnicodeClass.RightToLeft || current.UnicodeClass == UnicodeClass.ArabicLetter)
                {
                    if (rtlIndex == -1)
                    {
                        rtlIndex = str.Length;
                        ltrIndex = -1;
                    }

                    str.Insert(rtlIndex, s);
                }
                else
                {
                    if (ltrIndex == -1)
                    {
                        ltrIndex = str.Length;
                        rtlIndex = -1;
                    }

                    str.Insert(ltrIndex, s);
                    ltrIndex++;
                }
            }

            return str.ToString();
        }

        /// <summary>
        /// Stops at the first right-to-left or Arabic-letter code point. Chars below 0x100 are not
        /// classified, and a high surrogate is joined with the following char into one code point.
        /// </summary>
        public static bool ContainsRtlCharacters(string text)
        {
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c >= 0x100)
                {
                    var high = c;
                    var low = char.IsHighSurrogate(high) && i < text.Length - 1 ? text[++i] : '\0';
                    var unicodeValue = char.IsHighSurrogate(high) ? char.ConvertToUtf32(high, low) : high;
                    if (Helper.DetermineUnicodeClassIs(unicodeValue, UnicodeClass.RightToLeft) ||
                        Helper.DetermineUnicodeClassIs(unicodeValue, UnicodeClass.ArabicLetter))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Without a split, the text is reversed by ReverseRtlText when its first character has an
        /// odd level, and otherwise is returned in resolved order. With a split, each range from
        /// Helper.GetSplitRanges takes the level of its first character, and ReorderLevels reverses
        /// them from the highest level down before they are joined.
        /// </summary>
        public static string ProcessString(string source, bool rightToLeft)
        {
            var map = new List<MapEntry>();
            var charTypes = CreateCharTypes(source, map, rightToLeft, out bool ltr);
            if (ltr)
                return source;
            if (Helper.NeedsSplit(charTypes))
            {
                var length = 0;
                var processed = new List<string>();
                var levels = new List<int>();
                var splitRanges = Helper.GetSplitRanges(charTypes);
                var cur = 0;
                // max starts at 0, so if every range is at level 0, ReorderLevels changes nothing.
                var max = cur;
                foreach (var range in splitRanges)
                {
                    var part = Helper.StringFromCharType(charTypes, range.Start, range.Length);
                    cur = charTypes[range.Start].LevelOverride.Level;
                    processed.Add(part);
                    length += part.Length;
                    if (cur > max)
                        max = cur;
                    levels.Add(cur);
                }

                ReorderLevels(processed, levels, max, rightToLeft);
                return processed.Aggregate(new StringBuilder(length), (a, b) => a.Append(b)).ToString();
            }

            return charTypes.Length > 0 && charTypes[0].LevelOverride.Level % 2 != 0
                ? ReverseRtlText(charTypes)
                : Helper.StringFromCharType(charTypes, 0, charTypes.Length);
        }

        /// <summary>
        /// Code points of the left-to-right and right-to-left marks, which RemoveDirectionalMarks
        /// strips after neutral resolution.
        /// </summary>
        private static int LeftToRightMark = 8206;
        private static int RightToLeftMark = 8207;

        /// <summary>
        /// One above the innermost level, or 0 once Pop characters have emptied the stack; callers
        /// round it up to the parity they need.
        /// </summary>
        private static int GetNewLevel(Stack<LevelOverride> overrideStack)
        {
            return overrideStack.Count > 0 ? overrideStack.Peek().Level + 1 : 0;
        }

        /// <summary>
        /// The first pass removes embedding, override, Pop and boundary-neutral characters and
        /// gives every other character the level and override on top of the stack. The second pass
        /// groups characters of equal level into LevelRuns, sets their start and end types,
        /// resolves each run when it closes and joins them. The result can be shorter than the
        /// input because directional marks are dropped.
        /// </summary>
        public static CharType[] ResolveEmbeddingLevels(List<CharType> charTypes, LevelOverride paragraphLevel,
            List<MapEntry> map)
        {
            var overrideStack = new Stack<LevelOverride>();
            overrideStack.Push(paragraphLevel);
            var done = charTypes.Count <= 0;
            var i = 0;
            CharType current;
            int newLevelOverride;
            while (!done)
            {
                current = charTypes[i];
                switch (current.UnicodeClass)
                {
                    // Next odd level. Example: on level 0, GetNewLevel gives 1, which is kept; on
                    // level 1 it gives 2, which is raised to 3.
                    case UnicodeClass.EmbedRtl:
                        newLevelOverride = GetNewLevel(overrideStack);
                        if (newLevelOverride % 2 == 0)
                            newLevelOverride++;
                        overrideStack.Push(new LevelOverride(newLevelOverride, DirectionalOverrideStatus.Neutral));
                        // The format character is removed and i is decremented, so the i++ below
                        // revisits this index, which now holds the next character.
                        charTypes.RemoveAt(i);
                        Helper.UpdateMap(i, map);
                        i--;
                        break;
                    // Next even level. Example: on level 0, GetNewLevel gives 1, which is raised
                    // to 2.
                    case UnicodeClass.EmbedLtr:
                        newLevelOverride = GetNewLevel(overrideStack);
                        if (newLevelOverride % 2 != 0)
                            newLevelOverride++;
                        overrideStack.Push(new LevelOverride(newLevelOverride, DirectionalOverrideStatus.Neutral));
                        charTypes.RemoveAt(i);
                        Helper.UpdateMap(i, map);
                        i--;
                        break;
                    // Overrides pick levels as embeddings do, but their status forces the class of
                    // every character inside them.
                    case UnicodeClass.OverrideRtl:
                        newLevelOverride = GetNewLevel(overrideStack);
                        if (newLevelOverride % 2 == 0)
                            newLevelOverride++;
                        overrideStack.Push(new LevelOverride(newLevelOverride, DirectionalOverrideStatus.RightToLeft));
                        charTypes.RemoveAt(i);
                        Helper.UpdateMap(i, map);
                        i--;
                        break;
                    case UnicodeClass.OverrideLtr:
                        newLevelOverride = GetNewLevel(overrideStack);
                        if (newLevelOverride % 2 != 0)
                            newLevelOverride++;
                        overrideStack.Push(new LevelOverride(newLevelOverride, DirectionalOverrideStatus.LeftToRight));
                        charTypes.RemoveAt(i);
                        Helper.UpdateMap(i, map);
                        i--;
                        break;
                    // Each Pop removes one stack entry, including the paragraph level; once the
                    // stack is empty, a Pop character stays in the list unchanged.
                    case UnicodeClass.Pop:
                        if (overrideStack.Count > 0)
                        {
                            overrideStack.Pop();
                            charTypes.RemoveAt(i);
                            Helper.UpdateMap(i, map);
                            i--;
                        }

                        break;
                    case UnicodeClass.BoundaryNeutral:
                        charTypes.RemoveAt(i);
                        Helper.UpdateMap(i, map);
                        i--;
                        break;
                    // CharType is a struct, so the copy with its new level and any forced class is
                    // written back.
                    default:
                        if (overrideStack.Count > 0)
                            current.LevelOverride = overrideStack.Peek();
                        if (current.LevelOverride.OverrideStatus == DirectionalOverrideStatus.RightToLeft)
                            current.UnicodeClass = UnicodeClass.RightToLeft;
                        else if (current.LevelOverride.OverrideStatus == DirectionalOverrideStatus.LeftToRight)
                            current.UnicodeClass = UnicodeClass.LeftToRight;
                        charTypes[i] = current;
                        break;
                }

                i++;
                // Removals shorten the list, so the end test uses the current Count.
                if (i >= charTypes.Count)
                    done = true;
            }

            done = charTypes.Count <= 0;
            i = 0;
            var levelRuns = new List<LevelRun>();
            // A first character on another level just opens the first run, because runCount is
            // still 0.
            var currentLevel = paragraphLevel.Level;
            var runStart = -1;
            var runCount = 0;
            var totalLength = 0;
            while (!done)
            {
                current = charTypes[i];
                if (current.LevelOverride.Level == currentLevel)
                {
                    if (runStart == -1)
                        runStart = i;
                    runCount++;
                }
                else
                {
                    if (runCount > 0)
                    {
                        var level = new LevelRun {Level = currentLevel};
                        var levelChars = new CharType[runCount];
                        charTypes.CopyTo(runStart, levelChars, 0, runCount);
                        level.Characters = levelChars;
                        if (levelRuns.Count > 0)
                        {
                            var lastRun = levelRuns[levelRuns.Count - 1];
                            // A deeper run takes both its start type and the previous run's end
                            // type from its own OrderingType; otherwise it starts with the
                            // previous run's end type.
                            if (level.Level > lastRun.Level)
                            {
                                //higher level
                                level.Sor = level.OrderingType;
                                lastRun.Eor = level.OrderingType;
                                levelRuns[levelRuns.Count - 1] = lastRun;
                            }
                            else
                                level.Sor = lastRun.Eor;
                        }
                        else
                            level.Sor = level.OrderingType;

                        // Parity of the higher of this run's level and the next character's level.
                        // Example: a level-1 run followed by level 2 gives 2, so LeftToRight.
                        level.Eor = Math.Max(current.LevelOverride.Level, currentLevel) % 2 == 0
                            ? UnicodeClass.LeftToRight
                            : UnicodeClass.RightToLeft;
                        // Weak types are settled before neutrals look at their neighbours, and
                        // implicit levels use the final classes.
                        ResolveWeakTypes(level);
                        // Passed by ref because RemoveDirectionalMarks may replace Characters with
                        // a shorter array.
                        ResolveNeutralTypes(ref level);
                        ResolveImplicitLevels(level);
                        levelRuns.Add(level);
                        totalLength += level.Characters.Length;
                    }

                    runStart = i;
                    runCount = 1;
                    currentLevel = current.LevelOverride.Level;
                }

                i++;
                if (i >= charTypes.Count)
                    done = true;
            }

            // The last run has no following character, so its end type uses the paragraph level.
            if (runCount > 0)
            {
                var level = new LevelRun {Level = currentLevel};
                var levelChars = new CharType[runCount];
                charTypes.CopyTo(runStart, levelChars, 0, runCount);
                level.Characters = levelChars;
                if (levelRuns.Count > 0)
                {
                    var lastRun = levelRuns[levelRuns.Count - 1];
                    if (level.Level > lastRun.Level)
                    {
                        level.Sor = level.OrderingType;
                        lastRun.Eor = level.OrderingType;
                        levelRuns[levelRuns.Count - 1] = lastRun;
                    }
                    else
                    {
                        level.Sor = lastRun.Eor;
                    }
                }
                else
                {
                    level.Sor = level.OrderingType;
                }

                level.Eor = Math.Max(paragraphLevel.Level, level.Level) % 2 == 0
                    ? UnicodeClass.LeftToRight
                    : UnicodeClass.RightToLeft;
                ResolveWeakTypes(level);
                ResolveNeutralTypes(ref level);
                ResolveImplicitLevels(level);
                levelRuns.Add(level);
                totalLength += level.Characters.Length;
            }

            var result = new CharType[totalLength];
            i = 0;
            foreach (var run in levelRuns)
            {
                run.Characters.CopyTo(result, i);
                i += run.Characters.Length;
            }

            return result;
        }

        /// <summary>
        /// Each pass covers the whole run, so later passes see the classes written by earlier ones.
        /// </summary>
        private static void ResolveWeakTypes(LevelRun level)
        {
            CharType current;
            for (var i = 0; i < level.Characters.Length; i++)
            {
                current = level.Characters[i];
                // A non-spacing mark copies the previous character's class, or the run's start
                // type at index 0.
                if (current.UnicodeClass == UnicodeClass.NonSpacingMark)
                {
                    if (i == 0)
                        level.Characters[i].UnicodeClass = level.Sor;
                    else
                        level.Characters[i].UnicodeClass = level.Characters[i - 1].UnicodeClass;
                }
            }

            for (var i = 0; i < level.Characters.Length; i++)
            {
                current = level.Characters[i];
                // A European number after an Arabic letter (nearest strong character) becomes an
                // Arabic number; this must come before Arabic letters become right-to-left below.
                if (current.UnicodeClass == UnicodeClass.EuropeanNumber)
                {
                    for (var j = i - 1; j >= 0; j--)
                        if (Helper.IsFirstStrongCharacterType(level.Characters[j].UnicodeClass))
                        {
                            if (level.Characters[j].UnicodeClass == UnicodeClass.ArabicLetter)
                                level.Characters[i].UnicodeClass = UnicodeClass.ArabicNumber;
                            break;
                        }
                }
            }

            for (var i = 0; i < level.Characters.Length; i++)
            {
                current = level.Characters[i];
                if (current.UnicodeClass == UnicodeClass.ArabicLetter)
                    level.Characters[i].UnicodeClass = UnicodeClass.RightToLeft;
            }

            for (var i = 0; i < level.Characters.Length; i++)
            {
                current = level.Characters[i];
                // A European separator between two European numbers becomes a number; a common
                // separator between two characters of the same class takes that class. Both rules
                // need a neighbour on each side.
                if (current.UnicodeClass == UnicodeClass.EuropeanSeparator)
                    if (i != 0 && i < level.Characters.Length - 1 &&
                        level.Characters[i + 1].UnicodeClass == UnicodeClass.EuropeanNumber &&
                        level.Characters[i - 1].UnicodeClass == UnicodeClass.EuropeanNumber)
                        level.Characters[i].UnicodeClass = UnicodeClass.EuropeanNumber;
                if (current.UnicodeClass == UnicodeClass.CommonSeparator && i != 0 &&
                    i < level.Characters.Length - 1 &&
                    level.Characters[i + 1].UnicodeClass == level.Characters[i - 1].UnicodeClass)
                    level.Characters[i].UnicodeClass = level.Characters[i - 1].UnicodeClass;
            }

            for (var i = 0; i < level.Characters.Length; i++)
            {
                current = level.Characters[i];
                // A terminator joins a number it touches directly or through a chain of
                // terminators. Example: in "$$5", the first '$' scans past the second to the '5',
                // and the second then sees the changed first '$' as a number.
                if (current.UnicodeClass == UnicodeClass.EuropeanTerminator)
                    if (i > 0 && level.Characters[i - 1].UnicodeClass == UnicodeClass.EuropeanNumber)
                    {
                        level.Characters[i].UnicodeClass = UnicodeClass.EuropeanNumber;
                    }
                    else
                    {
                        var ij = i + 1;
                        while (ij < level.Characters.Length &&
                               level.Characters[ij].UnicodeClass == UnicodeClass.EuropeanTerminator)
                            ij++;
                        if (ij < level.Characters.Length &&
                            level.Characters[ij].UnicodeClass == UnicodeClass.EuropeanNumber)
                            level.Characters[i].UnicodeClass = UnicodeClass.EuropeanNumber;
                    }
            }

            // Separators and terminators that did not join a number become other neutrals.
            for (int i = 0; i < level.Characters.Length; i++)
            {
                current = level.Characters[i];
                if (current.UnicodeClass == UnicodeClass.EuropeanTerminator ||
                    current.UnicodeClass == UnicodeClass.EuropeanSeparator ||
                    current.UnicodeClass == UnicodeClass.CommonSeparator)
                    level.Characters[i].UnicodeClass = UnicodeClass.OtherNeutral;
            }

            // j reaching -1 means no strong character precedes, so the run's start type decides.
            for (var i = 0; i < level.Characters.Length; i++)
            {
                current = level.Characters[i];
                if (current.UnicodeClass == UnicodeClass.EuropeanNumber)
                    for (var j = i - 1; j >= -1; j--)
                        if (j < 0)
                        {
                            if (level.Sor == UnicodeClass.LeftToRight)
                                level.Characters[i].UnicodeClass = UnicodeClass.LeftToRight;
                            break;
                        }
                        else if (Helper.IsFirstStrongCharacterType(level.Characters[j].UnicodeClass))
                        {
                            if (level.Characters[j].UnicodeClass == UnicodeClass.LeftToRight)
                                level.Characters[i].UnicodeClass = UnicodeClass.LeftToRight;
                            break;
                        }
            }
        }

        /// <summary>
        /// Works left to right, so a neutral already resolved serves as the previous class for the
        /// next one; Sor and Eor stand in for neighbours at the run edges.
        /// </summary>
        private static void ResolveNeutralTypes(ref LevelRun level)
        {
            for (var i = 0; i < level.Characters.Length; i++)
            {
                if (Helper.DetermineCategory(level.Characters[i].UnicodeClass) == UnicodeCharacterCategory.Neutral)
                {
                    UnicodeClass next;
                    UnicodeClass previous;
                    next = i < level.Characters.Length - 1 ? level.Characters[i + 1].UnicodeClass : level.Eor;
                    previous = i > 0 ? level.Characters[i - 1].UnicodeClass : level.Sor;
                    // For a chain of neutrals, next is the first strong character after the chain;
                    // a number or the run's end there gives Eor instead.
                    if (Helper.DetermineCategory(next) == UnicodeCharacterCategory.Neutral)
                    {
                        var j = i + 2;
                        while (j < level.Characters.Length &&
                               Helper.DetermineCategory(level.Characters[j].UnicodeClass) ==
                               UnicodeCharacterCategory.Neutral)
                            j++;
                        if (j >= level.Characters.Length)
                            next = level.Eor;
                        else if (Helper.DetermineStrongTextCategory(level.Characters[j].UnicodeClass) ==
                                 UnicodeCharacterCategory.Strong)
                            next = level.Characters[j].UnicodeClass;
                        else
                            next = level.Eor;
                    }

                    // Numbers count as right-to-left here; mixed sides fall back to OrderingType.
                    // Example: R, space, EN makes the space R.
                    if (previous == UnicodeClass.LeftToRight && next == UnicodeClass.LeftToRight)
                        level.Characters[i].UnicodeClass = UnicodeClass.LeftToRight;
                    else if ((previous == UnicodeClass.RightToLeft || previous == UnicodeClass.EuropeanNumber ||
                              previous == UnicodeClass.ArabicNumber) &&
                             (next == UnicodeClass.RightToLeft || next == UnicodeClass.EuropeanNumber ||
                              next == UnicodeClass.ArabicNumber))
                        level.Characters[i].UnicodeClass = UnicodeClass.RightToLeft;
                    else
                        level.Characters[i].UnicodeClass = level.OrderingType;
                }
            }

            // Marks are dropped only after neutrals have used them as neighbours.
            RemoveDirectionalMarks(ref level);
        }

        /// <summary>
        /// Scans backwards so removal indices stay valid, and swaps the array only if something was
        /// removed.
        /// </summary>
        private static void RemoveDirectionalMarks(ref LevelRun level)
        {
            var l = new List<CharType>(level.Characters);
            for (int i = level.Characters.Length - 1; i >= 0; i--)
            {
                var c = level.Characters[i];
                var unicode = char.IsHighSurrogate(c.HighValue)
                    ? char.ConvertToUtf32(c.HighValue, c.LowValue)
                    : c.HighValue;
                if (unicode == LeftToRightMark || unicode == RightToLeftMark)
                    l.RemoveAt(i);
            }

            if (l.Count != level.Characters.Length)
            {
                level.Characters = new CharType[l.Count];
                l.CopyTo(level.Characters);
            }
        }

        /// <summary>
        /// In a left-to-right run, right-to-left characters rise by 1 and numbers by 2; in a
        /// right-to-left run, left-to-right characters and numbers rise by 1. Example: on level 0,
        /// a right-to-left letter gets 1 and a digit 2; on level 1, a left-to-right letter and a
        /// digit both get 2.
        /// </summary>
        private static void ResolveImplicitLevels(LevelRun level)
        {
            for (var i = 0; i < level.Characters.Length; i++)
            {
                var current = level.Characters[i];
                switch (current.UnicodeClass)
                {
                    case UnicodeClass.RightToLeft:
                        if (level.OrderingType == UnicodeClass.LeftToRight)
                            level.Characters[i].LevelOverride =
                                new LevelOverride(current.LevelOverride.Level + 1, current.LevelOverride.OverrideStatus);
                        break;
                    case UnicodeClass.LeftToRight:
                        if (level.OrderingType == UnicodeClass.RightToLeft)
                            level.Characters[i].LevelOverride =
                                new LevelOverride(current.LevelOverride.Level + 1, current.LevelOverride.OverrideStatus);
                        break;
                    case UnicodeClass.EuropeanNumber:
                    case UnicodeClass.ArabicNumber:
                        if (level.OrderingType == UnicodeClass.LeftToRight)
                            level.Characters[i].LevelOverride =
                                new LevelOverride(current.LevelOverride.Level + 2, current.LevelOverride.OverrideStatus);
                        else
                            level.Characters[i].LevelOverride =
                                new LevelOverride(current.LevelOverride.Level + 1, current.LevelOverride.OverrideStatus);
                        break;
                }

                // The switch above changed only the level, so this tests the unchanged class; a
                // non-empty mirror result replaces the character, with a surrogate pair split
                // across HighValue and LowValue.
                if (current.UnicodeClass == UnicodeClass.RightToLeft)
                {
                    string mirrored = Helper.MirrorUnicodeString(char.IsHighSurrogate(current.HighValue)
                        ? char.ConvertFromUtf32(char.ConvertToUtf32(current.HighValue, current.LowValue))
                        : new string(current.HighValue, 1));
                    if (!string.IsNullOrEmpty(mirrored))
                    {
                        char high = mirrored[0];
                        char low = char.IsHighSurrogate(high) && mirrored.Length >= 2 ? mirrored[1] : '\0';
                        level.Characters[i].HighValue = high;
                        level.Characters[i].LowValue = low;
                    }
                }
            }
        }
    }
}
