/*
 * Two design-time attributes whose text comes from the assembly's resource table: a property
 * category name and a default value converted to a given type.
 */
using System;
using System.Text;

namespace GrapeCity.ActiveReports.Internal
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedCategoryAttribute : System.ComponentModel.CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category)
            : base(category)
        {
        }

        /// <summary>
        /// Standard category names keep the framework's localized text; only when the base returns
        /// null is the category string used as a resource key.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            string result = base.GetLocalizedString(value);
            if (result == null)
            {
                result = Resources.ResourceManager.GetString(value);
            }
            return result;
        }
    }
    internal class LocalizedDefaultValueAttribute : System.ComponentModel.DefaultValueAttribute
    {
        private readonly string _resourceName;
        private readonly Type _type;
        public LocalizedDefaultValueAttribute(string resourceName, Type type) : base(resourceName)
        {
            _resourceName = resourceName;
            _type = type;
        }

        /// <summary>
        /// Computed on each read: the resource named at construction is converted to _type with the
        /// invariant culture, so a value like "1.5" parses the same under any culture.
        /// </summary>
        public override Object Value
        {
            get
            {
                return Convert.ChangeType(
                    Resources.ResourceManager.GetString(_resourceName),
                    _type,
                    System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
