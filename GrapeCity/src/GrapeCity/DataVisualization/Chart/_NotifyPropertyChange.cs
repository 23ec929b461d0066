/*
 * Stores one property-changed handler and calls it with this object and the property name whenever
 * _onPropertyChanged runs.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NotifyPropertyChange : INotifyPropertyChanged
    {
        private _PropertyChangedEventHandler _propertyChangedEventHandler;
        /// <summary>
        /// Assigning replaces any earlier handler instead of adding to it, and assigning null turns
        /// notifications off.
        /// </summary>
        public _PropertyChangedEventHandler propertyChanged { set {
                this._propertyChangedEventHandler = value;
            }
        }
        public virtual void _onPropertyChanged(string propertyName)
        {
            // With no handler set, the call does nothing.
            if (_propertyChangedEventHandler != null)
            {
                _propertyChangedEventHandler(this, propertyName);
            }
        }
    }
}
