using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    public class CommandParameter
    {
        /// <summary>
        /// Gets the name of the data provider parameter
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Gets the current value of the parameter
        /// </summary>
        public readonly object Value;

        /// <summary>
        /// Initializes a new instance of the CommandParameter class
        /// </summary>
        /// <param name="name">The Name value</param>
        /// <param name="value">The Value</param>
        public CommandParameter(string name, object value)
        {
            // Empty names are rejected with ArgumentNullException as well.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Returns a value indicating whether the specified object equals
        /// the current object
        /// </summary>
        public bool Equals(CommandParameter other)
        {
            // Throws NullReferenceException when other is null, unlike Equals(object).
            return Equals(Name, other.Name) && Equals(Value, other.Value);
        }

        /// <summary>
        /// Returns a value indicating whether the specified object equals
        /// the current object
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is CommandParameter && Equals((CommandParameter)obj);
        }

        /// <summary>
        /// Returns a hash code of the object
        /// </summary>
        /// <returns>The hash code</returns>
        public override int GetHashCode()
        {
            // Name is never null after construction. Value is compared by its own Equals, so the
            // hash also depends on its GetHashCode.
            return Name.GetHashCode() ^ (Value != null ? Value.GetHashCode() : 0);
        }
    }
}
