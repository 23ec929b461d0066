/*
 * Encodes up to 20 characters into a list of symbol-table values and draws each value as three
 * bars of varying height. ValidateInput maps every character through CharEntry to one or two
 * values, pads the list, appends a mod-19 check value and stores the result in altBinaryData. The
 * sizing and drawing methods read that list, so ValidateInput must run first. Each value takes six
 * module widths, and each bar covers some of the top, middle and bottom thirds of the drawn
 * height.
 */
using System;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class Code93Barcode : BarcodeBase
    {
        private const byte ND = 0xFF;
        private const byte CODE_CC4 = 14;

        protected override void ValidateInput()
        {
            base.ValidateInput();
            // Inputs longer than 20 characters are rejected before any encoding, but characters
            // that map to two values can still overflow the data slots.
            if (binaryData.Length > 20)
                throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);

            byte[] pattern = new byte[24];
            int i, j;
            int index = 0;
            // Slot 0 holds a fixed leading value, and the data values fill slots 1 to 20.
            pattern[index++] = 19;

            for (i = 0; i < binaryData.Length; i++)
            {
                // This is a linear search that stops at the sentinel entry, whose Char is 0. Upper
                // and lower case letters share the same values.
                for (j = 0; CharEntry.Datas[j].Char != 0 && CharEntry.Datas[j].Char != binaryData[i]; j++) {}
                if (CharEntry.Datas[j].Char == 0)
                    throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
                pattern[index++] = CharEntry.Datas[j].Val1;
                if (CharEntry.Datas[j].Val2 != ND) pattern[index++] = CharEntry.Datas[j].Val2;
                // Once the slots past 21 are reached the loop stops. Because index is then reset
                // to 21, any values written beyond slot 20 are dropped.
                if (index > 21) break;
            }
            // Short inputs are padded with CODE_CC4 so that the list always has 20 data values and
            // altBinaryData always ends up 23 bytes long.
            while (index < 21)
                pattern[index++] = CODE_CC4;
            index = 21;

            // The check value makes the sum of slots 1 to 21 divisible by 19. For example, a sum
            // of 40 leaves a remainder of 2, so the check value is 17, and 40 + 17 = 57 = 3 × 19.
            // A remainder of 0 gives a check value of 0.
            int sum = 0;
            for (i = 1; i < index; i++)
                sum += pattern[i];
            int remainder = sum % 19;
            if (remainder != 0) remainder = 19 - remainder;
            pattern[index++] = (byte) remainder;

            pattern[index++] = 20;
            // Copying trims the 24-byte work buffer to exactly the 23 values in use.
            altBinaryData = new byte[index];
            Array.Copy(pattern, altBinaryData, index);
        }

        protected override void CalculateAutoModuleSize()
        {
            double w, pw;
            int cw = altBinaryData.Length;
            // With 23 values, w is 23×50 + 22×10 = 1370. This is the total width in tenths of a
            // module, counting 5 modules per value plus 1 between values.
            w  = cw * 50 + (cw - 1) * 10;
            w += 0;
            InnerModuleSize = 470L;

            if (DpiX != -1) ApplyDpiScaling();

            // A clip width of -1 means no clip, so the fixed, DPI-scaled module width is used as
            // it is.
            if (ClipSize.Width == -1)
            {
                pw = InnerModuleSize;
                return;
            }

            double cs = ClipSize.Width;
            if (cs < 0)
                cs = 0;

            // The module width grows to fill the clip but never drops below 470. For example, a
            // clip width of 137000 gives 137000 × 10 / 1370 = 1000.
            pw = cs * 10 / w;
            InnerModuleSize = pw < InnerModuleSize ? InnerModuleSize : pw;
        }

        protected override System.Drawing.SizeF MeasureContentSize()
        {
            double sh;
            int cw = altBinaryData.Length;
            // The width is 23×5 + 22 = 137 modules.
            barcodeWidth  = cw * 5 * InnerModuleSize;
            barcodeWidth += (cw - 1) * InnerModuleSize;

            double sw = barcodeWidth;
            // The height is six modules, scaled by DpiY/DpiX when DPI is known so that the bars
            // keep their proportions on devices with unequal DPI.
            if (DpiX != -1)
                sh = InnerModuleSize * DpiY * 6 / DpiX;
            else
                sh = InnerModuleSize * 6;

            return new System.Drawing.SizeF((int) sw, (int) sh);
        }

        protected override void DrawContent(IDrawingDevice device)
        {
            // The drawn height is split into thirds, and each bar covers one or more of them.
            double dce = m_RealSize.Height / 3;
            int cw = altBinaryData.Length;
            double l = 0;

            for (int i = 0; i < cw; i++)
            {
                int j;
                byte[] m = BarPattern.Datas[altBinaryData[i]].Maps;
                // Every map entry advances the position by two modules, even an entry of 0 that
                // draws nothing. Three entries per value therefore take six modules. The bar's
                // width comes from ScaleByBarRatio.
                for (j = 0; j < 3; l += InnerModuleSize * 2, j++)
                    switch (m[j])
                    {
                        // A 1 spans the full height, a 2 the top two thirds, a 3 the bottom two
                        // thirds, and a 4 only the middle third.
                        case 1:
                            DrawBar(device, l, 0, l + ScaleByBarRatio(InnerModuleSize), dce * 3);
                            break;
                        case 2:
                            DrawBar(device, l, 0, l + ScaleByBarRatio(InnerModuleSize), dce * 2);
                            break;
                        case 3:
                            DrawBar(device, l, dce, l + ScaleByBarRatio(InnerModuleSize), dce * 3);
                            break;
                        case 4:
                            DrawBar(device, l, dce, l + ScaleByBarRatio(InnerModuleSize), dce * 2);
                            break;
                    }
            }
        }

        /// <summary>
        /// This holds three bar codes for each table value, and it is indexed by the values in
        /// altBinaryData.
        /// </summary>
        private struct BarPattern
        {
            public byte[] Maps;

            public BarPattern(byte first, byte second, byte third)
            {
                Maps = new byte[3];
                Maps[0] = first;
                Maps[1] = second;
                Maps[2] = third;
            }

            public static BarPattern[] Datas =
            {
                new BarPattern(1, 4, 4),   new BarPattern(1, 1, 4),
                new BarPattern(1, 3, 2),   new BarPattern(3, 1, 2),
                new BarPattern(1, 2, 3),   new BarPattern(1, 4, 1),
                new BarPattern(3, 2, 1),   new BarPattern(2, 1, 3),
                new BarPattern(2, 3, 1),   new BarPattern(4, 1, 1),
                new BarPattern(4, 1, 4),   new BarPattern(3, 2, 4),
                new BarPattern(3, 4, 2),   new BarPattern(2, 3, 4),
                new BarPattern(4, 3, 2),   new BarPattern(2, 4, 3),
                new BarPattern(4, 2, 3),   new BarPattern(4, 4, 1),
                new BarPattern(1, 1, 1),   new BarPattern(0, 1, 3),
                new BarPattern(3, 1, 0)
            };
        }

        /// <summary>
        /// This maps one input character to one value, or to two values when Val2 is not ND.
        /// </summary>
        private struct CharEntry
        {
            public char Char;
            public byte Val1;
            public byte Val2;

            public CharEntry(char character, byte value1, byte value2)
            {
                Char = character;
                Val1 = value1;
                Val2 = value2;
            }

            /// <summary>
            /// The table ends with a (char)0 entry, which the lookup in ValidateInput uses as its
            /// stop marker.
            /// </summary>
            public static CharEntry[] Datas =
            {
                new CharEntry('0', 0, ND),    new CharEntry('1', 1, ND),
                new CharEntry('2', 2, ND),    new CharEntry('3', 3, ND),
                new CharEntry('4', 4, ND),    new CharEntry('5', 5, ND),
                new CharEntry('6', 6, ND),    new CharEntry('7', 7, ND),
                new CharEntry('8', 8, ND),    new CharEntry('9', 9, ND),
                new CharEntry('-', 10, ND),   new CharEntry('Á', 11, ND),
                new CharEntry('Â', 12, ND),   new CharEntry('Ã', 13, ND),
                new CharEntry('Ä', 14, ND),   new CharEntry('Å', 15, ND),
                new CharEntry('Æ', 16, ND),   new CharEntry('Ç', 17, ND),
                new CharEntry('È', 18, ND),   new CharEntry('A', 11, 0),
                new CharEntry('B', 11, 1),    new CharEntry('C', 11, 2),
                new CharEntry('D', 11, 3),    new CharEntry('E', 11, 4),
                new CharEntry('F', 11, 5),    new CharEntry('G', 11, 6),
                new CharEntry('H', 11, 7),    new CharEntry('I', 11, 8),
                new CharEntry('J', 11, 9),    new CharEntry('K', 12, 0),
                new CharEntry('L', 12, 1),    new CharEntry('M', 12, 2),
                new CharEntry('N', 12, 3),    new CharEntry('O', 12, 4),
                new CharEntry('P', 12, 5),    new CharEntry('Q', 12, 6),
                new CharEntry('R', 12, 7),    new CharEntry('S', 12, 8),
                new CharEntry('T', 12, 9),    new CharEntry('U', 13, 0),
                new CharEntry('V', 13, 1),    new CharEntry('W', 13, 2),
                new CharEntry('X', 13, 3),    new CharEntry('Y', 13, 4),
                new CharEntry('Z', 13, 5),    new CharEntry('a', 11, 0),
                new CharEntry('b', 11, 1),    new CharEntry('c', 11, 2),
                new CharEntry('d', 11, 3),    new CharEntry('e', 11, 4),
                new CharEntry('f', 11, 5),    new CharEntry('g', 11, 6),
                new CharEntry('h', 11, 7),    new CharEntry('i', 11, 8),
                new CharEntry('j', 11, 9),    new CharEntry('k', 12, 0),
                new CharEntry('l', 12, 1),    new CharEntry('m', 12, 2),
                new CharEntry('n', 12, 3),    new CharEntry('o', 12, 4),
                new CharEntry('p', 12, 5),    new CharEntry('q', 12, 6),
                new CharEntry('r', 12, 7),    new CharEntry('s', 12, 8),
                new CharEntry('t', 12, 9),    new CharEntry('u', 13, 0),
                new CharEntry('v', 13, 1),    new CharEntry('w', 13, 2),
                new CharEntry('x', 13, 3),    new CharEntry('y', 13, 4),
                new CharEntry('z', 13, 5),    new CharEntry((char) 0, 0, 0)
            };
        }
    }
}
