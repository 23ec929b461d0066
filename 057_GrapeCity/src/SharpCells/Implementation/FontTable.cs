/*
 * Keeps the workbook's font descriptions in an indexed list and a dictionary that maps each
 * distinct description to one shared instance. Each shared instance carries a count of users. Add
 * looks up an equal description and either increments its count or appends it with the next index.
 * Each Set method builds a copy of a font with one property changed and passes it to Replace,
 * which adds the copy and releases the old font, so callers must keep the returned instance. When
 * RuntimeOptimization is on, a font whose count falls to zero is dropped and the later indexes are
 * renumbered; the first reserveCount entries are never dropped or renumbered. Add, AddReserve and
 * Remove lock _sync.
 */
namespace GrapeCity.SharpCells.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using Internal = GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FontTable
    {
        /// <summary>
        /// Maps a description to its shared instance; lookups use FontData's value equality and
        /// hash, not reference identity.
        /// </summary>
        private readonly Dictionary<FontData, FontData> uniqueFonts;
        /// <summary>
        /// Position in this list is each entry's Index, which Reindex keeps equal after removals.
        /// </summary>
        private readonly List<FontData> table;
        /// <summary>
        /// Number of entries added by AddReserve, treated as occupying the first slots of the
        /// table.
        /// </summary>
        private int reserveCount;
        private readonly object _sync;
        private Internal.WorkbookFont persistDefaulFont;
        private WorkbookData workbook;
        private bool runtimeOptimization;

        public FontTable(WorkbookData workbook)
        {
            this.uniqueFonts = new Dictionary<FontData, FontData>();
            this.table = new List<FontData>();
            this._sync = new object();
            this.workbook = workbook;
            // The default is Arial at size 10 with every flag off, colour index 0, automatic
            // background and no underline.
            this.persistDefaulFont = new Internal.WorkbookFont(this, new FontData(Background.Automatic, false, 0, "Arial", false, false, false, 10.0, false, false, false, UnderlineStyle.None), true);
        }

        /// <summary>
        /// Returns the shared instance, which can differ from the argument. For example, adding a
        /// second bold Arial 10 returns the first one with Count raised from 1 to 2.
        /// </summary>
        internal FontData Add(FontData fontData)
        {
            lock (this._sync)
            {
                FontData existing;
                if (this.uniqueFonts.TryGetValue(fontData, out existing))
                {
                    fontData = existing;
                    fontData.Count++;
                }
                else
                {
                    fontData.Count = 1;
                    fontData.Index = this.table.Count;
                    this.table.Add(fontData);
                    this.uniqueFonts.Add(fontData, fontData);
                }
            }
            return fontData;
        }

        /// <summary>
        /// Always appends a new slot, even for a duplicate description, but returns the instance
        /// already registered in the dictionary, if there is one. Reserved slots do not set Count.
        /// </summary>
        internal FontData AddReserve(FontData fontData)
        {
            lock (this._sync)
            {
                this.reserveCount++;
                fontData.Index = this.table.Count;
                this.table.Add(fontData);
                if (!this.uniqueFonts.ContainsKey(fontData))
                {
                    this.uniqueFonts.Add(fontData, fontData);
                }
                fontData = this.uniqueFonts[fontData];
            }
            return fontData;
        }

        /// <summary>
        /// Renumbers only from reserveCount onward, so reserved entries keep their original
        /// indexes.
        /// </summary>
        private void Reindex()
        {
            for (int i = this.reserveCount; i < this.table.Count; i++)
            {
                this.table[i].Index = i;
            }
        }

        /// <summary>
        /// The != is a reference comparison, since FontData overrides Equals but not the operator.
        /// Adding before removing means a copy equal to the old font finds the old instance and
        /// raises its count before Remove lowers it again, so the entry is never dropped; the old
        /// instance is returned unchanged.
        /// </summary>
        private FontData Replace(FontData of, FontData nf)
        {
            if (nf != of)
            {
                nf = this.Add(nf);
                this.Remove(of);
            }
            return nf;
        }

        /// <summary>
        /// table[ni] is an existing entry, so Add only increments its count.
        /// </summary>
        internal FontData Replace(FontData of, int ni)
        {
            FontData nf = this.table[ni];
            return this.Replace(of, nf);
        }

        /// <summary>
        /// Without RuntimeOptimization, a zero-count entry stays in the table with its index.
        /// </summary>
        internal void Remove(FontData fontData)
        {
            lock (this._sync)
            {
                fontData.Count--;
                if (this.RuntimeOptimization && (fontData.Count == 0))
                {
                    this.RemoveAt(fontData.Index);
                }
            }
        }

        /// <summary>
        /// Removing an entry shifts every later entry down by one, so Reindex must follow or their
        /// Index fields would point one slot too far.
        /// </summary>
        private void RemoveAt(int index)
        {
            if (index >= this.reserveCount)
            {
                FontData key = this.table[index];
                this.table.RemoveAt(index);
                this.uniqueFonts.Remove(key);
                this.Reindex();
            }
        }

        internal FontData SetBackground(FontData of, Background value)
        {
            FontData nf = new FontData(value, of.Bold, of.ColorIndex, of.FontStyle, of.Italic, of.OutlineFont, of.Shadow, of.Size, of.Strikethrough, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetBold(FontData of, bool value)
        {
            FontData nf = new FontData(of.Background, value, of.ColorIndex, of.FontStyle, of.Italic, of.OutlineFont, of.Shadow, of.Size, of.Strikethrough, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        /// <summary>
        /// The colour is stored as an index into the workbook's colour table, not as the Color
        /// value itself.
        /// </summary>
        internal FontData SetColor(FontData of, Color value)
        {
            FontData nf = new FontData(of.Background, of.Bold, this.Workbook.Colors.GetColorIndex(value), of.FontStyle, of.Italic, of.OutlineFont, of.Shadow, of.Size, of.Strikethrough, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetColorIndex(FontData of, int value)
        {
            FontData nf = new FontData(of.Background, of.Bold, value, of.FontStyle, of.Italic, of.OutlineFont, of.Shadow, of.Size, of.Strikethrough, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetFontStyle(FontData of, string value)
        {
            FontData nf = new FontData(of.Background, of.Bold, of.ColorIndex, value, of.Italic, of.OutlineFont, of.Shadow, of.Size, of.Strikethrough, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetItalic(FontData of, bool value)
        {
            FontData nf = new FontData(of.Background, of.Bold, of.ColorIndex, of.FontStyle, value, of.OutlineFont, of.Shadow, of.Size, of.Strikethrough, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetOutlineFont(FontData of, bool value)
        {
            FontData nf = new FontData(of.Background, of.Bold, of.ColorIndex, of.FontStyle, of.Italic, value, of.Shadow, of.Size, of.Strikethrough, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetShadow(FontData of, bool value)
        {
            FontData nf = new FontData(of.Background, of.Bold, of.ColorIndex, of.FontStyle, of.Italic, of.OutlineFont, value, of.Size, of.Strikethrough, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetSize(FontData of, double value)
        {
            FontData nf = new FontData(of.Background, of.Bold, of.ColorIndex, of.FontStyle, of.Italic, of.OutlineFont, of.Shadow, value, of.Strikethrough, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetStrikethrough(FontData of, bool value)
        {
            FontData nf = new FontData(of.Background, of.Bold, of.ColorIndex, of.FontStyle, of.Italic, of.OutlineFont, of.Shadow, of.Size, value, of.Subscript, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetSubscript(FontData of, bool value)
        {
            FontData nf = new FontData(of.Background, of.Bold, of.ColorIndex, of.FontStyle, of.Italic, of.OutlineFont, of.Shadow, of.Size, of.Strikethrough, value, of.Superscript, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetSuperscript(FontData of, bool value)
        {
            FontData nf = new FontData(of.Background, of.Bold, of.ColorIndex, of.FontStyle, of.Italic, of.OutlineFont, of.Shadow, of.Size, of.Strikethrough, of.Subscript, value, of.Underline);
            return this.Replace(of, nf);
        }

        internal FontData SetUnderline(FontData of, UnderlineStyle value)
        {
            FontData nf = new FontData(of.Background, of.Bold, of.ColorIndex, of.FontStyle, of.Italic, of.OutlineFont, of.Shadow, of.Size, of.Strikethrough, of.Subscript, of.Superscript, value);
            return this.Replace(of, nf);
        }

        internal Internal.WorkbookFont CreateFont()
        {
            // Requires at least one entry; uses the entry at index 0.
            return new Internal.WorkbookFont(this, this.table[0]);
        }

        internal Internal.WorkbookFont CreateFont(FontData fontData)
        {
            return new Internal.WorkbookFont(this, fontData, true);
        }

        public WorkbookData Workbook
        {
            get
            {
                return this.workbook;
            }
        }

        public int Count
        {
            get
            {
                return this.table.Count;
            }
        }

        /// <summary>
        /// Each access wraps the entry in a new WorkbookFont object.
        /// </summary>
        internal Internal.WorkbookFont this[int index]
        {
            get
            {
                return new Internal.WorkbookFont(this, this.table[index]);
            }
        }

        public bool RuntimeOptimization
        {
            get
            {
                return this.runtimeOptimization;
            }
            set
            {
                this.runtimeOptimization = value;
            }
        }

        /// <summary>
        /// An immutable-style font description with value equality over its twelve style fields.
        /// Count and Index are bookkeeping fields that FontTable owns.
        /// </summary>
        internal sealed class FontData
        {
            public readonly Background Background;
            public readonly bool Bold;
            public readonly int ColorIndex;
            public readonly string FontStyle;
            /// <summary>
            /// Number of users sharing this instance, maintained by Add and Remove.
            /// </summary>
            public int Count;
            private readonly int _hashcode;
            /// <summary>
            /// Position in the font table; it stays -1 until the instance is added.
            /// </summary>
            public int Index = -1;
            public readonly bool Italic;
            public readonly bool OutlineFont;
            public readonly bool Shadow;
            public readonly double Size;
            public readonly bool Strikethrough;
            public readonly bool Subscript;
            public readonly bool Superscript;
            public UnderlineStyle Underline;

            internal FontData(Background background, bool bold, int colorIndex, string fontStyle, bool italic, bool outlineFont, bool shadow, double size, bool strikethrough, bool subscript, bool superscript, UnderlineStyle underline)
            {
                this.Background = background;
                this.Bold = bold;
                this.ColorIndex = colorIndex;
                this.FontStyle = fontStyle;
                this.Italic = italic;
                this.OutlineFont = outlineFont;
                this.Shadow = shadow;
                this.Size = size;
                this.Strikethrough = strikethrough;
                this.Subscript = subscript;
                this.Superscript = superscript;
                this.Underline = underline;
                // Each boolean hashes to 1 or 0 and is shifted into its own bit, so bold alone
                // gives 1 and bold with italic gives 1 ^ 2 = 3. The numeric and string fields are
                // XORed in unshifted. The hash is computed once here.
                this._hashcode = bold.GetHashCode() ^ (italic.GetHashCode() << 1) ^ (outlineFont.GetHashCode() << 2) ^ (shadow.GetHashCode() << 3) ^ (strikethrough.GetHashCode() << 4) ^ (subscript.GetHashCode() << 5) ^ (superscript.GetHashCode() << 6) ^ (((int) background).GetHashCode() << 7) ^ (((int) underline).GetHashCode() << 9) ^ colorIndex.GetHashCode() ^ fontStyle.GetHashCode() ^ size.GetHashCode();
            }

            public override bool Equals(object value)
            {
                if (this == value)
                {
                    return true;
                }
                if (!(value is FontData))
                {
                    return false;
                }
                FontData data = (FontData) value;
                // Differing cached hashes reject quickly before the field-by-field comparison.
                // Count and Index are not compared.
                if (data._hashcode != this._hashcode)
                {
                    return false;
                }
                if ((this.Background == data.Background) && (this.Bold == data.Bold) && (this.ColorIndex == data.ColorIndex) && (this.FontStyle == data.FontStyle) && (this.Italic == data.Italic) && (this.OutlineFont == data.OutlineFont) && (this.Shadow == data.Shadow) && (this.Size == data.Size) && (this.Strikethrough == data.Strikethrough) && (this.Subscript == data.Subscript) && (this.Superscript == data.Superscript) && (this.Underline == data.Underline))
                {
                    return true;
                }
                return false;
            }

            public override int GetHashCode()
            {
                return this._hashcode;
            }
        }
    }
}
