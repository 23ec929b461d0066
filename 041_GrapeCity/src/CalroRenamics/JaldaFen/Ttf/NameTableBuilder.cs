/*
 * Builds a name table from entries added in memory. Each Add records a platform, encoding,
 * language, name ID and text. BuildTable lays out a 6-byte header, then 12-byte name records, then
 * the string storage after them. Platform 3 strings are stored at two bytes per char with the high
 * byte first, and platform 1 strings at one byte per char through MacEncoding. The built array is
 * cached until the next Add.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace CalroRenamics.JaldaFen.Ttf
{
    internal sealed class NameTableBuilder
    {
        byte[] _data;
        readonly List<NameTable.NameEntry> _names;

        public NameTableBuilder()
        {
            _names = new List<NameTable.NameEntry>();
        }

        public void Add(
            ushort platformID,
            ushort encodingID,
            ushort langID,
            ushort nameID,
            string str)
        {
            NameTable.NameEntry nameEntry = new NameTable.NameEntry
            {
                PlatformID = platformID,
                EncodingID = encodingID,
                LangID = langID,
                NameID = nameID,
                tag = str
            };

            // Discarding the cached table makes the next BuildTable include the new entry.
            _data = null;
            _names.Add(nameEntry);
        }

        public byte[] BuildTable()
        {
            // Repeat calls return the same array instance, so changes a caller makes to it
            // persist.
            if (_data != null)
                return _data;

            // Header 6 + each name-record is 12 bytes
            int length = 6 + 12 * _names.Count;

            // Begining of array of chars
            int stringDataOffset = length;

            int numRecord = _names.Count;

            // Determine string data length
            for (int i = 0; i < numRecord; ++i)
            {
                NameTable.NameEntry nameEntry = _names[i];
                // The total length must be known before the buffer is made: 2 bytes per char for
                // platform 3 and one byte otherwise. E.g. two platform 3 names "Ab" and "Cde" give
                // 6 + 24 + 4 + 6 = 40 bytes.
                if (nameEntry.PlatformID == 3)
                    length += 2 * nameEntry.tag.Length;
                else
                    length += nameEntry.tag.Length;
            }

            // Create data buffer
            _data = new byte[length];

            // Write header: FormatSelector
            Mot.SetUSHORT(_data, 0, 0);

            // Write Count of name-records
            Mot.SetUSHORT(_data, 2, (ushort)numRecord);

            // Write begining of string data
            Mot.SetUSHORT(_data, 4, (ushort)stringDataOffset);

            // Write name-records
            int pos = 6;

            // current position in the string data
            int strPos = stringDataOffset;

            for (int i = 0; i < numRecord; ++i)
            {
                NameTable.NameEntry nameEntry = _names[i];

                int tagLen = nameEntry.tag.Length;

                Mot.SetUSHORT(_data, pos, nameEntry.PlatformID);
                Mot.SetUSHORT(_data, pos + 2, nameEntry.EncodingID);
                Mot.SetUSHORT(_data, pos + 4, nameEntry.LangID);
                Mot.SetUSHORT(_data, pos + 6, nameEntry.NameID);

                if (nameEntry.PlatformID == 3)
                {
                    Mot.SetUSHORT(_data, pos + 8, (ushort)(tagLen * 2));
                }
                else
                {
                    Mot.SetUSHORT(_data, pos + 8, (ushort)tagLen);
                }
                // Record offsets are relative to the start of string storage. In the example the
                // first string is at 0 and the second at 4, while stringDataOffset is 30.
                Mot.SetUSHORT(_data, pos + 10, (ushort)(strPos - stringDataOffset));

                // Write the actual string value
                switch (nameEntry.PlatformID)
                {
                    case 1: // apple
                        for (int j = 0; j < tagLen; ++j)
                        {
                            int encode = MacEncoding.Encode(nameEntry.tag[j]);
                            // Chars that MacEncoding cannot encode (it returns -1) are written as
                            // a space, keeping one byte per char as counted in length.
                            if (encode == -1) encode = ' ';
                            _data[strPos++] = (byte) (encode & 0xFF);
                        }
                        break;
                    case 3: // microsoft
                        for (int j = 0; j < tagLen; ++j)
                        {
                            var ch = nameEntry.tag[j];
                            // UTF-16 code units are written high byte first. A surrogate pair
                            // takes two units, which matches tag.Length.
                            _data[strPos++] = (byte)((ch >> 8) & 0xFF);
                            _data[strPos++] = (byte)((ch >> 0) & 0xFF);
                        }
                        break;
                    // For any other platform, the bytes counted for the string stay zero and
                    // strPos does not advance.
                    default:
                        // Not handled
                        break;
                }

                pos += 12;
            }

            return _data;
        }
    }
}
