/*
 * Wraps the non-generic CollectionBase list so callers read and write RenderingExtensionInfo items
 * by type. ContentChanged is raised after each use of the setter, Add, Insert and Remove, so
 * listeners can react to edits. Lookups (the getter, Contains and IndexOf) and CopyTo raise no
 * event.
 */
using System;
using System.Collections;
#pragma warning disable 1591

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Strongly-typed collection of RenderingExtensionInfo objects.
    /// </summary>
    public class RenderingExtensionInfoCollection : CollectionBase
    {
        public delegate void ContentChangedEventHandler(object sender, EventArgs e);

        public event ContentChangedEventHandler ContentChanged;

        private void OnContentChanged()
        {
            if (ContentChanged != null)
            {
                ContentChanged(this, EventArgs.Empty);
            }
        }

        public RenderingExtensionInfo this[int index]
        {
            get
            {
                // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the
                // underlying list.
                return (RenderingExtensionInfo)List[index];
            }

            set
            {
                List[index] = value;
                // The event fires only after the assignment succeeds; if the list throws,
                // listeners are not notified.
                OnContentChanged();
            }
        }

        public int Add(RenderingExtensionInfo value)
        {
            // List.Add returns the zero-based position of the new item, which is handed back after
            // listeners have run.
            int index = List.Add(value);
            OnContentChanged();
            return index;
        }

        public bool Contains(RenderingExtensionInfo value)
        {
            return List.Contains(value);
        }

        public void Insert(int index, RenderingExtensionInfo value)
        {
            List.Insert(index, value);
            OnContentChanged();
        }

        public void Remove(RenderingExtensionInfo value)
        {
            List.Remove(value);
            OnContentChanged();
        }

        public int IndexOf(RenderingExtensionInfo value)
        {
            return List.IndexOf(value);
        }

        public void CopyTo(RenderingExtensionInfo[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }
    }
}
