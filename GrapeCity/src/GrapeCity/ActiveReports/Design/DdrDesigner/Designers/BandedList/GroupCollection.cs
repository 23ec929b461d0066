/*
 * Wraps a List<Group> behind the non-generic IList interface for the groups of a banded list,
 * adding a lookup by group name. Every change only edits the list: nothing here notifies the
 * BandedListComponent it was constructed with or renames any bands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    internal sealed class GroupCollection : IList
    {
        private readonly BandedListComponent _bandedListComponent;
        private readonly List<Group> _list = new List<Group>();

        internal GroupCollection(BandedListComponent bandedListComponent)
        {
            _bandedListComponent = bandedListComponent;
        }

        internal BandedListComponent BandedListComponent
        {
            get { return _bandedListComponent; }
        }
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool IsFixedSize { get { return ((IList)_list).IsFixedSize; } }

        #region IList Members

        /// <summary>
        /// The explicit IList members cast the object to Group, so a value of any other type throws
        /// InvalidCastException before the list is touched.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (Group)value;
            }
        }

        void IList.Insert(int index, object value)
        {
            _list.Insert(index, (Group)value);
        }

        void IList.Remove(object value)
        {
            this.Remove((Group)value);
        }

        bool IList.Contains(object value)
        {
            return _list.Contains((Group)value);
        }

        public void Clear()
        {
            _list.Clear();
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf((Group)value);
        }

        /// <summary>
        /// Returns the index at which the item was added, which equals the count before the call.
        /// </summary>
        int IList.Add(object value)
        {
            return this.Add((Group)value);
        }

        #endregion
        #region ICollection Members

        public bool IsSynchronized
        {
            get
            {
                return ((IList)_list).IsSynchronized;
            }
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public void CopyTo(Array array, int index)
        {
            ((IList)_list).CopyTo(array, index);
        }

        public object SyncRoot
        {
            get
            {
                return ((IList)_list).SyncRoot;
            }
        }

        /// <summary>
        /// Uses string.Compare with the invariant culture and case sensitivity, and returns the
        /// first group whose name matches, or null when none does. Because Group.Name is never
        /// null, a null argument matches no group.
        /// </summary>
        public Group this[string name]
        {
            get
            {
                foreach(var group in _list)
                {
                    if(string.Compare(name, group.Name, false, CultureInfo.InvariantCulture) == 0)
                        return group;
                }
                return null;
            }
        }
        #endregion

        public Group this[int index]
        {
            get
            {
                return _list[index];
            }
            set
            {
                _list[index] = value;
            }
        }

        public int Add(Group item)
        {
            return ((IList)_list).Add(item);
        }

        public int IndexOf(Group item)
        {
            return _list.IndexOf(item);
        }

        /// <summary>
        /// A null range is ignored. Each group is appended in enumeration order through Add; the
        /// same Group objects are then held by both collections.
        /// </summary>
        public void AddRange(GroupCollection range)
        {
            if (range == null)
                return;
            foreach (Group group in range)
                Add(group);
        }

        public void Insert(int index, Group item)
        {
            _list.Insert(index, item);
        }

        public void Remove(Group item)
        {
            _list.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        public bool Contains(Group item)
        {
            return _list.Contains(item);
        }

        /// <summary>
        /// Returns the underlying List&lt;Group&gt; enumerator, so changing the collection during a
        /// foreach over it throws InvalidOperationException.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public Group[] ToArray()
        {
            return _list.ToArray();
        }

    }
}
