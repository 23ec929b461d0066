/*
 * Keeps an ordered list of DataProviderInfo values and raises ContentChanged after each change
 * made through this class's own indexer setter, Add, Insert or Remove. These members hide the
 * Collection<T> ones rather than override them, so a change made through a Collection<T> or IList
 * reference raises no event. Clear and RemoveAt are not hidden and raise no event either.
 */
using System;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Provides a collection of data provider information.
    /// </summary>
    public class DataProviderInfoCollection : Collection<DataProviderInfo>
    {
        /// <summary>
        /// Handlers receive this collection as the sender and EventArgs.Empty as the arguments.
        /// </summary>
        public event ContentChangedEventHandler ContentChanged;

        private void OnContentChanged()
        {
            if (ContentChanged != null)
                ContentChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Delegate for the setting/adding/removing items in the collection.
        /// </summary>
        /// <param name="sender">A sender</param>
        /// <param name="e">Empty parameter</param>
        public delegate void ContentChangedEventHandler(object sender, EventArgs e);

        public new DataProviderInfo this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                base[index] = value;
                // Raised only after the base setter succeeds; an out-of-range index throws first
                // and no event fires.
                OnContentChanged();
            }
        }

        public new int Add(DataProviderInfo value)
        {
            // Goes through IList.Add so that the new item's index, which is the old Count, can be
            // returned.
            int result = ((System.Collections.IList)this).Add(value);
            OnContentChanged();
            return result;
        }

        public new bool Contains(DataProviderInfo value)
        {
            return base.Contains(value);
        }

        public new void Insert(int index, DataProviderInfo value)
        {
            base.Insert(index, value);
            OnContentChanged();
        }

        public new void Remove(DataProviderInfo value)
        {
            base.Remove(value);
            // Raised even when the value was not in the collection and nothing was removed.
            OnContentChanged();
        }

        public new int IndexOf(DataProviderInfo value)
        {
            return base.IndexOf(value);
        }

        public new void CopyTo(DataProviderInfo[] array, int index)
        {
            base.CopyTo(array, index);
        }
    }
}
