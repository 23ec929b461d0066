/*
 * Reads a formula string with one cursor: every Read method moves it forward and Unread moves it
 * back one character. Each Read method handles one kind of token: unsigned and real numbers,
 * identifiers, quoted strings, names and brace-wrapped names. When the character at the cursor
 * cannot start that kind, the method steps back over it and returns false, so a caller can try
 * another kind at the same place. ReadRealNumber builds on ReadUnsignedNumber for the integer,
 * fraction and exponent parts.
 */
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart.Internal {
    internal class Tokenizer {
        private const string DELIMITERS = "\t\n\r ";
        private const string SYMBOLCHARS = "_$";
        private const string UNARYOPS = "+-";

        private string text = string.Empty;

        private const string XMLCHARS = "/@:_ ";

        /// <summary>
        /// Index of the next character to read. It equals the text length once the input is used
        /// up.
        /// </summary>
        private int position;

        public Tokenizer(string text) {
            this.text = text;
            position = 0;
        }

        public bool ReadSkippingSpace(out char c) {
            return ReadChar(out c, true);  // skip delimiters to get the char
        }

        /// <summary>
        /// When asked, first skips characters found in a resource-table set. At the end of the text
        /// it returns false with the default char and does not move the cursor.
        /// </summary>
        public bool ReadChar(out char c, bool skipDelimiters) {
            for (; skipDelimiters && position < text.Length && ResourceStringTable.GetResourceString(1976).IndexOf(text[position]) >= 0; position++) {
            }

            if (position >= text.Length) {
                c = default(char);
                return false;
            }

            c = text[position++];
            return true;
        }

        /// <summary>
        /// Reads digits only, with no sign or point, so "0042" gives 42. The value is NaN when no
        /// digit starts here.
        /// </summary>
        public bool ReadUnsignedNumber(out double value) {
            value = double.NaN;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (ReadSkippingSpace(out var c))
            {
                if (char.IsDigit(c))
                {
                    builder.Append(c);
                    while (ReadChar(out c, false))
                    {
                        if (!char.IsDigit(c))
                        {
                            // The non-digit is put back so the next read starts at it.
                            Unread();
                            break;
                        }
                        builder.Append(c);
                    }
                    value = double.Parse(builder.ToString(), CultureInfo.InvariantCulture);
                    return true;
                }
                else
                {
                    // Stepping back undoes only the one character read. Any delimiters skipped
                    // before it stay consumed.
                    Unread();
                    return false;
                }
            }
            return false;
        }

        internal int Position { get { return position; } }

        /// <summary>
        /// Integer part, an optional fraction after '.', then an optional exponent. The result is
        /// true once the integer part is read.
        /// </summary>
        public bool ReadRealNumber(out double value) {
            if (ReadUnsignedNumber(out value)) {
                if (ReadChar(out var c, false)) {
                    if (c == '.') {
                        // ReadUnsignedNumber drops leading zeros, so they are counted here and
                        // added to the decimal shift.
                        int zeros = 0;
                        while (ReadChar(out c, false)) {
                            if (c != '0') {
                                Unread();
                                break;
                            }

                            zeros++;
                        }

                        if (ReadUnsignedNumber(out var fraction)) {
                            // For "3.05": zeros is 1 and fraction is 5, so 5 * 10^(-1-1) = 0.05 is
                            // added, giving 3.05.
                            value += fraction * System.Math.Pow(10, -fraction.ToString(CultureInfo.InvariantCulture).Length - zeros);
                        }
                    } else {
                        Unread();
                    }

                    if (ReadChar(out c, false)) {
                        if (char.ToLower(c, CultureInfo.InvariantCulture) == 'e') {
                            var sign = '+';
                            double exponent = 0;
                            if (ReadChar(out c, false)) {
                                if (ResourceStringTable.GetResourceString(1981).IndexOf(c) >= 0) {
                                    sign = c;
                                } else {
                                    Unread();
                                }
                            }

                            if (!ReadUnsignedNumber(out exponent)) {
                                // An 'e' with no digits after it throws, instead of returning
                                // false like the other reads.
                                throw new Exception(ResourceStringTable.GetResourceString(1968));
                            }

                            if (sign == '-') {
                                exponent = -exponent;
                            }

                            // For "1.5e-2": the sign is '-', the exponent becomes -2, and 1.5 *
                            // 10^-2 = 0.015.
                            value = value * System.Math.Pow(10, exponent);
                        } else {
                            Unread();
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The first character must be a letter or one of a small resource-table set. Later
        /// characters may also be digits.
        /// </summary>
        public static bool IsIdentifierStart(char c) {
            return char.IsLetter(c) || ResourceStringTable.GetResourceString(1901).IndexOf(c) >= 0;
        }

        /// <summary>
        /// The identifier is empty when the method returns false.
        /// </summary>
        public bool ReadIdentifier(out string identifier) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            identifier = string.Empty;
            if (ReadSkippingSpace(out var c))
            {
                if (IsIdentifierStart(c))
                {
                    builder.Append(c);
                    while (ReadChar(out c, false))
                    {
                        if (!char.IsLetterOrDigit(c) && ResourceStringTable.GetResourceString(1888).IndexOf(c) < 0)
                        {
                            Unread();
                            break;
                        }
                        builder.Append(c);
                    }
                    identifier = builder.ToString();
                    return true;
                }
                else
                {
                    Unread();
                }
            }

            return false;
        }

        /// <summary>
        /// Reads from an opening '"' to the next unescaped '"'. A backslash only escapes a quote:
        /// "a\"b" gives a"b, while "a\nb" keeps both the backslash and the n.
        /// </summary>
        public bool ReadQuotedString(out string value) {
            value = null;
            if (ReadSkippingSpace(out var c))
            {
                if (c == '"')
                {
                    bool escaped = false;
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    while (ReadChar(out c, false))
                    {
                        if (escaped)
                        {
                            if (c != '"')
                            {
                                builder.Append('\\').Append(c);
                            }
                            else
                            {
                                builder.Append(c);
                            }

                            escaped = false;
                        }
                        else if (c == '\\')
                        {
                            escaped = true;
                        }
                        else if (c == '"')
                        {
                            value = builder.ToString();
                            return true;
                        }
                        else
                        {
                            builder.Append(c);
                        }
                    }

                    // With no closing quote it returns false and value stays null.
                    Unread();
                }
                else
                {
                    Unread();
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike ReadIdentifier, the start character uses the same test as the rest, so a name may
        /// begin with a digit.
        /// </summary>
        public bool ReadName(out string name) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            name = string.Empty;
            if (ReadSkippingSpace(out var c))
            {
                if (IsNameChar(c))
                {
                    builder.Append(c);
                    while (ReadChar(out c, false))
                    {
                        if (!IsNameChar(c))
                        {
                            Unread();
                            break;
                        }
                        builder.Append(c);
                    }
                    name = builder.ToString();
                    return true;
                }
                else
                {
                    Unread();
                }
            }

            return false;
        }

        private static bool IsNameChar(char c) {
            return char.IsLetterOrDigit(c) || ResourceStringTable.GetResourceString(1895).IndexOf(c) >= 0;
        }

        /// <summary>
        /// Null or empty gives an empty string. Leading colons are removed before whitespace, so
        /// "::a " becomes "a", but " :a" keeps its colon.
        /// </summary>
        internal static string NormalizeName(string name) {
            if (string.IsNullOrEmpty(name)) {
                return string.Empty;
            }

            return name.TrimStart(':').Trim();
        }

        /// <summary>
        /// Returns the raw text up to the first '}'. Braces do not nest and there are no escapes,
        /// so "{a b}" gives "a b" and "{}" gives an empty string with true.
        /// </summary>
        public bool ReadBracedName(out string name) {
            name = null;
            if (ReadSkippingSpace(out var c))
            {
                if (c == '{')
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    while (ReadChar(out c, false))
                    {
                        if (c == '}')
                        {
                            name = builder.ToString();
                            return true;
                        }
                        else
                        {
                            builder.Append(c);
                        }
                    }

                    Unread();
                }
                else
                {
                    Unread();
                }
            }

            return false;
        }

        /// <summary>
        /// Moves back exactly one character. Every Read method looks at most one character past its
        /// token.
        /// </summary>
        public void Unread() {
            position--;
        }
    }
}
