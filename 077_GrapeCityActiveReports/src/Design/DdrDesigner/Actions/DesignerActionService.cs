namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using GrapeCity.ActiveReports.Design.Win.Internal;

    /// <summary>
    /// Provides a mechanism for retrieving and manipulating <see cref="DesignerActionList"/> objects associated with a design-time component.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DesignerActionService : IDisposable
    {
        /// <summary>
        /// Maps each component to the DesignerActionListCollection holding its lists. Keys compare
        /// by the component's own hash code and equality.
        /// </summary>
        private ActionListMap actionsListMap = new ActionListMap();

        private ContextMenuEventHandler designerActionListsChangedHandler;
        private bool isDisposed;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionService"/> class.
        /// </summary>
        internal DesignerActionService()
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Handlers are combined and removed in a compare-and-swap loop. If another thread changes
        /// the delegate between the read and the swap, the loop retries with the fresh value, so no
        /// concurrent subscribe or unsubscribe is lost.
        /// </summary>
        internal event ContextMenuEventHandler DesignerActionListsChanged
        {
            add
            {
                ContextMenuEventHandler origCallback = this.designerActionListsChangedHandler;

                ContextMenuEventHandler oldCallback;
                do
                {
                    oldCallback = origCallback;
                    ContextMenuEventHandler newCallback = (ContextMenuEventHandler)System.Delegate.Combine(oldCallback, value);
                    origCallback = System.Threading.Interlocked.CompareExchange(ref this.designerActionListsChangedHandler, newCallback, oldCallback);
                }
                while (origCallback != oldCallback);

            }
            remove
            {
                ContextMenuEventHandler origCallback = this.designerActionListsChangedHandler;

                ContextMenuEventHandler oldCallback;
                do
                {
                    oldCallback = origCallback;
                    ContextMenuEventHandler newCallback = (ContextMenuEventHandler)System.Delegate.Remove(oldCallback, value);
                    origCallback = System.Threading.Interlocked.CompareExchange(ref this.designerActionListsChangedHandler, newCallback, oldCallback);
                }
                while (origCallback != oldCallback);
            }
        }

        #endregion

        #region Member Functions
        /// <summary>
        /// Raises the DesignerActionListsChanged event.
        /// </summary>
        /// <param name="comp">The component that the action lists are associated with.</param>
        /// <param name="type"><see cref="DesignerActionListsChangedType">DesignerActionListsChangedType</see> that specifies the change type.</param>
        /// <param name="actionLists"><see cref="DesignerActionListCollection">DesignerActionListCollection</see> that specifies the updated action lists.</param>
        private void OnListChanged(IComponent comp, DesignerActionListsChangedType type, DesignerActionListCollection actionLists)
        {
            // Reading the field once into a local keeps a concurrent unsubscribe from leaving a
            // null delegate between the check and the call.
            ContextMenuEventHandler listsChanged = this.designerActionListsChangedHandler;
            if (listsChanged != null)
            {
                listsChanged(this, new DesignerActionListsChangedEventArgs(comp, type, actionLists));
            }
        }

        /// <summary>
        /// Adds a new designer action list to the service for the specified component.
        /// </summary>
        /// <param name="component">The component to associate with the designer action list.</param>
        /// <param name="actionList">The DesignerActionList to add to the service. Panel items that are returned from the <see cref="DesignerActionList.GetSortedActionItems">DesignerActionList.GetSortedActionItems</see> method are intended to be displayed in a common tasks panel bound to the component.</param>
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

            // Lists accumulate. Adding again for the same component appends to its existing
            // collection, and the same list can be added twice.
            this.actionsListMap.Add(component, actionList);
        }

        /// <summary>
        /// Adds a new designer action list collection to the service for the specified component.
        /// </summary>
        /// <param name="component">The component to associate with the designer actions.</param>
        /// <param name="designerActionListCollection"><see cref="DesignerActionListCollection">DesignerActionListCollection</see> to associate with the component.</param>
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
        }

        /// <summary>
        /// Clears all designer actions from the DesignerActionService.
        /// </summary>
        public void Clear()
        {
            // Drops every component's entry; the stored collections are not cleared or disposed.
            this.actionsListMap.Clear();
        }

        /// <summary>
        /// Indicates whether the specified component has any list items in the <see cref="DesignerActionService">DesignerActionService</see>.
        /// </summary>
        /// <param name="component">The component to evaluate.</param>
        /// <returns>true if the component is contained in the DesignerActionService; otherwise, false.</returns>
        public bool Contains(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            return this.actionsListMap.ContainsKey(component);
        }

        /// <summary>
        /// Gets designer actions services for the specified component.
        /// </summary>
        /// <param name="component">The component to be used when searching for associated action lists.</param>
        /// <returns>The <see cref="DesignerActionListCollection">DesignerActionListCollection</see> that represents the list of actions that are associated with the specified component.</returns>
        public DesignerActionListCollection GetComponentActions(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            // Returns null, not an empty collection, for a component that has no entry.
            return this.actionsListMap[component];
        }

        /// <summary>
        /// Gets designer actions services for the specified component and <see cref="ComponentActionsType">ComponentActionsType</see>.
        /// </summary>
        /// <param name="component">The component to be used when searching for associated action lists.</param>
        /// <param name="type">The ComponentActionsType to search for in the list of action lists.</param>
        /// <returns>The <see cref="DesignerActionListCollection">DesignerActionListCollection</see> that represents the list of actions that are associated with the specified component and <see cref="ComponentActionsType">ComponentActionsType</see>.</returns>
        public DesignerActionListCollection GetComponentActions(IComponent component, ComponentActionsType type)
        {
            // The type argument does not filter; the result and the null check are the same as the
            // one-argument overload.
            return this.GetComponentActions(component);
        }

        /// <summary>
        /// Removes all designer actions from the service for the specified component.
        /// </summary>
        /// <param name="component">The component for which to remove all designer action lists.</param>
        public void Remove(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            // Removing a component that has no entry does nothing.
            this.actionsListMap.Remove(component);
        }

        /// <summary>
        /// Removes all designer actions from the service for the specified component.
        /// </summary>
        /// <param name="comp">The component for which to remove all designer action lists.</param>
        /// <param name="actionList">The <see cref="DesignerActionList">DesignerActionList</see> to remove from the service.</param>
        public void Remove(IComponent comp, DesignerActionList actionList)
        {
            if (this.actionsListMap == null)
            {
                return;
            }

            // comp is not checked here, and a null comp makes the Hashtable lookup throw
            // ArgumentNullException. An unknown component is ignored.
            this.actionsListMap.Remove(comp, actionList);
        }

        /// <summary>
        /// Releases all resources used by the current instance of the <see cref="DesignerActionService">DesignerActionService</see> class.
        /// </summary>
        public void Dispose()
        {
            // Dispose may be called more than once; only the first call clears the map.
            if (this.isDisposed)
            {
                return;
            }

            this.Clear();

            this.isDisposed = true;
        }

        #endregion

        private sealed class ActionListMap : Hashtable
        {
            public ActionListMap()
            {
            }

            public void Add(IComponent component, DesignerActionList actionList)
            {
                // Collections made here have no service, so adding to them does not call back into
                // this map, which would recurse.
                DesignerActionListCollection lists = this[component];
                if (lists == null)
                {
                    lists = new DesignerActionListCollection(component, null);
                }

                lists.Add(actionList);
                // Storing matters only for a newly created collection; for an existing one it
                // writes back the same reference.
                this[component] = lists;
            }

            public void Add(IComponent component, DesignerActionListCollection actionListCollection)
            {
                DesignerActionListCollection lists = this[component];
                if (lists == null)
                {
                    lists = new DesignerActionListCollection(component, null);
                }

                lists.AddRange(actionListCollection);
                this[component] = lists;
            }

            public void Remove(IComponent component, DesignerActionList actionList)
            {
                DesignerActionListCollection lists = this[component];
                if (lists == null)
                {
                    return;
                }

                lists.Remove(actionList);
            }

            public DesignerActionListCollection this[IComponent component]
            {
                get
                {
                    // The cast selects the base Hashtable indexer; without it this indexer would
                    // call itself. A missing key yields null.
                    return this[(object)component] as DesignerActionListCollection;
                }

                set
                {
                    base[(object)component] = value;
                }
            }
        }
    }
}
