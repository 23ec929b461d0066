/*
 * Extends PropertyChangedEventArgs with the previous and new values, so plain PropertyChanged
 * handlers still work while listeners needing both values cast to it.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal sealed class PropertyModifiedEventArgs : PropertyChangedEventArgs
    {
        public PropertyModifiedEventArgs(string propertyName, object oldValue, object newValue)
            : base(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }

    }

}
