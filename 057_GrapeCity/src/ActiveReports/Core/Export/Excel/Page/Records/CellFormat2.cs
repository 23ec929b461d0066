using System;
using System.Globalization;
using Bordersi=GrapeCity.SharpCells.BordersIndex;
using BorderLineStyle=GrapeCity.SharpCells.BorderLineStyle;
using BorderWeight=GrapeCity.SharpCells.BorderWeight;
using GrapeCity.SharpCells.Implementation;
using HAlign=GrapeCity.SharpCells.HAlign;
using ReadingOrder=GrapeCity.SharpCells.ReadingOrder;
using VAlign=GrapeCity.SharpCells.VAlign;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
    /// <summary>
    /// Thin wrapper over a StyleTable.NamedStyle record; every property reads or writes that record
    /// directly, so changes made here are visible to anything else holding the same record.
    /// </summary>
    internal sealed class CellFormat2 : ICellFormat
    {
        internal StyleTable.NamedStyle XfRecord;
        StyleTable m_styles;
        IBorders m_borders;
        InteriorFormat m_interior;

        /// <summary>
        /// Both arguments are kept by reference; the record is not copied.
        /// </summary>
        internal CellFormat2(StyleTable styles, StyleTable.NamedStyle xf)
            : base()
        {
            XfRecord = xf;
            m_styles = styles;
        }

        #region XF class properties

        /// <summary>
        /// Returns or sets a Style object that represents the style of this XF.
        /// </summary>
        public StyleBase Style
        {
            get { return XfRecord.Style; }
            set { XfRecord.Style = value; }
        }

        /// <summary>
        /// Gets or sets the reading order for this element
        /// </summary>
        public ReadingOrder ReadingOrder
        {
            get { return XfRecord.ReadingOrder; }
            set { XfRecord.ReadingOrder = value; }
        }

        /// <summary>
        /// Returns a Font object that represents the font attributes of this XF.
        /// </summary>
        public IFontFormat Font
        {
            get { return XfRecord.Font; }
        }

        /// <summary>
        /// Returns or sets a number format code.
        /// </summary>
        /// <remarks>C# Example
        /// <code>
        /// cell1.XF.NumberFormat = "dd.mm.yyyy";
        /// Console.WriteLine(cell1.Value);
        /// </code>
        /// </remarks>
        public NumberFormatItem NumberFormat
        {
            get { return XfRecord.NumberFormat; }
            set { XfRecord.NumberFormat = value; }
        }

        /// <summary>
        /// Returns object that represents the protection status of XF.
        /// </summary>
        public GrapeCity.SharpCells.Implementation.XfTypeProtection Protection
        {
            get { return XfRecord.Protection; }
        }

        /// <summary>
        /// Indicating cell's options in proteced sheet.
        /// </summary>
        public bool Locked
        {
            get { return XfRecord.Locked; }
            set { XfRecord.Locked = value; }
        }

        /// <summary>
        /// Indicating is formula is hidden in protected sheet.
        /// </summary>
        public bool Hidden
        {
            get { return XfRecord.Hidden; }
            set { XfRecord.Hidden = value; }
        }

        /// <summary>
        /// Returns or sets if "Add Indent" option is set.
        /// </summary>
        public bool AddIndent
        {
            get { return XfRecord.AddIndent; }
            set { XfRecord.AddIndent = value; }
        }

        /// <summary>
        /// Returns or sets the horizontal alignment.
        /// <see cref="HAlign"/>
        /// </summary>
        public HAlign HAlign
        {
            get { return XfRecord.HAlign; }
            set { XfRecord.HAlign = value; }
        }

        /// <summary>
        /// Returns or sets if "Wrap Text" indent is set.
        /// </summary>
        public bool WrapText
        {
            get { return XfRecord.WrapText; }
            set { XfRecord.WrapText = value; }
        }

        /// <summary>
        /// Returns or sets the vertical alignment.
        /// </summary>
        public VAlign VAlign
        {
            get { return XfRecord.VAlign; }
            set { XfRecord.VAlign = value; }
        }

        /// <summary>
        /// Returns or sets the text rotation.
        /// Range between -90 and 90, inclusively.
        /// </summary>
        public int Orientation
        {
            get { return XfRecord.Orientation; }
            set
            {
                // Values outside -90..90 are rejected before the record is touched, so a failed
                // set leaves the previous orientation in place.
                if (value > 90 || value < -90)
                    throw new System.ArgumentOutOfRangeException(
                        string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Between"),
                                      "Orientation", "-90", "90"));

                this.XfRecord.Orientation = value;
                // Any non-zero rotation clears AddIndent; setting the orientation back to 0 does
                // not restore it.
                if(value != 0)AddIndent = false;
            }
        }

        /// <summary>
        /// Returns or sets if the text should be aligned in the justified
        /// mode in the last text line in the cell if the text is justified.
        /// </summary>
        public bool JustLast
        {
            get { return XfRecord.JustLast; }
            set { XfRecord.JustLast = value; }
        }

        /// <summary>
        /// Returns or sets the indent level. The text is moved at an horizontal
        /// distance that is the size of the default font's numeral 0 multiplied
        /// by the Indent value.
        /// Range between 0 and 15, inclusively.
        /// </summary>
        public int Indent
        {
            get { return XfRecord.Indent; }
            set
            {
                // The record keeps only 0..15; for example 16 or -1 throws and the record keeps
                // its old indent.
                if (value < 0 || value > 15)
                    throw new System.ArgumentOutOfRangeException(
                        string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Between"),
                                      "Indent", "0", "15"));
                XfRecord.Indent = value;
            }
        }

        /// <summary>
        /// Returns or sets if the text shrink should fit.
        /// </summary>
        public bool ShrinkToFit
        {
            get { return XfRecord.ShrinkToFit; }
            set { XfRecord.ShrinkToFit = value; }
        }

        /// <summary>
        /// Returns or sets if the text could be merged.
        /// </summary>
        public bool MergeCells
        {
            get { return XfRecord.MergeCells; }
            set { XfRecord.MergeCells = value; }
        }

        /// <summary>
        /// Returns a Border collection that represents the borders of this XF.
        /// </summary>
        public IBorders Borders
        {
            get
            {
                // The wrapper is created on first access and reused afterwards; it holds no state
                // of its own, so every instance edits the same border arrays.
                if (m_borders == null)
                    m_borders = new BordersFormat(this);
                return m_borders;
            }
        }

        /// <summary>
        /// Returns an object that represents the interior of this XF.
        /// </summary>
        public IInteriorFormat Interior
        {
            get
            {
                // Created lazily like Borders, and it also writes straight into the record.
                if (m_interior == null)
                    m_interior = new InteriorFormat(this);
                return m_interior;
            }
        }

        /// <summary>
        /// Returns is Style XF object.
        /// </summary>
        public bool IsStyle
        {
            get { return XfRecord.IsStyle; }
        }

        /// <summary>
        /// Used to check which attribut categories are really used, not just inherited from their respective parents.
        /// </summary>
        public XfUsedAttrib UsedAttrib
        {
            get { return XfRecord.UsedAttrib; }
        }

        /// <summary>
        /// Indicating, if the XF's style's differ from the same attribute in the Cells' XF.
        /// </summary>
        public bool IncludeBackground
        {
            // The Include flags are the inverse of the record's Used flags: setting
            // IncludeBackground to true stores UsedBackground as false.
            get { return !XfRecord.UsedBackground; }
            set { XfRecord.UsedBackground = !value; }
        }

        /// <summary>
        /// Indicating, if the XF's style's differ from the same attribute in the Cells' XF.
        /// </summary>
        public bool IncludeAlignment
        {
            // IncludeAlignment and IncludeTextFormat both map to UsedTextFormat, so setting one
            // also changes the other.
            get { return !XfRecord.UsedTextFormat; }
            set { XfRecord.UsedTextFormat = !value; }
        }

        /// <summary>
        /// Indicating, if the XF's style's differ from the same attribute in the Cells' XF.
        /// </summary>
        public bool IncludePatterns
        {
            get { return !XfRecord.UsedPatterns; }
            set { XfRecord.UsedPatterns = !value; }
        }

        /// <summary>
        /// Indicating, if the XF's style's differ from the same attribute in the Cells' XF.
        /// </summary>
        public bool IncludeBorders
        {
            get { return !XfRecord.UsedBorders; }
            set { XfRecord.UsedBorders = !value; }
        }

        /// <summary>
        /// Indicating, if the XF's style's differ from the same attribute in the Cells' XF.
        /// </summary>
        public bool IncludeFont
        {
            get { return !XfRecord.UsedFont; }
            set { XfRecord.UsedFont = !value; }
        }

        /// <summary>
        /// Indicating, if the XF's style's differ from the same attribute in the Cells' XF.
        /// </summary>
        public bool IncludeNumberFormat
        {
            get { return !XfRecord.UsedNumberFormat; }
            set { XfRecord.UsedNumberFormat = !value; }
        }

        /// <summary>
        /// Indicating, if the XF's style's differ from the same attribute in the Cells' XF.
        /// </summary>
        public bool IncludeProtection
        {
            get { return !XfRecord.UsedProtection; }
            set { XfRecord.UsedProtection = !value; }
        }

        /// <summary>
        /// Indicating, if the XF's style's differ from the same attribute in the Cells' XF.
        /// </summary>
        public bool IncludeTextFormat
        {
            get { return !XfRecord.UsedTextFormat; }
            set { XfRecord.UsedTextFormat = !value; }
        }

        /// <summary>
        /// Returns the Xf's index.
        /// </summary>
        public int Index
        {
            get { return XfRecord.Index; }
        }

        /// <summary>
        /// Indicating the workbook that contains this XF.
        /// </summary>
        public Workbook3 Workbook
        {
            get { return m_styles.Workbook; }
        }

        #endregion XF class properties

        #region class BordersFormat : IBorders

        /// <summary>
        /// Exposes the record's three per-side border arrays. The whole-set properties read and
        /// write indices 0 through 7.
        /// </summary>
        private class BordersFormat : IBorders
        {
            #region Fields
            private readonly CellFormat2 m_xf;
            #endregion Fields

            #region class properties

            public BordersFormat(CellFormat2 xf)
            {
                m_xf = xf;
            }

            /// <summary>
            /// Returns or sets border color
            /// </summary>
            public System.Drawing.Color Color
            {
                get
                {
                    var colorIndex = ColorIndex;
                    // A ColorIndex of -1 means the sides disagree, and then Color.Empty is
                    // returned instead of looking up the palette.
                    return colorIndex != -1 ? this.m_xf.m_styles.Workbook.Pictures[colorIndex] : System.Drawing.Color.Empty;
                }
                set { ColorIndex = this.m_xf.m_styles.Workbook.Pictures.GetColorIndex(value); }
            }

            /// <summary>
            /// Returns or sets border color index
            /// </summary>
            public int ColorIndex
            {
                get
                {
                    // The result is the common index only when all eight entries match. For
                    // example, seven entries at 8 and one at 9 gives -1.
                    var colors = m_xf.XfRecord.BorderColors;
                    var color = colors[0];
                    for (var i = 1; i < 8; ++i)
                    {
                        if (colors[i] != color)
                            return -1;
                    }
                    return color;
                }
                set
                {
                    var colors = m_xf.XfRecord.BorderColors;
                    // Setting the value writes all eight entries, so any earlier per-side colors
                    // are overwritten.
                    for (var i = 0; i < 8; ++i)
                    {
                        colors[i] = value;
                    }
                }
            }

            /// <summary>
            /// Returns the border line style.
            /// <see cref="BorderLineStyle"/>
            /// </summary>
            public BorderLineStyle LineStyle
            {
                get
                {

                    var lineStyles = m_xf.XfRecord.BorderLineStyles;
                    var lineStyle = lineStyles[0];
                    // Mixed styles across the eight entries are reported as Undefined rather than
                    // taking the first one.
                    for (var i = 1; i < 8; ++i)
                    {
                        if (lineStyles[i] != lineStyle)
                            return BorderLineStyle.Undefined;
                    }
                    return lineStyle;
                }
                set
                {
                    var lineStyles = m_xf.XfRecord.BorderLineStyles;
                    for (var i = 0; i < 8; ++i)
                    {
                        lineStyles[i] = value;
                    }
                }
            }

            /// <summary>
            /// Returns the border weight.
            /// <see cref="BorderWeight"/>
            /// </summary>
            public BorderWeight Weight
            {
                get
                {

                    var weights = m_xf.XfRecord.BorderWeights;
                    var weight = weights[0];
                    // Mixed weights across the eight entries are reported as Undefined rather than
                    // taking the first one.
                    for (var i = 1; i < 8; ++i)
                    {
                        if (weights[i] != weight)
                            return BorderWeight.Undefined;
                    }
                    return weight;
                }
                set
                {
                    var weights = m_xf.XfRecord.BorderWeights;
                    for (var i = 0; i < 8; ++i)
                    {
                        weights[i] = value;
                    }
                }
            }
            #endregion class properties

            #region Methods

            public System.Drawing.Color GetColor(Bordersi index)
            {
                // No -1 check is made here; the stored per-side index is passed straight to the
                // palette lookup.
                return m_xf.m_styles.Workbook.Pictures[GetColorIndex(index)];
            }

            public void SetColor(Bordersi index, System.Drawing.Color color)
            {
                SetColorIndex(index, m_xf.m_styles.Workbook.Pictures.GetColorIndex(color));
            }

            public int GetColorIndex(Bordersi index)
            {
                // The enum value is used directly as the array position, so it must fall inside
                // the record's border arrays.
                return this.m_xf.XfRecord.BorderColors[(int)index];
            }

            public void SetColorIndex(Bordersi index, int colorIndex)
            {
                this.m_xf.XfRecord.BorderColors[(int)index] = colorIndex;
            }

            public BorderLineStyle GetLineStyle(Bordersi index)
            {
                return m_xf.XfRecord.BorderLineStyles[(int)index];
            }

            public void SetLineStyle(Bordersi index, BorderLineStyle lineStyle)
            {
                m_xf.XfRecord.BorderLineStyles[(int)index] = lineStyle;
            }

            public BorderWeight GetWeight(Bordersi index)
            {
                return m_xf.XfRecord.BorderWeights[(int)index];
            }

            public void SetWeight(Bordersi index, BorderWeight weight)
            {
                m_xf.XfRecord.BorderWeights[(int)index] = weight;
            }
            #endregion Methods
        }
        #endregion class BordersFormat : IBorders

        #region class InteriorFormat
        /// <summary>
        /// Maps the interior onto the record's pattern fields: Color and ColorIndex use the
        /// background index, while PatternColor and PatternColorIndex use the foreground index.
        /// </summary>
        private class InteriorFormat : IInteriorFormat
        {
            private readonly CellFormat2 m_xf;

            public InteriorFormat(CellFormat2 xf)
            {
                m_xf = xf;
            }

            /// <summary>
            /// Returns or sets the interior color
            /// </summary>
            public System.Drawing.Color Color
            {
                get { return m_xf.m_styles.Workbook.Pictures[m_xf.XfRecord.PatternBgColorIndex]; }
                set { m_xf.XfRecord.PatternBgColorIndex = m_xf.m_styles.Workbook.Pictures.GetColorIndex(value); }
            }

            /// <summary>
            /// Returns or sets the interior color index
            /// </summary>
            public int ColorIndex
            {
                get { return this.m_xf.XfRecord.PatternBgColorIndex; }
                set { m_xf.XfRecord.PatternBgColorIndex = value; }
            }

            /// <summary>
            /// This flag toggles the setting of whether the background must inverted
            /// if the displayed value is negative.
            /// </summary>
            public NullableBool InvertIfNegative
            {
                // Both accessors always throw, so callers must not read or write this property.
                get { throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InvalidGet"), "InvertIfNegative is supported"));}
                set { throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InvalidSet"), "InvertIfNegative", GetType().ToString()));}
            }

            /// <summary>
            /// Gets or sets the current <see cref="GrapeCity.SharpCells.Pattern"/> enum
            /// of the interior.
            /// </summary>
            public GrapeCity.SharpCells.Pattern Pattern
            {
                get { return m_xf.XfRecord.Pattern; }
                set { m_xf.XfRecord.Pattern = value; }
            }

            /// <summary>
            /// Gets or sets the background pattern color.
            /// </summary>
            /// <remarks>C# Example
            /// <code>
            /// cell1.PatternColor = Systems.Drawing.Color.Black;
            /// </code>
            /// </remarks>
            public System.Drawing.Color PatternColor
            {
                get { return m_xf.m_styles.Workbook.Pictures[m_xf.XfRecord.PatternFgColorIndex]; }
                set { m_xf.XfRecord.PatternFgColorIndex = m_xf.m_styles.Workbook.Pictures.GetColorIndex(value); }
            }

            /// <summary>
            /// Gets or sets the color index of the background pattern.
            /// </summary>
            /// <remarks>C# Example
            /// <code>
            /// cell1.PatternColorIndex = 1;
            /// </code>
            /// </remarks>
            public int PatternColorIndex
            {
                get { return m_xf.XfRecord.PatternFgColorIndex; }
                set { m_xf.XfRecord.PatternFgColorIndex = value;}
            }
        }
        #endregion
    }
}
