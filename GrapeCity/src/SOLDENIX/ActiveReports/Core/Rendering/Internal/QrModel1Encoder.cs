/*
 * Encodes QR Model 1 symbols up to version 14, using its own capacity table and overriding
 * padding, function-pattern drawing and codeword placement of the inherited encoder. Unlike the
 * 40-version encoder, it draws no alignment patterns; instead it draws extension patterns along
 * two edges. It writes the data bytes in stream order followed by each block's error-correction
 * bytes, and lays bits in strips whose width switches between 2 and 4. The four most significant
 * bits of the first codeword are skipped during placement, consistent with the - 4 in
 * WritePadding's byte count.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class QrModel1Encoder : IQrCodeEncoder
    {
        /// <summary>
        /// Binds the 14-row table and sets this model's FormatMask.
        /// </summary>
        public QrModel1Encoder()
        {
            VersionInfos = VersionInfo_Datas;
            FormatMask = 10277;
        }

        protected override int MaxVersion()
        {
            return 14;
        }

        protected override void WritePadding()
        {
            // Four zero bits are appended unconditionally before the base padding runs.
            AppendBits(0, 4);

            base.WritePadding();

            if (CurrentVersion.ErrorInfos == null)
            {
                return;
            }

            VersionInfo.ErrorInfo info = CurrentVersion.ErrorInfos[(int)ErrorLevel];
            int rest, max;
            // Pads with zeros toward a byte boundary. If 8 or fewer bits of capacity remain, all
            // of them are filled; otherwise the remainder modulo 8 plus 8 is used, so 21 remaining
            // bits give 5 + 8 = 13 zeros and 16 give 8.
            if (BitCount < info.DataCount * 8)
            {
                int rest2;
                rest2 = (info.DataCount * 8) - BitCount;
                if (rest2 > 8)
                {
                    rest2 %= 8;
                    if (rest2 < 8)
                    {
                        rest2 += 8;
                    }
                }

                AppendBits(0, rest2);
            }

            // The byte count leaves out four bits and rounds up; BitCount 100 gives 96 / 8 = 12,
            // so padding starts at index 12.
            rest = ((BitCount - 4) / 8) + (((BitCount - 4) % 8) != 0 ? 1 : 0);
            max = CurrentVersion.TotalCodewords - info.EccCount - rest;
            // When the data does not fit the chosen version and level, this is reported as
            // TooBigValue before any padding is written.
            if (max < 0)
            {
                throw new GrapeCity.ActiveReports.BarCodes.BarCodeException(GrapeCity.ActiveReports.BarCodes.BarCodeException.ErrorCodes.TooBigValue);
            }

            for (int i = 0; i < max; i += 1)
            {
                // The fill alternates 236 and 17, starting with 236.
                DataBuffer[rest++] = (byte)(((i % 2) == 0) ? 236 : 17);
            }
        }

        /// <summary>
        /// Draws the three corner fixed patterns, single modules and timing lines as the 40-version
        /// encoder does, then the edge extension patterns; mat2 marks reserved cells with 1.
        /// </summary>
        protected override void DrawFunctionPatterns(int size, byte[,] mat1, byte[,] mat2)
        {
            SetFixedPattern(mat1, 0, 0);
            SetFixedPattern(mat1, 0, size - 7);
            SetFixedPattern(mat1, size - 7, 0);
            mat1[8, size - 8] = 1;
            // Extra module in the corner that has no fixed pattern; its 2x2 block is reserved
            // further down.
            mat1[size - 1, size - 1] = 1;

            for (int x = 8; x < size - 8; x += 2)
            {
                mat1[x, 6] = mat1[6, x] = 1;
            }

            // One extension-pattern pair is drawn for each odd i below Version, each 8 modules
            // further from the far corner. Version 5 gives i = 1 and 3, placed at size - 12 and
            // size - 20. Each draws a 4x1 bar on the last line and reserves 4x2 cells.
            for (int i = 1; i < Version; i += 2)
            {
                FillArea(mat1, size - 12 - ((i / 2) * 8), size - 1, 4, 1, 1);
                FillArea(mat1, size - 1, size - 12 - ((i / 2) * 8), 1, 4, 1);
                FillArea(mat2, size - 12 - ((i / 2) * 8), size - 2, 4, 2, 1);
                FillArea(mat2, size - 2, size - 12 - ((i / 2) * 8), 2, 4, 1);
            }

            FillArea(mat2, size - 2, size - 2, 2, 2, 1);
            FillArea(mat2, 0, 0, 9, 9, 1);
            FillArea(mat2, 0, size - 8, 9, 8, 1);
            FillArea(mat2, size - 8, 0, 8, 9, 1);
            FillArea(mat2, 8, 6, size - 16, 1, 1);
            FillArea(mat2, 6, 8, 1, size - 16, 1);
        }

        protected override void FillCodeWords(int size, byte[] data, int[] blocks, byte[,] funcPattern, byte[,] dest)
        {
            VersionInfo.ErrorInfo info = CurrentVersion.ErrorInfos[(int)ErrorLevel];
            // Assembles the codewords without interleaving: first all DataCount data bytes from
            // DataBuffer, then each block's error-correction bytes in block order, read from
            // offset i * BlockSize1 + DataCount1 in data.
            byte[] codewords = new byte[CurrentVersion.TotalCodewords];
            int rest = info.BlockSize1 - info.DataCount1;
            int k = info.DataCount;
            Array.Copy(DataBuffer, 0, codewords, 0, k);
            int i;
            for (i = 0; i < info.BlockCount1; i++)
            {
                Array.Copy(data, (i * info.BlockSize1) + info.DataCount1, codewords, k, rest);
                k += rest;
            }

            // When TotalCodewords exceeds AllCount, the remaining codewords are copied from
            // DataBuffer starting at index DataCount.
            if (info.AllCount < CurrentVersion.TotalCodewords)
            {
                Array.Copy(DataBuffer, info.DataCount, codewords, k, CurrentVersion.TotalCodewords - info.AllCount);
            }

            int pos = 0;

            int x, y;
            x = y = size - 1;
            int s = 2;
            for (k = 0; k < codewords.Length; k++)
            {
                byte d = codewords[k];
                // The first codeword starts at bit index 4, so its four most significant bits are
                // never written.
                for (int b = (k == 0) ? 4 : 0; b < 8; b++)
                {
                    // A reserved cell takes no bit; b is stepped back so the bit goes to the next
                    // cell.
                    if (funcPattern[x - pos, y] == 1)
                    {
                        --b;
                    }
                    else
                    {
                        dest[x - pos, y] = (byte)(((d & (1 << (7 - b))) != 0) ? 1 : 0);
                    }

                    pos += 1;
                    // Each step along y covers s cells across the strip. When y passes 0, the
                    // strip restarts at size - 1 and x moves s further.
                    if (pos == s)
                    {
                        pos = 0;
                        if (--y < 0)
                        {
                            y = size - 1;
                            x -= s;
                            // Strip width switches to 4 at size - 5 and back to 2 at 8, and index
                            // 6 is stepped over; for size 21, strips start at x = 20, 18, 16
                            // (width 4), 12, 8, 5, 3, 1.
                            if (x == size - 5)
                            {
                                s = 4;
                            }
                            else if (x == 8)
                            {
                                s = 2;
                            }
                            else if (x == 6)
                            {
                                --x;
                            }
                        }
                    }
                }
            }

            // Leftover cells on the path are marked 1 in funcPattern until x drops below 0; this
            // loop applies no width switch and does not skip index 6.
            while (x >= 0)
            {
                funcPattern[x - pos, y] = 1;
                pos += 1;
                if (pos == s)
                {
                    pos = 0;
                    if (--y < 0)
                    {
                        y = size - 1;
                        x -= s;
                    }
                }
            }
        }

        /// <summary>
        /// Fourteen rows, one per version up to MaxVersion; every row gives an empty byte array as
        /// its last argument.
        /// </summary>
        private static readonly VersionInfo[] VersionInfo_Datas =
        {
            new VersionInfo(0, 26, new VersionInfo.ErrorInfo(1, 26, 19), new VersionInfo.ErrorInfo(1, 26, 16), new VersionInfo.ErrorInfo(1, 26, 13), new VersionInfo.ErrorInfo(1, 26, 9), new byte[] { }), // Version 1
            new VersionInfo(0, 46, new VersionInfo.ErrorInfo(1, 46, 36), new VersionInfo.ErrorInfo(1, 46, 30), new VersionInfo.ErrorInfo(1, 46, 24), new VersionInfo.ErrorInfo(1, 46, 16), new byte[] { }), // Version 2
            new VersionInfo(0, 72, new VersionInfo.ErrorInfo(1, 72, 57), new VersionInfo.ErrorInfo(1, 72, 44), new VersionInfo.ErrorInfo(1, 72, 36), new VersionInfo.ErrorInfo(1, 72, 24), new byte[] { }), // Version 3
            new VersionInfo(0, 100, new VersionInfo.ErrorInfo(1, 100, 80), new VersionInfo.ErrorInfo(1, 100, 60), new VersionInfo.ErrorInfo(1, 100, 50), new VersionInfo.ErrorInfo(1, 100, 34), new byte[] { }), // Version 4
            new VersionInfo(0, 134, new VersionInfo.ErrorInfo(1, 134, 108), new VersionInfo.ErrorInfo(1, 134, 82), new VersionInfo.ErrorInfo(1, 134, 68), new VersionInfo.ErrorInfo(2, 67, 23), new byte[] { }), // Version 5
            new VersionInfo(0, 170, new VersionInfo.ErrorInfo(1, 170, 136), new VersionInfo.ErrorInfo(2, 85, 53), new VersionInfo.ErrorInfo(2, 85, 43), new VersionInfo.ErrorInfo(2, 85, 29), new byte[] { }), // Version 6
            new VersionInfo(0, 212, new VersionInfo.ErrorInfo(1, 212, 170), new VersionInfo.ErrorInfo(2, 106, 66), new VersionInfo.ErrorInfo(2, 106, 54), new VersionInfo.ErrorInfo(3, 70, 24), new byte[] { }), // Version 7
            new VersionInfo(0, 256, new VersionInfo.ErrorInfo(2, 128, 104), new VersionInfo.ErrorInfo(2, 128, 80), new VersionInfo.ErrorInfo(2, 128, 64), new VersionInfo.ErrorInfo(3, 85, 29), new byte[] { }), // Version 8
            new VersionInfo(0, 306, new VersionInfo.ErrorInfo(2, 153, 123), new VersionInfo.ErrorInfo(2, 153, 93), new VersionInfo.ErrorInfo(3, 102, 52), new VersionInfo.ErrorInfo(3, 102, 34), new byte[] { }), // Version 9
            new VersionInfo(0, 358, new VersionInfo.ErrorInfo(2, 179, 145), new VersionInfo.ErrorInfo(2, 179, 111), new VersionInfo.ErrorInfo(3, 119, 61), new VersionInfo.ErrorInfo(4, 89, 31), new byte[] { }), // Version 10
            new VersionInfo(0, 416, new VersionInfo.ErrorInfo(2, 208, 168), new VersionInfo.ErrorInfo(4, 104, 64), new VersionInfo.ErrorInfo(4, 104, 52), new VersionInfo.ErrorInfo(5, 83, 29), new byte[] { }), // Version 11
            new VersionInfo(0, 476, new VersionInfo.ErrorInfo(2, 238, 192), new VersionInfo.ErrorInfo(4, 119, 73), new VersionInfo.ErrorInfo(4, 119, 61), new VersionInfo.ErrorInfo(5, 95, 33), new byte[] { }), // Version 12
            new VersionInfo(0, 542, new VersionInfo.ErrorInfo(3, 180, 144), new VersionInfo.ErrorInfo(4, 135, 83), new VersionInfo.ErrorInfo(4, 135, 69), new VersionInfo.ErrorInfo(6, 90, 32), new byte[] { }), // Version 13
            new VersionInfo(0, 610, new VersionInfo.ErrorInfo(3, 203, 163), new VersionInfo.ErrorInfo(4, 152, 92), new VersionInfo.ErrorInfo(5, 122, 62), new VersionInfo.ErrorInfo(6, 101, 35), new byte[] { })  // Version 14
        };
    }
}
