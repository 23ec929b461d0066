/*
 * Holds the PDF417 settings (error level, column and row counts, symbol type and text encoding)
 * and converts them to and from a comma-separated option string. The string constructor parses
 * text straight into the fields, while the public setters check ranges and report each real change
 * through NotifyChangeValue. ToString writes only non-default settings, and because the base class
 * compares and hashes options by ToString, two instances are equal exactly when their strings
 * match.
 */
namespace GrapeCity.ActiveReports.BarCodes
{
    using System.Text;

    using System.ComponentModel;
    using System.Resources;

    /// <summary>
    /// PDF417 option.
    /// </summary>
    public class PDF417Options : BarCodeOptionsBase
    {
        /// <summary>
        /// -1 means unset for the error level, column count and row count; the setters and ToString
        /// treat that value specially.
        /// </summary>
        private int m_ErrorLevel;
        private int m_Col;
        private int m_Row;
        private PDF417Type m_Type;
        private Encoding m_Encoding;

        /// <summary>
        /// Initializes a new instance of the <see cref="PDF417Options"/> class that non option.
        /// </summary>
        public PDF417Options()
        {
            m_Col = m_Row = m_ErrorLevel = -1;
            m_Type = PDF417Type.Normal;
            m_Encoding = DEFAULT_ENCODING;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDF417Options"/> class with a specified option string.
        /// </summary>
        /// <param name="str">Option string.</param>
        public PDF417Options(string str) : this()
        {
            // Null 
            if (string.IsNullOrEmpty(str))
                return;

            // Position
            var strb = str.Split(',');

            // Each comma-separated item is handled on its own, unknown items are ignored and a
            // later item for the same key overwrites an earlier one; example:
            // "Col=5,Row=10,Err=2,Simple" sets 5, 10, 2 and the Simple type.
            foreach (var c in strb)
            {
                // Skips items too short to hold a three-letter key, a separator and at least one
                // digit, such as "Col=" or "Err".
                if (c.Length < 5)
                    continue;

                // The key is the first three letters in any case and the number is read from index
                // 4, so the separator must be exactly one character: "col=5" works, while
                // "Column=5" reaches int.Parse as "mn=5" and throws FormatException.
                var key = c.Substring(0, 3).ToLower();
                switch (key)
                {
                    // Values go into the fields directly, bypassing the range checks and change
                    // notification of the property setters.
                    case "col":
                        m_Col = int.Parse(c.Substring(4));
                        break;
                    case "row":
                        m_Row = int.Parse(c.Substring(4));
                        break;
                    case "err":
                        m_ErrorLevel = int.Parse(c.Substring(4));
                        break;
                    default:
                        // Other items are matched whole: "simple" in any case, or
                        // "EncodingCodePage=" (17 characters) followed by at least one digit; an
                        // unsupported code page makes Encoding.GetEncoding throw.
                        if (c.Equals("simple", System.StringComparison.OrdinalIgnoreCase))
                            m_Type = PDF417Type.Simple;
                        else if (c.Length > 17 &&
                                 c.StartsWith("encodingcodepage=", System.StringComparison.OrdinalIgnoreCase))
                            m_Encoding = Encoding.GetEncoding(int.Parse(c.Substring(17)));
                        break;
                }
            }
        }

        /// <summary>
        /// Option to text.
        /// </summary>
        /// <returns>Option string.</returns>
        public override string ToString()
        {
            // All defaults give an empty string, which the string constructor reads back as a
            // default instance.
            if (m_Col == -1 && m_Row == -1 && m_ErrorLevel == -1 && m_Type == PDF417Type.Normal &&
                m_Encoding.CodePage == DEFAULT_ENCODING.CodePage)
                return string.Empty;

            // Each present setting is written with a leading comma and the first comma is removed
            // at the end; at least one setting differs here, so Remove always has a character to
            // drop. Example: column 5 and Simple give ",Col=5,Simple", returned as "Col=5,Simple".
            var str = new StringBuilder();
            if (m_Col != -1)
            {
                str.Append(",Col=");
                str.Append(m_Col);
            }
            if (m_Row != -1)
            {
                str.Append(",Row=");
                str.Append(m_Row);
            }
            if (m_ErrorLevel != -1)
            {
                str.Append(",Err=");
                str.Append(m_ErrorLevel);
            }
            if (m_Type != PDF417Type.Normal)
                str.Append(",Simple");
            if (m_Encoding.CodePage != DEFAULT_ENCODING.CodePage)
            {
                str.Append(",EncodingCodePage=");
                str.Append(m_Encoding.CodePage);
            }
            str.Remove(0, 1);
            return str.ToString();
        }

        /// <summary>
        /// Gets or sets the error level.
        /// </summary>
        [DefaultValue(-1),
        NotifyParentProperty(true)]
        public int ErrorLevel
        {
            get => m_ErrorLevel;
            set
            {
                if (m_ErrorLevel == value)
                    return;

                // -1 resets to unset; any other value outside 0..8 throws PDF417ErrorLevel and the
                // old value stays.
                if (value != -1)
                {
                    if (value < 0 || value > 8)
                        throw new BarCodeException(BarCodeException.ErrorCodes.PDF417ErrorLevel);
                }
                m_ErrorLevel = value;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the number of columns.
        /// </summary>
        [DefaultValue(-1),
        NotifyParentProperty(true)]
        public int Column
        {
            get => m_Col;
            set
            {
                if (m_Col == value)
                    return;

                // -1 resets to unset; otherwise the column count must be 1..30, else PDF417Col is
                // thrown.
                if (value != -1)
                {
                    // Check range
                    if (value < 1 || value > 30)
                        throw new BarCodeException(BarCodeException.ErrorCodes.PDF417Col);
                }
                m_Col = value;
                NotifyChangeValue();
            }
        }
        /// <summary>
        /// Gets or sets the number of rows.
        /// </summary>
        [DefaultValue(-1),
        NotifyParentProperty(true)]
        public int Row
        {
            get => m_Row;
            set
            {
                if (m_Row == value)
                    return;

                // -1 resets to unset; otherwise the row count must be 3..90, else PDF417Row is
                // thrown.
                if (value != -1)
                {
                    // Check range
                    if (value < 3 || value > 90)
                        throw new BarCodeException(BarCodeException.ErrorCodes.PDF417Row);
                }
                m_Row = value;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the PDF417 type.
        /// </summary>
        [DefaultValue(PDF417Type.Normal),
        NotifyParentProperty(true)]
        public PDF417Type Type
        {
            get => m_Type;
            set
            {
                if (m_Type == value)
                    return;

                m_Type = value;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the code page of encoding character.
        /// </summary>
        [DefaultValue(65001),
        NotifyParentProperty(true)]
        public int EncodingCodePage
        {
            get => m_Encoding.CodePage;
            set
            {
                // Compares code pages rather than Encoding instances; Encoding.GetEncoding throws
                // for a code page the platform does not know, leaving the current encoding in
                // place.
                if (m_Encoding.CodePage == value)
                    return;

                m_Encoding = Encoding.GetEncoding(value);
                NotifyChangeValue();
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal Encoding Encoding
        {
            get => m_Encoding;
            set
            {
                // Null stands for DEFAULT_ENCODING and equal code pages count as equal, so null
                // while the default is active, or an encoding with the current code page, changes
                // nothing and sends no notification.
                if (value == null && m_Encoding.CodePage == DEFAULT_ENCODING.CodePage ||
                    value != null && m_Encoding.CodePage == value.CodePage)
                    return;

                m_Encoding = value ?? DEFAULT_ENCODING;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Copies through the setters onto a fresh default instance, so values are
            // range-checked again; the copy has no notify target and shares the same Encoding
            // object.
            return new PDF417Options
            {
                Column = Column,
                ErrorLevel = ErrorLevel,
                Row = Row,
                Type = Type,
                Encoding = Encoding,
            };
        }
    }
}
