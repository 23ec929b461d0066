/*
 * Breaks a string into lines that fit a given width, or a given height when the render engine
 * writes vertically, by measuring candidate text with the render engine. buildWrappedStrings first
 * cuts the string into parts that each end at a separator. It estimates how many characters fit
 * from the average character extent, joins parts greedily, measures the joined line, and drops one
 * part at a time until the line fits. A part too long to fit alone is either kept whole (with
 * caller-supplied separators) or cut into measured chunks by WrapWord (with default separators).
 * The class keeps no per-instance fields, so one shared instance serves as both policy and
 * builder.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultWordWrapPolicy : IStringWrapPolicy, IQueryInterface, IStringWrapPolicyBuilder
    {
        /// <summary>
        /// Shared instance; no per-instance fields exist, so all callers can use this one.
        /// </summary>
        public static readonly _DefaultWordWrapPolicy _defaultWordWrapPolicy = new _DefaultWordWrapPolicy();
        /// <summary>
        /// Used only when buildWrappedStrings receives null separators; an overflowing part is then
        /// cut inside by WrapWord.
        /// </summary>
        private static readonly List<string> defaultSeparators = new List<string>() { " ", "-" };

        private ISize MeasureString(IRenderEngine renderEngine, string text)
        {
            return renderEngine.measureString(text);
        }

        /// <summary>
        /// Cuts after each character equal to a separator unless the next character is the same
        /// separator, so a run stays together: "a b-c" gives ["a ", "b-", "c"], and "a  b" gives
        /// ["a  ", "b"]. Separators are compared with single characters, so a longer separator
        /// never matches. Empty text gives an empty list.
        /// </summary>
        private List<string> SplitBySeparators(string text, List<string> separators)
        {
            var results = new List<string>();
            double index = 0;
            var position = 0;
            while (position < text.Length)
            {
                // Starts a new piece on the first character or after a break closed the previous
                // piece.
                if (results.Count == index)
                {
                    results.push("");
                }
                var current = text.charAt(position);
                var next = "";
                if (position + 1 < text.Length)
                {
                    next = text.charAt(position + 1);
                }
                var isBreak = false;
                for (var i = 0; i < separators.Count; i++)
                {
                    var separator = separators.get(i);
                    if (current == separator && next != separator)
                    {
                        isBreak = true;
                        break;
                    }
                }
                results.set(index, results.get(index) + current);
                if (isBreak)
                {
                    index++;
                }
                position++;
            }
            return results;
        }

        /// <summary>
        /// Removes trailing spaces only, so other whitespace stays; an all-space string becomes "".
        /// </summary>
        private string TrimEnd(string text)
        {
            var end = (double)(text.Length - 1);
            while (end >= 0)
            {
                if (text.charAt(end) != " ")
                {
                    break;
                }
                end--;
            }
            return text.substring(0.0, end + 1);
        }

        /// <summary>
        /// Cuts one over-long word into chunks that fit size by measuring prefixes. It starts from
        /// a guess based on average character extent and grows the prefix while it fits. Once the
        /// prefix overflows, it shrinks by one character until it fits and then takes it. For
        /// example, a 12-character word measuring 120 with size 50 gives charExtent 10 and a first
        /// guess of 5 characters.
        /// </summary>
        private List<string> WrapWord(string text, double size, IRenderEngine renderEngine, bool isVertical)
        {
            var results = new List<string>();
            var textSize = this.MeasureString(renderEngine, text);
            var totalExtent = isVertical ? textSize.height : textSize.width;
            var charExtent = totalExtent / text.Length;
            var initialLength = Math.ceil(size / charExtent);
            // totalExtent drops by each emitted chunk, so the loop stops once the remainder is
            // estimated to fit.
            while (totalExtent > size && text != null && text != "")
            {
                var shrinking = false;
                var length = initialLength;
                while (true)
                {
                    // The remaining text is shorter than the wanted prefix, so all of it becomes
                    // the last chunk.
                    if (text.Length < length)
                    {
                        results.push(text);
                        text = "";
                        break;
                    }
                    var part = text.substring(0.0, length);
                    var partSize = this.MeasureString(renderEngine, part);
                    var partExtent = isVertical ? partSize.height : partSize.width;
                    if (!isVertical && part.charAt(part.Length - 1) == "-")
                    {
                        partExtent -= this.MeasureString(renderEngine, "-").width;
                    }
                    // An exact fit is taken at once, but a smaller fit only after an overshoot, so
                    // the longest fitting prefix wins.
                    if (partExtent == size || (shrinking && partExtent < size))
                    {
                        results.push(part);
                        text = text.substring(length);
                        totalExtent -= partExtent;
                        break;
                    }
                    if (partExtent > size)
                    {
                        if (part.Length != 1)
                        {
                            length--;
                            shrinking = true;
                            continue;
                        }
                        // Even a single character overflows. It is emitted alone, unless only
                        // spaces follow, in which case the whole remainder becomes one chunk.
                        var rest = text.substring((double)part.Length).trim();
                        if (rest == null || rest == "")
                        {
                            results.push(text);
                            text = "";
                        }
                        else
                        {
                            results.push(part);
                            text = text.substring(length);
                            totalExtent -= partExtent;
                        }
                        break;
                    }
                    // Grows by the number of average-width characters that still fit, and by at
                    // least one.
                    var step = (size - partExtent) / charExtent;
                    length += step >= 1 ? step : 1;
                }
            }
            // A leftover is kept unless it is only spaces.
            if (text != null && text != "" && text.search(new RegExp("^[ ]*$", "")) == -1)
            {
                results.push(text);
            }
            return results;
        }

        public IStringWrapResult buildWrappedStrings(IRenderEngine renderEngine, string s, double size, List<string> separators)
        {
            // An absent render engine, a non-positive size or an empty string returns the input
            // unchanged as one line.
            if (renderEngine == null || size <= 0 || !(s.Length > 0))
            {
                return new _StringWrapResult(new List<string>() { s }, true);
            }
            var results = new List<string>();
            // A caller-supplied separator list turns off cutting inside words, so an overflowing
            // part is emitted whole.
            var useDefaultSeparators = separators == null;
            separators = separators != null ? separators : defaultSeparators;
            var parts = this.SplitBySeparators(s, separators);
            var isVertical = renderEngine.textWritingMode == TextWritingMode.Vertical;
            var textSize = this.MeasureString(renderEngine, s);
            var charExtent = (isVertical ? textSize.height : textSize.width) / s.Length;
            // An estimate of characters per line; it only decides when to stop adding parts and
            // measure.
            var maxChars = Math.floor(size / charExtent);
            double lineIndex = 0;
            double charCount = 0;
            double savedCharCount = 0;
            double partIndex = 0;
            var line = new List<string>();
            var shrinking = false;
            var singleLines = true;
            while (partIndex < parts.Count)
            {
                // While shrinking, no part is added, because the line just lost its last part and
                // is measured again.
                if (!shrinking)
                {
                    var part = parts.get(partIndex);
                    line.push(part);
                    charCount += part.Length;
                    // Gathers parts until the estimate is reached or the last part is in the line.
                    if (charCount < maxChars && partIndex < parts.Count - 1)
                    {
                        partIndex++;
                        continue;
                    }
                    // The count is saved so it can be restored if the measured line is shorter
                    // than size and more parts are added.
                    savedCharCount = charCount;
                    charCount = 0;
                }
                var text = line.join("");
                // Trailing spaces are left out of the measurement, since a line may end in a space
                // separator.
                var measured = this.MeasureString(renderEngine, this.TrimEnd(text));
                var extent = isVertical ? measured.height : measured.width;
                // Horizontally, a trailing hyphen is not counted toward the extent.
                if (!isVertical && text.charAt(text.Length - 1) == "-")
                {
                    extent -= this.MeasureString(renderEngine, "-").width;
                }
                if (extent > size)
                {
                    // Drops the last part and steps partIndex back, so that part is read again
                    // after the shorter line is emitted.
                    var last = line.pop();
                    if (line.Count != 0)
                    {
                        shrinking = true;
                        partIndex--;
                        continue;
                    }
                    // A single part overflows on its own.
                    if (!useDefaultSeparators)
                    {
                        _Utility._assignValueToArray<string>(results, lineIndex, last, null);
                        lineIndex++;
                        singleLines = false;
                        partIndex++;
                        shrinking = false;
                        continue;
                    }
                    var wrapped = this.WrapWord(last, size, renderEngine, isVertical);
                    var isSingle = wrapped.Count == 1;
                    if (!isSingle)
                    {
                        singleLines = false;
                    }
                    for (var i = 0; i < wrapped.Count - 1; i++)
                    {
                        _Utility._assignValueToArray<string>(results, lineIndex, wrapped.get(i), null);
                        lineIndex++;
                    }
                    if (wrapped.Count == 1)
                    {
                        _Utility._assignValueToArray<string>(results, lineIndex, wrapped.get(0), null);
                        lineIndex++;
                    }
                    // With two or more chunks, the last chunk replaces the current part and is
                    // measured again as the start of the next line; otherwise this part is
                    // finished.
                    if (wrapped.Count < 2)
                    {
                        partIndex++;
                    }
                    else
                    {
                        _Utility._assignValueToArray<string>(parts, partIndex, wrapped.get(wrapped.Count - 1), null);
                    }
                    shrinking = false;
                    continue;
                }
                // Emits the line when it fits exactly, or when it fits after parts were dropped.
                if ((extent < size && shrinking) || extent == size)
                {
                    shrinking = false;
                    _Utility._assignValueToArray<string>(results, lineIndex, this.TrimEnd(text), null);
                    lineIndex++;
                    line = new List<string>();
                    partIndex++;
                }
                else if (extent < size)
                {
                    // The line is short and nothing was dropped, so more parts are added, resuming
                    // from the saved count.
                    partIndex++;
                    charCount = savedCharCount;
                }
            }
            // Parts left over after the last part was read, without reaching size, form the final
            // line.
            if (line.Count != 0)
            {
                _Utility._assignValueToArray<string>(results, lineIndex, this.TrimEnd(line.join("")), null);
            }
            // singleLines stays true unless a part had to be cut by WrapWord or emitted while
            // overflowing.
            return new _StringWrapResult(results, singleLines);
        }

        /// <summary>
        /// The policy serves as its own builder.
        /// </summary>
        public IStringWrapPolicy buildStringWrapPolicy()
        {
            return this;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Returns this object for the two interface names it implements and null for any other
            // name.
            if (name == "IStringWrapPolicy")
            {
                return this;
            }
            else if (name == "IStringWrapPolicyBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
