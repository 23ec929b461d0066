/*
 * Holds one character of bidirectional text, a char or a surrogate pair in HighValue and LowValue,
 * with its class from Helper and its level and override status.
 */
using System;

namespace GrapeCity.ActiveReports.Rendering.Bidi
{
    public struct CharType
    {
        public UnicodeClass UnicodeClass;

        public LevelOverride LevelOverride;

        [Obsolete]
        public CharType(string unicodeChar, LevelOverride levelOverride)
        {
            var cc = unicodeChar[0];
            var ll = (char.IsHighSurrogate(cc) && unicodeChar.Length >= 2) ? unicodeChar[1] : '\0';
            UnicodeClass = Helper.DetermineUnicodeClass(cc, ll);
            HighValue = cc;
            LowValue = ll;
            Value = unicodeChar;
            LevelOverride = levelOverride;
        }

        /// <summary>
        /// LowValue is '\0' for a single char, and Value stays null; only the obsolete constructor
        /// fills it.
        /// </summary>
        internal CharType(char hh, char ll, LevelOverride levelOverride)
        {
            UnicodeClass = Helper.DetermineUnicodeClass(hh, ll);
            HighValue = hh;
            LowValue = ll;
            Value = null;
            LevelOverride = levelOverride;
        }


        [Obsolete]
        public string Value;

        public char HighValue;
        public char LowValue;
    }
}
