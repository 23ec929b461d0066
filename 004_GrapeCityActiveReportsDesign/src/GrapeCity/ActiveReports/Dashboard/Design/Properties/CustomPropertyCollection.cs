/*
 * Holds CustomProperty descriptors keyed by their designer Name. Adding one with an existing name
 * replaces the old one, and looking up an unknown name returns null.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Dashboard.Design.Properties
{
    internal sealed class CustomPropertyCollection
    {
        private readonly Hashtable _nameDictionary;

        public CustomPropertyCollection()
        {
            _nameDictionary = new Hashtable();
        }

        public void Add(CustomProperty property)
        {
            _nameDictionary[property.Name] = property;
        }

        public CustomProperty this[string propertyName] => _nameDictionary[propertyName] as CustomProperty;

        /// <summary>
        /// Hashtable order is unspecified, so callers that need a fixed order must sort.
        /// </summary>
        public ICollection PropertyDescriptors => _nameDictionary.Values;
    }
}
