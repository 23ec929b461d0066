/*
 * Keeps the workbook fonts in a list whose positions are the font indexes callers hold. Init must
 * run first: it clears the list and seeds six entries, five identical 10-point regular Arial fonts
 * and a placeholder at position 4. Each With method takes a font index and one property value,
 * returns the same index if the font already has that value, and otherwise clones the font,
 * changes the copy and returns the index of an equal listed font or of the copy appended at the
 * end. Only Init removes fonts here, so indexes handed out stay valid until it runs again.
 */
using System;
using System.Collections.Generic;
using GrapeCity.SpreadBuilder.Style;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal class FontTable
    {
        /// <summary>
        /// Face name of the placeholder at position 4; since FindFont compares face names, requests
        /// for ordinary fonts never match that slot.
        /// </summary>
        public const string UNUSEDFONTNAME = "XXXXXXXXXXUnused";

        private List<FontDefinition> fonts = new List<FontDefinition>(6);

        public FontTable()
        {
        }

        /// <summary>
        /// Initialize the font table to its default value.
        /// </summary>
        public void Init()
        {
            // Clearing first lets Init run again, but indexes handed out earlier may then point at
            // different fonts or past the end.
            fonts.Clear();

            string defaultFontName = "Arial";
            // Heights are in twentieths of a point, as GetHeight multiplies by 0.05, so 200 is 10
            // points.
            ushort defaultFontSize = 200;

            FontDefinition fontRecord = new FontDefinition
            {
                underlineStyle = (byte)FontUnderlineStyles.Underline_None,
                bShadow = false,
                bOutline = false,
                colorIndex = 0x7fff,
                superSubscript = 0x00,
                lfHeight = defaultFontSize,
                lfWeight = 400,
                lfFaceName = defaultFontName
            };

            //Put the default font in the first spot
            fonts.Insert(0, fontRecord);

            // Positions 1-3 and 5 repeat the default font; because FindFont returns the first
            // match, a request equal to it always resolves to index 0, never to these copies.
            fontRecord = new FontDefinition
            {
                underlineStyle = (byte)FontUnderlineStyles.Underline_None,
                bShadow = false,
                bOutline = false,
                colorIndex = 0x7fff,
                superSubscript = 0x00,
                lfHeight = defaultFontSize,
                lfWeight = 400,
                lfFaceName = defaultFontName
            };

            fonts.Insert(1, fontRecord);

            fontRecord = new FontDefinition
            {
                underlineStyle = (byte)FontUnderlineStyles.Underline_None,
                bShadow = false,
                bOutline = false,
                colorIndex = 0x7fff,
                superSubscript = 0x00,
                lfHeight = defaultFontSize,
                lfWeight = 400,
                lfFaceName = defaultFontName
            };

            fonts.Insert(2, fontRecord);

            fontRecord = new FontDefinition
            {
                underlineStyle = (byte)FontUnderlineStyles.Underline_None,
                bShadow = false,
                bOutline = false,
                colorIndex = 0x7fff,
                superSubscript = 0x00,
                lfHeight = defaultFontSize,
                lfWeight = 400,
                lfFaceName = defaultFontName
            };

            fonts.Insert(3, fontRecord);

            //Create an empty font just so that the font index bump up by one.
            fontRecord = new FontDefinition
            {
                underlineStyle = (byte)FontUnderlineStyles.Underline_None,
                bShadow = false,
                bOutline = false,
                colorIndex = 0x7fff,
                superSubscript = 0x00,
                lfHeight = defaultFontSize,
                lfWeight = 400,
                lfFaceName = UNUSEDFONTNAME
            };

            fonts.Insert(4, fontRecord);

            fontRecord = new FontDefinition
            {
                underlineStyle = (byte)FontUnderlineStyles.Underline_None,
                bShadow = false,
                bOutline = false,
                colorIndex = 0x7fff,
                superSubscript = 0x00,
                lfHeight = defaultFontSize,
                lfWeight = 400,
                lfFaceName = defaultFontName
            };

            fonts.Insert(5, fontRecord);
        }

        internal List<FontDefinition> Fonts
        {
            get
            {
                return fonts;
            }
        }

        /// <summary>
        /// Like every index lookup here, this throws ArgumentOutOfRangeException when ifnt is not
        /// below the list count, for instance before Init.
        /// </summary>
        internal ushort GetColorIndex(ushort ifnt)
        {
            return fonts[ifnt].colorIndex;
        }

        /// <summary>
        /// The same find-or-append steps as FindOrAddFont, written out. Example: after Init, asking
        /// font 0 for a new color appends the copy at 6; asking again from 0 or from 6 with that
        /// color returns 6.
        /// </summary>
        internal ushort WithColorIndex(ushort ifnt, ushort color)
        {
            var fontToFind = fonts[ifnt];
            if (fontToFind.colorIndex == color)
            {
                return ifnt;
            }

            var newFont = fontToFind.Clone();
            newFont.colorIndex = color;
            int tempIndex = FindFont(newFont);
            if (tempIndex != -1)
            {
                return (ushort)tempIndex;
            }

            fontToFind = newFont.Clone();
            fonts.Add(fontToFind);
            return (ushort)(fonts.Count - 1);
        }

        internal ushort WithFaceName(ushort ifnt, string name)
        {
            var fontToFind = fonts[ifnt];
            // name must not be null, since its Equals is called directly.
            if (name.Equals(fontToFind.lfFaceName))
            {
                return ifnt;
            }

            var newFont = fontToFind.Clone();
            newFont.lfFaceName = name;
            return FindOrAddFont(newFont);
        }

        /// <summary>
        /// The search runs over the whole list, so a font reached through different chains of
        /// changes is stored once; the appended entry is a further copy, so the caller's object is
        /// never kept in the list.
        /// </summary>
        private ushort FindOrAddFont(FontDefinition fontToFind)
        {
            var tempIndex = FindFont(fontToFind);
            if (tempIndex != -1)
            {
                return (ushort)tempIndex;
            }

            var newFont = fontToFind.Clone();
            fonts.Add(newFont);

            return (ushort)(fonts.Count - 1);
        }

        internal string GetFaceName(ushort ifnt)
        {
            return fonts[ifnt].lfFaceName;
        }

        internal ushort WithBold(ushort ifnt, bool bold)
        {
            var fontToFind = fonts[ifnt];
            ushort boldweight;
            // Only weights 700 and 400 are ever set; a font with any other weight matches neither,
            // so both requests clone it.
            if (bold == true)
            {
                boldweight = 700;
            }
            else
            {
                boldweight = 400;
            }
            if (fontToFind.lfWeight.Equals(boldweight))
            {
                return ifnt;
            }

            var newFont = fontToFind.Clone();
            newFont.lfWeight = boldweight;

            return FindOrAddFont(newFont);
        }

        internal bool IsBold(ushort ifnt)
        {
            // True only for weight exactly 700; other heavy weights count as not bold.
            return fonts[ifnt].lfWeight.Equals((ushort)700);
        }

        internal ushort WithStrikeOut(ushort ifnt, bool strikeout)
        {
            var fontToFind = fonts[ifnt];
            if (fontToFind.lfStrikeOut.Equals(strikeout))
            {
                return ifnt;
            }

            var newFont = fontToFind.Clone();
            newFont.lfStrikeOut = strikeout;
            return FindOrAddFont(newFont);
        }

        internal bool IsStrikeOut(ushort ifnt)
        {
            return fonts[ifnt].lfStrikeOut;
        }

        internal ushort WithItalic(ushort ifnt, bool italic)
        {
            var fontToFind = fonts[ifnt];
            if (fontToFind.lfItalic.Equals(italic))
            {
                return ifnt;
            }

            var newFont = fontToFind.Clone();
            newFont.lfItalic = italic;
            return FindOrAddFont(newFont);
        }

        internal bool IsItalic(ushort ifnt)
        {
            return fonts[ifnt].lfItalic;
        }

        internal ushort WithHeight(ushort fontIndex, double size)
        {
            FontDefinition fontToFind;
            // Points to twentieths, truncated: 10 points gives 200, the seeded height, and any
            // fraction of a twentieth is dropped.
            int tempSize = (int)(size / 0.05);

            fontToFind = fonts[fontIndex];
            if (fontToFind.lfHeight == tempSize)
            {
                return fontIndex;
            }

            var newFont = fontToFind.Clone();
            newFont.lfHeight = (ushort)tempSize;
            return FindOrAddFont(newFont);
        }

        internal double GetHeight(ushort ifnt)
        {
            var fontToFind = fonts[ifnt];
            // Reverses WithHeight's scaling: 200 gives 10 points.
            return 0.05 * fontToFind.lfHeight;
        }

        internal ushort WithUnderline(ushort ifnt, FontUnderlineStyles underlineStyle)
        {
            var fontToFind = fonts[ifnt];
            var tempUnderlineStyle = (byte)underlineStyle;
            if (tempUnderlineStyle == fontToFind.underlineStyle)
            {
                return ifnt;
            }

            var newFont = fontToFind.Clone();
            newFont.underlineStyle = tempUnderlineStyle;
            return FindOrAddFont(newFont);
        }

        internal FontUnderlineStyles GetUnderline(ushort ifnt)
        {
            return (FontUnderlineStyles)fonts[ifnt].underlineStyle;
        }

        /// <summary>
        /// Linear search returning the first position whose font Equals tempFont, or -1; with the
        /// duplicate seeds this is the lowest such index.
        /// </summary>
        private int FindFont(FontDefinition tempFont)
        {
            ushort i;

            //Search the font list to see if another instance of the font exists in it
            ushort numFonts = (ushort)fonts.Count;
            for (i = 0; i < numFonts; i++)
            {
                if (fonts[i].Equals(tempFont))
                {
                    break;
                }
            }

            if (i != numFonts)
            {
                return i;
            }

            return -1;
        }
    }

    /// <summary>
    /// One font's attributes, compared field by field; the table keeps stored instances unchanged
    /// and edits only clones.
    /// </summary>
    internal class FontDefinition
    {
        public byte underlineStyle;
        public bool bShadow, bOutline;
        public ushort colorIndex;
        public ushort superSubscript;
        /// <summary>
        /// In twentieths of a point, as GetHeight and WithHeight convert.
        /// </summary>
        public ushort lfHeight;                //Height of font
        public ushort lfWeight;                //Weight (400: normal, 700- bold)
        public ushort lfCharSet;               //Indicates the character set, in case two fonts have the same typeface
        public string lfFaceName;
        public bool lfItalic;
        public bool lfStrikeOut;

        /// <summary>
        /// Copies all eleven fields; the face name string is shared, and strings are immutable.
        /// </summary>
        public FontDefinition Clone()
        {
            FontDefinition cloneFont = new FontDefinition
            {
                underlineStyle = this.underlineStyle,
                bShadow = this.bShadow,
                bOutline = this.bOutline,
                colorIndex = this.colorIndex,
                superSubscript = this.superSubscript,
                lfHeight = this.lfHeight,
                lfWeight = this.lfWeight,
                lfCharSet = this.lfCharSet,
                lfFaceName = this.lfFaceName,
                lfItalic = this.lfItalic,
                lfStrikeOut = this.lfStrikeOut
            };

            return cloneFont;
        }

        public override bool Equals(Object obj)
        {
            return this.Equals(obj as FontDefinition);
        }

        /// <summary>
        /// Null-aware: two nulls are equal, a single null is not, otherwise Equals decides.
        /// </summary>
        public static bool operator ==(FontDefinition valA, FontDefinition valB)
        {
            if (valA is object)
                return valA.Equals(valB);
            if (valB is object)
                return false;
            return true;
        }

        public static bool operator !=(FontDefinition valA, FontDefinition valB)
        {
            return !(valA == valB);
        }

        public override int GetHashCode()
        {
            // XOR of every field Equals compares, so equal fonts hash alike; a null face name
            // throws here.
            return underlineStyle ^
                   bShadow.GetHashCode() ^
                   bOutline.GetHashCode() ^
                   colorIndex ^ superSubscript ^ lfHeight ^ lfWeight ^ lfCharSet ^
                   lfFaceName.GetHashCode() ^
                   lfItalic.GetHashCode() ^
                   lfStrikeOut.GetHashCode();
        }

        /// <summary>
        /// Equal only when all eleven fields match; other.lfFaceName must be non-null, since its
        /// Equals is called. The null check goes through the overloaded ==, which for a non-null
        /// argument calls Equals(null), and that returns false.
        /// </summary>
        public bool Equals(FontDefinition other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            if (!other.lfFaceName.Equals(lfFaceName)) return false;
            if (!other.lfHeight.Equals(lfHeight)) return false;
            if (!other.lfWeight.Equals(lfWeight)) return false;
            if (!other.lfItalic.Equals(lfItalic)) return false;
            if (!other.underlineStyle.Equals(underlineStyle)) return false;
            if (!other.bShadow.Equals(bShadow)) return false;
            if (!other.bOutline.Equals(bOutline)) return false;
            if (!other.colorIndex.Equals(colorIndex)) return false;
            if (!other.lfStrikeOut.Equals(lfStrikeOut)) return false;
            if (!other.superSubscript.Equals(superSubscript)) return false;
            if (!other.lfCharSet.Equals(lfCharSet)) return false;

            return true;
        }
    }
}
