/*
 * Turns a GS1 composite CC-A data string into a matrix of dark and light modules. CCA_Value checks
 * the text and converts it to bytes. CodeConv writes header bits for a leading 11, 17, 10 or 90
 * element and then compacts the other bytes in numeric, alphanumeric or ISO 646 mode. It pads to a
 * size chosen from Column, packs the bits into base-928 codewords and appends check codewords
 * modulo 929. DrawBar lays those codewords out row by row. Set Column and Encoding, then
 * CCA_Value, then run CodeConv once, then DrawBar; CodeConv appends to the bit buffer and bit
 * count the constructor left empty.
 */
using GrapeCity.ActiveReports.BarCodes;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Encodes the CC-A component of GS1 composite symbols
    /// </summary>
    internal class Gs1CompositeEncoder
    {
        /// <summary>
        /// The text last accepted by CCA_Value. CodeConv matches its AI prefixes against this
        /// string, not against the bytes.
        /// </summary>
        private string ccaValue;
        /// <summary>
        /// Byte form of the value that the general encoding pass walks. CodeConv may swap it for a
        /// copy with an FNC1 inserted after the header fields it has already encoded.
        /// </summary>
        private byte[] valueBytes;
        /// <summary>
        /// Number of data columns. Only 2, 3 and 4 have entries in the width, size and variant
        /// tables.
        /// </summary>
        private int column;
        /// <summary>
        /// Rows of the chosen variant, set in ccaEncode. It is zero until CodeConv has run, so
        /// DrawBar called earlier returns a matrix with no rows.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Current compaction mode, shared by the header step and both encode passes, so a later
        /// pass continues in the mode where the earlier one stopped.
        /// </summary>
        private Gs1CompositeEncoder.ENC_MODE encMode;
        /// <summary>
        /// Packed bit stream. Bit i sits in word i / 16 under mask 0x8000 &gt;&gt; (i % 16), so
        /// each int holds 16 bits, most significant first; 197 words give room for 3152 bits.
        /// </summary>
        private int[] bitBuffer;
        /// <summary>
        /// Characters that alphanumeric mode cannot encode. Meeting one there latches to ISO 646
        /// mode, and ISO 646 mode scans for them to decide when to latch back.
        /// </summary>
        private const string ONLY_ISO646 = "abcdefghijklmnopqrstuvwxyz!\"%&'()+:;<=>?_ ";
        /// <summary>
        /// Character that marks an FNC1 separator inside the text. The setter's pattern accepts it
        /// and CodeConv inserts it into byte copies.
        /// </summary>
        private const char FNC1_char = '\u2000';

        /// <summary>
        /// Builds the powers-of-two table once, before any instance can reach ccaConv.
        /// </summary>
        static Gs1CompositeEncoder()
        {
            initPwr928();
        }

        /// <summary>
        /// Starts with an empty bit stream in numeric mode and four columns. The 28 codeword slots
        /// fit the largest variant, 20 data plus 8 check codewords.
        /// </summary>
        public Gs1CompositeEncoder()
        {
            this.codewords = new int[28];
            this.bitBuffer = new int[197];
            this.bitLength = 0;
            this.encMode = ENC_MODE.Numeric;
            this.Column = 4;
        }

        /// <summary>
        /// Not validated. Values other than 2, 3 and 4 give zero widths, zero sizes from ccaVariant
        /// and variant index 0.
        /// </summary>
        public int Column
        {
            get { return this.column; }
            set { this.column = value; }
        }

        /// <summary>
        /// Row count of the variant picked by ccaEncode; read it only after CodeConv.
        /// </summary>
        public int Row
        {
            get { return this.rowCount; }
        }

        /// <summary>
        /// Used by CCA_Value and CodeConv to turn strings into bytes, so it must be set before
        /// CCA_Value is assigned.
        /// </summary>
        public System.Text.Encoding Encoding
        {
            get
            {
                return this.encoding;
            }
            set
            {
                this.encoding = value;
            }
        }

        /// <summary>
        /// Setting this only checks and stores the text; CodeConv must be called afterwards to
        /// encode it.
        /// </summary>
        public string CCA_Value
        {
            get { return this.ccaValue; }
            set
            {
                // Null is stored as an empty string, which passes the pattern.
                if (value == null)
                {
                    value = string.Empty;
                }
                // Allows letters, digits, the listed symbols, space and FNC1_char. Any other
                // character makes the whole value fail and raises BadValue.
                string pattern = @"^[A-Za-z0-9!""%&'()+:;<=>?_ *,-./\u2000]*$";
                if (Regex.IsMatch(value, pattern))
                {
                    // Bytes are produced before ccaValue changes, so if the match or the
                    // conversion fails, the earlier value and its bytes stay paired.
                    this.valueBytes = BarcodeBase.EncodeWithSpecialChars(value, Encoding);
                    this.ccaValue = value;
                }
                else
                {
                    throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
                }
            }
        }

        /// <summary>
        /// Row width in modules for 2, 3 or 4 columns, two more than GetElementCount returns for
        /// each of those settings. Any other column count gives zero.
        /// </summary>
        public int ComponentWidth
        {
            get
            {
                switch (column)
                {
                    case 2:
                        return 57;
                    case 3:
                        return 74;
                    case 4:
                        return 101;
                }
                return 0;
            }
        }

        /// <summary>
        /// Runs the whole encode: an optional header for a leading date/lot or AI 90 element, a
        /// general pass from strIndex over valueBytes, padding, codeword packing and check
        /// codewords. strIndex counts the leading characters the header step has already
        /// represented, so the general pass starts after them. Both header patterns are anchored at
        /// the start and need different first digits, so at most one of them can match.
        /// </summary>
        public void CodeConv()
        {
            var str = this.ccaValue;
            var strIndex = 0;
            Match match = null;

            // Matches a value that starts with 11 or 17 and six digits, or with 10 alone,
            // optionally followed by 10 and a lot number running up to the next FNC1_char. A value
            // beginning 10 takes the bare 10 branch, so its lot group only matches if another 10
            // follows.
            if ((match = Regex.Match(str, @"^(?<DateAI>(((?<ProductDate>11)|(?<ExpireDate>17))[0-9]{6}|(?<NoDate>10)))(?<LotNumber>(10)[^" + FNC1_char + @"]+)?")).Success)
            {
                var DATE_AI = match.Groups["DateAI"].Value;
                var ProductDate = match.Groups["ProductDate"].Value;
                var ExpireDate = match.Groups["ExpireDate"].Value;
                var NoDate = match.Groups["NoDate"].Value;
                var LotNumber_AI = match.Groups["LotNumber"].Value;

                // Writes the two bits 10 that open this header form.
                this.data_encode_num(2, 2);

                // For 11 or 17, the six digits after the AI go into one 16-bit field.
                if (!string.IsNullOrEmpty(ProductDate) || !string.IsNullOrEmpty(ExpireDate))
                {
                    strIndex += 2;
                    // strIndex is 2 here, so these read the digit pairs at offsets 2, 4 and 6 of
                    // the date group.
                    var YY = int.Parse(DATE_AI.Substring(strIndex, 2));
                    var MM = int.Parse(DATE_AI.Substring(strIndex + 2, 2));
                    var DD = int.Parse(DATE_AI.Substring(strIndex + 4, 2));

                    // YY * 384 + (MM - 1) * 32 + DD. The largest two-digit inputs, 99, 12 and 31,
                    // give 38016 + 352 + 31 = 38399, which fits in the 16 bits written below.
                    var EncReg = YY * 384 + (MM - 1) * 32 + DD;
                    this.data_encode_num(EncReg, 16);
                    // Moves strIndex past the AI and its six digits, to 8.
                    strIndex += 6;

                    // One flag bit: 0 when the AI was 11, 1 when it was 17.
                    this.data_encode_num(string.IsNullOrEmpty(ProductDate) ? 1 : 0, 1);
                }
                else if (!string.IsNullOrEmpty(NoDate))
                {
                    // With a bare 10, the date field is replaced by the two bits 11, and only the
                    // two AI digits count as consumed.
                    this.data_encode_num(3, 2);
                    strIndex += 2;
                }

                // When a lot number follows a date, only its 10 prefix is skipped, so the general
                // pass starts on the lot characters.
                if (!string.IsNullOrEmpty(LotNumber_AI) && string.IsNullOrEmpty(NoDate))
                {
                    strIndex += 2;
                }
                else if (!string.IsNullOrEmpty(ProductDate) || !string.IsNullOrEmpty(ExpireDate))
                {
                    // With a date but no lot number, a byte copy with FNC1_char inserted at offset
                    // 8 replaces valueBytes. The general pass then begins with a separator before
                    // the rest of the data.
                    this.valueBytes = BarcodeBase.EncodeWithSpecialChars(str.Insert(strIndex, FNC1_char.ToString()), Encoding);
                }
            }

            // Matches AI 90 followed by an optional one-to-three-digit number without a leading
            // zero, one capital letter, then any run of digits, capitals and *,-./ characters. The
            // match stops at the first other character, such as FNC1_char.
            if ((match = Regex.Match(str, @"^(?<AI90>90)(?<AI90Data>(?<Numeric>[1-9][0-9]?[0-9]?)?(?<UpperCase>[A-Z])[0-9A-Z\*,-./]*)")).Success)
            {
                var AI_Data = match.Groups["AI90Data"].Value;

                // Writes the two bits 11 that open the AI 90 header form and counts the 90 as
                // consumed.
                this.data_encode_num(3, 2);
                strIndex += 2;

                // A missing number counts as 0.
                var NumericValue = match.Groups["Numeric"].Value != string.Empty ? int.Parse(match.Groups["Numeric"].Value) : 0;
                // The pattern requires the letter, so this group always holds one character.
                var UpperCaseValue = match.Groups["UpperCase"].Value[0];
                var NumericAndUpperStr = match.Groups["Numeric"].Value + match.Groups["UpperCase"].Value;
                // Chooses the mode for the AI 90 data after the number and letter.
                var EncMode = checkEncMode(AI_Data.Substring(NumericAndUpperStr.Length, AI_Data.Length - NumericAndUpperStr.Length));
                // checkEncMode never returns ISO646, so these three cases cover every result: 10
                // for numeric, 0 for alphanumeric, 11 for alpha.
                switch (EncMode)
                {
                    case ENC_MODE.Numeric:
                        this.data_encode_num(2, 2);
                        break;
                    case ENC_MODE.Alphanumeric:
                        this.data_encode_num(0, 1);
                        break;
                    case ENC_MODE.Alpha:
                        this.data_encode_num(3, 2);
                        break;
                }

                // Looks at what follows the AI 90 match in the text: nothing, an FNC1 before AI
                // 21, an FNC1 before AI 8004, or an FNC1 before anything else.
                var AIFollowAI90 = checkAIFollowAI90(str, match.Value);
                // Signals that following element: one 0 bit for none or another AI, 10 for AI 21,
                // 11 for AI 8004. The latter two let the AI digits themselves be left out of the
                // data further down.
                switch (AIFollowAI90)
                {
                    case AIFollowAI90.None:
                    case AIFollowAI90.Other:
                        this.data_encode_num(0, 1);
                        break;
                    case AIFollowAI90.AI21:
                        this.data_encode_num(2, 2);
                        break;
                    case AIFollowAI90.AI8004:
                        this.data_encode_num(3, 2);
                        break;
                }

                // Index 0 to 15 for the sixteen letters CheckingCharacter knows, or -1 for any
                // other capital.
                var alpha = CheckingCharacter(UpperCaseValue);
                // The short form needs a number below 31 and a known letter: the number goes in 5
                // bits, the letter index in 4, so 11111 never appears as a short-form number.
                // Otherwise 11111 escapes, then the number follows in 10 bits and the letter as 0
                // to 25 in 5 bits. For 12K that is 01100 then 0101, 9 bits. For 45A it is 11111,
                // 0000101101, 00000, 20 bits.
                if ((NumericValue >= 31 || alpha == -1))
                {
                    var alpha_number = UpperCaseValue - 0x41;
                    this.data_encode_num(0x1f, 5);
                    this.data_encode_num(NumericValue, 10);
                    this.data_encode_num(alpha_number, 5);
                }
                else
                {
                    this.data_encode_num(NumericValue, 5);
                    this.data_encode_num(alpha, 4);
                }

                // strIndex now points just past the letter.
                strIndex += NumericAndUpperStr.Length;

                // The AI 90 pass below runs in the mode chosen above.
                this.encMode = EncMode;
                // Rest of the AI 90 match after the number and letter. match.Length counts from
                // the start of the text, so subtracting strIndex leaves exactly that tail.
                var str3 = str.Substring(strIndex, match.Length - strIndex);
                var DigitSequence = false;
                // If another element follows, an FNC1 is appended to the tail. It stands for the
                // separator already in the text after the match, so adding str3.Length below also
                // steps over that separator. With nothing following, only alpha mode gets the
                // appended FNC1, and the decrement cancels its extra length so strIndex still ends
                // at the end of the match.
                if (!string.IsNullOrEmpty(str3))
                {
                    if (AIFollowAI90 == AIFollowAI90.None)
                    {
                        if (this.encMode == ENC_MODE.Alpha)
                        {
                            str3 += FNC1_char;
                            strIndex--;
                        }
                    }
                    else
                    {
                        str3 += FNC1_char;
                    }

                    // Encodes the tail with the AI 90 pass. The last argument is true when the
                    // text is nothing but this element.
                    var bytes = BarcodeBase.EncodeWithSpecialChars(str3, Encoding);
                    int pos = 0;
                    // The result is true only when the pass ended in numeric mode on a final FNC1
                    // that it consumed without writing bits.
                    DigitSequence = data_encode_alphanumeric(0, bytes, ref pos, str.Equals(match.Value));
                    strIndex += str3.Length;
                }
                else
                {
                    // An empty tail is treated like that case.
                    DigitSequence = true;
                    if (AIFollowAI90 != AIFollowAI90.None)
                    {
                        strIndex++; // consume the FNC1 of the AI followed by AI90.
                    }
                }

                // For AI 21 or 8004 the header bits already stand for the AI, so its digits are
                // skipped. If the separator was not written, a copy with FNC1_char inserted at the
                // new position replaces valueBytes, so the general pass opens with an FNC1. The
                // general pass then starts in numeric mode.
                if (AIFollowAI90 == AIFollowAI90.AI21 || AIFollowAI90 == AIFollowAI90.AI8004)
                {
                    strIndex += AIFollowAI90 == AIFollowAI90.AI21 ? 2 : 4; // consume the AI digits.
                    if (DigitSequence)
                    {
                        this.valueBytes = BarcodeBase.EncodeWithSpecialChars(str.Insert(strIndex, FNC1_char.ToString()), Encoding);
                    }
                    this.encMode = ENC_MODE.Numeric;
                }
                else if (DigitSequence && AIFollowAI90 != AIFollowAI90.None)
                {
                    // Another AI follows and its separator was consumed without bits, so strIndex
                    // steps back onto that FNC1 and the general pass encodes it.
                    strIndex--;
                }
            }

            // Receives a target bit length from the general pass when its last-digit branch runs;
            // otherwise it stays 0.
            var n = 0;
            // bitLength is still 0 only when neither header pattern matched.
            if (bitLength == 0)
            {
                // Add the general-purpose ID
                this.data_encode_num(0, 1);
            }

            // General pass: encodes valueBytes from strIndex to the end, starting in the current
            // mode.
            this.data_encode_alphanumeric(strIndex, this.valueBytes, ref n);
            // Pads to n, or, when n is 0, to the ccaVariant size for the bits written so far.
            this.data_encode_terminate(n);

            // Packs the bitLength bits into codewords and returns the number of data codewords.
            // ccaEncode uses that count to pick the variant.
            var pos_ = ccaConv(this.bitBuffer, this.codewords, bitLength);
            this.ccaEncode(pos_);
        }

        /// <summary>
        /// Check the character if the character is a checking character (input character(decimal) : 0-25)
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private int CheckingCharacter(char target)
        {
            // Stays -1 for any character outside the sixteen listed capitals, which sends CodeConv
            // to the long AI 90 form.
            int repValue = -1;

            // Each listed letter maps to its place in this list, B to 0 through Z to 15.
            switch (target)
            {
                case 'B':
                    repValue = 0;
                    break;
                case 'D':
                    repValue = 1;
                    break;
                case 'H':
                    repValue = 2;
                    break;
                case 'I':
                    repValue = 3;
                    break;
                case 'J':
                    repValue = 4;
                    break;
                case 'K':
                    repValue = 5;
                    break;
                case 'L':
                    repValue = 6;
                    break;
                case 'N':
                    repValue = 7;
                    break;
                case 'P':
                    repValue = 8;
                    break;
                case 'Q':
                    repValue = 9;
                    break;
                case 'R':
                    repValue = 10;
                    break;
                case 'S':
                    repValue = 11;
                    break;
                case 'T':
                    repValue = 12;
                    break;
                case 'V':
                    repValue = 13;
                    break;
                case 'W':
                    repValue = 14;
                    break;
                case 'Z':
                    repValue = 15;
                    break;
            }

            return repValue;
        }

        /// <summary>
        /// Check if there is FNC1 character after AI90
        /// </summary>
        /// <param name="whole"></param>
        /// <param name="ai"></param>
        /// <returns></returns>
        private AIFollowAI90 checkAIFollowAI90(string whole, string ai)
        {
            // ai is the AI 90 match, which starts at index 0, so its length is the index of the
            // first character after it.
            var aiLength = ai.Length;
            // A text that is only the AI 90 element has nothing after it.
            if (ai.Equals(whole))
            {
                return AIFollowAI90.None;
            }
            else if (whole[aiLength] == FNC1_char)
            {
                // An FNC1 right after the match starts a new element. The length checks keep
                // Substring inside the text before comparing the AI digits.
                if (whole.Length - aiLength - 1 >= 2 && whole.Substring(aiLength + 1, 2) == "21")
                {
                    return AIFollowAI90.AI21;
                }
                else if (whole.Length - aiLength - 1 >= 4 && whole.Substring(aiLength + 1, 4) == "8004")
                {
                    return AIFollowAI90.AI8004;
                }
                // Any other AI after the separator.
                return AIFollowAI90.Other;
            }
            // A character other than FNC1_char right after the match is reported as no following
            // AI.
            return AIFollowAI90.None;
        }

        /// <summary>
        /// Kinds of element after AI 90 data, as written in the header: None and Other share one 0
        /// bit, while AI21 and AI8004 get two-bit codes.
        /// </summary>
        private enum AIFollowAI90
        {
            None = 0,
            Other = 1,
            AI21 = 2,
            AI8004 = 3
        }

        /// <summary>
        /// Compaction modes. ISO646 is set only by latches inside the two encode passes, and Alpha
        /// only from the AI 90 header.
        /// </summary>
        private enum ENC_MODE
        {
            Numeric = 0,
            Alphanumeric = 1,
            ISO646 = 2,
            Alpha = 3
        }

        /// <summary>
        /// Chooses a mode for the AI 90 tail. Any of *,-./ forces alphanumeric at once. Otherwise
        /// more capitals than digits means alpha, and a tie or more digits means numeric: AB1 gives
        /// alpha, A12 gives numeric, and an empty tail gives numeric.
        /// </summary>
        private Gs1CompositeEncoder.ENC_MODE checkEncMode(string strValue)
        {
            var alphaCount = 0;
            var numCount = 0;
            var includesSymbols = new List<char>()
            {
                '*', ',', '-', '.', '/'
            };

            foreach (var chr in strValue)
            {
                if (includesSymbols.Contains(chr))
                {
                    return ENC_MODE.Alphanumeric;
                }

                if (chr >= 0x41 && chr <= 0x5A)
                {
                    alphaCount++;
                }

                if (chr >= 0x30 && chr <= 0x39)
                {
                    numCount++;
                }
            }

            if (alphaCount > numCount)
            {
                return ENC_MODE.Alpha;
            }
            else
            {
                return ENC_MODE.Numeric;
            }
        }

        /// <summary>
        /// Gets number of composite bar elements in the symbol.
        /// </summary>
        /// <returns></returns>
        public int GetElementCount()
        {
            // Module count of one row. For 4 columns, left, center and right patterns of 10
            // modules each, four 17-module characters and one stop module give 30 + 68 + 1 = 99.
            // For 2 columns, 10 + 34 + 10 + 1 = 55; for 3 columns, 17 + 10 + 34 + 10 + 1 = 72.
            int width = 0;
            switch (column)
            {
                case 2:
                    width = 55;
                    break;
                case 3:
                    width = 72;
                    break;
                case 4:
                    width = 99;
                    break;
            }
            return width;
        }

        /// <summary>
        /// Matrix showing the modules of the symbol.
        /// Matrix[row, module] is true if the module is dark.
        /// </summary>
        /// <returns></returns>
        public bool[,] DrawBar()
        {
            // Each row is written left to right with exactly this many modules, so the running
            // index m, taken modulo width, returns to 0 at the start of every row.
            int width = GetElementCount();
            // Rows come from the variant chosen in ccaEncode, so CodeConv must run first.
            bool[,] bar = new bool[rowCount, width];

            uint symChar, mask;
            // Starting left, center and right row-pattern indices of the variant, taken from the
            // first three 17-entry blocks of aRAPTable.
            int L1 = aRAPTable[variant];
            int L2 = aRAPTable[variant + 17], R1 = aRAPTable[variant + 34];
            // The fourth block holds 0, 3 or 6; dividing by 3 gives the starting cluster 0, 1 or 2
            // of CODEMAP_Datas.
            int Self = aRAPTable[variant + 51] / 3;

            // Each row reads as many codewords as there are columns, so rowCount times column must
            // equal the data plus check codewords from ccaEncode. For 4 columns and 8 data
            // codewords that is 3 × 4 = 12. m counts modules written so far.
            int rowL1 = L1, rowL2 = L2, rowR1 = R1, rowS = Self, k = 0, m = 0;
            for (int row = 0; row < rowCount; row++)
            {
                // Three-column symbols have no left row pattern.
                if (column != 3)
                {
                    //Finder pattern
                    symChar = RAPLR[rowL1];

                    // Row patterns are 10 modules, read from bit 9 down to bit 0: a 1 bit is dark
                    // and a 0 bit is light. Each inner loop consumes one run of equal bits; the
                    // outer loop ends once the mask is shifted out.
                    mask = 0x200;
                    while (mask != 0)
                    {
                        for (; (((symChar & mask) != 0) && (mask != 0)); mask >>= 1)
                        {
                            bar[row, (m++) % width] = true;
                        }
                        for (; (((symChar & mask) == 0) && (mask != 0)); mask >>= 1)
                        {
                            bar[row, m++ % width] = false;
                        }
                    }
                }

                //Character
                symChar = CODEMAP_Datas[rowS][codewords[k++]];

                // Characters are 17 modules, read from bit 16 down with the same run logic.
                mask = 0x10000;
                while (mask != 0)
                {
                    for (; (((symChar & mask) != 0) && (mask != 0)); mask >>= 1)
                    {
                        bar[row, (m++) % width] = true;
                    }
                    for (; (((symChar & mask) == 0) && (mask != 0)); mask >>= 1)
                    {
                        bar[row, m++ % width] = false;
                    }
                }

                // Four-column symbols place a second character before the center pattern.
                if (column == 4)
                {
                    symChar = CODEMAP_Datas[rowS][codewords[k++]];

                    mask = 0x10000;
                    while (mask != 0)
                    {
                        for (; (((symChar & mask) != 0) && (mask != 0)); mask >>= 1)
                        {
                            bar[row, (m++) % width] = true;
                        }
                        for (; (((symChar & mask) == 0) && (mask != 0)); mask >>= 1)
                        {
                            bar[row, m++ % width] = false;
                        }
                    }
                }

                // Two-column symbols have no center pattern.
                if (column != 2)
                {
                    //Finder pattern
                    symChar = RAPC[rowL2];

                    mask = 0x200;
                    while (mask != 0)
                    {
                        for (; (((symChar & mask) != 0) && (mask != 0)); mask >>= 1)
                        {
                            bar[row, (m++) % width] = true;
                        }
                        for (; (((symChar & mask) == 0) && (mask != 0)); mask >>= 1)
                        {
                            bar[row, m++ % width] = false;
                        }
                    }
                }

                // Two characters follow the center pattern, or one for two columns, which leaves
                // the loop after the first.
                for (int n = 0; n < 2; n++)
                {
                    //character
                    symChar = CODEMAP_Datas[rowS][codewords[k++]];

                    mask = 0x10000;
                    while (mask != 0)
                    {
                        for (; (((symChar & mask) != 0) && (mask != 0)); mask >>= 1)
                        {
                            bar[row, (m++) % width] = true;
                        }
                        for (; (((symChar & mask) == 0) && (mask != 0)); mask >>= 1)
                        {
                            bar[row, m++ % width] = false;
                        }
                    }

                    if (column == 2)
                    {
                        break;
                    }
                }

                //Finder pattern
                symChar = RAPLR[rowR1];

                // The right pattern uses the same table as the left one, from its own start index.
                mask = 0x200;
                while (mask != 0)
                {
                    for (; (((symChar & mask) != 0) && (mask != 0)); mask >>= 1)
                    {
                        bar[row, (m++) % width] = true;
                    }
                    for (; (((symChar & mask) == 0) && (mask != 0)); mask >>= 1)
                    {
                        bar[row, m++ % width] = false;
                    }
                }

                //Stop bar
                bar[row, (m++) % width] = true;

                // Each row advances all three pattern indices and the cluster. Pattern indices
                // wrap from 52 back to 1, and clusters cycle 0, 1, 2.
                rowL1++;
                rowL2++;
                rowR1++;
                rowS++;
                if (rowL1 == 53)
                {
                    rowL1 = 1;
                }
                if (rowL2 == 53)
                {
                    rowL2 = 1;
                }
                if (rowR1 == 53)
                {
                    rowR1 = 1;
                }
                if (rowS == 3)
                {
                    rowS = 0;
                }
            }

            return bar;
        }

        /// <summary>
        /// Creating the checking character.
        /// </summary>
        /// <param name="pos">Number of data codewords</param>
        private void ccaEncode(int pos)
        {
            // Picks the variant from the column count and the number of data codewords, then reads
            // its row count, check codeword count p and coefficient offset q from the three blocks
            // of ccaVariants. For 4 columns and 8 data codewords the index is 12, giving 3 rows, p
            // = 4 and q = 0. For 20 data codewords it is 16, giving 7 rows, p = 8 and q = 22,
            // which uses the last eight coefficients.
            variant = ccaVariantIndex(column, pos);
            rowCount = ccaVariants[variant];
            int p = ccaVariants[17 + variant];
            int q = ccaVariants[34 + variant];

            // Holds the p running remainder values; eight slots cover the largest p.
            var dataword = new int[8];
            int init;

            for (int cnt = 0; cnt < 8; cnt++)
            {
                dataword[cnt] = 0;
            }

            init = 0;
            // Divides the data codewords by the generator whose coefficients start at
            // ccaCoeffs[q]. Each codeword plus the top register gives a feedback value. Every
            // register then becomes the one below it minus feedback times its coefficient, all
            // modulo 929, with 929 added first so nothing goes negative.
            for (int cnt_intext = 0, loop; cnt_intext < pos; cnt_intext++)
            {
                init = (codewords[cnt_intext] + dataword[p - 1]) % 929;

                for (loop = p - 1; loop >= 0; loop--)
                {
                    if (loop == 0)
                    {
                        dataword[loop] = (929 - (init * ccaCoeffs[q + loop]) % 929) % 929;
                    }
                    else
                    {
                        dataword[loop] = (dataword[loop - 1] + 929 - (init * ccaCoeffs[q + loop]) % 929) % 929;
                    }
                }
            }

            // Negates each nonzero register modulo 929; zero stays zero, since 929 itself would be
            // out of range.
            for (int stage = 0; stage < p; stage++)
            {
                if (dataword[stage] != 0)
                {
                    dataword[stage] = 929 - dataword[stage];
                }
            }

            // Appends the registers after the data from the highest index down, filling codewords
            // up to pos + p.
            for (int loop = p - 1; loop >= 0; loop--)
            {
                codewords[pos++] = dataword[loop];
            }
        }

        /// <summary>
        /// Encodes the data in Numeric, Alphanumeric and ISO/IEC 646 modes
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="pByte"></param>
        /// <param name="nBytes"></param>
        private void data_encode_alphanumeric(int pos, byte[] pByte, ref int nBytes)
        {
            // Encodes pByte from pos to the end in encMode, appending through data_encode_num.
            // Branches that latch to another mode leave pos in place, so the same byte is read
            // again in the new mode; the others advance pos. nBytes is set only by the last-digit
            // branch and tells data_encode_terminate the target bit length.
            int remaining = pByte.Length - pos;

            while (remaining > 0)
            {
                byte c = pByte[pos];
                switch (encMode)
                {
                    //Numeric mode
                    case Gs1CompositeEncoder.ENC_MODE.Numeric:
                        //Last character
                        if (remaining == 1)
                        {
                            // For a single digit left at the end, the target is the smallest
                            // ccaVariant size that holds the bits so far, and the remaining room
                            // decides the form.
                            if (IsDigit(c) && c != FNC1)
                            {
                                nBytes = ccaVariant(column, bitLength);
                                int remain = nBytes - bitLength;
                                if ((remain >= 4) && (remain <= 6))
                                {
                                    // With 4 to 6 bits left, the digit goes as digit + 1 in 4 bits
                                    // and the rest is zero-filled. With 5 bits left, a 5 becomes
                                    // 0110 followed by one 0 bit.
                                    int D = c - 0x30 + 1;
                                    this.data_encode_num(D, 4);

                                    // pad the remaining bits with zeros
                                    this.data_encode_num(0, (remain - 4));
                                }
                                else if (remain >= 7)
                                {
                                    // With 7 or more bits left, the digit is paired with FNC1
                                    // value 10 as 11 × d + 10 + 8, so a 5 becomes 73 in 7 bits.
                                    int N = 11 * (c - 0x30) + 10 + 8;
                                    this.data_encode_num(N, 7);
                                }
                                else
                                {
                                    // With fewer than 4 bits left, the target moves to the size
                                    // that fits 4 more bits, and the 7-bit pair form is written.
                                    nBytes = ccaVariant(column, bitLength + 4);
                                    int N = 11 * (c - 0x30) + 10 + 8;
                                    this.data_encode_num(N, 7);
                                }
                                pos++;
                            }
                            else
                            {
                                // A last byte that is not a digit latches to alphanumeric with
                                // 0000 and is read again there.
                                this.data_encode_num(0, 4);
                                this.encMode = Gs1CompositeEncoder.ENC_MODE.Alphanumeric;
                            }
                        }
                        else
                        {
                            //tag of 2 characters replaced as N when there are 2 next numbers there
                            if ((IsDigit(c)) && (IsDigit(pByte[pos + 1])))
                            {
                                // Two digits, where FNC1 counts as value 10, pack as 11 × i + j +
                                // 8 in 7 bits: 12 gives 21, and 3 followed by FNC1 gives 51. Two
                                // FNC1 in a row cannot pack, so they latch instead.
                                if (!(c == FNC1 && pByte[pos + 1] == FNC1))
                                {
                                    int i = (c == FNC1) ? 10 : c - 0x30;
                                    pos++;
                                    c = pByte[pos];
                                    int j = (c == FNC1) ? 10 : c - 0x30;
                                    pos++;
                                    int N = 11 * i + j + 8;
                                    this.data_encode_num(N, 7);
                                }
                                else
                                {
                                    this.data_encode_num(0, 4);
                                    this.encMode = Gs1CompositeEncoder.ENC_MODE.Alphanumeric;
                                }
                            }
                            else
                            {
                                /* If not, tag of Alphanumeric (= 0000) */
                                this.data_encode_num(0, 4);
                                // A non-digit in either position latches to alphanumeric and is
                                // read again.
                                this.encMode = Gs1CompositeEncoder.ENC_MODE.Alphanumeric;
                            }

                        }
                        break;
                    case Gs1CompositeEncoder.ENC_MODE.Alphanumeric:
                        // FNC1 both separates and returns to numeric mode, consuming the byte.
                        if (c == FNC1)
                        {
                            //	Numeric (= 01111)
                            this.data_encode_num(0xf, 5);
                            this.encMode = Gs1CompositeEncoder.ENC_MODE.Numeric;
                            pos++;
                        }
                        else if ((c >= 0x30) && (c <= 0x39))
                        {
                            //change Numeric when there are 6 next Numbers in Alphanumeric, or change Numeric when there are 4 next Numbers at the end
                            int i = pos + 1;
                            // Counts the run of digits from pos, FNC1 included. Six or more, or
                            // four or more reaching the end, latch to numeric with 000 without
                            // consuming. Otherwise this digit goes as digit + 5 in 5 bits, so 0
                            // becomes 00101.
                            while ((i < pByte.Length) && (IsDigit(pByte[i])))
                            {
                                i++;
                            }
                            if ((i - pos >= 6) || ((i - pos >= 4) && (i == pByte.Length)))
                            {
                                this.data_encode_num(0, 3);
                                this.encMode = Gs1CompositeEncoder.ENC_MODE.Numeric;
                            }
                            else
                            {
                                this.data_encode_num(c - 0x30 + 5, 5);
                                pos++;
                            }
                        }
                        else if ((c >= 0x41) && (c <= 0x5A))
                        {
                            // Capitals A to Z become 32 to 57 in 6 bits.
                            this.data_encode_num(c - 0x41 + 32, 6);
                            pos++;
                        }
                        else if (ONLY_ISO646.IndexOf((char)c) != -1)
                        {
                            //Change ISO/IEC 646 only
                            this.data_encode_num(4, 5);
                            // The latching byte is not consumed and is encoded next in ISO 646
                            // mode.
                            this.encMode = Gs1CompositeEncoder.ENC_MODE.ISO646;
                        }
                        else
                        {
                            // Checks to be the symbols
                            var idx = "*,-./".IndexOf((char)c);
                            // *,-./ become 58 to 62 in 6 bits. A byte in none of the sets is
                            // consumed without writing bits.
                            if ((idx != -1))
                            {
                                this.data_encode_num(idx + 58, 6);
                            }
                            pos++;
                        }
                        break;
                    case Gs1CompositeEncoder.ENC_MODE.ISO646:
                        // In ISO 646 mode, a digit or FNC1 first checks whether to latch to
                        // numeric. It needs a run of at least four, and then the span up to the
                        // next ISO 646-only character must reach the end or exceed 10 bytes. The
                        // latch writes 000 and re-reads the byte.
                        if (IsDigit(c))
                        {
                            //Change Numeric, in case there are 4 continuation Numbers and no ISO/IEC 646 character within 10 characters or until the end
                            int i = pos + 1;
                            while ((i < pByte.Length) && (IsDigit(pByte[i])))
                            {
                                i++;
                            }
                            if (i - pos >= 4)
                            {
                                while ((i < pByte.Length) && (ONLY_ISO646.IndexOf((char)pByte[i]) == -1))
                                {
                                    i++;
                                }
                                if ((i == pByte.Length) || (i - pos > 10))
                                {
                                    this.data_encode_num(0, 3);
                                    this.encMode = Gs1CompositeEncoder.ENC_MODE.Numeric;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // For any other byte, if more than 10 bytes from here hold no ISO
                            // 646-only character, the pass latches back to alphanumeric with 00100
                            // and re-reads the byte.
                            int i = pos;
                            while ((i < pByte.Length) && (ONLY_ISO646.IndexOf((char)pByte[i]) == -1))
                            {
                                i++;
                            }
                            if ((i - pos > 10))
                            {
                                //Change Alphanumeric
                                this.data_encode_num(4, 5);
                                this.encMode = Gs1CompositeEncoder.ENC_MODE.Alphanumeric;
                                break;
                            }
                        }

                        // Function character (FNC1)
                        if (c == FNC1)
                        {
                            // With no latch, FNC1 writes 01111 and returns to numeric, as in
                            // alphanumeric mode.
                            this.data_encode_num(0xf, 5);
                            this.encMode = Gs1CompositeEncoder.ENC_MODE.Numeric;
                            pos++;
                        }
                        else if ((0x30 <= c) && (c <= 0x39))
                        {
                            //Number	00101-01110
                            this.data_encode_num(c - 0x30 + 5, 5);
                            pos++;
                        }
                        else if ((0x41 <= c) && (c <= 0x5a))
                        {
                            //Capital	1000000-1011001 
                            this.data_encode_num(c - 0x41 + 0x40, 7);
                            pos++;
                        }
                        else if ((0x61 <= c) && (c <= 0x7A))
                        {
                            //Small case	1011010-1110011
                            this.data_encode_num(c - 0x61 + 0x5a, 7);
                            pos++;
                        }
                        else
                        {
                            //Symbols
                            int i = "!\"%&'()*+,-./:;<=>?_ ".IndexOf((char)c);
                            // Symbols map to 232 plus their place in this list, in 8 bits. Bytes
                            // outside every set are consumed without bits.
                            if (i != -1)
                            {
                                this.data_encode_num(i + 232, 8);
                            }
                            pos++;
                        }
                        break;
                }
                // remaining is recomputed after each step because a step consumes zero, one or two
                // bytes.
                remaining = pByte.Length - pos;
            }
        }

        /// <summary>
        /// Add a sequence of ceros to point the last position of bits for encoding
        /// </summary>
        /// <param name="pos"></param>
        private void data_encode_terminate(int pos)
        {
            // Pads bitLength up to pos, or, when pos is 0, up to the ccaVariant size of the bits
            // so far. Nothing is written if bitLength already reaches that size.
            int bit = 0;
            if (pos == 0)
            {
                pos = ccaVariant(column, bitLength);
            }
            bit = pos - bitLength;

            //padding bits with 0
            if (bit > 0)
            {
                while (bit > 0)
                {
                    // From numeric mode, the first pad is the 0000 latch, or fewer zero bits if
                    // under 4 remain; after that the mode is alphanumeric.
                    if (this.encMode == ENC_MODE.Numeric)
                    {
                        this.encMode = ENC_MODE.Alphanumeric;
                        //Alphanumeric (= 0000)
                        if (bit >= 4)
                        {
                            this.data_encode_num(0, 4);
                            bit -= 4;
                        }
                        else
                        {
                            this.data_encode_num(0, bit);
                            bit = 0;
                        }
                    }
                    else
                    {
                        // In other modes, 00100 fills 5 bits at a time, with 0010 or 001 for a 4-
                        // or 3-bit tail and zeros for 1 or 2. In alphanumeric mode with 12 bits
                        // left this writes 00100, 00100, 00. From numeric mode with 9 bits left it
                        // writes 0000 then 00100.
                        if (bit >= 5)
                        {
                            this.data_encode_num(4, 5);
                            bit -= 5;
                        }
                        else if (bit == 4)
                        {
                            this.data_encode_num(2, 4);
                            bit -= 4;
                        }
                        else if (bit == 3)
                        {
                            this.data_encode_num(1, 3);
                            bit -= 3;
                        }
                        else
                        {
                            this.data_encode_num(0, bit);
                            bit = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines the maximum bit length according to the Column
        /// </summary>
        /// <param name="col"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        private int ccaVariant(int col, int pos)
        {
            // Returns the smallest size in bits that holds pos for the column count: 59, 78, 88,
            // 108, 118, 138 or 167 for 2 columns; 78, 98, 118, 138 or 167 for 3; 78, 108, 138, 167
            // or 197 for 4. The checks run from largest to smallest, so the last one that holds
            // wins. For 4 columns, pos 100 gives 108.
            int maxLen = 0;

            switch (col)
            {
                case 2:
                    // For 2 columns, a position past 167 raises TooBigValue instead of returning.
                    if (pos > 167)
                        throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
                    if (pos <= 167)
                        maxLen = 167;
                    if (pos <= 138)
                        maxLen = 138;
                    if (pos <= 118)
                        maxLen = 118;
                    if (pos <= 108)
                        maxLen = 108;
                    if (pos <= 88)
                        maxLen = 88;
                    if (pos <= 78)
                        maxLen = 78;
                    if (pos <= 59)
                        maxLen = 59;
                    break;
                case 3:
                    if (bitLength > 167)
                        throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
                    if (pos <= 167)
                        maxLen = 167;
                    if (pos <= 138)
                        maxLen = 138;
                    if (pos <= 118)
                        maxLen = 118;
                    if (pos <= 98)
                        maxLen = 98;
                    if (pos <= 78)
                        maxLen = 78;
                    break;
                case 4:
                    // For 4 columns, a position past 197 raises TooBigValue.
                    if (pos > 197)
                        throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
                    if (pos <= 197)
                        maxLen = 197;
                    if (pos <= 167)
                        maxLen = 167;
                    if (pos <= 138)
                        maxLen = 138;
                    if (pos <= 108)
                        maxLen = 108;
                    if (pos <= 78)
                        maxLen = 78;
                    break;
            }
            // Any other column count returns 0.
            return maxLen;
        }

        /// <summary>
        /// Determines the CC-A variant from the Column and the number of data codewords
        /// </summary>
        /// <param name="col"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private int ccaVariantIndex(int col, int count)
        {
            // Maps column count and data codeword count to a variant index from 0 to 16. Column 2
            // uses 0 to 6, column 3 uses 7 to 11, and column 4 uses 12 to 16. The counts are what
            // ccaConv yields for the ccaVariant sizes: 78 bits give 8 and 197 give 20. Any other
            // pair leaves index 0.
            int index = 0;

            switch (col)
            {
                case 2:
                    switch (count)
                    {
                        case 6:
                            index = 0;
                            break;
                        case 8:
                            index = 1;
                            break;
                        case 9:
                            index = 2;
                            break;
                        case 11:
                            index = 3;
                            break;
                        case 12:
                            index = 4;
                            break;
                        case 14:
                            index = 5;
                            break;
                        case 17:
                            index = 6;
                            break;
                    }
                    break;
                case 3:
                    switch (count)
                    {
                        case 8:
                            index = 7;
                            break;
                        case 10:
                            index = 8;
                            break;
                        case 12:
                            index = 9;
                            break;
                        case 14:
                            index = 10;
                            break;
                        case 17:
                            index = 11;
                            break;
                    }
                    break;
                case 4:
                    switch (count)
                    {
                        case 8:
                            index = 12;
                            break;
                        case 11:
                            index = 13;
                            break;
                        case 14:
                            index = 14;
                            break;
                        case 17:
                            index = 15;
                            break;
                        case 20:
                            index = 16;
                            break;
                    }
                    break;
            }
            return index;
        }

        /// <summary>
        /// Converts the bit stream into base 928 codewords
        /// </summary>
        /// <param name="bits"></param>
        /// <param name="rows"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        private int ccaConv(int[] bits, int[] rows, int col)
        {
            // Splits the col bits into chunks of up to 69 and turns each into base-928 digits,
            // most significant first. A full chunk fills 7 codewords, since 2^69 is below 928^7; a
            // partial chunk of k bits uses k / 10 + 1. Output slots move 7 per chunk. For 78 bits
            // this gives 7 codewords, then 9 bits into 1 codeword, returning 8.
            int cnt = 0;
            int i;

            int j = cnt;
            int k, arr_p;
            int l = cnt;
            arr_p = cnt;
            while (j < col)
            {
                // k is the size of this chunk: 69, or whatever is left at the end.
                k = System.Math.Min(col - j, 69);
                l += i = k / 10 + 1;
                for (int m = 0; m < i; m++)
                {
                    // Clears this chunk's slots so the sums start from zero.
                    rows[arr_p + m] = 0;
                }
                for (int m = 0; m < k; m++)
                {
                    // Bit j + k - m - 1 carries weight 2^m within the chunk, so its precomputed
                    // base-928 digits are added into the last i slots. Column n + 7 - i of _pwr928
                    // aligns the low digits.
                    if (getBit(bits, j + k - m - 1))
                    {
                        for (int n = 0; n < i; n++)
                        {
                            rows[arr_p + n] += _pwr928[m, n + 7 - i];
                        }
                    }
                }
                // Carries are pushed up from the least significant slot so every slot except the
                // first ends below 928. A 10-bit chunk of all ones, 1023, ends as 1 and 95.
                for (int m = i - 1; m > 0; m--)
                {
                    rows[arr_p + m - 1] += rows[arr_p + m] / 928;
                    rows[arr_p + m] = rows[arr_p + m] % 928;
                }
                j += 69;
                arr_p += 7;
            }
            // l sums the codewords of all chunks, giving the data codeword count.
            return l;
        }

        /// <summary>
        /// Encodes the AI 90 data in Numeric, Alphanumeric and Alpha modes
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="pByte"></param>
        /// <param name="nBytes"></param>
        /// <param name="digitSequence"></param>
        /// <returns></returns>
        private bool data_encode_alphanumeric(int pos, byte[] pByte, ref int nBytes, bool digitSequence)
        {
            // AI 90 counterpart of the general pass. Numeric and alphanumeric mode follow the same
            // rules, and alpha mode is handled here instead of ISO 646. A final FNC1 in numeric
            // mode is consumed silently with hasEOB set. digitSequence lets alpha mode drop a
            // closing FNC1 when too little room remains.
            bool hasEOB = false;
            int remaining = pByte.Length - pos;
            while (remaining > 0)
            {
                byte c = pByte[pos];
                switch (encMode)
                {
                    //Numeric mode
                    case Gs1CompositeEncoder.ENC_MODE.Numeric:
                        //Last character
                        if (remaining == 1)
                        {
                            // Same last-digit handling as the general pass, plus the FNC1 case
                            // below.
                            if (IsDigit(c) && c != FNC1)
                            {
                                nBytes = ccaVariant(column, bitLength);
                                int remain = nBytes - bitLength;
                                if ((remain >= 4) && (remain <= 6))
                                {
                                    int D = c - 0x30 + 1;
                                    this.data_encode_num(D, 4);

                                    // pad the remaining bits with zeros
                                    this.data_encode_num(0, (remain - 4));
                                }
                                else if (remain >= 7)
                                {
                                    int N = 11 * (c - 0x30) + 10 + 8;
                                    this.data_encode_num(N, 7);
                                }
                                else
                                {
                                    nBytes = ccaVariant(column, bitLength + 4);
                                    int N = 11 * (c - 0x30) + 10 + 8;
                                    this.data_encode_num(N, 7);
                                }
                                pos++;
                            }
                            else if (c == FNC1)
                            {
                                // hasEOB tells CodeConv that the separator after the AI 90 data
                                // was not written.
                                hasEOB = true;
                                pos++;
                            }
                            else
                            {
                                this.data_encode_num(0, 4);
                                this.encMode = Gs1CompositeEncoder.ENC_MODE.Alphanumeric;
                            }
                        }
                        else
                        {
                            //tag of 2 characters replaced as N when there are 2 next numbers there
                            if ((IsDigit(c)) && (IsDigit(pByte[pos + 1])))
                            {
                                // Same digit pairing as the general pass.
                                if (!(c == FNC1 && pByte[pos + 1] == FNC1))
                                {
                                    int i = (c == FNC1) ? 10 : c - 0x30;
                                    pos++;
                                    c = pByte[pos];
                                    int j = (c == FNC1) ? 10 : c - 0x30;
                                    pos++;
                                    int N = 11 * i + j + 8;
                                    this.data_encode_num(N, 7);
                                }
                                else
                                {
                                    this.data_encode_num(0, 4);
                                    this.encMode = Gs1CompositeEncoder.ENC_MODE.Alphanumeric;
                                }
                            }
                            else
                            {
                                //tag of Alphanumeric (= 0000)
                                this.data_encode_num(0, 4);
                                this.encMode = Gs1CompositeEncoder.ENC_MODE.Alphanumeric;
                            }

                        }
                        break;
                    case Gs1CompositeEncoder.ENC_MODE.Alphanumeric:
                        // Same alphanumeric rules as the general pass.
                        if (c == FNC1)
                        {
                            //	Numeric (= 01111)
                            this.data_encode_num(0xf, 5);
                            this.encMode = Gs1CompositeEncoder.ENC_MODE.Numeric;

                            pos++;
                        }
                        else if ((0x30 <= c) && (c <= 0x39))
                        {
                            //change Numeric when there are 6 next Numbers in Alphanumeric, or change Numeric when there are 4 next Numbers at the end
                            int i = pos + 1;
                            while ((i < pByte.Length) && (IsDigit(pByte[i])))
                            {
                                i++;
                            }
                            if ((i - pos >= 6) || ((i - pos >= 4) && (i == pByte.Length)))
                            {
                                this.data_encode_num(0, 3);
                                this.encMode = Gs1CompositeEncoder.ENC_MODE.Numeric;
                            }
                            else
                            {
                                this.data_encode_num(c - 0x30 + 5, 5);
                                pos++;
                            }
                        }
                        else if ((0x41 <= c) && (c <= 0x5A))
                        {
                            this.data_encode_num(c - 0x41 + 32, 6);
                            pos++;
                        }
                        else if (ONLY_ISO646.IndexOf((char)c) != -1)
                        {
                            //Change ISO/IEC 646 only
                            this.data_encode_num(4, 5);
                            this.encMode = Gs1CompositeEncoder.ENC_MODE.ISO646;
                        }
                        else
                        {
                            int i = "*,-./".IndexOf((char)c);
                            if ((i != -1))
                            {
                                this.data_encode_num(i + 58, 6);
                            }
                            pos++;
                        }
                        break;
                    case Gs1CompositeEncoder.ENC_MODE.Alpha:
                        // Alpha mode: digits go as c + 4 in 6 bits, so 0 gives 52, and capitals go
                        // as 0 to 25 in 5 bits. Every byte is consumed; a byte that is neither of
                        // these nor FNC1 writes nothing.
                        if ((0x30 <= c) && (c <= 0x39))
                        {   //Numeric
                            this.data_encode_num(c + 4, 6);
                        }
                        if ((0x41 <= c) && (c <= 0x5A))
                        {
                            //Capital
                            this.data_encode_num(c - 65, 5);
                        }

                        if (c == FNC1)
                        {   //FNC1
                            // When digitSequence is true and fewer than 5 bits remain before the
                            // current size, the FNC1 is dropped without bits.
                            if (digitSequence)
                            {
                                nBytes = ccaVariant(column, bitLength);
                                if ((nBytes - bitLength) < 5)
                                {
                                    pos++;
                                    break;
                                }
                            }

                            // Otherwise 11111 ends alpha mode and switches to numeric.
                            this.data_encode_num(31, 5);
                            this.encMode = Gs1CompositeEncoder.ENC_MODE.Numeric;
                        }
                        pos++;
                        break;
                }
                remaining = pByte.Length - pos;
            }
            return hasEOB;
        }

        /// <summary>
        /// Identifies if the value is a numeral
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private bool IsDigit(byte ch)
        {
            // FNC1 counts as a digit so it can pair with a digit in numeric mode as value 10.
            return ((48 <= ch && 57 >= ch) || ch == FNC1);
        }

        /// <summary>
        /// Encodes the data in the bit_pos position
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length"></param>
        private void data_encode_num(int data, int length)
        {
            // Appends the low length bits of data at bitLength, most significant first, assuming
            // data fits in length bits. pos is the word being filled and bit is the number of free
            // bits in it. Bits are ORed in, so the buffer must start at zero. With bitLength 14
            // and the 5 bits 10110, 10 fills the last two bits of word 0, then 110 goes to the top
            // of word 1.
            int pos = bitLength / 16;
            int bit = 16 - (bitLength % 16);

            bitLength += length;

            while (length > 0)
            {
                // A negative put_length means everything left fits in this word, so data is
                // shifted left to its place. Otherwise the top bits are shifted down to fill the
                // word.
                int put_length = length - bit;
                // Writing at or past the 197th word raises TooBigValue.
                if (pos >= bitBuffer.Length)
                    throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);

                bitBuffer[pos] |= ((put_length < 0) ? data << -put_length : data >> put_length) & 0xffff;
                length -= bit;
                bit = 16;
                pos++;
            }
        }

        private static void initPwr928()
        {
            // Fills _pwr928 row m with 2^m as seven base-928 digits, index 6 least significant.
            // Row 0 is 1 at index 6, and each later row doubles the previous one, carrying from
            // index 6 up to index 0, so row 10 holds 1 and 96.
            int val, init_val, loop;
            var a2 = new int[7];
            a2[6] = 1;
            for (val = 5; val >= 0; val--)
            {
                a2[val] = 0;
            }
            for (val = 0; val < 7; val++)
            {
                _pwr928[0, val] = a2[val];
            }

            init_val = 1;
            while (init_val < 69)
            {
                loop = 0;
                for (val = 6; val >= 1; val--)
                {
                    loop = 2 * a2[val] + (loop / 928);
                    _pwr928[init_val, val] = a2[val] = (loop % 928) & 0xffff;
                }
                _pwr928[init_val, 0] = a2[0] = (2 * a2[0] + (loop / 928)) & 0xffff;
                init_val++;
            }
        }

        /// <summary>
        /// Reads one bit of the bit stream
        /// </summary>
        /// <param name="bits"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        private bool getBit(int[] bits, int col)
        {
            // Reads bit col of the stream with the same layout data_encode_num writes: word col /
            // 16, mask 0x8000 >> (col % 16).
            return (((bits[(col >> 4)] & (0x8000 >> (col & 0xf))) != 0) ? true : false);
        }

        /// <summary>
        /// Set through the Encoding property and used for every string-to-byte conversion.
        /// </summary>
        private System.Text.Encoding encoding;
        /// <summary>
        /// Byte the encode passes treat as FNC1 when comparing encoded bytes.
        /// </summary>
        protected const byte FNC1 = 0xf0;

        /// <summary>
        /// Data codewords from ccaConv followed by check codewords from ccaEncode; DrawBar reads
        /// them in order.
        /// </summary>
        private int[] codewords;
        /// <summary>
        /// Variant index from 0 to 16, set by ccaEncode and used by DrawBar to index aRAPTable.
        /// </summary>
        private int variant;
        /// <summary>
        /// Number of bits written to bitBuffer so far, which the size choices and padding are based
        /// on.
        /// </summary>
        private int bitLength;

        /// <summary>
        /// Lookup table of the CC-A variants: row counts, error correction codeword counts and coefficient offsets, 17 entries each.
        /// </summary>
        private static int[] ccaVariants = new int[] { 5,
                                               6,
                                               7,
                                               8,
                                               9,
                                               10,
                                               12,
                                               4,
                                               5,
                                               6,
                                               7,
                                               8,
                                               3,
                                               4,
                                               5,
                                               6,
                                               7,
                                               4,
                                               4,
                                               5,
                                               5,
                                               6,
                                               6,
                                               7,
                                               4,
                                               5,
                                               6,
                                               7,
                                               7,
                                               4,
                                               5,
                                               6,
                                               7,
                                               8,
                                               0,
                                               0,
                                               4,
                                               4,
                                               9,
                                               9,
                                               15,
                                               0,
                                               4,
                                               9,
                                               15,
                                               15,
                                               0,
                                               4,
                                               9,
                                               15,
                                               22 };

        /// <summary>
        /// Row m holds 2^m in base 928 for m from 0 to 68. The static constructor fills it and
        /// ccaConv reads it.
        /// </summary>
        private static int[,] _pwr928 = new int[69, 7];

        /// <summary>
        /// Contains coefficents for the generating charateres for the checksum.
        /// </summary>
        private static int[] ccaCoeffs = new int[] { 522,
                                              568,
                                              723,
                                              809,
                                              427,
                                              919,
                                              460,
                                              155,
                                              566,
                                              861,
                                              285,
                                              19,
                                              803,
                                              17,
                                              766,
                                              76,
                                              925,
                                              537,
                                              597,
                                              784,
                                              691,
                                              437,
                                              237,
                                              308,
                                              436,
                                              284,
                                              646,
                                              653,
                                              428,
                                              379 };

        /// <summary>
        /// Start row address patterns (left, centre, right) and cluster offsets of each variant
        /// </summary>
        private static int[] aRAPTable = new int[] { 39,
                                             1,
                                             32,
                                             8,
                                             14,
                                             43,
                                             20,
                                             11,
                                             1,
                                             5,
                                             15,
                                             21,
                                             40,
                                             43,
                                             46,
                                             34,
                                             29,
                                             0,
                                             0,
                                             0,
                                             0,
                                             0,
                                             0,
                                             0,
                                             43,
                                             33,
                                             37,
                                             47,
                                             1,
                                             20,
                                             23,
                                             26,
                                             14,
                                             9, 19,
                                             33,
                                             12,
                                             40,
                                             46,
                                             23,
                                             52,
                                             23,
                                             13,
                                             17,
                                             27,
                                             33,
                                             52,
                                             3,
                                             6,
                                             46,
                                             41,
                                             6,
                                             0,
                                             3,
                                             3,
                                             3,
                                             0,
                                             3,
                                             3,
                                             0,
                                             3,
                                             6,
                                             6,
                                             0,
                                             0,
                                             0,
                                             0,
                                             3 };

        /// <summary>
        /// Left and right row patterns of 10 modules each, read from bit 9 down. DrawBar starts
        /// from the aRAPTable indices and wraps from 52 back to 1.
        /// </summary>
        private static uint[] RAPLR = new uint[] { 0u, 802u, 930u, 946u, 818u, 882u, 890u, 826u, 954u, 922u, 986u, 970u, 906u, 778u, 794u, 786u, 914u, 978u, 982u, 980u, 916u, 948u, 932u, 934u, 942u, 940u, 936u, 808u, 812u, 814u, 806u, 822u, 950u, 918u, 790u, 788u, 820u, 884u, 868u, 870u, 878u, 876u, 872u, 840u, 856u, 860u, 862u, 846u, 844u, 836u, 838u, 834u, 866u };
        /// <summary>
        /// Center row patterns in the same layout, drawn only when the symbol has 3 or 4 columns.
        /// </summary>
        private static uint[] RAPC = new uint[] { 0u, 718u, 590u, 622u, 558u, 550u, 566u, 534u, 530u, 538u, 570u, 562u, 546u, 610u, 626u, 634u, 762u, 754u, 758u, 630u, 628u, 612u, 614u, 582u, 578u, 706u, 738u, 742u, 740u, 748u, 620u, 556u, 552u, 616u, 744u, 712u, 716u, 708u, 710u, 646u, 654u, 652u, 668u, 664u, 696u, 688u, 656u, 720u, 592u, 600u, 604u, 732u, 734u };

        //Bar and space patterns of the three clusters, indexed by codeword value.
        private static uint[][] CODEMAP_Datas = new uint[][] {
            new uint[] { 120256u, 125680u, 128380u, 120032u, 125560u, 128318u, 108736u, 119920u, 108640u, 86080u, 108592u, 86048u, 110016u, 120560u, 125820u, 109792u, 120440u, 125758u, 88256u, 109680u, 88160u, 89536u, 110320u, 120700u, 89312u, 110200u, 120638u, 89200u, 110140u, 89840u, 110460u, 89720u, 110398u, 89980u, 128506u, 119520u, 125304u, 128190u, 107712u, 119408u, 125244u, 107616u, 119352u, 84032u, 107568u, 119324u, 84000u, 107544u, 83984u, 108256u, 119672u, 125374u, 85184u, 108144u, 119612u, 85088u, 108088u, 119582u, 85040u, 108060u, 85728u, 108408u, 119742u, 85616u, 108348u, 85560u, 108318u, 85880u, 108478u, 85820u, 85790u, 107200u, 119152u, 125116u, 107104u, 119096u, 125086u, 83008u, 107056u, 119068u, 82976u, 107032u, 82960u, 82952u, 83648u, 107376u, 119228u, 83552u, 107320u, 119198u, 83504u, 107292u, 83480u, 83468u, 83824u, 107452u, 83768u, 107422u, 83740u, 83900u, 106848u, 118968u, 125022u, 82496u, 106800u, 118940u, 82464u, 106776u, 118926u, 82448u, 106764u, 82440u, 106758u, 82784u, 106936u, 119006u, 82736u, 106908u, 82712u, 106894u, 82700u, 82694u, 106974u, 82830u, 82240u, 106672u, 118876u, 82208u, 106648u, 118862u, 82192u, 106636u, 82184u, 106630u, 82180u, 82352u, 82328u, 82316u, 82080u, 118830u, 106572u, 106566u, 82050u, 117472u, 124280u, 127678u, 103616u, 117360u, 124220u, 103520u, 117304u, 124190u, 75840u, 103472u, 75808u, 104160u, 117624u, 124350u, 76992u, 104048u, 117564u, 76896u, 103992u, 76848u, 76824u, 77536u, 104312u, 117694u, 77424u, 104252u, 77368u, 77340u, 77688u, 104382u, 77628u, 77758u, 121536u, 126320u, 128700u, 121440u, 126264u, 128670u, 111680u, 121392u, 126236u, 111648u, 121368u, 126222u, 111632u, 121356u, 103104u, 117104u, 124092u, 112320u, 103008u, 117048u, 124062u, 112224u, 121656u, 126366u, 93248u, 74784u, 102936u, 117006u, 93216u, 112152u, 93200u, 75456u, 103280u, 117180u, 93888u, 75360u, 103224u, 117150u, 93792u, 112440u, 121758u, 93744u, 75288u, 93720u, 75632u, 103356u, 94064u, 75576u, 103326u, 94008u, 112542u, 93980u, 75708u, 94140u, 75678u, 94110u, 121184u, 126136u, 128606u, 111168u, 121136u, 126108u, 111136u, 121112u, 126094u, 111120u, 121100u, 111112u, 111108u, 102752u, 116920u, 123998u, 111456u, 102704u, 116892u, 91712u, 74272u, 121244u, 116878u, 91680u, 74256u, 102668u, 91664u, 111372u, 102662u, 74244u, 74592u, 102840u, 116958u, 92000u, 74544u, 102812u, 91952u, 111516u, 102798u, 91928u, 74508u, 74502u, 74680u, 102878u, 92088u, 74652u, 92060u, 74638u, 92046u, 92126u, 110912u, 121008u, 126044u, 110880u, 120984u, 126030u, 110864u, 120972u, 110856u, 120966u, 110852u, 110850u, 74048u, 102576u, 116828u, 90944u, 74016u, 102552u, 116814u, 90912u, 111000u, 121038u, 90896u, 73992u, 102534u, 90888u, 110982u, 90884u, 74160u, 102620u, 91056u, 74136u, 102606u, 91032u, 111054u, 91020u, 74118u, 91014u, 91100u, 91086u, 110752u, 120920u, 125998u, 110736u, 120908u, 110728u, 120902u, 110724u, 110722u, 73888u, 102488u, 116782u, 90528u, 73872u, 102476u, 90512u, 110796u, 102470u, 90504u, 73860u, 90500u, 73858u, 73944u, 90584u, 90572u, 90566u, 120876u, 120870u, 110658u, 102444u, 73800u, 90312u, 90308u, 90306u, 101056u, 116080u, 123580u, 100960u, 116024u, 70720u, 100912u, 115996u, 70688u, 100888u, 70672u, 70664u, 71360u, 101232u, 116156u, 71264u, 101176u, 116126u, 71216u, 101148u, 71192u, 71180u, 71536u, 101308u, 71480u, 101278u, 71452u, 71612u, 71582u, 118112u, 124600u, 127838u, 105024u, 118064u, 124572u, 104992u, 118040u, 124558u, 104976u, 118028u, 104968u, 118022u, 100704u, 115896u, 123486u, 105312u, 100656u, 115868u, 79424u, 70176u, 118172u, 115854u, 79392u, 105240u, 100620u, 79376u, 70152u, 79368u, 70496u, 100792u, 115934u, 79712u, 70448u, 118238u, 79664u, 105372u, 100750u, 79640u, 70412u, 79628u, 70584u, 100830u, 79800u, 70556u, 79772u, 70542u, 70622u, 79838u, 122176u, 126640u, 128860u, 122144u, 126616u, 128846u, 122128u, 126604u, 122120u, 126598u, 122116u, 104768u, 117936u, 124508u, 113472u, 104736u, 126684u, 124494u, 113440u, 122264u, 126670u, 113424u, 104712u, 117894u, 113416u, 122246u, 104706u, 69952u, 100528u, 115804u, 78656u, 69920u, 100504u, 115790u, 96064u, 78624u, 104856u, 117966u, 96032u, 113560u, 122318u, 100486u, 96016u, 78600u, 104838u, 96008u, 69890u, 70064u, 100572u, 78768u, 70040u, 100558u, 96176u, 78744u, 104910u, 96152u, 113614u, 70022u, 78726u, 70108u, 78812u, 70094u, 96220u, 78798u, 122016u, 126552u, 128814u, 122000u, 126540u, 121992u, 126534u, 121988u, 121986u, 104608u, 117848u, 124462u, 113056u, 104592u, 126574u, 113040u, 122060u, 117830u, 113032u, 104580u, 113028u, 104578u, 113026u, 69792u, 100440u, 115758u, 78240u, 69776u, 100428u, 95136u, 78224u, 104652u, 100422u, 95120u, 113100u, 69764u, 95112u, 78212u, 69762u, 78210u, 69848u, 100462u, 78296u, 69836u, 95192u, 78284u, 69830u, 95180u, 78278u, 69870u, 95214u, 121936u, 126508u, 121928u, 126502u, 121924u, 121922u, 104528u, 117804u, 112848u, 104520u, 117798u, 112840u, 121958u, 112836u, 104514u, 112834u, 69712u, 100396u, 78032u, 69704u, 100390u, 94672u, 78024u, 104550u, 94664u, 112870u, 69698u, 94660u, 78018u, 94658u, 78060u, 94700u, 94694u, 126486u, 121890u, 117782u, 104484u, 104482u, 69672u, 77928u, 94440u, 69666u, 77922u, 99680u, 68160u, 99632u, 68128u, 99608u, 115342u, 68112u, 99596u, 68104u, 99590u, 68448u, 99768u, 115422u, 68400u, 99740u, 68376u, 99726u, 68364u, 68358u, 68536u, 99806u, 68508u, 68494u, 68574u, 101696u, 116400u, 123740u, 101664u, 116376u, 101648u, 116364u, 101640u, 116358u, 101636u, 67904u, 99504u, 115292u, 72512u, 67872u, 116444u, 115278u, 72480u, 101784u, 116430u, 72464u, 67848u, 99462u, 72456u, 101766u, 67842u, 68016u, 99548u, 72624u, 67992u, 99534u, 72600u, 101838u, 72588u, 67974u, 68060u, 72668u, 68046u, 72654u, 118432u, 124760u, 127918u, 118416u, 124748u, 118408u, 124742u, 118404u, 118402u, 101536u, 116312u, 105888u, 101520u, 116300u, 105872u, 118476u, 116294u, 105864u, 101508u, 105860u, 101506u, 105858u, 67744u, 99416u, 72096u, 67728u, 116334u, 80800u, 72080u, 101580u, 99398u, 80784u, 105932u, 67716u, 80776u, 72068u, 67714u, 72066u, 67800u, 99438u, 72152u, 67788u, 80856u, 72140u, 67782u, 80844u, 72134u, 67822u, 72174u, 80878u, 126800u, 128940u, 126792u, 128934u, 126788u, 126786u, 118352u, 124716u, 122576u, 126828u, 124710u, 122568u, 126822u, 122564u, 118338u, 122562u, 101456u, 116268u, 105680u, 101448u, 116262u, 114128u, 105672u, 118374u, 114120u, 122598u, 101442u, 114116u, 105666u, 114114u, 67664u, 99372u, 71888u, 67656u, 99366u, 80336u, 71880u, 101478u, 97232u, 80328u, 105702u, 67650u, 97224u, 114150u, 71874u, 97220u, 67692u, 71916u, 67686u, 80364u, 71910u, 97260u, 80358u, 97254u, 126760u, 128918u, 126756u, 126754u, 118312u, 124694u, 122472u, 126774u, 122468u, 118306u, 122466u, 101416u, 116246u, 105576u, 101412u, 113896u, 105572u, 101410u, 113892u, 105570u, 113890u, 67624u, 99350u, 71784u, 101430u, 80104u, 71780u, 67618u, 96744u, 80100u, 71778u, 96740u, 80098u, 96738u, 71798u, 96758u, 126738u, 122420u, 122418u, 105524u, 113780u, 113778u, 71732u, 79988u, 96500u, 96498u, 66880u, 66848u, 98968u, 66832u, 66824u, 66820u, 66992u, 66968u, 66956u, 66950u, 67036u, 67022u, 100000u, 99984u, 115532u, 99976u, 115526u, 99972u, 99970u, 66720u, 98904u, 69024u, 100056u, 98892u, 69008u, 100044u, 69000u, 100038u, 68996u, 66690u, 68994u, 66776u, 98926u, 69080u, 100078u, 69068u, 66758u, 69062u, 66798u, 69102u, 116560u, 116552u, 116548u, 116546u, 99920u, 102096u, 116588u, 115494u, 102088u, 116582u, 102084u, 99906u, 102082u, 66640u, 68816u, 66632u, 98854u, 73168u, 68808u, 66628u, 73160u, 68804u, 66626u, 73156u, 68802u, 66668u, 68844u, 66662u, 73196u, 68838u, 73190u, 124840u, 124836u, 124834u, 116520u, 118632u, 124854u, 118628u, 116514u, 118626u, 99880u, 115478u, 101992u, 116534u, 106216u, 101988u, 99874u, 106212u, 101986u, 106210u, 66600u, 98838u, 68712u, 99894u, 72936u, 68708u, 66594u, 81384u, 72932u, 68706u, 81380u, 72930u, 66614u, 68726u, 72950u, 81398u, 128980u, 128978u, 124820u, 126900u, 124818u, 126898u, 116500u, 118580u, 116498u, 122740u, 118578u, 122738u, 99860u, 101940u, 99858u, 106100u, 101938u, 114420u },
            new uint[] { 128352u, 129720u, 125504u, 128304u, 129692u, 125472u, 128280u, 129678u, 125456u, 128268u, 125448u, 128262u, 125444u, 125792u, 128440u, 129758u, 120384u, 125744u, 128412u, 120352u, 125720u, 128398u, 120336u, 125708u, 120328u, 125702u, 120324u, 120672u, 125880u, 128478u, 110144u, 120624u, 125852u, 110112u, 120600u, 125838u, 110096u, 120588u, 110088u, 120582u, 110084u, 110432u, 120760u, 125918u, 89664u, 110384u, 120732u, 89632u, 110360u, 120718u, 89616u, 110348u, 89608u, 110342u, 89952u, 110520u, 120798u, 89904u, 110492u, 89880u, 110478u, 89868u, 90040u, 110558u, 90012u, 89998u, 125248u, 128176u, 129628u, 125216u, 128152u, 129614u, 125200u, 128140u, 125192u, 128134u, 125188u, 125186u, 119616u, 125360u, 128220u, 119584u, 125336u, 128206u, 119568u, 125324u, 119560u, 125318u, 119556u, 119554u, 108352u, 119728u, 125404u, 108320u, 119704u, 125390u, 108304u, 119692u, 108296u, 119686u, 108292u, 108290u, 85824u, 108464u, 119772u, 85792u, 108440u, 119758u, 85776u, 108428u, 85768u, 108422u, 85764u, 85936u, 108508u, 85912u, 108494u, 85900u, 85894u, 85980u, 85966u, 125088u, 128088u, 129582u, 125072u, 128076u, 125064u, 128070u, 125060u, 125058u, 119200u, 125144u, 128110u, 119184u, 125132u, 119176u, 125126u, 119172u, 119170u, 107424u, 119256u, 125166u, 107408u, 119244u, 107400u, 119238u, 107396u, 107394u, 83872u, 107480u, 119278u, 83856u, 107468u, 83848u, 107462u, 83844u, 83842u, 83928u, 107502u, 83916u, 83910u, 83950u, 125008u, 128044u, 125000u, 128038u, 124996u, 124994u, 118992u, 125036u, 118984u, 125030u, 118980u, 118978u, 106960u, 119020u, 106952u, 119014u, 106948u, 106946u, 82896u, 106988u, 82888u, 106982u, 82884u, 82882u, 82924u, 82918u, 124968u, 128022u, 124964u, 124962u, 118888u, 124982u, 118884u, 118882u, 106728u, 118902u, 106724u, 106722u, 82408u, 106742u, 82404u, 82402u, 124948u, 124946u, 118836u, 118834u, 106612u, 106610u, 124224u, 127664u, 129372u, 124192u, 127640u, 129358u, 124176u, 127628u, 124168u, 127622u, 124164u, 124162u, 117568u, 124336u, 127708u, 117536u, 124312u, 127694u, 117520u, 124300u, 117512u, 124294u, 117508u, 117506u, 104256u, 117680u, 124380u, 104224u, 117656u, 124366u, 104208u, 117644u, 104200u, 117638u, 104196u, 104194u, 77632u, 104368u, 117724u, 77600u, 104344u, 117710u, 77584u, 104332u, 77576u, 104326u, 77572u, 77744u, 104412u, 77720u, 104398u, 77708u, 77702u, 77788u, 77774u, 128672u, 129880u, 93168u, 128656u, 129868u, 92664u, 128648u, 129862u, 92412u, 128644u, 128642u, 124064u, 127576u, 129326u, 126368u, 124048u, 129902u, 126352u, 128716u, 127558u, 126344u, 124036u, 126340u, 124034u, 126338u, 117152u, 124120u, 127598u, 121760u, 117136u, 124108u, 121744u, 126412u, 124102u, 121736u, 117124u, 121732u, 117122u, 121730u, 103328u, 117208u, 124142u, 112544u, 103312u, 117196u, 112528u, 121804u, 117190u, 112520u, 103300u, 112516u, 103298u, 112514u, 75680u, 103384u, 117230u, 94112u, 75664u, 103372u, 94096u, 112588u, 103366u, 94088u, 75652u, 94084u, 75650u, 75736u, 103406u, 94168u, 75724u, 94156u, 75718u, 94150u, 75758u, 128592u, 129836u, 91640u, 128584u, 129830u, 91388u, 128580u, 91262u, 128578u, 123984u, 127532u, 126160u, 123976u, 127526u, 126152u, 128614u, 126148u, 123970u, 126146u, 116944u, 124012u, 121296u, 116936u, 124006u, 121288u, 126182u, 121284u, 116930u, 121282u, 102864u, 116972u, 111568u, 102856u, 116966u, 111560u, 121318u, 111556u, 102850u, 111554u, 74704u, 102892u, 92112u, 74696u, 102886u, 92104u, 111590u, 92100u, 74690u, 92098u, 74732u, 92140u, 74726u, 92134u, 128552u, 129814u, 90876u, 128548u, 90750u, 128546u, 123944u, 127510u, 126056u, 128566u, 126052u, 123938u, 126050u, 116840u, 123958u, 121064u, 116836u, 121060u, 116834u, 121058u, 102632u, 116854u, 111080u, 121078u, 111076u, 102626u, 111074u, 74216u, 102646u, 91112u, 74212u, 91108u, 74210u, 91106u, 74230u, 91126u, 128532u, 90494u, 128530u, 123924u, 126004u, 123922u, 126002u, 116788u, 120948u, 116786u, 120946u, 102516u, 110836u, 102514u, 110834u, 73972u, 90612u, 73970u, 90610u, 128522u, 123914u, 125978u, 116762u, 120890u, 102458u, 110714u, 123552u, 127320u, 129198u, 123536u, 127308u, 123528u, 127302u, 123524u, 123522u, 116128u, 123608u, 127342u, 116112u, 123596u, 116104u, 123590u, 116100u, 116098u, 101280u, 116184u, 123630u, 101264u, 116172u, 101256u, 116166u, 101252u, 101250u, 71584u, 101336u, 116206u, 71568u, 101324u, 71560u, 101318u, 71556u, 71554u, 71640u, 101358u, 71628u, 71622u, 71662u, 127824u, 129452u, 79352u, 127816u, 129446u, 79100u, 127812u, 78974u, 127810u, 123472u, 127276u, 124624u, 123464u, 127270u, 124616u, 127846u, 124612u, 123458u, 124610u, 115920u, 123500u, 118224u, 115912u, 123494u, 118216u, 124646u, 118212u, 115906u, 118210u, 100816u, 115948u, 105424u, 100808u, 115942u, 105416u, 118246u, 105412u, 100802u, 105410u, 70608u, 100844u, 79824u, 70600u, 100838u, 79816u, 105446u, 79812u, 70594u, 79810u, 70636u, 79852u, 70630u, 79846u, 129960u, 95728u, 113404u, 129956u, 95480u, 113278u, 129954u, 95356u, 95294u, 127784u, 129430u, 78588u, 128872u, 129974u, 95996u, 78462u, 128868u, 127778u, 95870u, 128866u, 123432u, 127254u, 124520u, 123428u, 126696u, 128886u, 123426u, 126692u, 124514u, 126690u, 115816u, 123446u, 117992u, 115812u, 122344u, 117988u, 115810u, 122340u, 117986u, 122338u, 100584u, 115830u, 104936u, 100580u, 113640u, 104932u, 100578u, 113636u, 104930u, 113634u, 70120u, 100598u, 78824u, 70116u, 96232u, 78820u, 70114u, 96228u, 78818u, 96226u, 70134u, 78838u, 129940u, 94968u, 113022u, 129938u, 94844u, 94782u, 127764u, 78206u, 128820u, 127762u, 95102u, 128818u, 123412u, 124468u, 123410u, 126580u, 124466u, 126578u, 115764u, 117876u, 115762u, 122100u, 117874u, 122098u, 100468u, 104692u, 100466u, 113140u, 104690u, 113138u, 69876u, 78324u, 69874u, 95220u, 78322u, 95218u, 129930u, 94588u, 94526u, 127754u, 128794u, 123402u, 124442u, 126522u, 115738u, 117818u, 121978u, 100410u, 104570u, 112890u, 69754u, 78074u, 94714u, 94398u, 123216u, 127148u, 123208u, 127142u, 123204u, 123202u, 115408u, 123244u, 115400u, 123238u, 115396u, 115394u, 99792u, 115436u, 99784u, 115430u, 99780u, 99778u, 68560u, 99820u, 68552u, 99814u, 68548u, 68546u, 68588u, 68582u, 127400u, 129238u, 72444u, 127396u, 72318u, 127394u, 123176u, 127126u, 123752u, 123172u, 123748u, 123170u, 123746u, 115304u, 123190u, 116456u, 115300u, 116452u, 115298u, 116450u, 99560u, 115318u, 101864u, 99556u, 101860u, 99554u, 101858u, 68072u, 99574u, 72680u, 68068u, 72676u, 68066u, 72674u, 68086u, 72694u, 129492u, 80632u, 105854u, 129490u, 80508u, 80446u, 127380u, 72062u, 127924u, 127378u, 80766u, 127922u, 123156u, 123700u, 123154u, 124788u, 123698u, 124786u, 115252u, 116340u, 115250u, 118516u, 116338u, 118514u, 99444u, 101620u, 99442u, 105972u, 101618u, 105970u, 67828u, 72180u, 67826u, 80884u, 72178u, 80882u, 97008u, 114044u, 96888u, 113982u, 96828u, 96798u, 129482u, 80252u, 130010u, 97148u, 80190u, 97086u, 127370u, 127898u, 128954u, 123146u, 123674u, 124730u, 126842u, 115226u, 116282u, 118394u, 122618u, 99386u, 101498u, 105722u, 114170u, 67706u, 71930u, 80378u, 96632u, 113854u, 96572u, 96542u, 80062u, 96702u, 96444u, 96414u, 96350u, 123048u, 123044u, 123042u, 115048u, 123062u, 115044u, 115042u, 99048u, 115062u, 99044u, 99042u, 67048u, 99062u, 67044u, 67042u, 67062u, 127188u, 68990u, 127186u, 123028u, 123316u, 123026u, 123314u, 114996u, 115572u, 114994u, 115570u, 98932u, 100084u, 98930u, 100082u, 66804u, 69108u, 66802u, 69106u, 129258u, 73084u, 73022u, 127178u, 127450u, 123018u, 123290u, 123834u, 114970u, 115514u, 116602u, 98874u, 99962u, 102138u, 66682u, 68858u, 73210u, 81272u, 106174u, 81212u, 81182u, 72894u, 81342u, 97648u, 114364u, 97592u, 114334u, 97564u, 97550u, 81084u, 97724u, 81054u, 97694u, 97464u, 114270u, 97436u, 97422u, 80990u, 97502u, 97372u, 97358u, 97326u, 114868u, 114866u, 98676u, 98674u, 66292u, 66290u, 123098u, 114842u, 115130u, 98618u, 99194u, 66170u, 67322u, 69310u, 73404u, 73374u, 81592u, 106334u, 81564u, 81550u, 73310u, 81630u, 97968u, 114524u, 97944u, 114510u, 97932u, 97926u, 81500u, 98012u, 81486u, 97998u, 97880u, 114478u, 97868u, 97862u, 81454u, 97902u, 97836u, 97830u, 69470u, 73564u, 73550u, 81752u, 106414u, 81740u, 81734u, 73518u, 81774u, 81708u, 81702u },
            new uint[] { 109536u, 120312u, 86976u, 109040u, 120060u, 86496u, 108792u, 119934u, 86256u, 108668u, 86136u, 129744u, 89056u, 110072u, 129736u, 88560u, 109820u, 129732u, 88312u, 109694u, 129730u, 88188u, 128464u, 129772u, 89592u, 128456u, 129766u, 89340u, 128452u, 89214u, 128450u, 125904u, 128492u, 125896u, 128486u, 125892u, 125890u, 120784u, 125932u, 120776u, 125926u, 120772u, 120770u, 110544u, 120812u, 110536u, 120806u, 110532u, 84928u, 108016u, 119548u, 84448u, 107768u, 119422u, 84208u, 107644u, 84088u, 107582u, 84028u, 129640u, 85488u, 108284u, 129636u, 85240u, 108158u, 129634u, 85116u, 85054u, 128232u, 129654u, 85756u, 128228u, 85630u, 128226u, 125416u, 128246u, 125412u, 125410u, 119784u, 125430u, 119780u, 119778u, 108520u, 119798u, 108516u, 108514u, 83424u, 107256u, 119166u, 83184u, 107132u, 83064u, 107070u, 83004u, 82974u, 129588u, 83704u, 107390u, 129586u, 83580u, 83518u, 128116u, 83838u, 128114u, 125172u, 125170u, 119284u, 119282u, 107508u, 107506u, 82672u, 106876u, 82552u, 106814u, 82492u, 82462u, 129562u, 82812u, 82750u, 128058u, 125050u, 119034u, 82296u, 106686u, 82236u, 82206u, 82366u, 82108u, 82078u, 76736u, 103920u, 117500u, 76256u, 103672u, 117374u, 76016u, 103548u, 75896u, 103486u, 75836u, 129384u, 77296u, 104188u, 129380u, 77048u, 104062u, 129378u, 76924u, 76862u, 127720u, 129398u, 77564u, 127716u, 77438u, 127714u, 124392u, 127734u, 124388u, 124386u, 117736u, 124406u, 117732u, 117730u, 104424u, 117750u, 104420u, 104418u, 112096u, 121592u, 126334u, 92608u, 111856u, 121468u, 92384u, 111736u, 121406u, 92272u, 111676u, 92216u, 111646u, 92188u, 75232u, 103160u, 117118u, 93664u, 74992u, 103036u, 93424u, 112252u, 102974u, 93304u, 74812u, 93244u, 74782u, 93214u, 129332u, 75512u, 103294u, 129908u, 129330u, 93944u, 75388u, 129906u, 93820u, 75326u, 93758u, 127604u, 75646u, 128756u, 127602u, 94078u, 128754u, 124148u, 126452u, 124146u, 126450u, 117236u, 121844u, 117234u, 121842u, 103412u, 103410u, 91584u, 111344u, 121212u, 91360u, 111224u, 121150u, 91248u, 111164u, 91192u, 111134u, 91164u, 91150u, 74480u, 102780u, 91888u, 74360u, 102718u, 91768u, 111422u, 91708u, 74270u, 91678u, 129306u, 74620u, 129850u, 92028u, 74558u, 91966u, 127546u, 128634u, 124026u, 126202u, 116986u, 121338u, 102906u, 90848u, 110968u, 121022u, 90736u, 110908u, 90680u, 110878u, 90652u, 90638u, 74104u, 102590u, 91000u, 74044u, 90940u, 74014u, 90910u, 74174u, 91070u, 90480u, 110780u, 90424u, 110750u, 90396u, 90382u, 73916u, 90556u, 73886u, 90526u, 90296u, 110686u, 90268u, 90254u, 73822u, 90334u, 90204u, 90190u, 71136u, 101112u, 116094u, 70896u, 100988u, 70776u, 100926u, 70716u, 70686u, 129204u, 71416u, 101246u, 129202u, 71292u, 71230u, 127348u, 71550u, 127346u, 123636u, 123634u, 116212u, 116210u, 101364u, 101362u, 79296u, 105200u, 118140u, 79072u, 105080u, 118078u, 78960u, 105020u, 78904u, 104990u, 78876u, 78862u, 70384u, 100732u, 79600u, 70264u, 100670u, 79480u, 105278u, 79420u, 70174u, 79390u, 129178u, 70524u, 129466u, 79740u, 70462u, 79678u, 127290u, 127866u, 123514u, 124666u, 115962u, 118266u, 100858u, 113376u, 122232u, 126654u, 95424u, 113264u, 122172u, 95328u, 113208u, 122142u, 95280u, 113180u, 95256u, 113166u, 95244u, 78560u, 104824u, 117950u, 95968u, 78448u, 104764u, 95856u, 113468u, 104734u, 95800u, 78364u, 95772u, 78350u, 95758u, 70008u, 100542u, 78712u, 69948u, 96120u, 78652u, 69918u, 96060u, 78622u, 96030u, 70078u, 78782u, 96190u, 94912u, 113008u, 122044u, 94816u, 112952u, 122014u, 94768u, 112924u, 94744u, 112910u, 94732u, 94726u, 78192u, 104636u, 95088u, 78136u, 104606u, 95032u, 113054u, 95004u, 78094u, 94990u, 69820u, 78268u, 69790u, 95164u, 78238u, 95134u, 94560u, 112824u, 121950u, 94512u, 112796u, 94488u, 112782u, 94476u, 94470u, 78008u, 104542u, 94648u, 77980u, 94620u, 77966u, 94606u, 69726u, 78046u, 94686u, 94384u, 112732u, 94360u, 112718u, 94348u, 94342u, 77916u, 94428u, 77902u, 94414u, 94296u, 112686u, 94284u, 94278u, 77870u, 94318u, 94252u, 94246u, 68336u, 99708u, 68216u, 99646u, 68156u, 68126u, 68476u, 68414u, 127162u, 123258u, 115450u, 99834u, 72416u, 101752u, 116414u, 72304u, 101692u, 72248u, 101662u, 72220u, 72206u, 67960u, 99518u, 72568u, 67900u, 72508u, 67870u, 72478u, 68030u, 72638u, 80576u, 105840u, 118460u, 80480u, 105784u, 118430u, 80432u, 105756u, 80408u, 105742u, 80396u, 80390u, 72048u, 101564u, 80752u, 71992u, 101534u, 80696u, 71964u, 80668u, 71950u, 80654u, 67772u, 72124u, 67742u, 80828u, 72094u, 80798u, 114016u, 122552u, 126814u, 96832u, 113968u, 122524u, 96800u, 113944u, 122510u, 96784u, 113932u, 96776u, 113926u, 96772u, 80224u, 105656u, 118366u, 97120u, 80176u, 105628u, 97072u, 114076u, 105614u, 97048u, 80140u, 97036u, 80134u, 97030u, 71864u, 101470u, 80312u, 71836u, 97208u, 80284u, 71822u, 97180u, 80270u, 97166u, 67678u, 71902u, 80350u, 97246u, 96576u, 113840u, 122460u, 96544u, 113816u, 122446u, 96528u, 113804u, 96520u, 113798u, 96516u, 96514u, 80048u, 105564u, 96688u, 80024u, 105550u, 96664u, 113870u, 96652u, 80006u, 96646u, 71772u, 80092u, 71758u, 96732u, 80078u, 96718u, 96416u, 113752u, 122414u, 96400u, 113740u, 96392u, 113734u, 96388u, 96386u, 79960u, 105518u, 96472u, 79948u, 96460u, 79942u, 96454u, 71726u, 79982u, 96494u, 96336u, 113708u, 96328u, 113702u, 96324u, 96322u, 79916u, 96364u, 79910u, 96358u, 96296u, 113686u, 96292u, 96290u, 79894u, 96310u, 66936u, 99006u, 66876u, 66846u, 67006u, 68976u, 100028u, 68920u, 99998u, 68892u, 68878u, 66748u, 69052u, 66718u, 69022u, 73056u, 102072u, 116574u, 73008u, 102044u, 72984u, 102030u, 72972u, 72966u, 68792u, 99934u, 73144u, 68764u, 73116u, 68750u, 73102u, 66654u, 68830u, 73182u, 81216u, 106160u, 118620u, 81184u, 106136u, 118606u, 81168u, 106124u, 81160u, 106118u, 81156u, 81154u, 72880u, 101980u, 81328u, 72856u, 101966u, 81304u, 106190u, 81292u, 72838u, 81286u, 68700u, 72924u, 68686u, 81372u, 72910u, 81358u, 114336u, 122712u, 126894u, 114320u, 122700u, 114312u, 122694u, 114308u, 114306u, 81056u, 106072u, 118574u, 97696u, 81040u, 106060u, 97680u, 114380u, 106054u, 97672u, 81028u, 97668u, 81026u, 97666u, 72792u, 101934u, 81112u, 72780u, 97752u, 81100u, 72774u, 97740u, 81094u, 97734u, 68654u, 72814u, 81134u, 97774u, 114256u, 122668u, 114248u, 122662u, 114244u, 114242u, 80976u, 106028u, 97488u, 80968u, 106022u, 97480u, 114278u, 97476u, 80962u, 97474u, 72748u, 81004u, 72742u, 97516u, 80998u, 97510u, 114216u, 122646u, 114212u, 114210u, 80936u, 106006u, 97384u, 80932u, 97380u, 80930u, 97378u, 72726u, 80950u, 97398u, 114196u, 114194u, 80916u, 97332u, 80914u, 97330u, 66236u, 66206u, 67256u, 99166u, 67228u, 67214u, 66142u, 67294u, 69296u, 100188u, 69272u, 100174u, 69260u, 69254u, 67164u, 69340u, 67150u, 69326u, 73376u, 102232u, 116654u, 73360u, 102220u, 73352u, 102214u, 73348u, 73346u, 69208u, 100142u, 73432u, 102254u, 73420u, 69190u, 73414u, 67118u, 69230u, 73454u, 106320u, 118700u, 106312u, 118694u, 106308u, 106306u, 73296u, 102188u, 81616u, 106348u, 102182u, 81608u, 73284u, 81604u, 73282u, 81602u, 69164u, 73324u, 69158u, 81644u, 73318u, 81638u, 122792u, 126934u, 122788u, 122786u, 106280u, 118678u, 114536u, 106276u, 114532u, 106274u, 114530u, 73256u, 102166u, 81512u, 73252u, 98024u, 81508u, 73250u, 98020u, 81506u, 98018u, 69142u, 73270u, 81526u, 98038u, 122772u, 122770u, 106260u, 114484u, 106258u, 114482u, 73236u, 81460u, 73234u, 97908u, 81458u, 97906u, 122762u, 106250u, 114458u, 73226u, 81434u, 97850u, 66396u, 66382u, 67416u, 99246u, 67404u, 67398u, 66350u, 67438u, 69456u, 100268u, 69448u, 100262u, 69444u, 69442u, 67372u, 69484u, 67366u, 69478u, 102312u, 116694u, 102308u, 102306u, 69416u, 100246u, 73576u, 102326u, 73572u, 69410u, 73570u, 67350u, 69430u, 73590u, 118740u, 118738u, 102292u, 106420u, 102290u, 106418u, 69396u, 73524u, 69394u, 81780u, 73522u, 81778u, 118730u, 102282u, 106394u, 69386u, 73498u, 81722u, 66476u, 66470u, 67496u, 99286u, 67492u, 67490u, 66454u, 67510u, 100308u, 100306u, 67476u, 69556u, 67474u, 69554u, 116714u } };
    }
}
