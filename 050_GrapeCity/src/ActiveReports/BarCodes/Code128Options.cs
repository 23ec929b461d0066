namespace GrapeCity.ActiveReports.BarCodes
{
    using System;
    using System.ComponentModel;
    using System.Text;

    using System.Xml;

    /// <summary>
    /// Represents of Code128 option.
    /// </summary>
    public class Code128Options : BarCodeOptionsBase
    {
        /// <summary>
        /// Name of the XML attribute that carries the option string.
        /// </summary>
        internal const string CODE128 = "CODE128";

        /// <summary>
        /// Private-use style characters standing in for the FNC function codes inside a value; they
        /// are chosen outside the normal text range handled by the encoder.
        /// </summary>
        internal const char FUNC1 = '\u2000';
        internal const char FUNC2 = '\u2001';
        internal const char FUNC3 = '\u2002';
        internal const char FUNC4 = '\u2003';

        private int m_Dpi;
        private int m_BarAdjust;
        private int m_ModuleSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="Code128Options"/> class that non option.
        /// </summary>
        public Code128Options()
        {
            // All three zero means "no options" and prints as an empty string.
            m_Dpi = 0;
            m_BarAdjust = 0;
            m_ModuleSize = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Code128Options"/> class with a specified option string.
        /// </summary>
        /// <param name="options">Option string.</param>
        public Code128Options(string options) : this()
        {
            PopulateOptions(options);
        }

        /// <summary>
        /// Wirte option data to xml element. 
        /// </summary>
        /// <param name="controlNode">Xml element.</param>
        public void WriteXml(XmlElement controlNode)
        {
            // The whole option set is one attribute holding the "dpi;barAdjust;moduleSize" text.
            var attr = controlNode.OwnerDocument.CreateAttribute(CODE128);
            attr.Value = ToString();
            controlNode.Attributes.Append(attr);
        }

        /// <summary>
        /// Read option data from specified <see cref="XmlNode"/>.
        /// </summary>
        /// <param name="controlNode">A <see cref="XmlNode"/> which is read data.</param>
        public void ReadXml(XmlNode controlNode)
        {
            // Reset first so a node without the attribute yields default options rather than
            // keeping old ones; this bypasses the setters, so no change notice is sent.
            m_Dpi = m_BarAdjust = m_ModuleSize = 0;

            // Missing node or attributes leaves the defaults in place.
            if (controlNode == null || controlNode.Attributes == null)
                return;

            controlNode = controlNode.Attributes.GetNamedItem(CODE128);
            if (controlNode == null)
                return;

            var optionStr = controlNode.Value;
            if (optionStr == null)
                return;

            PopulateOptions(optionStr);
        }

        /// <summary>
        /// Gets or sets the dots per inch.
        /// </summary>
        [DefaultValue(0)]
        public int Dpi
        {
            get => m_Dpi;
            set
            {
                if (m_Dpi == value)
                    return;

                m_Dpi = value;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the adjust bar size.
        /// </summary>
        [DefaultValue(0)]
        public int BarAdjust
        {
            get => m_BarAdjust;
            set
            {
                if (m_BarAdjust == value)
                    return;

                m_BarAdjust = value;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets the size to cell.
        /// </summary>
        [DefaultValue(0)]
        public int ModuleSize
        {
            get => m_ModuleSize;
            set
            {
                if (m_ModuleSize == value)
                    return;

                m_ModuleSize = value;
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Expects "dpi;barAdjust;moduleSize", e.g. "300;-2;4" gives Dpi 300, BarAdjust -2,
        /// ModuleSize 4.
        /// </summary>
        private void PopulateOptions(string options)
        {
            if (string.IsNullOrEmpty(options))
                return;

            // Fields are positional; there are no keys, so order matters.
            var opt = options.Split(';');

            // Fields are assigned in order, so a bad or missing field keeps every field before it:
            // "300;x" sets Dpi 300 and leaves the rest untouched. Errors are swallowed and no
            // notice is sent.
            try
            {
                m_Dpi = int.Parse(opt[0]);
                m_BarAdjust = int.Parse(opt[1]);
                m_ModuleSize = int.Parse(opt[2]);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Option to text.
        /// </summary>
        /// <returns>Option string.</returns>
        public override string ToString()
        {
            // Matches the empty string that PopulateOptions ignores, so printing and parsing
            // round-trip.
            if (m_Dpi == 0 && m_BarAdjust == 0 && m_ModuleSize == 0)
                return string.Empty;

            var str = new StringBuilder();
            str.Append(m_Dpi);
            str.Append(";");
            str.Append(m_BarAdjust);
            str.Append(";");
            str.Append(m_ModuleSize);
            return str.ToString();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Setters are used here, but the new copy has no listener, so nothing is notified.
            return new Code128Options
            {
                BarAdjust = BarAdjust,
                Dpi = Dpi,
                ModuleSize = ModuleSize
            };
        }
    }
}
