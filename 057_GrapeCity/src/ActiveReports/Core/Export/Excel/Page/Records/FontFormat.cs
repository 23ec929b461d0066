using GrapeCity.SharpCells;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    /// <summary>
    /// Hidden from editors. Shared font wrapper used by chart areas, titles, legends and
    /// conditional formats.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class FontFormat
    {
        private IFontFormat _FontStyle;
        

        internal FontFormat(IFontFormat FontStyle)
        {
            _FontStyle = FontStyle;
        }

        /// <summary>
        /// Internal only; this property is not part of the public surface.
        /// </summary>
        internal Background Background
        {
            get
            {
                return _FontStyle.Background;
            }
            set
            {
                _FontStyle.Background = value;
            }
        }

        /// <summary>
        /// Returns or sets a <see cref="NullableBool"/> value indicating whether the font is bold.
        /// </summary>
        public NullableBool Bold
        {
            get
            {
                return _FontStyle.Bold;
            }
            set
            {
                _FontStyle.Bold = value;
            }
        }

        /// <summary>
        /// Returns or sets a <see cref="Color"/> value representing the font's color.
        /// </summary>
        public Color Color
        {
            get
            {
                return _FontStyle.Color;
            }
            set
            {
                _FontStyle.Color = value;
            }
        }

        /// <summary>
        /// Returns or sets a <see cref="int"/> value which represents the color index.
        /// </summary>
        public int ColorIndex
        {
            get
            {
                // The stored index is 0-based and the exposed one is 1-based; for example, stored
                // 0 reads as 1.
                return _FontStyle.ColorIndex + 1;
            }
            set
            {
                // The reverse shift; writing 1 stores 0. No range check is made here.
                _FontStyle.ColorIndex = value - 1;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <see cref="string"/> value that represents the font name.</para>
        /// </summary>
        public string Name
        {
            // The font name is kept in the wrapped FontStyle member.
            get
            {
                return _FontStyle.FontStyle;
            }
            set
            {
                _FontStyle.FontStyle = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <see cref="NullableBool"/> value representing the italic property for the object.</para>
        /// </summary>

        public NullableBool Italic
        {
            get
            {
                return _FontStyle.Italic;
            }
            set
            {
                _FontStyle.Italic = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <see cref="NullableBool"/> value indicating the font's outline property.</para>
        /// </summary>

        public NullableBool OutlineFont
        {
            get
            {
                return _FontStyle.OutlineFont;
            }
            set
            {
                _FontStyle.OutlineFont = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <see cref="NullableBool"/> value indicating the font's shadow property.</para>
        /// </summary>
        public NullableBool Shadow
        {
            get
            {
                return _FontStyle.Shadow;
            }
            set
            {
                _FontStyle.Shadow = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets a double value that represents the type size in points.</para>
        /// </summary>
        public double Size
        {
            // The size is in points.
            get
            {
                return _FontStyle.Size;
            }
            set
            {
                _FontStyle.Size = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <see cref="NullableBool"/> value indicating the font's strike through property.</para>
        /// </summary>
        public NullableBool Strikethrough
        {
            get
            {
                return _FontStyle.Strikethrough;
            }
            set
            {
                _FontStyle.Strikethrough = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <see cref="NullableBool"/> value indicating the font's subscript property.</para>
        /// </summary>
        public NullableBool Subscript
        {
            get
            {
                return _FontStyle.Subscript;
            }
            set
            {
                _FontStyle.Subscript = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <see cref="NullableBool"/> value indicating the font's superscript property.</para>
        /// </summary>
        public NullableBool Superscript
        {
            get
            {
                return _FontStyle.Superscript;
            }
            set
            {
                _FontStyle.Superscript = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets the type of underline applied to the font.</para>
        /// </summary>
        public UnderlineStyle Underline
        {
            get
            {
                return _FontStyle.Underline;
            }
            set
            {
                _FontStyle.Underline = value;
            }
        }
    }
}
