using System.ComponentModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    /// <summary>
    /// Contains the old and new value of a property.
    /// </summary>
    internal sealed class PropertyModifiedEventArgs : PropertyChangedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PropertyModifiedEventArgs"/>
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public PropertyModifiedEventArgs(string propertyName, object? oldValue, object? newValue)
            : base(propertyName)
        {
            // Values are stored as given; no copy is made.
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        /// <summary> The old value of the property.</summary>
        public object? OldValue { get; private set; }

        /// <summary>The new value of the property.</summary>
        public object? NewValue { get; private set; }
    }
}
