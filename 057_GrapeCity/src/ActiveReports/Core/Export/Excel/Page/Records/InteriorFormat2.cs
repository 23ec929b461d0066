using System.Drawing;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Hidden from editors. Shared interior fill wrapper; the color indices are 1-based.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class InteriorFormat2
    {
        private IInteriorFormat _Interior;
		
        internal InteriorFormat2(IInteriorFormat Interior)
        {
            _Interior=Interior;
        }

        /// <summary>
        /// <para>Returns or sets a <B>Color</B> value representing the interior color.</para>
        /// </summary>
        public Color Color
        {
            get
            {
                return _Interior.Color;
            }
            set
            {
                _Interior.Color = value;
            }
        }

        /// <summary>
        /// Returns or sets the color index of the interior.
        /// </summary>
        /// <value>A <b>byte</b> between 0 and 56 representing the interior color.</value>
        public byte ColorIndex
        {
            get
            {
                // Stored 0-based and exposed 1-based, truncated to byte; for example, stored 0
                // reads as 1.
                return (byte)(_Interior.ColorIndex + 1);
            }
            set
            {
                // The byte value can never be below 0, so only values above 56 are rejected; a
                // value of 0 stores -1.
                if (value <0 || value >56)
                {
                    throw new System.ArgumentOutOfRangeException(string.Format(System.Globalization.CultureInfo.InvariantCulture,ResourceStrings.GetString("Between"),"Color Index",0,56));
                    
                }
                _Interior.ColorIndex = value-1;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <B>NullableBool</B> value indicating whether the fill is inverted for negative values.</para>
        /// </summary>
        internal NullableBool InvertIfNegative
        {
            get
            {
                return _Interior.InvertIfNegative;
            }
            set
            {
                _Interior.InvertIfNegative = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <B>Pattern</B> value representing the fill pattern for the interior.</para>
        /// </summary>
        internal Pattern Pattern
        {
            get
            {
                return _Interior.Pattern;
            }
            set
            {
                _Interior.Pattern = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets a <B>Color</B> value representing the pattern color.</para>
        /// </summary>
        public Color PatternColor
        {
            get
            {
                return _Interior.PatternColor;
            }
            set
            {
                _Interior.PatternColor = value;
            }
        }

        /// <summary>
        /// <para>Returns or sets an <B>integer</B> value representing the index of the pattern color.</para>
        /// </summary>
        public int PatternColorIndex
        {
            get
            {
                // The same 1-based shift, with no range check.
                return _Interior.PatternColorIndex + 1;
            }
            set
            {
                _Interior.PatternColorIndex = value - 1;
            }
        }

        
    }
}
