namespace GrapeCity.ActiveReports.Internal
{
	#region ValueUnion struct
    /*
    * A union of types to replace
    * 1. char*
    * 2. float
    * 3. int
    */
    internal struct ValueUnion
    {
        /// <summary>
        /// This records which setter ran last. It decides only what ToString prints, and the
        /// getters ignore it.
        /// </summary>
        private eDType m_currentType;

        /// <summary>
        /// The fields are separate rather than overlapped. Writing one slot leaves the others as
        /// they were, and the getters return them whatever the current type is.
        /// </summary>
        private int m_int;
        private float m_float;
        private string m_string;
        private System.Drawing.Color m_color;

        /// <summary>
        /// Read/Write property of the int value stored in the ValueUnion struct.
        /// </summary>
        public int IntValue
        {
            get
            {
                return m_int;
            }
            set
            {
                m_currentType = eDType.Int;
                m_int = value;
            }
        }

        /// <summary>
        /// Read/Write property of the float value stored in the ValueUnion struct.
        /// </summary>
        public float FloatValue
        {
            get
            {
                return m_float;
            }
            set
            {
                m_currentType = eDType.Float;
                m_float = value;
            }
        }
        /// <summary>
        /// Read/Write property of the string value stored in the ValueUnion struct.
        /// </summary>
        public string StringValue
        {
            get
            {
                return m_string;
            }
            // A colour value stores its syntax after the colour, which leaves the current type as
            // String. Both cases print m_string.
            set
            {
                m_currentType = eDType.String;
                m_string = value;
            }
        }
        public System.Drawing.Color ColorValue
        {
            get
            {
                return m_color;
            }
            set
            {
                m_currentType = eDType.Color;
                m_color = value;
            }
        }

        /// <summary>
        /// Debug helper to write out the internal values.
        /// </summary>
        public override string ToString()
        {
            switch (m_currentType)
            {
                // A colour prints its stored syntax text, not the Color, so it prints null if no
                // syntax was stored.
                case eDType.Color:
                    return m_string;
                case eDType.Float:
                    return m_float.ToString();
                case eDType.Int:
                    return m_int.ToString();
                case eDType.String:
                    return m_string;
                // A default-constructed union reports None and prints an empty string.
                case eDType.None:
                    return "";
                default:
                    return "";
            }
        }

        private enum eDType
        {
            None = 0,
            Int,
            Float,
            String,
            Color,
        }
    }
	#endregion
}
