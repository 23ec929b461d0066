/*
 * Maps number format strings to format ids through two parallel lists whose positions match. Init
 * seeds eight strings under fixed ids; GetIdFromFormat returns the id of a matching string or adds
 * it under the next id from 164 up, and GetFormatById looks the other way.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal class FormatRecordCollection
    {
        internal const int BUILTINFORMATCOUNT = 8;

        private List<string> formatStrings = new List<string>(10);
        private List<ushort> ids = new List<ushort>(10);

        public FormatRecordCollection()
        {
        }

        public List<string> FormatStrings
        {
            get
            {
                return formatStrings;
            }
        }

        public List<ushort> Ids
        {
            get
            {
                return ids;
            }
        }

        public int Count
        {
            get
            {
                return formatStrings.Count;
            }
        }

        /// <summary>
        /// Clears both lists so the eight seeds come first, which the id arithmetic in Add relies
        /// on.
        /// </summary>
        public void Init()
        {
            formatStrings.Clear();
            ids.Clear();

            formatStrings.Add("($#,##0_);($#,##0)");
            ids.Add(5);

            formatStrings.Add("($#,##0_);[Red]($#,##0)");
            ids.Add(6);

            formatStrings.Add("($#,##0.00_);($#,##0.00)");
            ids.Add(7);

            formatStrings.Add("($#,##0.00_);[Red]($#,##0.00)");
            ids.Add(8);

            formatStrings.Add("_($* #,##0_);_($* (#,##0);_($* \"-\"_);_(@_)");
            ids.Add(42);

            formatStrings.Add("_(* #,##0_);_(* (#,##0);_(* \"-\"_);_(@_)");
            ids.Add(41);

            formatStrings.Add("_($* #,##0.00_);_($* (#,##0.00);_($* \"-\"??_);_(@_)");
            ids.Add(44);

            formatStrings.Add("_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)");
            ids.Add(43);
        }

        public int Add(string sNumberFormat)
        {
            formatStrings.Add(sNumberFormat);

            // With the eight seeds in place the first added string is the ninth entry and gets 164
            // + (9 - 8 - 1) = 164, the next 165; without Init the first would get 156.
            ushort returnValue = (ushort)(164 + (formatStrings.Count - BUILTINFORMATCOUNT - 1));
            ids.Add(returnValue);

            return returnValue;
        }

        /// <summary>
        /// Linear search over ids; null when no entry has this id.
        /// </summary>
        public string GetFormatById(ushort ifmt)
        {
            for (int ii = 0; ii < ids.Count; ii++)
            {
                if (ids[ii] == ifmt)
                {
                    return formatStrings[ii];
                }
            }
            return null;
        }

        public ushort GetIdFromFormat(string sNumberFormat)
        {
            int count = formatStrings.Count;
            int i;
            string compString = "";

            if (sNumberFormat == null)
            {
                sNumberFormat = "";
            }

            // Searches from the end, so when a string appears twice the later id wins; null is
            // compared as the empty string.
            for (i = count - 1; i >= 0; --i)
            {
                compString = formatStrings[i];
                if (System.String.Equals(sNumberFormat, compString))
                {
                    break;
                }
            }

            if (i != -1)
            {
                return ids[i];
            }

            // Only "0" and the empty string map to fixed ids without being stored; any other
            // unmatched string, "General" included, is added as a new entry.
            if (sNumberFormat == "0")
            {
                return 1;
            }
            if (sNumberFormat == "")
            {
                return 0;
            }

            return (ushort)Add(sNumberFormat);
        }
    }
}
