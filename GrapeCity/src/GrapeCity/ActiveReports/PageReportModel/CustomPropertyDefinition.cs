using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// User-defined arbitrary names and values that were exported
    /// </summary>
    [Serializable]
    public class CustomPropertyDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyDefinition"/> class.
        /// </summary>
        /// <param name="name">The name of the custom property.</param>
        /// <param name="value">The value of the custom property.</param>
        /// <exception cref="System.ArgumentNullException">The name cannnot be null.</exception>
        public CustomPropertyDefinition(string name, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value)
        {
            // An empty name is rejected too, though it is reported as a null argument.
            if(name == null || name.Length == 0)
                throw new System.ArgumentNullException("name");
            _name = name;
            // A null value becomes the empty-string expression, so the constructor never stores
            // null.
            _value = value == null ? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString : value;
        }

        /// <summary>
        /// Gets or sets the name of the custom property.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return _name;
            }
            // The setter has no checks, so null or empty names can be set after construction.
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the custom property.
        /// </summary>
        /// <value>The value.</value>
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        private string _name;
        private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _value;
    }

    /// <summary>
    /// A collection of <see cref="CustomPropertyDefinition"/> instances.
    /// </summary>
    [Serializable]
    public sealed class CustomPropertyDefinitionCollection : System.Collections.ObjectModel.Collection<CustomPropertyDefinition>
    {
        public CustomPropertyDefinitionCollection()
        {
        }

        /// <summary>
        /// Retrieves the named custom property definition.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CustomPropertyDefinition this[string name]
        {
            get
            {
                // Matching is exact and case-sensitive, and returns the first match when names
                // repeat, or null when none matches.
                return this.FirstOrDefault(item => string.Equals(name, item.Name));
            }
        }

        public void AddRange(IEnumerable<CustomPropertyDefinition> collection)
        {
            // A null source is ignored; duplicate names are allowed.
            if (collection == null) return;
            foreach (var item in collection)
                Add(item);
        }
    }
}
