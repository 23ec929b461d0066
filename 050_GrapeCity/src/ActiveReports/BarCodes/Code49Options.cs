namespace GrapeCity.ActiveReports.BarCodes
{
    using System.Globalization;
    using System.ComponentModel;

    /// <summary>
    /// Code 49 option.
    /// </summary>
    public class Code49Options : BarCodeOptionsBase
    {
        private bool m_Grouping;
        private int m_GroupNo;

        /// <summary>
        /// Initializes a new instance of the <see cref="Code49Options"/> class that non grouping.
        /// </summary>
        public Code49Options()
        {
            // Grouping off with group 0 is the state that prints as an empty option string.
            m_Grouping = false;
            m_GroupNo = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Code49Options"/> class with a specified option string.
        /// </summary>
        /// <param name="str">Option string.</param>
        public Code49Options(string str) : this()
        {
            // Null 
            if (string.IsNullOrEmpty(str))
                return;

            // Only the "group=<n>" form is understood, matched without case; anything else leaves
            // grouping off without an error.
            if (str.Length > 6 && str.StartsWith("group=", System.StringComparison.OrdinalIgnoreCase))
            {
                // Grouping must be set before Group, because the Group setter forces 0 while
                // grouping is off.
                m_Grouping = true;
                // A non-number throws FormatException from int.Parse; a number outside 0..8 throws
                // BarCodeException through the setter. For "Group=3" the value is 3.
                Group = int.Parse(str.Substring(6), CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Option to text.
        /// </summary>
        /// <returns>Option string.</returns>
        public override string ToString()
            => m_Grouping ? "Group=" + m_GroupNo : string.Empty;

        /// <summary>
        /// Gets or sets a grouping flag.
        /// </summary>
        [DefaultValue(false),
        NotifyParentProperty(true)]
        public bool Grouping
        {
            get => m_Grouping;
            set
            {
                // Unchanged assignments return early so listeners are not told of a change that
                // did not happen.
                if (m_Grouping == value)
                    return;

                m_Grouping = value;
                // Turning grouping off resets the number, keeping the rule that Group is 0
                // whenever Grouping is false.
                if (!m_Grouping)
                    m_GroupNo = 0;

                // Reached on every real change, including the implicit reset of the group number.
                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Gets or sets group number.
        /// </summary>
        [DefaultValue(0),
        NotifyParentProperty(true)]
        public int Group
        {
            get => m_GroupNo;
            set
            {
                // While grouping is off any assigned value is dropped and Group stays 0; it is not
                // an error.
                if (m_Grouping)
                {
                    if (m_GroupNo == value)
                        return;

                    // Check range
                    if (value < 0 || value > 8)
                        throw new BarCodeException(BarCodeException.ErrorCodes.Code49GroupNo);

                    // Accepted range is 0 through 8; the value is checked before it is stored, so
                    // a bad value leaves the old one in place.
                    m_GroupNo = value;
                }
                else
                {
                    if (m_GroupNo == 0)
                        return;

                    m_GroupNo = 0;
                }

                NotifyChangeValue();
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Grouping is assigned first in the initializer; reversing the order would make the
            // Group setter discard the copied number.
            return new Code49Options
            {
                Grouping = Grouping,
                Group = Group
            };
        }
    }
}
