using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    /// <summary>
    /// Contains functionality for processing text to display it correctly for languages written right
    /// to left and instances where direction changes mid-text. This module is not intended to be used
    /// to reverse-order all text when right-to-left is selected. Rather, this module interprets the
    /// text and reverses on a small scale the bits of text that need to be reversed.
    /// </summary>
    public static class BiDiHelper
    {
        #region Run Creation

        /// <summary>Unicode for the left to right mark.</summary>
        private static int LeftToRightMark = 0x200E;

        /// <summary>Unicode for the right to left mark.</summary>
        private static int RightToLeftMark = 0x200F;

        /// <summary>
        /// Creates a list CharTypes based on the process string. Each uni-directional text section is
        /// translated into a list of CharTypes, and all CharTypes within a section are wrapped in the
        /// same LevelOverride.
        /// </summary>
        private static CharType[] CreateCharTypes(string source, List<MapEntry> map, bool rightToLeft, out bool complete)
        {
            string text = string.Empty;
            bool needsDirectionCharacters = false;

            // if the entire text is RTL we don't need to complete the rest of the process for creating
            // the char types, just add the control characters required for rendering the text
            // correctly.
            if (rightToLeft)
            {
                // The right to left embedding character is the only control character present in an
                // RTL string.
                text += char.ConvertFromUtf32(0x202B);
            }
            else
            {
                // these bools are true only if the source text contains at least one LTR and RTL character
                bool hasLeftToRightChars = false;
                bool hasRightToLeftChars = false;

                // first us must determine if the source text is mixed direction, we know if the text is rtl = true
                for (var i = 0; i < source.Length; i++)
                {
                    var high = source[i];
                    // A high surrogate takes the next char as its low half and skips it; a lone
                    // high surrogate at the end pairs with '\0'.
                    var low = char.IsHighSurrogate(high) && i < source.Length - 1 ? source[++i] : '\0';
                    var unicodeClass = Helper.DetermineUnicodeClass(high, low);

                    // Only characters the helper rates as strong decide whether the text is mixed;
                    // neutrals, numbers and marks are skipped here.
                    if (Helper.DetermineStrongTextCategory(unicodeClass) == UnicodeStrongTextCategory.Left)
                    {
                        if (unicodeClass == UnicodeClass.ArabicLetter || unicodeClass == UnicodeClass.RightToLeft)
                        {
                            hasRightToLeftChars = true;
                        }
                        else if (unicodeClass == UnicodeClass.LeftToRight)
                        {
                            hasLeftToRightChars = true;
                        }

                        // Stop scanning as soon as both directions are seen, since one of each is
                        // enough to need the LTR embedding.
                        if (hasLeftToRightChars && hasRightToLeftChars)
                        {
                            needsDirectionCharacters = true;
                            break;
                        }
                    }
                }

                if (needsDirectionCharacters)
                {
                    // Mixed text in an LTR paragraph is wrapped in a left-to-right embedding so
                    // the RTL pieces get a higher level than the base.
                    text += char.ConvertFromUtf32(0x202A);
                }
                else
                {
                    // speedy-quick! if the string doesn't contain mixed directional writing, we exit here.
                    // this pattern is continued in various places below
                    if (!hasRightToLeftChars)
                    {
                        // No RTL strong character and no forced RTL means nothing can change, so
                        // the caller returns the source untouched and the empty array is never
                        // used.
                        complete = true;
                        return new CharType[0];
                    }
                }
            }

            // From here the text is always resolved, so the out value is set before any further
            // work.
            complete = false;

            // the source text either contains RTL characters or is entirely RTL so we must further
            // process the text
            map.Add(new MapEntry(text.Length, source.Length));
            text += source;

            // close the embedding opened above
            if (rightToLeft || needsDirectionCharacters)
            {
                // Pop directional formatting, matching the embedding added at the start so the
                // stack in ResolveEmbeddingLevels returns to the paragraph level.
                text += char.ConvertFromUtf32(0x202c);
            }

            // by default any non-language-indicating text begins left-to-right.
            var firstStrongRunIsRtl = 0;

            if (text.Length > 0)
            {
                // determine whether the first run of real text is LTR or RTL.
                var i = 0;
                var high = text[0];
                // Same surrogate pairing as above; i is advanced past the low half so the loop
                // below starts at the next code point.
                var low = char.IsHighSurrogate(high) && text.Length >= 2 ? text[++i] : '\0';
                var unicodeClass = Helper.DetermineUnicodeClass(high, low);
                i++;

                // Skip leading control and neutral characters until the first strong class, or the
                // end of the text.
                while (!Helper.IsFirstStrongCharacterType(unicodeClass) && i < text.Length)
                {
                    high = text[i];
                    low = char.IsHighSurrogate(high) && i < text.Length - 1 ? text[++i] : '\0';
                    unicodeClass = Helper.DetermineUnicodeClass(high, low);
                    i++;
                }

                if (unicodeClass == UnicodeClass.RightToLeft || unicodeClass == UnicodeClass.ArabicLetter)
                {
                    firstStrongRunIsRtl = 0x1;
                }
            }

            // The first-strong result only sets the paragraph level when RTL was requested; an LTR
            // paragraph always starts at level 0.
            var info = new LevelOverride(rightToLeft ? firstStrongRunIsRtl : 0, DirectionalOverrideStatus.Neutral);

            // Resolution removes control characters from the list and updates the map, so the
            // returned array can be shorter than the working text.
            return ResolveEmbeddingLevels(Helper.CreateCharTypesFromTextInternal(text, info), info, map);
        }

        /// <summary>
        /// Reorders a string to be properly displayed in a RTL fasion.
        /// </summary>
        internal static void ReorderLevels(IList<string> strings, IList<int> embeddingLevels, int level, bool rightToLeft)
        {
            // Levels run from the highest down to 1; level 0 text is never reversed.
            if (level <= 0)
            {
                return;
            }

            var lineSegmentStartPosition = -1;
            var lineSegmentLength = 0;

            for (int i = 0; strings.Count > i; i++)
            {
                // A segment is a contiguous block of entries whose level is at least the current
                // level; each block is reversed as a whole. For levels [0,2,1,0] at level 1,
                // entries 1 and 2 form one segment.
                if (embeddingLevels[i] >= level)
                {
                    if (lineSegmentLength == 0)
                    {
                        lineSegmentStartPosition = i;
                    }

                    lineSegmentLength++;
                }
                else
                {
                    if (lineSegmentLength > 0)
                    {
                        // The reversal keeps the list length unchanged, so the index i stays valid
                        // after the call.
                        ReorderLine(strings, embeddingLevels, lineSegmentStartPosition, lineSegmentLength, rightToLeft);
                        lineSegmentStartPosition = -1;
                        lineSegmentLength = 0;
                    }
                }
            }

            if (lineSegmentLength > 0)
            {
                ReorderLine(strings, embeddingLevels, lineSegmentStartPosition, lineSegmentLength, rightToLeft);
            }

            // recurse at the next level down.
            ReorderLevels(strings, embeddingLevels, --level, rightToLeft);
        }

        /// <summary>
        /// Returns a specified range from a string reversed
        /// </summary>
        private static void ReorderLine(IList<string> strings, IList<int> embeddingLevels, int start, int length, bool rightToLeft)
        {
            // Repeatedly take the last entry of the range and insert it at the advancing front
            // position; after length moves the range is in reverse order. For [a,b,c]: c,a,b then
            // c,b,a.
            int i = start;
            while (i < start + length)
            {
                int index = start + length - 1;
                string text = strings[index];
                int embeddingLevel = embeddingLevels[index];

                strings.RemoveAt(index);
                embeddingLevels.RemoveAt(index);

                // Only odd (RTL) levels also have their characters reversed; even-level strings
                // keep their inner order while their position moves.
                if (embeddingLevel % 2 != 0)
                {
                    text = ReverseCharacters(text);
                }

                strings.Insert(i, text);
                embeddingLevels.Insert(i, embeddingLevel);
                i++;
            }
        }

        /// <summary>
        /// Simple function to do the actual reversing of a string
        /// </summary>
        private static string ReverseCharacters(string text)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                // Inserting each code point at the front reverses the text; a surrogate pair is
                // inserted as one two-char string so its halves stay in order.
                if (char.IsHighSurrogate(text[i]) && i < text.Length - 1 && char.IsLowSurrogate(text[i + 1]))
                {
                    builder.Insert(0, text.Substring(i, 2));
                    i++;
                }
                else
                {
                    builder.Insert(0, text[i]);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Create a string containing all RTL characters in reverse order.
        /// </summary>
        private static string ReverseRtlText(CharType[] text)
        {
            // RTL characters are written in reverse within each RTL stretch, while non-RTL
            // stretches keep their order.
            var processedText = new StringBuilder(text.Length);
            int ltrIndex = -1;
            int rtlIndex = -1;

            for (int i = 0; i < text.Length; i++)
            {
                var type = text[i];
                if (type.UnicodeClass == UnicodeClass.RightToLeft || type.UnicodeClass == UnicodeClass.ArabicLetter)
                {
                    if (ltrIndex == -1)
                    {
                        // A new RTL stretch begins at the current end; every RTL character in it
                        // is inserted at this fixed start, so later ones land in front. "ab" of
                        // RTL letters becomes "ba".
                        ltrIndex = processedText.Length;
                        rtlIndex = -1;
                    }

                    if (!char.IsHighSurrogate(type.HighValue))
                    {
                        // A non-surrogate is inserted as one char; a surrogate pair is rebuilt
                        // into a two-char string so its halves stay in order.
                        processedText.Insert(ltrIndex, type.HighValue);
                    }
                    else
                    {
                        processedText.Insert(ltrIndex,
                            char.ConvertFromUtf32(char.ConvertToUtf32(type.HighValue, type.LowValue)));
                    }
                }
                else
                {
                    if (rtlIndex == -1)
                    {
                        // A non-RTL stretch starts at the current end and rtlIndex moves forward
                        // with each character, so its order is kept.
                        rtlIndex = processedText.Length;
                        ltrIndex = -1;
                    }
                    if (!char.IsHighSurrogate(type.HighValue))
                    {
                        processedText.Insert(rtlIndex, type.HighValue);
                    }
                    else
                    {
                        processedText.Insert(rtlIndex,
                            char.ConvertFromUtf32(char.ConvertToUtf32(type.HighValue, type.LowValue)));
                    }

                    rtlIndex++;
                }
            }

            return processedText.ToString();
        }

        #endregion

        #region External
        /// <summary>
        /// Returns a simple expression as a reference to the original text using a weak typing system to
        /// denote character classification. This is a non-standard function that can be used to determine
        /// whether or not to apply BiDiHelper.ProcessString. In contrast to Microsoft's approach we
        /// decide to indicate RTL if the string contains at least one RTL character.
        /// Presumptuous? Yes. But effective until such time as logic is in place to distinguish between
        /// language, expression, and simple string.
        /// </summary>
        /// <param name="text">The text to be processed</param>
        /// <returns>True if text contains at least one right-to-left character</returns>
        public static bool ContainsRtlCharacters(string text)
        {
            for (var i = 0; i < text.Length; i++)
            {
                // Characters below 0x0100 are taken as never RTL here and are not checked.
                if (text[i] >= 0x0100)
                {
                    var high = text[i];
                    var low = char.IsHighSurrogate(high) && i < text.Length - 1 ? text[++i] : '\0';
                    // A lone high surrogate at the end is paired with '\0' and passed to
                    // ConvertToUtf32, which throws for an invalid pair.
                    var codePoint = char.IsHighSurrogate(high) ? char.ConvertToUtf32(high, low) : high;

                    if (Helper.DetermineUnicodeClassIs(codePoint, UnicodeClass.RightToLeft) ||
                        Helper.DetermineUnicodeClassIs(codePoint, UnicodeClass.ArabicLetter))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the usual string manipulation functions - such as .Trim(), .Substring() and so on -
        /// that allows developers to write strings in right to left langauges. Because Strings in .net
        /// aren't stored right-to-left internally we need a special function to treat the string
        /// accordingly.
        /// </summary>
        /// <param name="source">The text to be modified</param>
        /// <param name="rightToLeft">A value indicating if the text should render right to left</param>
        public static string ProcessString(string source, bool rightToLeft)
        {
            var map = new List<MapEntry>();
            bool complete;
            var analyzedText = CreateCharTypes(source, map, rightToLeft, out complete);

            // if complete the string either does not contain RTL segments or is empty so it can be
            // returned as is
            if (complete)
            {
                // The same string instance is returned when no reordering is needed.
                return source;
            }

            // another ROUGH initial stab at handling mixed languages, this can probably be improved
            // dramatically
            if (Helper.NeedsSplit(analyzedText))
            {
                var totalLength = 0;
                var strings = new List<string>();
                var levels = new List<int>();
                var splits = Helper.GetSplitRanges(analyzedText);
                
                var embeddingLevel = 0;
                var level = embeddingLevel;

                foreach (var split in splits)
                {
                    // block of split analyzed text being converted to string
                    var range = Helper.StringFromCharType(analyzedText, split.Start, split.Length);
                    // A block's level is read from its first character, so a block is expected to
                    // share one level.
                    embeddingLevel = analyzedText[split.Start].LevelOverride.Level;
                    strings.Add(range);
                    totalLength += range.Length;

                    // Track the highest level seen; ReorderLevels starts there and works down.
                    if (embeddingLevel > level)
                    {
                        level = embeddingLevel;
                    }

                    levels.Add(embeddingLevel);
                }

                ReorderLevels(strings, levels, level, rightToLeft);

                return strings.Aggregate(new StringBuilder(totalLength), (builder, str) => builder.Append(str)).ToString();
            }
            else if (analyzedText.Length > 0 && analyzedText[0].LevelOverride.Level % 2 != 0)
            {
                // One block with an odd level at the start is treated as all RTL and reversed per
                // RTL stretch.
                return ReverseRtlText(analyzedText);
            }
            else
            {
                return Helper.StringFromCharType(analyzedText, 0, analyzedText.Length);
            }
        }
        #endregion

        #region Resolve Embedding Levels
        private static int GetNewLevel(Stack<LevelOverride> currentEmbeddingLevel)
        {
            // With an empty stack the new level is 0; callers then bump it to the needed parity.
            if (currentEmbeddingLevel.Count <= 0) return 0;
            return currentEmbeddingLevel.Peek().Level + 1;
        }

        public static CharType[] ResolveEmbeddingLevels(List<CharType> charTypes, LevelOverride paragraphLevel, List<MapEntry> map)
        {
            var currentEmbeddingLevel = new Stack<LevelOverride>();
            currentEmbeddingLevel.Push(paragraphLevel);

            var done = charTypes.Count <= 0;
            var index = 0;
            CharType charType;

            #region RLE, LRE, RLO, LRO and PopDirectionFormat support
            while (!done)
            {
                charType = charTypes[index];
                switch (charType.UnicodeClass)
                {
                    case UnicodeClass.EmbedRtl:
                        var levelEmbedd = GetNewLevel(currentEmbeddingLevel);
                        // RLE takes the next odd level above the current one: from 0 it becomes 1,
                        // from 1 it becomes 3.
                        if (levelEmbedd%2 == 0) levelEmbedd++;
                        currentEmbeddingLevel.Push(new LevelOverride(levelEmbedd, DirectionalOverrideStatus.Neutral));

                        // Control characters are removed from the list and the map is updated,
                        // then index is moved back so the increment below revisits the same slot.
                        charTypes.RemoveAt(index);
                        Helper.UpdateMap(index, map);
                        index--;
                        break;
                    case UnicodeClass.EmbedLtr:
                        var levelEmbedLtr = GetNewLevel(currentEmbeddingLevel);
                        // LRE takes the next even level: from 0 it becomes 2, from 1 it becomes 2.
                        if (levelEmbedLtr%2 != 0) levelEmbedLtr++;
                        currentEmbeddingLevel.Push(new LevelOverride(levelEmbedLtr, DirectionalOverrideStatus.Neutral));

                        charTypes.RemoveAt(index);
                        Helper.UpdateMap(index, map);
                        index--;
                        break;
                    case UnicodeClass.OverrideRtl:
                        var levelOverrideRtl = GetNewLevel(currentEmbeddingLevel);
                        if (levelOverrideRtl%2 == 0) levelOverrideRtl++;
                        currentEmbeddingLevel.Push(new LevelOverride(levelOverrideRtl,
                            DirectionalOverrideStatus.RightToLeft));

                        charTypes.RemoveAt(index);
                        Helper.UpdateMap(index, map);
                        index--;
                        break;
                    case UnicodeClass.OverrideLtr:
                        var levelOverrideLtr = GetNewLevel(currentEmbeddingLevel);
                        if (levelOverrideLtr%2 != 0) levelOverrideLtr++;
                        currentEmbeddingLevel.Push(new LevelOverride(levelOverrideLtr,
                            DirectionalOverrideStatus.LeftToRight));

                        charTypes.RemoveAt(index);
                        Helper.UpdateMap(index, map);
                        index--;
                        break;
                    // A PDF with an empty stack stays in the list and is resolved as an ordinary
                    // character by later steps.
                    case UnicodeClass.Pop:
                        // only pop if there are items in the stack
                        if (currentEmbeddingLevel.Count > 0)
                        {
                            currentEmbeddingLevel.Pop();

                            charTypes.RemoveAt(index);
                            Helper.UpdateMap(index, map);
                            index--;
                        }
                        break;
                    // Boundary neutrals are dropped entirely, as with the embedding controls.
                    case UnicodeClass.BoundaryNeutral:
                        charTypes.RemoveAt(index);
                        Helper.UpdateMap(index, map);
                        index--;
                        break;
                    default:
                        if (currentEmbeddingLevel.Count > 0)
                        {
                            // Each ordinary character takes the level and override status of the
                            // innermost open embedding.
                            charType.LevelOverride = currentEmbeddingLevel.Peek();
                        }

                        // this handles the other 'override'
                        if (charType.LevelOverride.OverrideStatus == DirectionalOverrideStatus.RightToLeft)
                        {
                            charType.UnicodeClass = UnicodeClass.RightToLeft;
                        }
                        else if (charType.LevelOverride.OverrideStatus == DirectionalOverrideStatus.LeftToRight)
                        {
                            charType.UnicodeClass = UnicodeClass.LeftToRight;
                        }

                        charTypes[index] = charType;
                        break;
                }

                index++;
                // The count is checked after each step because removals shrink the list; an index
                // of -1 after removing the first entry becomes 0 again.
                if (index >= charTypes.Count)
                {
                    done = true;
                }
            } 
            #endregion

            #region Level Runs

            done = charTypes.Count <= 0;
            index = 0;
            var levelRuns = new List<LevelRun>();
            var lastLevel = paragraphLevel.Level;
            var runStart = -1;
            var runLength = 0;
            var totalChars = 0;

            while (!done)
            {
                charType = charTypes[index];
                // Consecutive characters with the same level form one level run; the run ends when
                // the level changes.
                if (charType.LevelOverride.Level == lastLevel)
                {
                    if (runStart == -1)
                    {
                        runStart = index;
                    }

                    runLength++;
                }
                else
                {
                    if (runLength > 0)
                    {
                        var run = new LevelRun();
                        run.Level = lastLevel;

                        var characters = new CharType[runLength];
                        charTypes.CopyTo(runStart, characters, 0, runLength);
                        run.Characters = characters;

                        if (levelRuns.Count > 0)
                        {
                            var previousRun = levelRuns[levelRuns.Count - 1];

                            // At a step up, the start of this run and the end of the previous one
                            // both take this run's direction; otherwise the start copies the
                            // previous run's end.
                            if (run.Level > previousRun.Level)
                            {
                                run.Sor = run.OrderingType;
                                previousRun.Eor = run.OrderingType;
                                levelRuns[levelRuns.Count - 1] = previousRun;
                            }
                            else
                            {
                                run.Sor = previousRun.Eor;
                            }
                        }
                        else
                        {
                            run.Sor = run.OrderingType;
                        }

                        // The level of the text following the run.
                        run.Eor = Math.Max(charType.LevelOverride.Level, lastLevel) % 2 == 0
                            ? UnicodeClass.LeftToRight
                            : UnicodeClass.RightToLeft;

                        // Apply W rules to the level run
                        ResolveWeakTypes(run);
                        // Passed by ref because directional marks are removed and the run's array
                        // may be replaced.
                        ResolveNeutralTypes(ref run);
                        ResolveImplicitLevels(run);

                        levelRuns.Add(run);
                        totalChars += run.Characters.Length;
                    }

                    // The character that ended the run starts the next one, so the run length
                    // begins at 1.
                    runStart = index;
                    runLength = 1;
                    lastLevel = charType.LevelOverride.Level;
                }

                index++;
                if (index >= charTypes.Count)
                {
                    done = true;
                }
            }

            if (runLength > 0)
            {
                var run = new LevelRun();
                run.Level = lastLevel;

                var characters = new CharType[runLength];
                charTypes.CopyTo(runStart, characters, 0, runLength);
                run.Characters = characters;

                if (levelRuns.Count > 0)
                {
                    var previousRun = levelRuns[levelRuns.Count - 1];

                    if (run.Level > previousRun.Level)
                    {
                        run.Sor = run.OrderingType;
                        previousRun.Eor = run.OrderingType;
                        levelRuns[levelRuns.Count - 1] = previousRun;
                    }
                    else
                    {
                        run.Sor = previousRun.Eor;
                    }
                }
                else
                {
                    run.Sor = run.OrderingType;
                }

                // The level of the text following the run.
                run.Eor = Math.Max(paragraphLevel.Level, run.Level)%2 == 0
                    ? UnicodeClass.LeftToRight
                    : UnicodeClass.RightToLeft;

                // Apply W rules to the level run
                ResolveWeakTypes(run);
                ResolveNeutralTypes(ref run);
                ResolveImplicitLevels(run);

                levelRuns.Add(run);
                totalChars += run.Characters.Length;
            }

            // The total counts characters after mark removal, so the result may be shorter than
            // charTypes.
            var resolvedText = new CharType[totalChars];

            index = 0;

            foreach (var run in levelRuns)
            {
                run.Characters.CopyTo(resolvedText, index);
                index += run.Characters.Length;
            }

            #endregion

            return resolvedText;
        }

        #endregion
        #region Resolve Weak Types

        private static void ResolveWeakTypes(LevelRun levelRun)
        {
            // Nonspacing marks, aka W1 http://www.unicode.org/reports/tr9/tr9-35.html
            for (var i = 0; i < levelRun.Characters.Length; i++)
            {
                var charType = levelRun.Characters[i];

                if (charType.UnicodeClass == UnicodeClass.NonSpacingMark)
                {
                    // A mark at the run start takes sor; later ones copy the class just set on the
                    // previous character, so a chain of marks all inherit from the first base.
                    if (i == 0)
                    {
                        // if at the start of the run take on the UnicodeClass of the sor
                        levelRun.Characters[i].UnicodeClass = levelRun.Sor;
                    }
                    else
                    {
                        levelRun.Characters[i].UnicodeClass = levelRun.Characters[i - 1].UnicodeClass;
                    }
                }
            }

            // European numbers, aka W2 http://www.unicode.org/reports/tr9/tr9-35.html
            for (var i = 0; i < levelRun.Characters.Length; i++)
            {
                var charType = levelRun.Characters[i];

                if (charType.UnicodeClass == UnicodeClass.EuropeanNumber)
                {
                    var current = i - 1;
                    while (current >= 0)
                    {
                        var searchCharType = levelRun.Characters[current];

                        // Search back to the nearest strong type; only an Arabic letter turns the
                        // European number into an Arabic number.
                        if (Helper.IsFirstStrongCharacterType(searchCharType.UnicodeClass))
                        {
                            if (searchCharType.UnicodeClass == UnicodeClass.ArabicLetter)
                            {
                                levelRun.Characters[i].UnicodeClass = UnicodeClass.ArabicNumber;
                            }

                            break;
                        }

                        current--;
                    }
                }
            }

            // 'Arabic letters' -> 'Right-to-Left', aka W3
            // http://www.unicode.org/reports/tr9/tr9-35.html
            for (var i = 0; i < levelRun.Characters.Length; i++)
            {
                var charType = levelRun.Characters[i];

                if (charType.UnicodeClass == UnicodeClass.ArabicLetter)
                {
                    // This must run after the European-number step, which still needs to see
                    // Arabic letters.
                    levelRun.Characters[i].UnicodeClass = UnicodeClass.RightToLeft;
                }
            }

            // European and Common seperators, aka W4
            // http://www.unicode.org/reports/tr9/tr9-35.html
            for (var i = 0; i < levelRun.Characters.Length; i++)
            {
                var charType = levelRun.Characters[i];

                if (charType.UnicodeClass == UnicodeClass.EuropeanSeparator)
                {
                    // A single European separator between two European numbers joins them, as in
                    // "1+2"; it is never changed at either end of a run.
                    if (i != 0 && i < levelRun.Characters.Length - 1 &&
                        levelRun.Characters[i + 1].UnicodeClass == UnicodeClass.EuropeanNumber &&
                        levelRun.Characters[i - 1].UnicodeClass == UnicodeClass.EuropeanNumber)
                    {
                        levelRun.Characters[i].UnicodeClass = UnicodeClass.EuropeanNumber;
                    }
                }
                else if (charType.UnicodeClass == UnicodeClass.CommonSeparator)
                {
                    // A common separator joins two numbers of the same type, as in "1,2".
                    if (i != 0 && i < levelRun.Characters.Length - 1 &&
                        levelRun.Characters[i + 1].UnicodeClass == levelRun.Characters[i - 1].UnicodeClass)
                    {
                        levelRun.Characters[i].UnicodeClass = levelRun.Characters[i - 1].UnicodeClass;
                    }
                }
            }

            // Sequence of numbers, aka W5
            // http://www.unicode.org/reports/tr9/tr9-35.html
            for (var i = 0; i < levelRun.Characters.Length; i++)
            {
                var charType = levelRun.Characters[i];

                if (charType.UnicodeClass == UnicodeClass.EuropeanTerminator)
                {
                    // Any European terminators adjacent to European numbers
                    if (i > 0 && levelRun.Characters[i - 1].UnicodeClass == UnicodeClass.EuropeanNumber)
                    {
                        levelRun.Characters[i].UnicodeClass = UnicodeClass.EuropeanNumber;
                    }
                    else
                    {
                        // Any terminator sequence adjacent to a European number
                        var current = i + 1;
                        while (current < levelRun.Characters.Length)
                        {
                            if (levelRun.Characters[current].UnicodeClass != UnicodeClass.EuropeanTerminator)
                            {
                                break;
                            }

                            current++;
                        }

                        if (current < levelRun.Characters.Length &&
                            levelRun.Characters[current].UnicodeClass == UnicodeClass.EuropeanNumber)
                        {
                            levelRun.Characters[i].UnicodeClass = UnicodeClass.EuropeanNumber;
                        }
                    }
                }
            }

            // Any remaining European term/seps become other neutral, aka W6
            for (var i = 0; i < levelRun.Characters.Length; i++)
            {
                var charType = levelRun.Characters[i];
                if (charType.UnicodeClass == UnicodeClass.EuropeanTerminator ||
                    charType.UnicodeClass == UnicodeClass.EuropeanSeparator ||
                    charType.UnicodeClass == UnicodeClass.CommonSeparator)
                {
                    // Separators and terminators not joined to a number become neutral, so the
                    // neutral rules decide their direction.
                    levelRun.Characters[i].UnicodeClass = UnicodeClass.OtherNeutral;
                }
            }

            // W7
            for (var i = 0; i < levelRun.Characters.Length; i++)
            {
                var currentType = levelRun.Characters[i];
                if (currentType.UnicodeClass == UnicodeClass.EuropeanNumber)
                {
                    var searchIndex = i - 1;
                    while (searchIndex >= 0)
                    {
                        var searchType = levelRun.Characters[searchIndex];
                        // A European number after a nearest strong LTR character, or with no
                        // strong character and an LTR sor, becomes LTR.
                        if (Helper.IsFirstStrongCharacterType(searchType.UnicodeClass))
                        {
                            if (searchType.UnicodeClass == UnicodeClass.LeftToRight)
                            {
                                levelRun.Characters[i].UnicodeClass = UnicodeClass.LeftToRight;
                            }

                            break;
                        }

                        searchIndex--;
                    }

                    // searchIndex is negative only when no strong type was found before this
                    // number.
                    if (searchIndex < 0 && levelRun.Sor == UnicodeClass.LeftToRight)
                    {
                        levelRun.Characters[i].UnicodeClass = UnicodeClass.LeftToRight;
                    }
                }
            }
        }

        #endregion

        #region Resolve Neutral Types

        private static void ResolveNeutralTypes(ref LevelRun levelRun)
        {
            // Apply N0... http://www.unicode.org/reports/tr9/tr9-35.html

            for (var i = 0; i < levelRun.Characters.Length; i++)
            {
                var charType = levelRun.Characters[i];

                if (Helper.DetermineCategory(charType.UnicodeClass) == UnicodeCharacterCategory.Neutral)
                {
                    // Gonna need the next strong UnicodeClass, start with levelRun end of run
                    var nextUnicodeClass = i < levelRun.Characters.Length - 1
                        ? levelRun.Characters[i + 1].UnicodeClass
                        : levelRun.Eor;
                    // First try the simple preceeding strong
                    var prevUnicodeClass = i > 0 ? levelRun.Characters[i - 1].UnicodeClass : levelRun.Sor;

                    // are we adjacent to a neutral??
                    if (Helper.DetermineCategory(nextUnicodeClass) == UnicodeCharacterCategory.Neutral)
                    {
                        // We need to find the first strong to match, if we find a neutral then we need
                        // to keep looking.
                        var current = i + 2;
                        while (current < levelRun.Characters.Length)
                        {
                            if (Helper.DetermineCategory(levelRun.Characters[current].UnicodeClass) !=
                                UnicodeCharacterCategory.Neutral)
                            {
                                break;
                            }
                            ++current;
                        }

                        // if we get to the end of the level run without finding anything then make the
                        // eor strong
                        if (current >= levelRun.Characters.Length)
                            nextUnicodeClass = levelRun.Eor;
                        else
                        {
                            // We found a strong, now the problem is is it possible that the strong we
                            // just found is a eur or an arabic number, http://www.unicode.org/reports/tr9/tr9-35.html#N0
                            // states that we should just go with the weak once we're here, which is
                            // pretty surprising to me
                            if (Helper.DetermineStrongTextCategory(levelRun.Characters[current].UnicodeClass) ==
                                UnicodeStrongTextCategory.Left)
                            {
                                nextUnicodeClass = levelRun.Characters[current].UnicodeClass;
                            }
                            else
                            {
                                nextUnicodeClass = levelRun.Eor;
                            }
                        }
                    }

                    // N1 first, http://www.unicode.org/reports/tr9/tr9-35.html
                    if (prevUnicodeClass == UnicodeClass.LeftToRight && nextUnicodeClass == UnicodeClass.LeftToRight)
                    {
                        levelRun.Characters[i].UnicodeClass = UnicodeClass.LeftToRight;
                    }
                    else if ((prevUnicodeClass == UnicodeClass.RightToLeft ||
                              prevUnicodeClass == UnicodeClass.EuropeanNumber ||
                              prevUnicodeClass == UnicodeClass.ArabicNumber) &&
                             (nextUnicodeClass == UnicodeClass.RightToLeft ||
                              nextUnicodeClass == UnicodeClass.EuropeanNumber ||
                              nextUnicodeClass == UnicodeClass.ArabicNumber))
                    {
                        levelRun.Characters[i].UnicodeClass = UnicodeClass.RightToLeft;
                    }

                    // otherwise N2 - embedding direction.
                    else
                    {
                        levelRun.Characters[i].UnicodeClass = levelRun.OrderingType;
                    }
                }
            }

            // Fate of directional marks, remove them.
            RemoveDirectionalMarks(ref levelRun);
        }

        /// <summary>
        /// Removes LTR and RTL marks from a level run.
        /// </summary>
        private static void RemoveDirectionalMarks(ref LevelRun levelRun)
        {
            var list = new List<CharType>(levelRun.Characters);

            // Removing from the end keeps the remaining indices in the list aligned with the
            // array.
            for (var i = levelRun.Characters.Length - 1; i >= 0; i--)
            {
                var charType = levelRun.Characters[i];
                var codePoint = char.IsHighSurrogate(charType.HighValue)
                    ? char.ConvertToUtf32(charType.HighValue, charType.LowValue)
                    : charType.HighValue;

                if (codePoint == LeftToRightMark || codePoint == RightToLeftMark)
                {
                    list.RemoveAt(i);
                }
            }

            // The array is replaced only when something was removed.
            if (list.Count != levelRun.Characters.Length)
            {
                levelRun.Characters = new CharType[list.Count];
                list.CopyTo(levelRun.Characters);
            }
        }

        #endregion

        #region Resolve Implicit Levels

        private static void ResolveImplicitLevels(LevelRun run)
        {
            // Implicit levels... http://www.unicode.org/reports/tr9/tr9-35.html

            // Apply RTL mirroring if needed.
            // http://www.unicode.org/reports/tr9/tr9-35.html#L4

            for (var i = 0; i < run.Characters.Length; i++)
            {
                var charType = run.Characters[i];

                switch (charType.UnicodeClass)
                {
                    case UnicodeClass.LeftToRight:
                        // An LTR character in an RTL run goes up one level, from 1 to 2.
                        if (run.OrderingType == UnicodeClass.RightToLeft)
                        {
                            run.Characters[i].LevelOverride = new LevelOverride(charType.LevelOverride.Level + 1,
                                charType.LevelOverride.OverrideStatus);
                        }
                        break;
                    case UnicodeClass.RightToLeft:
                        if (run.OrderingType == UnicodeClass.LeftToRight)
                        {
                            run.Characters[i].LevelOverride = new LevelOverride(charType.LevelOverride.Level + 1,
                                charType.LevelOverride.OverrideStatus);
                        }
                        break;
                    case UnicodeClass.ArabicNumber:
                    case UnicodeClass.EuropeanNumber:
                        // Numbers in an LTR run go up two levels, from 0 to 2, so they stay LTR
                        // but sit above surrounding RTL text; in an RTL run they go up one.
                        if (run.OrderingType == UnicodeClass.LeftToRight)
                        {
                            run.Characters[i].LevelOverride = new LevelOverride(charType.LevelOverride.Level + 2,
                                charType.LevelOverride.OverrideStatus);
                        }
                        else
                        {
                            run.Characters[i].LevelOverride = new LevelOverride(charType.LevelOverride.Level + 1,
                                charType.LevelOverride.OverrideStatus);
                        }
                        break;
                }

                // mirror characters of right to left text
                if (charType.UnicodeClass == UnicodeClass.RightToLeft) 
                {
                    var transform =
                        Helper.MirrorUnicodeString(
                            char.IsHighSurrogate(charType.HighValue)
                                ? char.ConvertFromUtf32(char.ConvertToUtf32(charType.HighValue, charType.LowValue))
                                : new string(charType.HighValue, 1));
                    // An empty or null mirror result keeps the character as it was.
                    if (!string.IsNullOrEmpty(transform))
                    {
                        var high = transform[0];
                        // A mirrored surrogate pair stores both halves; a single char keeps
                        // LowValue at '\0'.
                        var low = char.IsHighSurrogate(high) && transform.Length >= 2 ? transform[1] : '\0';

                        run.Characters[i].HighValue = high;
                        run.Characters[i].LowValue = low;
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds a unicode character with a unicode class and a LevelOverride specifying whether the
    /// character should be rendered in relation to the text after or before it.
    /// </summary>
    public struct CharType
    {
        /// <summary>
        /// The formatting of the given character as a unicode class
        /// </summary>
        public UnicodeClass UnicodeClass;

        /// <summary>
        /// LevelOverride - Specifies whether a character should be
        /// rendered in relation to the characters before or after it.
        /// </summary>
        public LevelOverride LevelOverride;

        /// <summary>
        /// The value of the character.
        /// </summary>
        [Obsolete("Use HighValue and LowValue instead.")]
        public string Value;

        /// <summary>
        /// The highest value of a character, or if there isn't a high and low value, the one value of
        /// the character.
        /// </summary>
        public char HighValue;

        /// <summary>
        /// The second value of a character if there's a high and low value.
        /// </summary>
        public char LowValue;

        /// <summary>
        /// Initializes a CharType class with UnicodeClass based on the enumeration of value, passing 'tostr'
        /// to the value property.
        /// </summary>
        /// <param name="unicodeChar">
        /// The unicode char to initialize the property with.
        /// </param>
        /// <param name="levelOverride">
        /// The LevelOverride status of the UnicodeClass.
        /// </param>
        [Obsolete("Use the constructor with high and low characters instead.")]
        public CharType(string unicodeChar, LevelOverride levelOverride)
        {
            // Throws for an empty string; only the first code point is kept for class and value.
            var high = unicodeChar[0];
            var low = char.IsHighSurrogate(high) && unicodeChar.Length >= 2 ? unicodeChar[1] : '\0';

            UnicodeClass = Helper.DetermineUnicodeClass(high, low);
            HighValue = high;
            LowValue = low;
            Value = unicodeChar;
            LevelOverride = levelOverride;
        }

        /// <summary>
        /// Initializes a CharType class with the given UnicodeClass and the provided high and low
        /// characters.
        /// </summary>
        /// <param name="high">
        /// The unicode char high value.
        /// </param>
        /// <param name="low">
        /// The unicode char low value.
        /// </param>
        /// <param name="levelOverride">
        /// The LevelOverride status of the UnicodeClass.
        /// </param>
        internal CharType(char high, char low, LevelOverride levelOverride)
        {
            UnicodeClass = Helper.DetermineUnicodeClass(high, low);
            HighValue = high;
            LowValue = low;
            Value = null;
            LevelOverride = levelOverride;
        }
    }
}
