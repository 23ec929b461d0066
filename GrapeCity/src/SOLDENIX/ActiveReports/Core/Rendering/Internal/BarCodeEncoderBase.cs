/*
 * Encodes QR symbols up to version 40. It supplies the per-version capacity table and overrides
 * three steps of the inherited encoder: padding the bit stream, drawing reserved function
 * patterns, and laying codeword bits into the module grid. WritePadding runs after the base
 * padding and fills DataBuffer up to the capacity of CurrentVersion and ErrorLevel.
 * DrawFunctionPatterns fills two grids: one with the pattern modules and one marking reserved
 * cells with 1. FillCodeWords interleaves the block bytes into the destination grid and skips
 * every cell its funcPattern grid marks as 1. CurrentVersion and ErrorLevel must be set before
 * these run, since each method indexes ErrorInfos or AlignmentPositions through them.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class BarCodeEncoderBase : IQrCodeEncoder
    {
        /// <summary>
        /// Binds the 40-row table below as the version source and sets FormatMask; the constructor
        /// initializes no other state.
        /// </summary>
        public BarCodeEncoderBase()
        {
            VersionInfos = VersionInfo_Datas;
            FormatMask = 21522;
        }

        /// <summary>
        /// Upper bound on versions, equal to the number of rows in VersionInfo_Datas.
        /// </summary>
        protected override int MaxVersion()
        {
            return 40;
        }

        protected override void WritePadding()
        {
            // The base padding runs first, so BitCount below already includes whatever it
            // appended.
            base.WritePadding();

            if (CurrentVersion.ErrorInfos != null)
            {
                VersionInfo.ErrorInfo info = CurrentVersion.ErrorInfos[(int)ErrorLevel];
                // Appends a 4-bit zero terminator only when more than four bits of data capacity
                // remain; if exactly four or fewer remain, nothing is added here.
                if (BitCount + 4 < info.DataCount * 8)
                {
                    AppendBits(0, 4);
                }

                // Rounds the bit count up to whole bytes, so a partly filled last byte counts as
                // used: 100 bits gives 12 + 1 = 13 bytes, and padding starts at index 13.
                int rest = BitCount / 8 + (((BitCount % 8) != 0) ? 1 : 0);
                // Free bytes are the total codewords minus the error-correction count minus the
                // bytes already used; for example, TotalCodewords 26, EccCount 7 and 13 used bytes
                // leave 6 pad bytes.
                int max = CurrentVersion.TotalCodewords - info.EccCount - rest;
                // A negative count means the data does not fit the chosen version and level, so it
                // is reported as TooBigValue before anything is written.
                if (max < 0)
                {
                    throw new GrapeCity.ActiveReports.BarCodes.BarCodeException(GrapeCity.ActiveReports.BarCodes.BarCodeException.ErrorCodes.TooBigValue);
                }

                for (int i = 0; i < max; i += 1)
                {
                    // Pad bytes alternate 236, 17, 236, … starting with 236 at the first free
                    // index.
                    DataBuffer[rest++] = (byte)(((i % 2) == 0) ? 236 : 17);
                }
            }
        }

        /// <summary>
        /// mat1 receives the dark modules of the function patterns and mat2 collects the reserved
        /// cells as 1, so later placement can leave them alone.
        /// </summary>
        protected override void DrawFunctionPatterns(int size, byte[,] mat1, byte[,] mat2)
        {
            // Three fixed patterns go at (0, 0), (0, size - 7) and (size - 7, 0), each ending at
            // the last seven indices on its far side; the corner at (size - 1, size - 1) gets
            // none.
            SetFixedPattern(mat1, 0, 0);
            SetFixedPattern(mat1, 0, size - 7);
            SetFixedPattern(mat1, size - 7, 0);
            // A single module is set at index 8 and size - 8, next to one fixed pattern.
            mat1[8, size - 8] = 1;

            int i, j;

            // Timing lines run along index 6 in both dimensions, setting only even indices from 8
            // up to size - 9; for size 25 these are 8, 10, 12, 14 and 16.
            for (i = 8; i < size - 8; i += 2)
            {
                mat1[i, 6] = mat1[6, i] = 1;
            }

            // Every pairing of listed centers gets an alignment pattern except the three that fall
            // on fixed-pattern corners: first with first, first with last, and last with first.
            // With {6, 18} only the pair (18, 18) remains, and an empty list, as for version 1,
            // draws none.
            byte[] alignment = CurrentVersion.AlignmentPositions;
            for (i = 0; i < alignment.Length; i += 1)
            {
                for (j = 0; j < alignment.Length; j += 1)
                {
                    if ((i == 0 && (j == 0 || j == alignment.Length - 1)) || (j == 0 && i == alignment.Length - 1))
                    {
                        continue;
                    }

                    // Positions are centers, so the pattern and its 5x5 reserved block start two
                    // modules earlier; for center 18 they start at 16.
                    SetAlignmentPattern(mat1, alignment[j] - 2, alignment[i] - 2);
                    FillArea(mat2, alignment[j] - 2, alignment[i] - 2, 5, 5, 1);
                }
            }

            // Reserves the three corner blocks, including the extra row and column beside each
            // fixed pattern, plus the two timing strips of length size - 16 starting at index 8.
            FillArea(mat2, 0, 0, 9, 9, 1);
            FillArea(mat2, 0, size - 8, 9, 8, 1);
            FillArea(mat2, size - 8, 0, 8, 9, 1);
            FillArea(mat2, 8, 6, size - 16, 1, 1);
            FillArea(mat2, 6, 8, 1, size - 16, 1);
            // The two 3x6 blocks near the far ends are reserved only when the version has nonzero
            // VersionBits; otherwise those cells stay open for data.
            if (CurrentVersion.VersionBits != 0)
            {
                FillArea(mat2, size - 11, 0, 3, 6, 1);
                FillArea(mat2, 0, size - 11, 6, 3, 1);
            }
        }

        /// <summary>
        /// Reads data in interleaved order and writes each byte's bits, most significant first,
        /// into dest along two-cell strips, skipping cells marked 1 in funcPattern. blocks holds
        /// each block's start offset in data and is advanced in place for the error-correction
        /// phase; funcPattern is also changed, so both arrays differ after the call.
        /// </summary>
        protected override void FillCodeWords(int size, byte[] data, int[] blocks, byte[,] funcPattern, byte[,] dest)
        {
            VersionInfo.ErrorInfo info = CurrentVersion.ErrorInfos[(int)ErrorLevel];
            int pos = 0;

            int i = 0;
            int j = 0;
            int k = 0;
            int x, y;
            x = y = size - 1;
            int s = -1;
            int bsize = 0;
            // rest is the data length of the longer group: DataCount2 when it is nonzero, else
            // DataCount1. max stays 0 during the data phase, so when i first reaches rest the
            // switching branch below runs.
            int rest = (info.DataCount2 == 0) ? info.DataCount1 : info.DataCount2;
            int max = 0;
            for (k = 0; k < data.Length; k++)
            {
                // Takes byte i of the current block, then moves bsize to the next block.
                byte d = data[blocks[bsize++] + i];
                if (bsize >= blocks.Length)
                {
                    i++;
                    // Example with two blocks of 15 data bytes, then two of 16: byte 0 comes from
                    // blocks 0, 1, 2 and 3, and so on through byte 14. At i = 15, bsize restarts
                    // at BlockCount1, so only blocks 2 and 3 give their last data byte.
                    if (i < rest)
                    {
                        bsize = (i >= info.DataCount1) ? info.BlockCount1 : 0;
                    }
                    else if (i < max)
                    {
                        // In the error-correction phase every block uses the same length max, so
                        // each round restarts at block 0.
                        bsize = 0;
                    }
                    else
                    {
                        // The data phase is over. i restarts at 0, max becomes BlockSize1 -
                        // DataCount1, and each block offset moves past its own data count, so the
                        // same index arithmetic now reads the bytes after the data.
                        bsize = 0;
                        rest = 0;
                        i = 0;
                        max = info.BlockSize1 - info.DataCount1;
                        for (j = 0; j < info.BlockCount1; j++)
                        {
                            blocks[j] += info.DataCount1;
                        }

                        for (int jj = 0; jj < info.BlockCount2; jj++)
                        {
                            blocks[jj + info.BlockCount1] += info.DataCount2;
                        }
                    }
                }

                for (int b = 0; b < 8; b++)
                {
                    // A reserved cell takes no bit: b is stepped back so the same bit goes to the
                    // next cell.
                    if (funcPattern[y - pos, x] == 1)
                    {
                        b--;
                    }
                    else
                    {
                        dest[y - pos, x] = (byte)(((d & (1 << (7 - b))) != 0) ? 1 : 0);
                    }

                    // pos alternates between the two cells y and y - 1 of the current pair; after
                    // both, x moves one step in direction s.
                    pos += 1;
                    if (pos == 2)
                    {
                        pos = 0;
                        x += s;
                        // At the grid edge the direction reverses and the pair moves two further
                        // along y. Index 6 is stepped over to 5 because the timing line occupies
                        // it; for size 21, y runs 20, 18, …, 8, 5, 3, 1.
                        if (x < 0 || (x >= size))
                        {
                            if (s == -1)
                            {
                                s = 1;
                                x = 0;
                            }
                            else
                            {
                                s = -1;
                                x = size - 1;
                            }

                            y -= 2;
                            if (y == 6)
                            {
                                --y;
                            }
                        }
                    }
                }
            }

            // Cells left on the path after the last byte are marked 1 in funcPattern until y drops
            // below 0, so afterwards funcPattern also covers every cell that received no codeword
            // bit.
            while (y >= 0)
            {
                funcPattern[y - pos, x] = 1;
                pos += 1;
                if (pos == 2)
                {
                    pos = 0;
                    x += s;
                    if (x < 0 || (x >= size))
                    {
                        if (s == -1)
                        {
                            s = 1;
                            x = 0;
                        }
                        else
                        {
                            s = -1;
                            x = size - 1;
                        }

                        y -= 2;
                        if (y == 6)
                        {
                            --y;
                        }
                    }
                }
            }
        }

        // Include version information, required for version >= 7.
        private static readonly VersionInfo[] VersionInfo_Datas =
        {
            new VersionInfo(0, 26, new VersionInfo.ErrorInfo(1, 26, 19), new VersionInfo.ErrorInfo(1, 26, 16), new VersionInfo.ErrorInfo(1, 26, 13), new VersionInfo.ErrorInfo(1, 26, 9), new byte[] { }), // Version 1
            new VersionInfo(0, 44, new VersionInfo.ErrorInfo(1, 44, 34), new VersionInfo.ErrorInfo(1, 44, 28), new VersionInfo.ErrorInfo(1, 44, 22), new VersionInfo.ErrorInfo(1, 44, 16), new byte[] { 6, 18}), // Version 2
            new VersionInfo(0, 70, new VersionInfo.ErrorInfo(1, 70, 55), new VersionInfo.ErrorInfo(1, 70, 44), new VersionInfo.ErrorInfo(2, 35, 17), new VersionInfo.ErrorInfo(2, 35, 13), new byte[] { 6, 22}), // Version 3
            new VersionInfo(0, 100, new VersionInfo.ErrorInfo(1, 100, 80), new VersionInfo.ErrorInfo(2, 50, 32), new VersionInfo.ErrorInfo(2, 50, 24), new VersionInfo.ErrorInfo(4, 25, 9), new byte[] { 6, 26}), // Version 4
            new VersionInfo(0, 134, new VersionInfo.ErrorInfo(1, 134, 108), new VersionInfo.ErrorInfo(2, 67, 43), new VersionInfo.ErrorInfo(2, 33, 15, 2), new VersionInfo.ErrorInfo(2, 33, 11, 2), new byte[] { 6, 30 }), // Version 5
            new VersionInfo(0, 172, new VersionInfo.ErrorInfo(2, 86, 68), new VersionInfo.ErrorInfo(4, 43, 27), new VersionInfo.ErrorInfo(4, 43, 19), new VersionInfo.ErrorInfo(4, 43, 15), new byte[] { 6, 34 }), // Version 6
            new VersionInfo(31892, 196, new VersionInfo.ErrorInfo(2, 98, 78), new VersionInfo.ErrorInfo(4, 49, 31), new VersionInfo.ErrorInfo(2, 32, 14, 4), new VersionInfo.ErrorInfo(4, 39, 13, 1), new byte[] { 6, 22, 38 }), // Version 7
            new VersionInfo(34236, 242, new VersionInfo.ErrorInfo(2, 121, 97), new VersionInfo.ErrorInfo(2, 60, 38, 2), new VersionInfo.ErrorInfo(4, 40, 18, 2), new VersionInfo.ErrorInfo(4, 40, 14, 2), new byte[] { 6, 24, 42 }), // Version 8
            new VersionInfo(39577, 292, new VersionInfo.ErrorInfo(2, 146, 116), new VersionInfo.ErrorInfo(3, 58, 36, 2), new VersionInfo.ErrorInfo(4, 36, 16, 4), new VersionInfo.ErrorInfo(4, 36, 12, 4), new byte[] { 6, 26, 46 }), // Version 9
            new VersionInfo(42195, 346, new VersionInfo.ErrorInfo(2, 86, 68, 2), new VersionInfo.ErrorInfo(4, 69, 43, 1), new VersionInfo.ErrorInfo(6, 43, 19, 2), new VersionInfo.ErrorInfo(6, 43, 15, 2), new byte[] { 6, 28, 50 }), // Version 10
            new VersionInfo(48118, 404, new VersionInfo.ErrorInfo(4, 101, 81), new VersionInfo.ErrorInfo(1, 80, 50, 4), new VersionInfo.ErrorInfo(4, 50, 22, 4), new VersionInfo.ErrorInfo(3, 36, 12, 8), new byte[] { 6, 30, 54 }), // Version 11
            new VersionInfo(51042, 466, new VersionInfo.ErrorInfo(2, 116, 92, 2), new VersionInfo.ErrorInfo(6, 58, 36, 2), new VersionInfo.ErrorInfo(4, 46, 20, 6), new VersionInfo.ErrorInfo(7, 42, 14, 4), new byte[] { 6, 32, 58 }), // Version 12
            new VersionInfo(55367, 532, new VersionInfo.ErrorInfo(4, 133, 107), new VersionInfo.ErrorInfo(8, 59, 37, 1), new VersionInfo.ErrorInfo(8, 44, 20, 4), new VersionInfo.ErrorInfo(12, 33, 11, 4), new byte[] { 6, 34, 62 }), // Version 13
            new VersionInfo(58893, 581, new VersionInfo.ErrorInfo(3, 145, 115, 1), new VersionInfo.ErrorInfo(4, 64, 40, 5), new VersionInfo.ErrorInfo(11, 36, 16, 5), new VersionInfo.ErrorInfo(11, 36, 12, 5), new byte[] { 6, 26, 46, 66 }), // Version 14
            new VersionInfo(63784, 655, new VersionInfo.ErrorInfo(5, 109, 87, 1), new VersionInfo.ErrorInfo(5, 65, 41, 5), new VersionInfo.ErrorInfo(5, 54, 24, 7), new VersionInfo.ErrorInfo(11, 36, 12, 7), new byte[] { 6, 26, 48, 70 }), // Version 15
            new VersionInfo(68472, 733, new VersionInfo.ErrorInfo(5, 122, 98, 1), new VersionInfo.ErrorInfo(7, 73, 45, 3), new VersionInfo.ErrorInfo(15, 43, 19, 2), new VersionInfo.ErrorInfo(3, 45, 15, 13), new byte[] { 6, 26, 50, 74 }), // Version 16
            new VersionInfo(70749, 815, new VersionInfo.ErrorInfo(1, 135, 107, 5), new VersionInfo.ErrorInfo(10, 74, 46, 1), new VersionInfo.ErrorInfo(1, 50, 22, 15), new VersionInfo.ErrorInfo(2, 42, 14, 17), new byte[] { 6, 30, 54, 78 }), // Version 17
            new VersionInfo(76311, 901, new VersionInfo.ErrorInfo(5, 150, 120, 1), new VersionInfo.ErrorInfo(9, 69, 43, 4), new VersionInfo.ErrorInfo(17, 50, 22, 1), new VersionInfo.ErrorInfo(2, 42, 14, 19), new byte[] { 6, 30, 56, 82 }), // Version 18
            new VersionInfo(79154, 991, new VersionInfo.ErrorInfo(3, 141, 113, 4), new VersionInfo.ErrorInfo(3, 70, 44, 11), new VersionInfo.ErrorInfo(17, 47, 21, 4), new VersionInfo.ErrorInfo(9, 39, 13, 16), new byte[] { 6, 30, 58, 86 }), // Version 19
            new VersionInfo(84390, 1085, new VersionInfo.ErrorInfo(3, 135, 107, 5), new VersionInfo.ErrorInfo(3, 67, 41, 13), new VersionInfo.ErrorInfo(15, 54, 24, 5), new VersionInfo.ErrorInfo(15, 43, 15, 10), new byte[] { 6, 34, 62, 90 }), // Version 20
            new VersionInfo(87683, 1156, new VersionInfo.ErrorInfo(4, 144, 116, 4), new VersionInfo.ErrorInfo(17, 68, 42), new VersionInfo.ErrorInfo(17, 50, 22, 6), new VersionInfo.ErrorInfo(19, 46, 16, 6), new byte[] { 6, 28, 50, 72, 94 }), // Version 21
            new VersionInfo(92361, 1258, new VersionInfo.ErrorInfo(2, 139, 111, 7), new VersionInfo.ErrorInfo(17, 74, 46), new VersionInfo.ErrorInfo(7, 54, 24, 16), new VersionInfo.ErrorInfo(34, 37, 13), new byte[] { 6, 26, 50, 74, 98 }), // Version 22
            new VersionInfo(96236, 1364, new VersionInfo.ErrorInfo(4, 151, 121, 5), new VersionInfo.ErrorInfo(4, 75, 47, 14), new VersionInfo.ErrorInfo(11, 54, 24, 14), new VersionInfo.ErrorInfo(16, 45, 15, 14), new byte[] { 6, 30, 54, 78, 102 }), // Version 23
            new VersionInfo(102084, 1474, new VersionInfo.ErrorInfo(6, 147, 117, 4), new VersionInfo.ErrorInfo(6, 73, 45, 14), new VersionInfo.ErrorInfo(11, 54, 24, 16), new VersionInfo.ErrorInfo(30, 46, 16, 2), new byte[] { 6, 28, 54, 80, 106 }), // Version 24
            new VersionInfo(102881, 1588, new VersionInfo.ErrorInfo(8, 132, 106, 4), new VersionInfo.ErrorInfo(8, 75, 47, 13), new VersionInfo.ErrorInfo(7, 54, 24, 22), new VersionInfo.ErrorInfo(22, 45, 15, 13), new byte[] { 6, 32, 58, 84, 110 }), // Version 25
            new VersionInfo(110507, 1706, new VersionInfo.ErrorInfo(10, 142, 114, 2), new VersionInfo.ErrorInfo(19, 74, 46, 4), new VersionInfo.ErrorInfo(28, 50, 22, 6), new VersionInfo.ErrorInfo(33, 46, 16, 4), new byte[] { 6, 30, 58, 86, 114 }), // Version 26
            new VersionInfo(110734, 1828, new VersionInfo.ErrorInfo(8, 152, 122, 4), new VersionInfo.ErrorInfo(22, 73, 45, 3), new VersionInfo.ErrorInfo(8, 53, 23, 26), new VersionInfo.ErrorInfo(12, 45, 15, 28), new byte[] { 6, 34, 62, 90, 118 }), // Version 27
            new VersionInfo(117786, 1921, new VersionInfo.ErrorInfo(3, 147, 117, 10), new VersionInfo.ErrorInfo(3, 73, 45, 23), new VersionInfo.ErrorInfo(4, 54, 24, 31), new VersionInfo.ErrorInfo(11, 45, 15, 31), new byte[] { 6, 26, 50, 74, 98, 122 }), // Version 28
            new VersionInfo(119615, 2051, new VersionInfo.ErrorInfo(7, 146, 116, 7), new VersionInfo.ErrorInfo(21, 73, 45, 7), new VersionInfo.ErrorInfo(1, 53, 23, 37), new VersionInfo.ErrorInfo(19, 45, 15, 26), new byte[] { 6, 30, 54, 78, 102, 126 }), // Version 29
            new VersionInfo(126325, 2185, new VersionInfo.ErrorInfo(5, 145, 115, 10), new VersionInfo.ErrorInfo(19, 75, 47, 10), new VersionInfo.ErrorInfo(15, 54, 24, 25), new VersionInfo.ErrorInfo(23, 45, 15, 25), new byte[] { 6, 26, 52, 78, 104, 130 }), // Version 30
            new VersionInfo(127568, 2323, new VersionInfo.ErrorInfo(13, 145, 115, 3), new VersionInfo.ErrorInfo(2, 74, 46, 29), new VersionInfo.ErrorInfo(42, 54, 24, 1), new VersionInfo.ErrorInfo(23, 45, 15, 28), new byte[] { 6, 30, 56, 82, 108, 134 }), // Version 31
            new VersionInfo(133589, 2465, new VersionInfo.ErrorInfo(17, 145, 115), new VersionInfo.ErrorInfo(10, 74, 46, 23), new VersionInfo.ErrorInfo(10, 54, 24, 35), new VersionInfo.ErrorInfo(19, 45, 15, 35), new byte[] { 6, 34, 60, 86, 112, 138 }), // Version 32
            new VersionInfo(136944, 2611, new VersionInfo.ErrorInfo(17, 145, 115, 1), new VersionInfo.ErrorInfo(14, 74, 46, 21), new VersionInfo.ErrorInfo(29, 54, 24, 19), new VersionInfo.ErrorInfo(11, 45, 15, 46), new byte[] { 6, 30, 58, 86, 114, 142 }), // Version 33
            new VersionInfo(141498, 2761, new VersionInfo.ErrorInfo(13, 145, 115, 6), new VersionInfo.ErrorInfo(14, 74, 46, 23), new VersionInfo.ErrorInfo(44, 54, 24, 7), new VersionInfo.ErrorInfo(59, 46, 16, 1), new byte[] { 6, 34, 62, 90, 118, 146 }), // Version 34
            new VersionInfo(145311, 2876, new VersionInfo.ErrorInfo(12, 151, 121, 7), new VersionInfo.ErrorInfo(12, 75, 47, 26), new VersionInfo.ErrorInfo(39, 54, 24, 14), new VersionInfo.ErrorInfo(22, 45, 15, 41), new byte[] { 6, 30, 54, 78, 102, 126, 150 }), // Version 35
            new VersionInfo(150283, 3034, new VersionInfo.ErrorInfo(6, 151, 121, 14), new VersionInfo.ErrorInfo(6, 75, 47, 34), new VersionInfo.ErrorInfo(46, 54, 24, 10), new VersionInfo.ErrorInfo(2, 45, 15, 64), new byte[] { 6, 24, 50, 76, 102, 128, 154 }), // Version 36
            new VersionInfo(152622, 3196, new VersionInfo.ErrorInfo(17, 152, 122, 4), new VersionInfo.ErrorInfo(29, 74, 46, 14), new VersionInfo.ErrorInfo(49, 54, 24, 10), new VersionInfo.ErrorInfo(24, 45, 15, 46), new byte[] { 6, 28, 54, 80, 106, 132, 158 }), // Version 37
            new VersionInfo(158308, 3362, new VersionInfo.ErrorInfo(4, 152, 122, 18), new VersionInfo.ErrorInfo(13, 74, 46, 32), new VersionInfo.ErrorInfo(48, 54, 24, 14), new VersionInfo.ErrorInfo(42, 45, 15, 32), new byte[] { 6, 32, 58, 84, 110, 136, 162 }), // Version 38
            new VersionInfo(161089, 3532, new VersionInfo.ErrorInfo(20, 147, 117, 4), new VersionInfo.ErrorInfo(40, 75, 47, 7), new VersionInfo.ErrorInfo(43, 54, 24, 22), new VersionInfo.ErrorInfo(10, 45, 15, 67), new byte[] { 6, 26, 54, 82, 110, 138, 166 }), // Version 39
            new VersionInfo(167017, 3706, new VersionInfo.ErrorInfo(19, 148, 118, 6), new VersionInfo.ErrorInfo(18, 75, 47, 31), new VersionInfo.ErrorInfo(34, 54, 24, 34), new VersionInfo.ErrorInfo(20, 45, 15, 61), new byte[] { 6, 30, 58, 86, 114, 142, 170 }), // Version 40
        };
    }
}
