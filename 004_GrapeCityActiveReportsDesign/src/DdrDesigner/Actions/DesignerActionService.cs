using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
  /// <summary>
  /// Provides methods to add, remove, and retrieve <see cref="T:System.ComponentModel.Design.DesignerActionList"/> objects.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class DesignerActionService : IDisposable
  {
    /// <summary>
    /// Each component maps to a single merged collection of its action lists.
    /// </summary>
    private readonly ActionListMap actionsListMap;
    /// <summary>
    /// This field is written only by the compare-and-swap loops in the event accessors.
    /// </summary>
    private DesignerActionListsChangedEventHandler listsChangedHandler;
    private bool isDisposed;

    internal DesignerActionService ()
    {
      this.actionsListMap = new ActionListMap();
    }

    /// <summary>
    /// Adds a new <see cref="T:System.ComponentModel.Design.DesignerActionList"/> to this <see cref="T:System.ComponentModel.Design.DesignerActionService"/> object.
    /// </summary>
    /// <param name="component">The component to which the specified action list is associated.</param>
    /// <param name="actionList">The <see cref="T:System.ComponentModel.Design.DesignerActionList"/> to add to the collection.</param>
    public void Add(IComponent component, DesignerActionList actionList)
    {
      if (component == null)
        throw new ArgumentNullException(nameof(component));
      if (actionList == null)
        throw new ArgumentNullException(nameof(actionList));
      // Adding for a component that already has lists appends to its collection instead of
      // replacing it.
      this.actionsListMap.Add(component, actionList);
    }

    /// <summary>
    /// Adds a new designer action list collection to this <see cref="T:System.ComponentModel.Design.DesignerActionService"/>.
    /// </summary>
    /// <param name="component">The object to which the changes should appear.</param>
    /// <param name="designerActionListCollection">The designer action-list collection being added.</param>
    public void Add(IComponent component, DesignerActionListCollection designerActionListCollection)
    {
      if (component == null)
        throw new ArgumentNullException(nameof(component));
      if (designerActionListCollection == null)
        throw new ArgumentNullException(nameof(designerActionListCollection));
      this.actionsListMap.Add(component, designerActionListCollection);
    }

    /// <summary>
    /// Removes all action lists from all components that are in the current designer action-list service.
    /// </summary>
    public void Clear()
    {
      this.actionsListMap.Clear();
    }

    /// <summary>
    /// Determines if a component has any <see cref="T:System.ComponentModel.Design.DesignerActionList"/> objects associated with it.
    /// </summary>
    /// <param name="component">The component to retrieve action lists for.</param>
    /// <returns><see langword="true"/> if the specified component has any <see cref="T:System.ComponentModel.Design.DesignerActionList"/> objects associated with it; otherwise, <see langword="false"/></returns>
    public bool Contains(IComponent component)
    {
      if (component == null)
        throw new ArgumentNullException(nameof(component));
      // A component stays contained after its last list is removed through Remove(comp,
      // actionList), because only its collection shrinks and the entry itself remains.
      return this.actionsListMap.ContainsKey(component);
    }

    /// <summary>
    /// Gets the designer action list collection that is associated with the specified component.
    /// </summary>
    /// <param name="component">The component for which you want to retrieve the designer action lists.</param>
    /// <returns>A <see cref="DesignerActionListCollection"/> containing all the action lists associated with the specified component.</returns>
    public DesignerActionListCollection GetComponentActions(IComponent component)
    {
      if (component == null)
        throw new ArgumentNullException(nameof(component));
      // An unknown component yields null, not an empty collection.
      return this.actionsListMap[component];
    }

    /// <summary>
    /// Gets the designer action-list collection that is associated with the specified component.
    /// </summary>
    /// <param name="component">The component for which you want to retrieve the designer action lists.</param>
    /// <param name="type">One of the <see cref="T:System.ComponentModel.Design.ComponentActionsType"/> values that represents the component actions to retrieve.</param>
    /// <returns>A <see cref="DesignerActionListCollection"/> containing all the action lists associated with the specified component.</returns>
    public DesignerActionListCollection GetComponentActions(
      IComponent component,
      ComponentActionsType type)
    {
      // All action types share one collection, so the type argument does not change the result.
      return this.GetComponentActions(component);
    }

    /// <summary>
    /// Removes any <see cref="T:System.ComponentModel.Design.DesignerActionList"/> objects that are associated with the specified component.
    /// </summary>
    /// <param name="component">The specified component to remove the action lists from.</param>
    public void Remove(IComponent component)
    {
      if (component == null)
        throw new ArgumentNullException(nameof(component));
      // Drops the component's whole entry. Hashtable.Remove does nothing for an absent key.
      this.actionsListMap.Remove(component);
    }

    /// <summary>
    /// Removes the specified <see cref="T:System.ComponentModel.Design.DesignerActionList"/> from the collection that is associated with the specified component.
    /// </summary>
    /// <param name="comp">The <see cref="T:System.ComponentModel.IComponent"/> to remove the list from.</param>
    /// <param name="actionList">The <see cref="T:System.ComponentModel.Design.DesignerActionList"/> to remove.</param>
    public void Remove(IComponent comp, DesignerActionList actionList)
    {
      if (this.actionsListMap == null)
        return;
      // Removes one list but keeps the component's entry, even when its collection becomes empty.
      this.actionsListMap.Remove(comp, actionList);
    }

    internal event DesignerActionListsChangedEventHandler DesignerActionListsChanged
    {
      // Delegates are immutable, so Combine builds a new one. If another thread replaced the field
      // between the read and the exchange, the loop retries with the new value, so concurrent
      // subscriptions are not lost.
      add
      {
        DesignerActionListsChangedEventHandler changedEventHandler;
        DesignerActionListsChangedEventHandler comparand = this.listsChangedHandler;
        do
        {
          changedEventHandler = comparand;
          DesignerActionListsChangedEventHandler handlerratored = (DesignerActionListsChangedEventHandler)Delegate.Combine((Delegate) changedEventHandler, (Delegate)value);
          comparand = System.Threading.Interlocked.CompareExchange<DesignerActionListsChangedEventHandler>(ref listsChangedHandler, handlerratored, changedEventHandler);
        }
        while (comparand != changedEventHandler);
      }
      remove
      {
        DesignerActionListsChangedEventHandler changedEventHandler;
        DesignerActionListsChangedEventHandler comparand = this.listsChangedHandler;
        do
        {
          changedEventHandler = comparand;
          // Removing a handler that was never added leaves the list unchanged. Removing the last
          // handler leaves null.
          DesignerActionListsChangedEventHandler handlerratored = (DesignerActionListsChangedEventHandler)Delegate.Remove((Delegate)changedEventHandler, (Delegate)value);
          comparand = System.Threading.Interlocked.CompareExchange<DesignerActionListsChangedEventHandler>(ref listsChangedHandler, handlerratored, changedEventHandler);
        }
        while (comparand != changedEventHandler);
      }
    }

    private void OnListChanged(
      IComponent relatedComponent,
      DesignerActionListsChangedType changeType,
      DesignerActionListCollection actionList)
    {
      // The handler is copied to a local first, so an unsubscribe on another thread between the
      // null check and the call cannot cause a NullReferenceException.
      DesignerActionListsChangedEventHandler changedEventHandler = this.listsChangedHandler;
      if (changedEventHandler == null)
        return;
      changedEventHandler((object)this, new DesignerActionListsChangedEventArgs(relatedComponent, changeType, actionList));
    }

    public void Dispose()
    {
      // A second Dispose does nothing.
      if (isDisposed)
        return;
      this.Clear();
      isDisposed = true;
    }

    /// <summary>
    /// The Hashtable is keyed by the component's Equals and GetHashCode. Its Add overloads read and
    /// then write, so concurrent writers need outside locking.
    /// </summary>
    private sealed class ActionListMap : System.Collections.Hashtable
    {
      public ActionListMap()
      {
      }

      public void Add(IComponent component, DesignerActionList actionList)
      {
        // A missing key reads as null, and a fresh collection is created for it.
        DesignerActionListCollection actionListCollection = this[component];
        if (actionListCollection == null)
          actionListCollection = new DesignerActionListCollection(component, null);
        actionListCollection.Add(actionList);
        // For an existing collection this stores the same reference again. It only changes the
        // table when a new collection was created.
        this[component] = actionListCollection;
      }

      public void Add(IComponent component, DesignerActionListCollection newActionListCollection)
      {
        DesignerActionListCollection actionListCollection = this[component];
        if (actionListCollection == null)
          actionListCollection = new DesignerActionListCollection(component, null);
        actionListCollection.AddRange(newActionListCollection);
        this[component] = actionListCollection;
      }

      public void Remove(IComponent component, DesignerActionList actionList)
      {
        DesignerActionListCollection actionListCollection = this[component];
        if (actionListCollection == null)
          return;
        actionListCollection.Remove(actionList);
      }

      public DesignerActionListCollection this[IComponent component]
      {
        get
        {
          // The as cast makes a missing key, or a value that is not a collection, read as null.
          return base[(object)component] as DesignerActionListCollection;
        }
        set
        {
          base[(object)component] = (object)value;
        }
      }
    }
  }
}
