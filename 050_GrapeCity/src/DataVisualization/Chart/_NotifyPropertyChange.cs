/*
 * Holds one property-changed handler and calls it with this object and the property name.
 * Assigning the handler replaces the previous one instead of adding to it.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _NotifyPropertyChange : INotifyPropertyChanged
    {

        private _PropertyChangedEventHandler _propertyChangedStore;

        public _PropertyChangedEventHandler propertyChanged
        {
            set
            {
                this._propertyChangedStore = value;
            }
        }

        public virtual void _onPropertyChanged(string propertyName)
        {

            // With no handler assigned, the notification is dropped.
            if (this._propertyChangedStore != null)
            {
                this._propertyChangedStore(this, propertyName);
            }

        }

    }
}
