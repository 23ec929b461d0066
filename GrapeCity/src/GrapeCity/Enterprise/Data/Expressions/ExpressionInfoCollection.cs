/*
 * Keeps a typed, observable list of ExpressionInfo nodes on top of CollectionBase, together with
 * the event-argument type it reports with. Each change made through the base List property first
 * passes OnValidate and then a completion hook. Those hooks turn inserts, removals and index
 * assignments into ItemAdded and ItemRemoved notifications that carry the index and the node.
 * Handlers run synchronously after the change is already visible, and subscriptions to both events
 * are updated without locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GrapeCity.Enterprise.Data.Expressions
{
    /// <summary>
    /// Members go through List rather than InnerList so that the CollectionBase validation and
    /// completion hooks run; InnerList is only read, in ToArray.
    /// </summary>
    [Serializable]
    public sealed class ExpressionInfoCollection : CollectionBase, IList<ExpressionInfo>
    {
        public ExpressionInfoCollection()
        {
        }

        /// <summary>
        /// Returns the index the node was stored at, which is the previous Count because Add
        /// appends; null and non-ExpressionInfo values are rejected by OnValidate before anything
        /// is stored.
        /// </summary>
        public int Add(ExpressionInfo value)
        {
            return List.Add(value);
        }
        public bool Contains(ExpressionInfo item)
        {
            return List.Contains(item);
        }
        public void CopyTo(ExpressionInfo[] array, int arrayIndex)
        {
            List.CopyTo(array, arrayIndex);
        }
        /// <summary>
        /// CollectionBase throws ArgumentException when the item is absent or fails OnValidate
        /// (null included), and any such throw becomes false. An exception from an ItemRemoved
        /// handler is caught too, so false can come back after the item was already removed.
        /// </summary>
        public bool Remove(ExpressionInfo item)
        {
            try
            {
                List.Remove(item);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        public bool IsReadOnly
        {
            get { return false; }
        }

        public ExpressionInfo this[int index]
        {
            get
            {
                return (ExpressionInfo)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Null also fails the is test, so null is refused with this ArgumentException; because
        /// every stored item passed here, the casts in the indexer and hooks cannot fail.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            if (!(value is ExpressionInfo))
            {
                throw new ArgumentException("value must be of type " + typeof(ExpressionInfo).FullName);
            }
        }
        /// <summary>
        /// Adds node by node, so validation runs and ItemAdded fires once per node in source order.
        /// </summary>
        public void AddRange(ExpressionInfoCollection expressions)
        {
            foreach (var expr in expressions)
            {
                List.Add(expr);
            }
        }
        public int IndexOf(ExpressionInfo item)
        {
            return List.IndexOf(item);
        }
        public void Insert(int index, ExpressionInfo value)
        {
            List.Insert(index, value);
        }
        /// <summary>
        /// Reads InnerList directly, so no hooks run; the result is a new typed array whose slots
        /// are detached from the collection.
        /// </summary>
        public ExpressionInfo[] ToArray()
        {
            return (ExpressionInfo[])this.InnerList.ToArray(typeof(ExpressionInfo));
        }
        protected override void OnInsertComplete(System.Int32 index,object value)
        { 
          base.OnInsertComplete(index, value);
          OnItemAdded(index, (ExpressionInfo)value);
        }
        protected override void OnRemoveComplete(System.Int32 index,object value)
        { 
          base.OnRemoveComplete(index, value);
          OnItemRemoved(index, (ExpressionInfo)value);
        }
        /// <summary>
        /// A replacement is reported as a removal followed by an addition at the same index:
        /// setting this[2] from A to B raises ItemRemoved(2, A), then ItemAdded(2, B).
        /// </summary>
        protected override void OnSetComplete(System.Int32 index,object oldValue,object newValue)
        { 
          base.OnSetComplete(index, oldValue, newValue);
          OnItemRemoved(index, (ExpressionInfo)oldValue);
          OnItemAdded(index, (ExpressionInfo)newValue);
        }
        private ExpressionInfoCollectionEventHandler _itemAddedEventHandler;
        private ExpressionInfoCollectionEventHandler _itemRemovedEventHandler;
        public event ExpressionInfoCollectionEventHandler ItemAdded
        {
            // Combines from a snapshot and publishes only if the field still holds that snapshot;
            // if another thread changed it, CompareExchange returns the newer value, the
            // comparison fails and the loop retries, so concurrent subscriptions are not lost.
            add
            {
                ExpressionInfoCollectionEventHandler temp;
                ExpressionInfoCollectionEventHandler newTemp;
                do
                {
                    temp = _itemAddedEventHandler;
                    newTemp = (ExpressionInfoCollectionEventHandler)Delegate.Combine(temp, value);
                } while (temp != Interlocked.CompareExchange(ref _itemAddedEventHandler, newTemp, temp));
            }
            remove
            {
                ExpressionInfoCollectionEventHandler temp;
                ExpressionInfoCollectionEventHandler newTemp;
                do
                {
                    temp = _itemAddedEventHandler;
                    newTemp = (ExpressionInfoCollectionEventHandler)Delegate.Remove(temp, value);
                } while (temp != Interlocked.CompareExchange(ref _itemAddedEventHandler, newTemp, temp));
            }
        }

        public event ExpressionInfoCollectionEventHandler ItemRemoved
        {
            add
            {
                ExpressionInfoCollectionEventHandler temp;
                ExpressionInfoCollectionEventHandler newTemp;
                do
                {
                    temp = _itemRemovedEventHandler;
                    newTemp = (ExpressionInfoCollectionEventHandler)Delegate.Combine(temp, value);
                } while (temp != Interlocked.CompareExchange(ref _itemRemovedEventHandler, newTemp, temp));
            }
            remove
            {
                ExpressionInfoCollectionEventHandler temp;
                ExpressionInfoCollectionEventHandler newTemp;
                do
                {
                    temp = _itemRemovedEventHandler;
                    newTemp = (ExpressionInfoCollectionEventHandler)Delegate.Remove(temp, value);
                } while (temp != Interlocked.CompareExchange(ref _itemRemovedEventHandler, newTemp, temp));
            }
        }

        /// <summary>
        /// Nothing is raised and no event arguments are allocated while no handler is subscribed.
        /// </summary>
        void OnItemAdded(int index, ExpressionInfo value)
        {
            if (_itemAddedEventHandler != null)
            {
                _itemAddedEventHandler(this, new ExpressionInfoCollectionEventArgs(index, value));
            }
        }

        private void OnItemRemoved(int index, ExpressionInfo value)
        {
            if (_itemRemovedEventHandler != null)
            {
                _itemRemovedEventHandler(this, new ExpressionInfoCollectionEventArgs(index, value));
            }
        }

        /// <summary>
        /// Explicit implementation because the public Add returns an index; it still goes through
        /// List, so validation and ItemAdded apply.
        /// </summary>
        void ICollection<ExpressionInfo>.Add(ExpressionInfo item)
        {
            List.Add(item);
        }

        /// <summary>
        /// OfType yields each stored node typed as ExpressionInfo; OnValidate admits nothing else,
        /// so no item is skipped.
        /// </summary>
        public IEnumerator<ExpressionInfo> GetEnumerator()
        {
            return List.OfType<ExpressionInfo>().GetEnumerator();
        }
    }

    /// <summary>
    /// Immutable payload for both events: the index of the change and the node added or removed.
    /// </summary>
    public sealed class ExpressionInfoCollectionEventArgs : EventArgs
    {
        private readonly ExpressionInfo _value;
        private readonly int _index;

        public ExpressionInfoCollectionEventArgs(int index, ExpressionInfo value)
        {
            _value = value;
            _index = index;
        }

        public ExpressionInfo Value
        {
            get { return _value; }
        }

        public int Index
        {
            get { return _index; }
        }
    }
}
