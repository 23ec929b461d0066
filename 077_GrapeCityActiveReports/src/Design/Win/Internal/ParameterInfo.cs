namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Record equality is generated from the private fields, so two instances with the same name
    /// and display value compare equal.
    /// </summary>
    internal record ParameterInfo
    {
        private readonly string _name;
        private readonly string _displayValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterInfo"/> record.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="displayValue">Format string for displaying parameter value.</param>
        public ParameterInfo(string name, string displayValue = null)
        {
            _name = name;
            // With no display value given, the name is formatted into the UI parameter pattern.
            // This is the text that gets written into an option value.
            _displayValue = displayValue ?? string.Format(ParameterSubstitutor.UIRepresentationParameterPattern, name);
        }

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// Gets the display value of the parameter.
        /// </summary>
        public string DisplayValue => _displayValue;

        /// <summary>
        /// Creates a parameter info from the parameter name.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        public static implicit operator ParameterInfo(string name)
        {
            // This lets a bare parameter name be passed wherever a ParameterInfo is expected,
            // using the default display form.
            return new ParameterInfo(name, null);
        }

        /// <summary>
        /// Deconstructs the parameter info.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="displayValue">Display value of the parameter.</param>
        public void Deconstruct(out string name, out string displayValue)
        {
            name = Name;
            displayValue = DisplayValue;
        }
    }
}
