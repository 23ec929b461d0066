/*
 * Static helpers that build strings from character codes and compare strings by the current
 * culture. fromCharCode appends the text for each code in order.
 */
using System;

namespace GrapeCity.DataVisualization.TypeScript
{
    public sealed class String
    {
        public static string fromCharCode(params int[] charCodes)
        {
            string result = "";
            var indices = charCodes;
            int i = 0;
            for (; ; )
            {
                if(i< indices.Length)
                {
                    int code = charCodes[i];
                    // Codes D800–DFFF are lone surrogate halves that ConvertFromUtf32 rejects, so
                    // they are cast straight to char. Other codes go through ConvertFromUtf32, so
                    // 0x1F600 yields a two-char surrogate pair, and codes outside 0–10FFFF throw.
                    if (code >= 0xD800 && code <= 0xDFFF)
                    {
                        result += ((char)code).ToString();
                    }
                    else
                    {
                        result += Char.ConvertFromUtf32(code);
                    }
                    i++;
                    continue;
                }
                break;
            }
            return result;
        }

        public static string fromCodePoint(int num)
        {
            return Char.ConvertFromUtf32(num);
        }
        internal static int LocaleCompare(string first, string second)
        {
            // The result is negative, zero or positive by current-culture order. StringSort makes
            // hyphens and apostrophes sort before alphanumeric characters.
            return string.Compare(first, second, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.CompareOptions.StringSort);
        }
    }
}
