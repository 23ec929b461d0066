/*
 * Turns a value's bytes into Code 128 symbol values and draws them as bars. ValidateInput splits
 * the bytes into runs and chooses set A, B or C for each run. It writes the start code, set
 * latches or shifts, FNC symbols, data values and mod-103 checksum into altBinaryData.
 * CalculateAutoModuleSize, MeasureContentSize and DrawContent read that array, so ValidateInput
 * has to run first. Sizing counts 11 modules per symbol, 13 for the stop pattern and 10 quiet
 * modules on each side, and DrawContent turns each value into bar and space widths through the
 * BarPattern table.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class Code128Barcode : BarcodeBase
    {
        private string label;
        /// <summary>
        /// Symbol values written into codes: 98 is SHIFT, 102 is FNC1, and 103, 104 and 105 are the
        /// start codes that open the symbol in set A, B or C.
        /// </summary>
        protected const byte CODE_SHIFT = 98;
        protected const byte CODE_FUNC1 = 102;
        protected const byte CODE_A = 103;
        protected const byte CODE_B = 104;
        protected const byte CODE_C = 105;
        /// <summary>
        /// Marker bytes inside binaryData that stand for FNC1–FNC4. The encoder maps them to FNC
        /// symbol values only while hasBinaryValue is false.
        /// </summary>
        protected const byte FUNC1 = 0xF0;
        protected const byte FUNC2 = 0xF1;
        protected const byte FUNC3 = 0xF2;
        protected const byte FUNC4 = 0xF3;
        /// <summary>
        /// Latch values. 100 and 101 also mean FNC4 in sets B and A respectively, which is why the
        /// FNC4_* aliases share their values.
        /// </summary>
        private const byte SWITCH_C = 99;
        private const byte SWITCH_B = 100;
        private const byte SWITCH_A = 101;
        private const byte FNC4_B = 100;
        private const byte FNC4_A = 101;

        /// <summary>
        /// Bytes 0x00–0x1F can be encoded only in set A, and 0x60–0x7F (IsLowerCaseChar) only in
        /// set B; the run scanner uses these two tests to force a set.
        /// </summary>
        private bool IsControlChar(byte a)
        {
            return a >= 0x00 && a <= 0x1F;
        }
        private bool IsLowerCaseChar(byte a)
        {
            return a >= 0x60 && a <= 0x7f;
        }
        private bool IsDigit(byte a)
        {
            return a >= '0' && a <= '9';
        }

        /// <summary>
        /// Builds altBinaryData in one left-to-right pass. Each outer iteration scans ahead for the
        /// longest run that fits one code set, then emits the set change and that run's symbol
        /// values. position and index always advance together.
        /// </summary>
        protected override void ValidateInput()
        {
            base.ValidateInput();
            var checksumLength = 1;
            var codes = new byte[binaryData.Length * 3 + checksumLength + 2]; // len * 3 + checksum + start + stop
            var position = 0;
            var codeCount = 0;
            byte currentSet = 0;
            var index = 0;
            var startsWithFnc1 = false;
            // A leading FUNC1 is consumed here and written later, right after the start code.
            // Otherwise, any high-bit byte other than the four markers puts the whole value in
            // binary mode, where high-bit bytes are sent with FNC4. When the value starts with
            // FUNC1, this scan is skipped.
            if (!hasBinaryValue)
            {
                if (binaryData[index] == FUNC1)
                {
                    startsWithFnc1 = true;
                    position++;
                    index++;
                }
                else
                {
                    for (var i = 0; i < binaryData.Length; i++)
                    {
                        if ((binaryData[i] & 0x80) == 0x80 && binaryData[i] != FUNC1 && binaryData[i] != FUNC2 && binaryData[i] != FUNC3 && binaryData[i] != FUNC4)
                        {
                            hasBinaryValue = true;
                            break;
                        }
                    }
                }
            }

            while (position < binaryData.Length)
            {
                // Per-run scan state: newSet is the set the run needs (0 while any set fits), and
                // countA and countB count set-specific characters. digits and fnc1Count track a
                // trailing digit block, extended counts high-bit bytes, and shift marks a single
                // character to be sent with SHIFT.
                byte newSet = 0;
                int countA = 0, countB = 0;
                var digits = 0;
                var extended = 0;
                var fnc1Count = 0;
                bool shift = false;
                var end = position;
                var scan = index;
                for (; end < binaryData.Length; end++, scan++)
                {
                    var current = binaryData[scan];
                    // In binary mode, a run of high-bit bytes is kept apart from plain bytes: it
                    // starts only at the run's first byte and stops at the first plain byte. The
                    // high bit is removed so the low seven bits choose the set.
                    if ((current & 0x80) != 0 && hasBinaryValue)
                    {
                        if (extended == 0 && position != end) break;
                        extended++;
                        current -= 0x80;
                    }
                    else
                    {
                        if (extended != 0) break;
                        // Digits are not given a set yet, and a FUNC1 at an even offset in a digit
                        // block counts as a whole pair so it can sit in set C. A non-digit after
                        // four or more digits ends the run, so those digits can go to set C on
                        // their own.
                        if (IsDigit(current)) { digits++; continue; }
                        else if (current == FUNC1 && newSet == 0 && digits % 2 == 0) { fnc1Count++; digits += 2; continue; }
                        else if (digits >= 4) break;
                    }

                    // Any other byte breaks the digit block, so the digit count starts over.
                    fnc1Count = 0;
                    digits = 0;
                    if (IsControlChar(current))
                    {
                        // Set B was already chosen. If the current set is A and the run holds
                        // exactly one set-B character with no extended bytes, that character is
                        // sent with SHIFT instead of a latch; otherwise the run ends here.
                        if (newSet == CODE_B)
                        {
                            if (currentSet != CODE_A || countB != 1 || extended != 0) break;
                            shift = true;
                            break;
                        }

                        newSet = CODE_A;
                        countA++;
                    }
                    else
                    {
                        if (IsLowerCaseChar(current))
                        {
                            // Mirror of the set-A case: a single set-A character inside set-B text
                            // is sent with SHIFT.
                            if (newSet == CODE_A)
                            {
                                if (currentSet != CODE_B || countA != 1 || extended != 0) break;
                                shift = true;
                                break;
                            }

                            newSet = CODE_B;
                            countB++;
                        }
                        else
                        {
                            // FUNC1 fits in sets A, B and C, so it never changes the chosen set.
                            if (hasBinaryValue == false && current == FUNC1)
                            {
                                switch (newSet)
                                {
                                    case CODE_A:
                                        countA++;
                                        continue;
                                    case CODE_B:
                                        countB++;
                                        continue;
                                }
                                continue;
                            }
                            // FUNC2–FUNC4 need set A or B. If no set is chosen yet, B is picked
                            // when the next byte is in 0x60–0x7F, otherwise A.
                            if ((hasBinaryValue == false && current == FUNC2) || current == FUNC3 || current == FUNC4)
                            {
                                if (newSet != CODE_A && newSet != CODE_B)
                                    newSet = scan + 1 < binaryData.Length && IsLowerCaseChar(binaryData[scan + 1]) ? CODE_B : CODE_A;
                            }
                            else if ((current & 0x80) != 0)
                                throw new GrapeCity.ActiveReports.BarCodes.BarCodeException(GrapeCity.ActiveReports.BarCodes.BarCodeException.ErrorCodes.BadValue);
                        }
                    }
                }

                // Set C is used for a digit block of four or more digits. It is also used when the
                // scan hit the end with at least two digits and the digit count (each FUNC1
                // counted once) equals end; for example, a whole value "12" gives digits 2 and end
                // 2.
                if (digits >= 4 || (end >= binaryData.Length && digits - fnc1Count == end && digits > 1))
                {
                    // Set C needs pairs, so an odd block leaves its last digit to a later run.
                    // Trace "AB12345": digits 5 and end 7 become 4 and 6. end - position is 6, not
                    // 4, so end drops to 2 and "AB" goes first in A. The next pass sends 12 and 34
                    // in C, and "5" follows in a third run in A.
                    if (digits % 2 != 0) { digits--; end--; }

                    if (end - position != digits - fnc1Count)
                    {
                        end -= digits - fnc1Count;
                    }
                    else
                    {
                        newSet = CODE_C;
                    }
                    fnc1Count = 0;
                    digits = 0;
                }

                // A shifted character is encoded alone.
                if (shift)
                {
                    end = position + 1;
                }
                // A run with no set-specific characters, such as plain uppercase text, defaults to
                // set A.
                if (newSet == 0) newSet = CODE_A;
                var count = end - position;
                // The first run picks the start code, and a leading FUNC1 follows it as symbol
                // 102.
                if (currentSet == 0)
                {
                    codes[codeCount++] = newSet;
                    if (startsWithFnc1)
                    {
                        startsWithFnc1 = false;
                        codes[codeCount++] = CODE_FUNC1;
                    }
                }
                else
                    switch (currentSet)
                    {
                        // Between runs, a latch (99–101) or SHIFT (98) is written when the set
                        // changes; leaving set C always latches to A or B.
                        case CODE_A:
                            if (newSet == CODE_B)
                            {
                                if (position + 1 < binaryData.Length && IsControlChar(binaryData[index + 1]))
                                    shift = true;
                                codes[codeCount++] = shift ? CODE_SHIFT : SWITCH_B;
                            }

                            if (newSet == CODE_C)
                                codes[codeCount++] = SWITCH_C;
                            break;
                        case CODE_B:
                            if (newSet == CODE_A)
                            {
                                if (position + 1 < binaryData.Length && IsLowerCaseChar(binaryData[index + 1]))
                                    shift = true;
                                codes[codeCount++] = shift ? CODE_SHIFT : SWITCH_A;
                            }

                            if (newSet == CODE_C)
                                codes[codeCount++] = SWITCH_C;
                            break;
                        case CODE_C:
                            codes[codeCount++] = newSet == CODE_A ? SWITCH_A : SWITCH_B;
                            break;
                    }

                // After a SHIFT the latched set is unchanged, so the next run is compared with the
                // set in force before the shifted character.
                if (!shift)
                    currentSet = newSet;

                // Four or more extended bytes are bracketed by two FNC4 symbols before and two
                // after. Shorter runs get one FNC4 in front of each byte instead. FNC4 is 101 in
                // set A and 100 in set B.
                if (extended >= 4)
                {
                    codes[codeCount++] = newSet == CODE_A ? FNC4_A : FNC4_B;
                    codes[codeCount++] = newSet == CODE_A ? FNC4_A : FNC4_B;
                }
                for (var i = 0; i < count; i++, index++, position++)
                {
                    var value = binaryData[index];
                    if (extended != 0)
                    {
                        if (extended < 4) codes[codeCount++] = newSet == CODE_A ? FNC4_A : FNC4_B;
                        value -= 0x80;
                    }
                    switch (newSet)
                    {
                        case CODE_A:
                            // Set A maps 32–95 to 0–63 and control bytes 0–31 to 64–95; for
                            // example, 'A' (65) gives 33 and a tab (9) gives 73. Markers map to
                            // FNC1 102, FNC2 97, FNC3 96 and FNC4 101.
                            if (value >= 32 && value <= 95)
                                codes[codeCount++] = (byte)(value - 32);
                            else if (hasBinaryValue == false)
                            {
                                if (value == FUNC1) codes[codeCount++] = 102;
                                else if (value == FUNC2) codes[codeCount++] = 97;
                                else if (value == FUNC3) codes[codeCount++] = 96;
                                else if (value == FUNC4) codes[codeCount++] = 101;
                                else codes[codeCount++] = (byte)(value + 64);
                            }
                            else codes[codeCount++] = (byte)(value + 64);
                            break;

                        case CODE_B:
                            // Set B maps bytes 32–127 to value - 32; for example, 'a' (97) gives
                            // 65. FNC4 is 100 here.
                            if (value >= 32 && value <= 95)
                                codes[codeCount++] = (byte)(value - 32);
                            else if (hasBinaryValue == false)
                            {
                                if (value == FUNC1) codes[codeCount++] = 102;
                                else if (value == FUNC2) codes[codeCount++] = 97;
                                else if (value == FUNC3) codes[codeCount++] = 96;
                                else if (value == FUNC4) codes[codeCount++] = 100;
                                else codes[codeCount++] = (byte)(value - 32);
                            }
                            else codes[codeCount++] = (byte)(value - 32);
                            break;

                        case CODE_C:
                            // Set C packs two ASCII digits into one value from 0 to 99; for
                            // example, "47" gives 4 * 10 + 7 = 47. It then steps i, index and
                            // position past the second digit.
                            if (hasBinaryValue == false && value == FUNC1) codes[codeCount++] = 102;
                            else
                            {
                                codes[codeCount++] = (byte)((binaryData[index] - 48) * 10 + (binaryData[index + 1] - 48));
                                index++;
                                position++;
                                i++;
                            }
                            break;
                    }
                }
                if (extended >= 4)
                {
                    codes[codeCount++] = newSet == CODE_A ? FNC4_A : FNC4_B;
                    codes[codeCount++] = newSet == CODE_A ? FNC4_A : FNC4_B;
                }
            }
            {
                // The checksum gives the start code weight 1 and weights each later symbol by its
                // position, mod 103. For start B (104), 'A' (33) and 'B' (34): 104 + 33 + 68 =
                // 205, and 205 % 103 = 102. The stop pattern is not stored; DrawContent adds it.
                int checksum = codes[0];
                for (var i = 1; i < codeCount; i++)
                    checksum += codes[i] * i;
                codes[codeCount++] = (byte)(checksum % 103);
                // Only the used part of the oversized buffer is kept: the start code, data symbols
                // and checksum.
                altBinaryData = new byte[codeCount];
                Array.Copy(codes, altBinaryData, codeCount);
            }
        }
        /// <summary>
        /// Returns Value unchanged on each read, storing it in label first.
        /// </summary>
        public override string Label
        {
            get
            {
                label = Value;
                return label;
            }
        }
        protected override void CalculateAutoModuleSize()
        {
            // Totals are in tenths of a module: 11 per symbol, 13 for the stop pattern and 20 for
            // the two 10-module quiet zones.
            double totalModules = altBinaryData.Length * 110 + 130; //(11 * 10 * n) + (13 * 10)
            totalModules += 200d; // +2 л/з х 10% х 10

            if (DpiX != -1)
                ApplyDpiScaling();

            double clipWidth = ClipSize.Width;
            if (clipWidth < 0)
                clipWidth = 0;
            // With 3 symbols, totalModules is 660, so the module size is clipWidth * 10 / 660 =
            // clipWidth / 66, matching 33 + 13 + 20 modules. With no clip width (-1) the current
            // size is kept, and the result never drops below InnerModuleSize, so this step can
            // only grow it.
            var moduleSize = ClipSize.Width != -1 ? clipWidth * 10 / totalModules : InnerModuleSize;
            if (moduleSize < InnerModuleSize)
                moduleSize = InnerModuleSize;
            InnerModuleSize = moduleSize;
        }
        /// <summary>
        /// Width in modules is 11 per symbol, 13 for the stop pattern and 20 for both quiet zones.
        /// Height defaults to 15% of width, corrected by DpiY / DpiX when the DPI is known.
        /// </summary>
        protected override SizeF MeasureContentSize()
        {
            var count = altBinaryData.Length; // +start/stop + checksum
            barcodeWidth = ((count * 11) * InnerModuleSize) + ((13d) * InnerModuleSize);
            var width = barcodeWidth + (InnerModuleSize * 20); // +2 л/з х 10%
            scaledModuleSize = InnerModuleSize;
            if (DpiX != -1)
            {
                // scaledModuleSize is corrected for non-square pixels and then floored at 1.
                scaledModuleSize = (scaledModuleSize * DpiY) / DpiX;
                if (MinHeight == -1)
                {
                    // The default minimum is 18 pixels at 96 DPI, expressed at 1440 units per
                    // inch: 18 * DpiX / 96 * 1440 / DpiX = 270, whatever DpiX is.
                    MinHeight = 18 * DpiX / 96; //18px (96dpi printer minimum)
                    MinHeight = MinHeight * 1440d / DpiX;
                }
            }

            if (scaledModuleSize < 1)
                scaledModuleSize = 1;

            var height = DpiX != -1 ? width * DpiY * 15d / 100d / DpiX : width * 15 / 100d; //height is 15% of width
            // Height is raised to MinHeight and, when a clip width is set, to the clip height.
            // Both sizes are then truncated to whole units.
            if (MinHeight != -1 && height < MinHeight)
                height = MinHeight;
            if (ClipSize.Width != -1 && height < ClipSize.Height)
                height = ClipSize.Height;
            return new SizeF((float)(int)width, (float)(int)height);
        }
        /// <summary>
        /// Drawing starts after a 10-module left quiet zone. Each symbol is three bars and three
        /// spaces, each one module wider than its Maps value, so one symbol advances x by the six
        /// Maps values plus 6 modules. Only bar widths pass through ScaleByBarRatio, so bar start
        /// positions stay on the module grid.
        /// </summary>
        protected override void DrawContent(IDrawingDevice a)
        {
            double height = m_DrawSize.Height;
            var count = altBinaryData.Length; // +start/stop + checksum

            var x = InnerModuleSize * 10; // (quiet zone 10x)
            for (var i = 0; i < count; i++)
            {
                BarPattern pattern = BarPattern.Datas[altBinaryData[i]];
                DrawBar(a, x, 0, x + ScaleByBarRatio(InnerModuleSize * (pattern.Maps[0] + 1)), height);
                x += InnerModuleSize * (pattern.Maps[0] + pattern.Maps[1] + 2);
                DrawBar(a, x, 0, x + ScaleByBarRatio(InnerModuleSize * (pattern.Maps[2] + 1)), height);
                x += InnerModuleSize * (pattern.Maps[2] + pattern.Maps[3] + 2);
                DrawBar(a, x, 0, x + ScaleByBarRatio(InnerModuleSize * (pattern.Maps[4] + 1)), height);
                x += InnerModuleSize * (pattern.Maps[4] + pattern.Maps[5] + 2);
            }
            // Stop pattern: bars of 2, 3, 1 and 2 modules with spaces of 3, 1 and 1, 13 modules in
            // all, as the sizing methods assume.
            DrawBar(a, x, 0, x + ScaleByBarRatio(InnerModuleSize * 2), height);
            x += InnerModuleSize * 5;
            DrawBar(a, x, 0, x + ScaleByBarRatio(InnerModuleSize * 3), height);
            x += InnerModuleSize * 4;
            DrawBar(a, x, 0, x + ScaleByBarRatio(InnerModuleSize * 1), height);
            x += InnerModuleSize * 2;
            DrawBar(a, x, 0, x + ScaleByBarRatio(InnerModuleSize * 2), height);
        }

        /// <summary>
        /// Acts only while InnerModuleSize is unset (-1). It seeds 191 when a clip width is set or
        /// 250 otherwise, lets the base class adjust it, then rescales by 1440 / DpiX, the same
        /// factor applied to MinHeight.
        /// </summary>
        protected override void ApplyDpiScaling()
        {
            if (InnerModuleSize != -1)
                return;
            InnerModuleSize = ClipSize.Width != -1 ? 191 : 250;
            base.ApplyDpiScaling();
            InnerModuleSize = InnerModuleSize / DpiX * 1440d;
        }

        /// <summary>
        /// Indexed by symbol value. Maps holds bar, space, bar, space, bar and space widths, each
        /// one module less than drawn.
        /// </summary>
        private struct BarPattern
        {
            public byte[] Maps;
            public BarPattern(byte a, byte b, byte c, byte d, byte e, byte f)
            {
                Maps = new byte[6];
                Maps[0] = a; Maps[1] = b; Maps[2] = c; Maps[3] = d; Maps[4] = e; Maps[5] = f;
            }
            public static BarPattern[] Datas = new BarPattern[]
            {
                new BarPattern(1,0,1,1,1,1), new BarPattern(1,1,1,0,1,1), new BarPattern(1,1,1,1,1,0), new BarPattern(0,1,0,1,1,2),
                new BarPattern(0,1,0,2,1,1), new BarPattern(0,2,0,1,1,1), new BarPattern(0,1,1,1,0,2), new BarPattern(0,1,1,2,0,1),
                new BarPattern(0,2,1,1,0,1), new BarPattern(1,1,0,1,0,2), new BarPattern(1,1,0,2,0,1), new BarPattern(1,2,0,1,0,1),
                new BarPattern(0,0,1,1,2,1), new BarPattern(0,1,1,0,2,1), new BarPattern(0,1,1,1,2,0), new BarPattern(0,0,2,1,1,1),
                new BarPattern(0,1,2,0,1,1), new BarPattern(0,1,2,1,1,0), new BarPattern(1,1,2,1,0,0), new BarPattern(1,1,0,0,2,1),
                new BarPattern(1,1,0,1,2,0), new BarPattern(1,0,2,1,0,1), new BarPattern(1,1,2,0,0,1), new BarPattern(2,0,1,0,2,0),
                new BarPattern(2,0,0,1,1,1), new BarPattern(2,1,0,0,1,1), new BarPattern(2,1,0,1,1,0), new BarPattern(2,0,1,1,0,1),
                new BarPattern(2,1,1,0,0,1), new BarPattern(2,1,1,1,0,0), new BarPattern(1,0,1,0,1,2), new BarPattern(1,0,1,2,1,0),
                new BarPattern(1,2,1,0,1,0), new BarPattern(0,0,0,2,1,2), new BarPattern(0,2,0,0,1,2), new BarPattern(0,2,0,2,1,0),
                new BarPattern(0,0,1,2,0,2), new BarPattern(0,2,1,0,0,2), new BarPattern(0,2,1,2,0,0), new BarPattern(1,0,0,2,0,2),
                new BarPattern(1,2,0,0,0,2), new BarPattern(1,2,0,2,0,0), new BarPattern(0,0,1,0,2,2), new BarPattern(0,0,1,2,2,0),
                new BarPattern(0,2,1,0,2,0), new BarPattern(0,0,2,0,1,2), new BarPattern(0,0,2,2,1,0), new BarPattern(0,2,2,0,1,0),
                new BarPattern(2,0,2,0,1,0), new BarPattern(1,0,0,2,2,0), new BarPattern(1,2,0,0,2,0), new BarPattern(1,0,2,0,0,2),
                new BarPattern(1,0,2,2,0,0), new BarPattern(1,0,2,0,2,0), new BarPattern(2,0,0,0,1,2), new BarPattern(2,0,0,2,1,0),
                new BarPattern(2,2,0,0,1,0), new BarPattern(2,0,1,0,0,2), new BarPattern(2,0,1,2,0,0), new BarPattern(2,2,1,0,0,0),
                new BarPattern(2,0,3,0,0,0), new BarPattern(1,1,0,3,0,0), new BarPattern(3,2,0,0,0,0), new BarPattern(0,0,0,1,1,3),
                new BarPattern(0,0,0,3,1,1), new BarPattern(0,1,0,0,1,3), new BarPattern(0,1,0,3,1,0), new BarPattern(0,3,0,0,1,1),
                new BarPattern(0,3,0,1,1,0), new BarPattern(0,0,1,1,0,3), new BarPattern(0,0,1,3,0,1), new BarPattern(0,1,1,0,0,3),
                new BarPattern(0,1,1,3,0,0), new BarPattern(0,3,1,0,0,1), new BarPattern(0,3,1,1,0,0), new BarPattern(1,3,0,1,0,0),
                new BarPattern(1,1,0,0,0,3), new BarPattern(3,0,2,0,0,0), new BarPattern(1,3,0,0,0,1), new BarPattern(0,2,3,0,0,0),
                new BarPattern(0,0,0,1,3,1), new BarPattern(0,1,0,0,3,1), new BarPattern(0,1,0,1,3,0), new BarPattern(0,0,3,1,0,1),
                new BarPattern(0,1,3,0,0,1), new BarPattern(0,1,3,1,0,0), new BarPattern(3,0,0,1,0,1), new BarPattern(3,1,0,0,0,1),
                new BarPattern(3,1,0,1,0,0), new BarPattern(1,0,1,0,3,0), new BarPattern(1,0,3,0,1,0), new BarPattern(3,0,1,0,1,0),
                new BarPattern(0,0,0,0,3,2), new BarPattern(0,0,0,2,3,0), new BarPattern(0,2,0,0,3,0), new BarPattern(0,0,3,0,0,2),
                new BarPattern(0,0,3,2,0,0), new BarPattern(3,0,0,0,0,2), new BarPattern(3,0,0,2,0,0), new BarPattern(0,0,2,0,3,0),
                new BarPattern(0,0,3,0,2,0), new BarPattern(2,0,0,0,3,0), new BarPattern(3,0,0,0,2,0), new BarPattern(1,0,0,3,0,1),
                new BarPattern(1,0,0,1,0,3), new BarPattern(1,0,0,1,2,1)
            };
        }
    }
}
