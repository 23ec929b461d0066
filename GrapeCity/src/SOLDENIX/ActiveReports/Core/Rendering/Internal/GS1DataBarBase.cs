/*
 * Encodes a number of up to 14 digits as a GS1 DataBar-style linear symbol and draws it.
 * ValidateInput normalises the input and splits the value into four data characters plus two
 * finder patterns. It stores their 42 element widths in altBinaryData, which the DrawContent here
 * and in the stacked variants reads, and it also builds the display label. CalculateAutoModuleSize
 * picks the module size, and MeasureContentSize derives the symbol width and bar height from that
 * size. DrawContent lays the elements out left to right, so ValidateInput has to run before it.
 * ComputeWidths and Combinations turn a character value into element widths.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class GS1DataBarBase : BarcodeBase
    {
        /// <summary>
        /// Human-readable text built by ValidateInput; while it is null, Label falls back to the
        /// base label.
        /// </summary>
        private string m_displayLabel;

        /// <summary>
        /// Minimal symbol width in dots (module count times the inner module size), set by MeasureContentSize.
        /// </summary>
        protected double scaledWidth;

        /// <summary>
        /// One row of checksum weights per data character (row = ordinal position − 1). Each row
        /// holds eight columns, taken in odd/even width alternation, and FillDataCharacter
        /// multiplies each width by its weight.
        /// </summary>
        private static int[,] CHECKSUM_WEIGHT = new int[,]
        {
            {1, 3, 9, 27, 2, 6, 18, 54},
            {4, 12, 36, 29, 8, 24, 72, 58},
            {16, 48, 65, 37, 32, 17, 51, 74},
            {64, 34, 23, 69, 49, 68, 46, 59}
        };

        /// <summary>
        /// Nine finder patterns of five element widths, each summing to 15 modules; the checksum
        /// selects one row for each of the two finders.
        /// </summary>
        private static byte[,] FINDER_PATTERN =
        {
            { 3, 8, 2, 1, 1 },
            { 3, 5, 5, 1, 1 },
            { 3, 3, 7, 1, 1 },
            { 3, 1, 9, 1, 1 },
            { 2, 7, 4, 1, 1 },
            { 2, 5, 6, 1, 1 },
            { 2, 3, 8, 1, 1 },
            { 1, 5, 7, 1, 1 },
            { 1, 3, 9, 1, 1 }
        };

        /// <summary>
        /// One value range of a data character. Values up to RangeTo use OddModules and EvenModules
        /// for the two width sets, and Subset splits the in-range offset into an odd and an even
        /// index. OddElements and EvenElements are passed to ComputeWidths as the widest allowed
        /// element.
        /// </summary>
        private class EncodingGroup
        {
            public short RangeTo;
            /// <summary>
            /// Not set by the constructor; GetGroup writes it on every successful lookup, so it is
            /// only meaningful right after one.
            /// </summary>
            public short RangeFrom;

            public short Subset;
            public short OddModules;
            public short OddElements;
            public short EvenModules;
            public short EvenElements;

            /// <summary>
            /// Argument order is rangeTo, subset, odd modules, even modules, odd limit, even limit,
            /// so even modules comes before the odd element value when editing the tables.
            /// </summary>
            public EncodingGroup(short rangeTo, short subset, short oddModules, short evenModules, short oddElements, short evenElements)
            {
                RangeTo = rangeTo;
                Subset = subset;
                OddModules = oddModules;
                OddElements = oddElements;
                EvenModules = evenModules;
                EvenElements = evenElements;
            }

            /// <summary>
            /// Walks groups in ascending RangeTo, and the first group whose RangeTo is at least
            /// value wins. That group's RangeFrom becomes the previous RangeTo + 1, or 0 for the
            /// first group. Example: 500 in OutsideDatas passes 160 and lands in the 960 group with
            /// RangeFrom 161. Past the last RangeTo the result is null.
            /// </summary>
            public static EncodingGroup GetGroup(short value, EncodingGroup[] groups)
            {
                short rangeFrom = 0;
                foreach (var gr in groups)
                {
                    if (value <= gr.RangeTo)
                    {
                        gr.RangeFrom = rangeFrom;
                        return gr;
                    }
                    rangeFrom = (short)(gr.RangeTo + 1);
                }
                return null;
            }

            /// <summary>
            /// Used for characters 1 and 3, covering 0–2840; every group totals 16 modules (12+4 …
            /// 4+12).
            /// </summary>
            public static EncodingGroup[] OutsideDatas = new EncodingGroup[]
            {
                new EncodingGroup(160, 1, 12, 4, 8, 1),
                new EncodingGroup(960, 10, 10, 6, 6, 3),
                new EncodingGroup(2014, 34, 8, 8, 4, 5),
                new EncodingGroup(2714, 70, 6, 10, 3, 6),
                new EncodingGroup(2840, 126, 4, 12, 1, 8)
            };

            /// <summary>
            /// Used for characters 2 and 4, covering 0–1596; every group totals 15 modules.
            /// </summary>
            public static EncodingGroup[] InsideDatas = new EncodingGroup[]
            {
                new EncodingGroup(335, 4, 5, 10, 2, 7),
                new EncodingGroup(1035, 20, 7, 8, 4, 5),
                new EncodingGroup(1515, 48, 9, 6, 6, 3),
                new EncodingGroup(1596, 81, 11, 4, 8, 1)
            };
        }

        /// <summary>
        /// Writes one character's eight widths into mods from p and returns its weighted checksum
        /// contribution. Outside characters use offset / Subset as the odd index and offset %
        /// Subset as the even index; inside characters swap these. Example: outside 500 has offset
        /// 339, giving odd index 33 and even index 9.
        /// </summary>
        private int FillDataCharacter(byte[] mods, int p, int value, bool isInside, bool isOdd, int ordinalPos)
        {
            var gr = EncodingGroup.GetGroup((short)value, isInside ? EncodingGroup.InsideDatas : EncodingGroup.OutsideDatas);
            int i = value - gr.RangeFrom;
            i = isInside ? i % gr.Subset : i / gr.Subset;
            int j = value - gr.RangeFrom;
            j = isInside ? j / gr.Subset : j % gr.Subset;
            // Outside characters leave the odd widths unrestricted and force at least one width-1
            // even element; inside characters do the reverse.
            int[] wo = ComputeWidths(i, gr.OddModules, 4, gr.OddElements, !isInside);
            int[] we = ComputeWidths(j, gr.EvenModules, 4, gr.EvenElements, isInside);

            int pt = 0;
            int ccr = ordinalPos - 1;
            int k = 0;
            for (int ii = 0; ii < 4; ii++)
            {
                // isOdd interleaves odd/even widths left to right; otherwise the pair order and
                // element order are mirrored, starting with even width 3. The checksum always uses
                // the unmirrored order.
                if (isOdd)
                {
                    mods[p++] = (byte)wo[ii];
                    mods[p++] = (byte)we[ii];
                }
                else
                {
                    mods[p++] = (byte)we[3 - ii];
                    mods[p++] = (byte)wo[3 - ii];
                }
                pt += wo[ii] * CHECKSUM_WEIGHT[ccr, k++];
                pt += we[ii] * CHECKSUM_WEIGHT[ccr, k++];
            }
            return pt;
        }

        /// <summary>
        /// Copies finder row value into five slots: isRight true keeps the stored order, false
        /// writes it mirrored.
        /// </summary>
        private void FillFinder(byte[] mods, int p, int value, bool isRight)
        {
            for (int i = 0; i < 5; i++)
                mods[p++] = FINDER_PATTERN[value, isRight ? i : 4 - i];
        }

        protected override void ValidateInput()
        {
            base.ValidateInput();
            var strVal = Encoding.GetString(binaryData);
            Match m = null;
            // First form: a 0 or 1, a literal 1, then 13 or 14 digits. The first digit plus those
            // digits, cut to 14, become the value. Example: 0112345678901231 gives 01234567890123.
            if ((m = Regex.Match(strVal, "^([01])1([0-9]{13,14})$")).Success)
            {
                strVal = m.Groups[1].Value + m.Groups[2].Value;
                if (strVal.Length > 14) strVal = strVal.Substring(0, 14);
            }
            else if (Regex.IsMatch(strVal, "^[0-9]+$"))
            {
                // Second form: at most 14 plain digits, left-padded with zeros to 14 (123 becomes
                // 00000000000123), whose first digit must still be 0 or 1.
                if (strVal.Length > 14)
                    throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
                strVal = "00000000000000" + strVal;
                strVal = strVal.Substring(strVal.Length - 14);
                if (strVal[0] != '0' && strVal[0] != '1')
                    throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
            }
            else
                throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);

            // Layout: character 1 at 0–7, a finder at 8–12, character 2 at 13–20, character 4 at
            // 21–28, a finder at 29–33, character 3 at 34–41.
            altBinaryData = new byte[42];
            long v = long.Parse(strVal);
            // With GS1 encoding the value is offset by 10^13, and the result must stay below
            // 4537077² = 20585067703929.
            if (RequiresGs1Encoding) v += 10000000000000L;
            if (v >= 4537077L * 4537077L)
                throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
            // Both halves are below 4537077. Each half splits into a quotient by 1597 (at most
            // 2840, the last outside RangeTo) and a remainder (at most 1596, the last inside
            // RangeTo), so GetGroup always finds a group.
            var x = (int)(v / 4537077L);
            var w = (int)(v % 4537077L);
            var x1 = x / 1597;
            var x2 = x % 1597;
            var w1 = w / 1597;
            var w2 = w % 1597;

            var pt = 0;
            // Sums the four contributions mod 79; the positions 0, 13, 34 and 21 place the
            // characters as laid out above.
            pt = (pt + FillDataCharacter(altBinaryData, 0, x1, false, true, 1) + FillDataCharacter(altBinaryData, 13, x2, true, false, 2) + FillDataCharacter(altBinaryData, 34, w1, false, false, 3) + FillDataCharacter(altBinaryData, 21, w2, true, true, 4)) % 79;
            // Skipping 8 and 72 maps 0–78 onto 0–80, giving 81 = 9×9 finder pairs. Example: 71
            // becomes 72, then 73, giving left finder 8 and right finder 1.
            if (pt >= 8) pt++;
            if (pt >= 72) pt++;
            FillFinder(altBinaryData, 8, pt / 9, true);
            FillFinder(altBinaryData, 29, pt % 9, false);

            if (strVal != null && strVal != "")
            {
                // Shows the first digit inside "(X1)", then the other 13 digits and a check digit
                // from Gs1CheckDigit. For example, 01234567890123 gives "(01)1234567890123"
                // followed by that digit.
                m_displayLabel = "(" + strVal[0] + "1)" + strVal.Substring(1) + Gs1CheckDigit.GetCheckDigit(strVal).ToString();
            }
        }

        public override string Label
        {
            get { return m_displayLabel ?? base.Label; }
        }

        private double GetMinWidthSize()
        {
            // Symbol width in modules: 96 alone, or 101 with a composite, the extra 5 being the
            // left quiet zone DrawContent adds.
            return GS1CompositeType == GS1CompositeType.None ? 96 : 101;
        }

        /// <summary>
        /// Starts at 250 dots per module, or what ApplyDpiScaling sets when a DPI is given. It then
        /// widens modules to fill ClipSize.Width but never goes below that start.
        /// </summary>
        protected override void CalculateAutoModuleSize()
        {
            var minWidth = GetMinWidthSize();

            // initial value for innerModuleSize
            InnerModuleSize = 250d;
            // if we use dpi, change innerModuleSize to its  minimum value in dots
            if (DpiX != -1)
                ApplyDpiScaling();

            double newInnerModuleSize;
            double width = ClipSize.Width;
            if (width < 0)
                width = 0;
            // (width·10)/minWidth/10 is width/minWidth. Without DPI, 48000 gives 500, while 10000
            // gives 104 and is raised back to 250; -1 keeps the start and other negatives count as
            // 0.
            newInnerModuleSize = ClipSize.Width != -1 ? (width * 10) / minWidth / 10 : InnerModuleSize;
            if (newInnerModuleSize < InnerModuleSize)
                newInnerModuleSize = InnerModuleSize;
            InnerModuleSize = newInnerModuleSize;
        }

        /// <summary>
        /// Width is minWidth modules of InnerModuleSize. scaledModuleSize corrects the module for
        /// unequal DPI axes and is at least 1, and both sizes are truncated to whole dots.
        /// </summary>
        protected override System.Drawing.SizeF MeasureContentSize()
        {
            var minWidth = GetMinWidthSize();
            var h2 = GS1CompositeType != GS1CompositeType.None ? 1 : 0;
            // compute minimal width in dots
            scaledWidth = minWidth * InnerModuleSize;
            // calculate width
            double width = scaledWidth;
            // adjust innermodule size
            scaledModuleSize = InnerModuleSize;
            if (DpiX != -1)
                scaledModuleSize = (scaledModuleSize * DpiY / DpiX);

            if (scaledModuleSize < 1)
                scaledModuleSize = 1;
            // An unset MinHeight (-1) defaults to 33 modules (34 with a composite), and any height
            // is raised to at least 10 (11).
            if (MinHeight == -1)
                MinHeight = scaledModuleSize * (33 + h2);

            if (MinHeight < scaledModuleSize * (10 + h2))
                MinHeight = (scaledModuleSize * (10 + h2));

            double height = MinHeight;
            return new System.Drawing.SizeF((int)width, (int)height);
        }

        /// <summary>
        /// Draws a guard at module 1, then the 42 elements alternating space and bar starting with
        /// a space. After them comes one more space module and the closing guard: 1+1+92+1+1 = 96
        /// modules. Bars run from guardBarOffset down to MinHeight.
        /// </summary>
        protected override void DrawContent(IDrawingDevice device)
        {
            var h = MinHeight;
            var offsetX = (double)0;
            // With a composite the symbol shifts right by 5 quiet modules and down by one
            // bar-ratio module, leaving a strip above for the separator.
            var leftQuietZone = GS1CompositeType == GS1CompositeType.None ? 0 : InnerModuleSize * 5;
            var guardBarOffset = GS1CompositeType == GS1CompositeType.None ? 0 : ScaleByBarRatio(InnerModuleSize);
            var posX = (double)InnerModuleSize;
            DrawBar(device, offsetX + posX + leftQuietZone, guardBarOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, h);
            posX += InnerModuleSize; // guard
            var switchColor = false;
            // Total modules of the 42 elements (92, since outside characters take 16 and inside
            // ones 15), passed to DrawTrimmedBar with each piece's start module.
            var modulesCount = altBinaryData.Sum(v => (int)v);
            var ordinalPos = 0;
            for (int i = 0, c1 = altBinaryData.Length; i < c1; i++)
            {
                var ch1 = altBinaryData[i];
                if (switchColor)
                {
                    DrawBar(device, offsetX + posX + leftQuietZone, guardBarOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize * ch1) + leftQuietZone, h);
                }
                else if (GS1CompositeType != GS1CompositeType.None)
                {
                    // With a composite, each space gets a one-module-high piece in the strip above
                    // the bars.
                    int fgc = 2, fll = 2;

                    // For elements 8–12 and 29–32 the space is split into single modules, and
                    // every other one is drawn, starting with the first.
                    if (i >= 8 && i < 13 || i >= 29 && i < 33)
                    {
                        var x = posX;
                        bool p = true;
                        for (var k = 0; k < ch1; k++)
                        {
                            if (p)
                                DrawTrimmedBar(device, offsetX + x + leftQuietZone, guardBarOffset - ScaleByBarRatio(InnerModuleSize), offsetX + x + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, guardBarOffset, modulesCount, ordinalPos + k, 1, fgc, fll);
                            p = !p;
                            x += ScaleByBarRatio(InnerModuleSize);
                        }
                    }
                    else
                        DrawTrimmedBar(device, offsetX + posX + leftQuietZone, guardBarOffset - ScaleByBarRatio(InnerModuleSize), offsetX + posX + ScaleByBarRatio(InnerModuleSize * ch1) + leftQuietZone, guardBarOffset, modulesCount, ordinalPos, ch1, fgc, fll);
                }

                posX += InnerModuleSize * ch1;
                ordinalPos += ch1;
                switchColor = !switchColor;
            }
            // Leaves one space module before the closing guard.
            posX += InnerModuleSize; // guard

            DrawBar(device, offsetX + posX + leftQuietZone, guardBarOffset, offsetX + posX + ScaleByBarRatio(InnerModuleSize) + leftQuietZone, h);
        }

        /// <summary>
        /// Returns C(n, r) by multiplying n down to the larger of r and n−r while dividing by 1, 2,
        /// … along the way. This keeps intermediate values small, and each division is exact.
        /// Example: C(5,2) gives 5/1 = 5, then 5·4/2 = 10.
        /// </summary>
        private static int Combinations(int n, int r)
        {
            int i, j, maxDenom, minDenom;
            if (n - r > r)
            {
                minDenom = r;
                maxDenom = n - r;
            }
            else
            {
                minDenom = n - r;
                maxDenom = r;
            }
            int val = 1;
            j = 1;
            for (i = n; i > maxDenom; i--)
            {
                val *= i;
                if (j <= minDenom)
                {
                    val /= j;
                    j++;
                }
            }
            for (; j <= minDenom; j++)
                val /= j;
            return val;
        }

        /// <summary>
        /// Converts value into the widths of elements elements that sum to modules. For each
        /// element but the last it tries widths from 1 upward, subtracting the number of patterns
        /// the remaining elements could form. When value goes negative that width is kept and its
        /// count added back, and the last element takes the modules left.
        /// </summary>
        internal static int[] ComputeWidths(int value, int modules, int elements, int maxWidth, bool noNarrow)
        {
            var widths = new int[elements];
            int bar, elementWidth, maxElementWidth, subValue, lessValue;
            int narrowMask = 0;
            for (bar = 0; bar < elements - 1; bar++)
            {
                elementWidth = 1;
                // narrowMask is non-zero once any element so far, including the current one at
                // width 1, is narrow; widening the current element clears its bit.
                narrowMask |= 1 << bar;
                while (true)
                {
                    subValue = Combinations(modules - elementWidth - 1, elements - bar - 2);
                    // Unless noNarrow, the patterns in which no element would be width 1 are not
                    // counted, so the result keeps at least one narrow element.
                    if (!noNarrow && narrowMask == 0 && modules - elementWidth - (elements - bar - 1) >= elements - bar - 1)
                        subValue -= Combinations(modules - elementWidth - (elements - bar), elements - bar - 2);
                    // Patterns in which a remaining element would exceed maxWidth are not counted;
                    // with one element left, only the single case where it takes more than
                    // maxWidth is dropped.
                    if (elements - bar - 1 > 1)
                    {
                        lessValue = 0;
                        for (maxElementWidth = modules - elementWidth - (elements - bar - 2); maxElementWidth > maxWidth; maxElementWidth--)
                            lessValue += Combinations(modules - elementWidth - maxElementWidth - 1, elements - bar - 3);
                        subValue -= lessValue * (elements - 1 - bar);
                    }
                    else if (modules - elementWidth > maxWidth)
                        subValue--;
                    value -= subValue;
                    if (value < 0)
                        break;
                    elementWidth++;
                    narrowMask &= ~(1 << bar);
                }
                value += subValue;
                modules -= elementWidth;
                widths[bar] = elementWidth;
            }
            widths[bar] = modules;
            return widths;
        }
    }
}
