/*
 * Holds a property name paired with a value; both are fixed once the constructor sets them.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class PropertyValue
    {
        public string PropertyName { get; }

        public object Value { get; }

        /// <summary>
        /// Stores both arguments as given, without checking for null or empty names.
        /// </summary>
        public PropertyValue(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }
    }
}
