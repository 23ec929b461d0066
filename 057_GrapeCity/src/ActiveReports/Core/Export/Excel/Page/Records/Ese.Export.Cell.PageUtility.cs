namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Converts between column indexes and column letters.
    /// </summary>
    internal class ColumnLetters
    {
        /// <summary>
        /// Converts an integer into its equivalent column name. For example, 5 = "F"
        /// </summary>
        /// <param name="index">Integer specifying the column</param>
        /// <returns>the corrseponding column name in letters</returns>
        public static string GetLetter(int index)
        {
            // This works like base 26 with no zero digit: the prefix is loop - 1. For example, 26
            // gives loop 1, so GetLetter(0) is "A" and 26 % 26 is 0, making "AA". The input is
            // zero-based, so 0 gives "A" and 5 gives "F".
            int loop = index / 26;
            if (loop > 0)
            {
                // 65 is the character code of 'A', so remainder 0 maps to 'A' and 25 to 'Z'.
                return GetLetter(loop - 1) + ((char)(index % 26 + 65)).ToString();
            }
            else
            {
                return ((char)(index % 26 + 65)).ToString() ?? "";
            }
        }

        /// <summary>
        /// Converts column name to number. For example, "F" = 5.
        /// </summary>
        /// <param name="letter">Column name</param>
        /// <returns>The corresponding column number</returns>
        public static int GetColumnNumber(string letter)
        {
            // Letters are read from right to left, each weighted by a power of 26. For example,
            // "AA" gives 1*1 + 1*26 = 27, and returning 27 - 1 gives 26.
            int columnNumber = 0;
            int mul = 1;
            int length = letter.Length - 1;

            for (int i = length; i >= 0; i--)
            {
                // Each letter counts from 1, so 'A' adds 1. Upper-case letters are expected; lower
                // case or other characters give other numbers.
                columnNumber += (letter[i] - 65 + 1) * mul;
                mul = mul * 26;
            }

            // Subtracting one makes the result zero-based, the reverse of GetLetter; "A" gives 0.
            return columnNumber - 1;
        }
    }
}
