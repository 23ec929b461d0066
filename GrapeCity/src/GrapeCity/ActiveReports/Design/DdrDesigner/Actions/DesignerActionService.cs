using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Threading;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Provides a way for designers to add or remove querying, and retrieve <see cref="DesignerActionList"/>
    /// objects.
    /// </summary>
    public sealed class DesignerActionService : IDisposable
    {
        /// <summary>
        /// Keyed by component, using its Equals and GetHashCode. Values are collections created
        /// with a null service so that adding to them does not re-enter the service.
        /// </summary>
        private sealed class ComponentActionListMap : Hashtable
        {
            public ComponentActionListMap()
            {
            }

            public void Add(IComponent component, DesignerActionList list)
            {
                // The typed indexer yields null for a missing key.
                var innerList = this[component];
                if (innerList == null)
                {
                    innerList = new DesignerActionListCollection(component, null);
                }
                innerList.Add(list);
                // Needed only when a new collection was created. For an existing one it stores the
                // same reference again.
                this[component] = innerList;
            }

            public void Add(IComponent component, DesignerActionListCollection collection)
            {
                var innerList = this[component];
                if (innerList == null)
                {
                    innerList = new DesignerActionListCollection(component, null);
                }
                // No duplicate check is made. Adding the same list or collection twice stores its
                // lists twice.
                innerList.AddRange(collection);
                this[component] = innerList;
            }

            /// <summary>
            /// Removing the last list leaves an empty collection under the key, so Contains still
            /// returns true.
            /// </summary>
            public void Remove(IComponent component, DesignerActionList list)
            {
                var innerList = this[component];
                if (innerList == null)
                {
                    return;
                }
                innerList.Remove(list);
            }

            /// <summary>
            /// Hides Hashtable's object indexer. Access through a Hashtable reference skips this
            /// cast.
            /// </summary>
            public new DesignerActionListCollection this[IComponent component]
            {
                get
                {
                    return base[component] as DesignerActionListCollection;
                }
                set
                {
                    base[component] = value;
                }
            }
        }

        private readonly ComponentActionListMap actionsListMap;
        private DesignerActionListsChangedEventHandler onActionListChanged;
        private bool isDisposed;

        /// <summary>
        /// Only code in this assembly can create the service.
        /// </summary>
        internal DesignerActionService()
        {
            this.actionsListMap = new ComponentActionListMap();
        }

        /// <summary>
        /// Adds a <see cref="DesignerActionList"/> to the specified component.
        /// </summary>
        /// <param name="component">The component to add the action list to.</param>
        /// <param name="actionList">A <see cref="DesignerActionList"/> to attach to the component.</param>
        public void Add(IComponent component, DesignerActionList actionList)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            if (actionList == null)
            {
                throw new ArgumentNullException("actionList");
            }
            this.actionsListMap.Add(component, actionList);
            this.OnListChanged(component, DesignerActionListsChangedType.ActionListsAdded, this.actionsListMap[component]);
        }

        /// <summary>
        /// Adds a <see cref="DesignerActionListCollection"/> to the specified component.
        /// </summary>
        /// <param name="component">The component to add the action lists to.</param>
        /// <param name="designerActionListCollection">A <see cref="DesignerActionListCollection"/> to attach to the component.</param>
        public void Add(IComponent component, DesignerActionListCollection designerActionListCollection)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            if (designerActionListCollection == null)
            {
                throw new ArgumentNullException("designerActionListCollection");
            }
            this.actionsListMap.Add(component, designerActionListCollection);
            this.OnListChanged(component, DesignerActionListsChangedType.ActionListsAdded, this.actionsListMap[component]);
        }

        /// <summary>
        /// Removes all <see cref="DesignerActionList"/> items that are stored in the <see cref="DesignerActionService"/>.
        /// </summary>
        public void Clear()
        {
            // Drops the map entries but does not empty the collections, so collections already
            // returned keep their lists.
            var keys = new ArrayList(this.actionsListMap.Keys);
            this.actionsListMap.Clear();
            foreach (IComponent key in keys)
            {
                this.OnListChanged(key, DesignerActionListsChangedType.ActionListsRemoved, null);
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the specified component has <see cref="DesignerActionList"/> items available.
        /// </summary>
        /// <param name="component">The component to check for <see cref="DesignerActionList"/> items.</param>
        /// <returns><c>True</c> if the component has <see cref="DesignerActionList"/> items; otherwise, <c>false</c>.</returns>
        public bool Contains(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            // True while the key exists, even if its collection is empty.
            return this.actionsListMap.ContainsKey(component);
        }

        /// <summary>
        /// Returns the <see cref="DesignerActionList"/> items for the specified component.
        /// </summary>
        /// <param name="component">The component to retrieve the <see cref="DesignerActionList"/> items from.</param>
        /// <returns>A <see cref="DesignerActionListCollection"/> that contains the <see cref="DesignerActionList"/> objects
        /// for the specified component.</returns>
        public DesignerActionListCollection GetComponentActions(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            // Returns null, not an empty collection, for a component with no entry. The returned
            // collection is the one held in the map.
            return this.actionsListMap[component];
        }

        /// <summary>
        /// Returns the <see cref="DesignerActionList"/> items for the specified component.
        /// </summary>
        /// <param name="component">The component to retrieve the <see cref="DesignerActionList"/> items from.</param>
        /// <param name="type">A value from <see cref="ComponentActionsType"/>. </param>
        /// <returns>A <see cref="DesignerActionListCollection"/> that contains the <see cref="DesignerActionList"/> objects
        /// for the specified component.</returns>
        public DesignerActionListCollection GetComponentActions(IComponent component, ComponentActionsType type)
        {
            return this.GetComponentActions(component);
        }

        /// <summary>
        /// Removes <see cref="DesignerActionList"/> items from the specified component.
        /// </summary>
        /// <param name="component">The component to remove action lists from.</param>
        public void Remove(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            // A key that is not present is ignored.
            this.actionsListMap.Remove(component);
            this.OnListChanged(component, DesignerActionListsChangedType.ActionListsRemoved, null);
        }

        /// <summary>
        /// Removes the specified <see cref="DesignerActionList"/> that is associated with a component from the
        /// <see cref="DesignerActionService"/>.
        /// </summary>
        /// <param name="comp">The <see cref="IComponent"/> that <paramref name="actionList"/> is associated with.</param>
        /// <param name="actionList">The <see cref="DesignerActionList"/> to remove.</param>
        public void Remove(IComponent comp, DesignerActionList actionList)
        {
            if (this.actionsListMap == null)
            {
                return;
            }
            // A null comp makes the Hashtable lookup throw ArgumentNullException.
            this.actionsListMap.Remove(comp, actionList);
            this.OnListChanged(comp, DesignerActionListsChangedType.ActionListsRemoved, this.actionsListMap[comp]);
        }

        /// <summary>
        /// Occurs when the contents of the <see cref="DesignerActionService"/> change.
        /// </summary>
        public event DesignerActionListsChangedEventHandler DesignerActionListsChanged
        {
            add
            {
                // Lock-free subscribe. The combined delegate is published only if the field still
                // holds the value it was built from. Otherwise the loop retries with the newer
                // value.
                var s = this.onActionListChanged;
                DesignerActionListsChangedEventHandler f;
                do
                {
                    f = s;
                    var l = (DesignerActionListsChangedEventHandler)Delegate.Combine(f, value);
                    s = Interlocked.CompareExchange(ref this.onActionListChanged, l, f);
                }
                while (s != f);
            }
            remove
            {
                // Delegate.Remove drops the last matching entry. A handler that is not present
                // leaves the field unchanged.
                var s = this.onActionListChanged;
                DesignerActionListsChangedEventHandler f;
                do
                {
                    f = s;
                    var l = (DesignerActionListsChangedEventHandler)Delegate.Remove(f, value);
                    s = Interlocked.CompareExchange(ref this.onActionListChanged, l, f);
                }
                while (s != f);
            }
        }

        private void OnListChanged(IComponent component, DesignerActionListsChangedType changeType, DesignerActionListCollection actionLists)
        {
            // The copy keeps a concurrent unsubscribe between the null check and the call from
            // causing a NullReferenceException.
            DesignerActionListsChangedEventHandler l = onActionListChanged;
            if (l != null)
            {
                l(this, new DesignerActionListsChangedEventArgs(component, changeType, actionLists));
            }
        }

        /// <summary>
        /// Explicit dispose 
        /// </summary>
        public void Dispose()
        {
            // Repeated calls are no-ops.
            if (this.isDisposed)
                return;
            Clear();
            isDisposed = true;
        }
    }
}
