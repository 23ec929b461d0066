namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Stores key-value pair for the rendering extension settings retrieved from config.
    /// </summary>
    public class PropertyElement
    {
        private readonly string _property;
        private readonly string _value;
        private readonly string _type;

        /// <summary>
        /// Initializes a new instance of the PropertyElement class with required parameters.
        /// </summary>
        /// <param name="property">Property name as represented in configuration file.</param>
        /// <param name="value">Property value as represented in configuration file.</param>
        /// <param name="type">Property value type as represented in configuration file.</param>
        public PropertyElement(string property, string value, string type)
        {
            _property = property;
            _value = value;
            _type = type;
        }

        /// <summary>
        /// Gets property name as represented in configuration file.
        /// </summary>
        public string Property
        {
            get { return _property; }
        }

        /// <summary>
        /// Gets property value as represented in configuration file.
        /// </summary>
        public string Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Gets property value type as represented in configuration file.
        /// </summary>
        public string Type
        {
            get { return _type; }
        }
    }
}
