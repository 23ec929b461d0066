using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Represents a collection of <see cref="DesignerActionList"/> objects.
    /// </summary>
    public sealed class DesignerActionListCollection : CollectionBase
    {
        /// <summary>
        /// May be null. ComponentActionListMap creates its collections with a null service, so
        /// adding to them does not call back into the service and recurse.
        /// </summary>
        private readonly DesignerActionService actionListService;
        private readonly IComponent component;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionListCollection"/> class.
        /// </summary>
        /// <param name="component">The component that the task lists are for.</param>
        /// <param name="actionListService">The <see cref="DesignerActionService"/> that supports the designer action lists.</param>
        public DesignerActionListCollection(IComponent component, DesignerActionService actionListService)
        {
            // Neither argument is checked here. With a service set, a null component makes Add
            // throw ArgumentNullException from the service.
            this.component = component;
            this.actionListService = actionListService;
        }

        /// <summary>
        /// Gets or sets the <see cref="DesignerActionList"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of item to get or set.</param>
        public DesignerActionList this[int index]
        {
            get
            {
                return InnerList[index] as DesignerActionList;
            }
            set
            {
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// Adds a <see cref="DesignerActionList"/> to the collection.
        /// </summary>
        /// <param name="value">A <see cref="DesignerActionList"/> object.</param>
        /// <returns>The index at which the source <see cref="DesignerActionList"/> object has been added.</returns>
        public int Add(DesignerActionList value)
        {
            // The list is stored locally before the service is told. If the service rejects a null
            // list, this collection already holds it.
            var i = this.InnerList.Add(value);
            if (this.actionListService != null)
            {
                this.actionListService.Add(this.component, value);
            }
            return i;
        }

        /// <summary>
        /// Adds the elements of a <see cref="DesignerActionListCollection"/> to the end of the collection.
        /// </summary>
        /// <param name="value">The <see cref="DesignerActionListCollection"/> whose elements should be added to the end of this collection.</param>
        public void AddRange(DesignerActionListCollection value)
        {
            // The whole collection is appended locally and then registered with the service under
            // this component. A null value throws ArgumentNullException.
            this.InnerList.AddRange(value);
            if (this.actionListService != null)
            {
                this.actionListService.Add(this.component, value);
            }
        }

        /// <summary>
        /// Removes a <see cref="DesignerActionList"/> from the collection.
        /// </summary>
        /// <param name="item">The <see cref="DesignerActionList"/> to be removed from the collection.</param>
        public void Remove(DesignerActionList item)
        {
            // Going through InnerList skips OnRemove, so the service is told directly here.
            InnerList.Remove(item);
            if (this.actionListService != null)
            {
                this.actionListService.Remove(this.component, item);
            }
        }

        /// <summary>
        /// Returns the index of the specified <see cref="DesignerActionList"/> in the collection.
        /// </summary>
        /// <param name="item">A <see cref="DesignerActionList"/> to search for in the collection.</param>
        /// <returns>The index of the specified <see cref="DesignerActionList"/> .</returns>
        public int IndexOf(DesignerActionList item)
        {
            return InnerList.IndexOf(item);
        }

        /// <summary>
        /// Copies the elements of the <see cref="DesignerActionListCollection"/> to an array, starting at a specified index.
        /// </summary>
        /// <param name="actionLists">An array onto which the elements of the collection should be copied.</param>
        /// <param name="index">The zero-based index into <paramref name="actionLists"/> at which copying should begin.</param>
        public void CopyTo(DesignerActionList[] actionLists, int index)
        {
            InnerList.CopyTo(actionLists, index);
        }

        /// <summary>
        /// Adds a <see cref="DesignerActionList"/> to the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
        /// <param name="item">The object to insert. The value can be <c>null</c>.</param>
        public void Insert(int index, DesignerActionList item)
        {
            // Insert registers the list with the service, as Add and AddRange do.
            InnerList.Insert(index, item);
            if (this.actionListService != null)
            {
                this.actionListService.Add(this.component, item);
            }
        }

        /// <summary>
        /// Determines whether your task list is contained in the collection.
        /// </summary>
        /// <param name="value">A <see cref="DesignerActionList"/> to locate in the collection.</param>
        /// <returns><c>True</c> if the <see cref="DesignerActionList"/> object is found in the collection;an otherwise, <c>false</c>.</returns>
        public bool Contains(DesignerActionList value)
        {
            return InnerList.Contains(value);
        }

        /// <summary>
        /// Removes all <see cref="DesignerActionList"/> objects from the collection.
        /// </summary>
        protected override void OnClear()
        {
            // CollectionBase calls this before emptying InnerList, so every list can still be read
            // and unregistered here.
            if (this.actionListService != null)
            {
                for (int i = 0; i < this.InnerList.Count; i++)
                {
                    this.actionListService.Remove(this.component, this[i]);
                }
            }
            base.OnClear();
        }

        /// <summary>
        /// Removes the <see cref="DesignerActionList"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the item should be removed.</param>
        /// <param name="value">The object to remove. The value can be <c>null</c>.</param>
        protected override void OnRemove(int index, object value)
        {
            // RemoveAt calls this while the item is still in InnerList.
            if (this.actionListService != null)
            {
                this.actionListService.Remove(this.component, value as DesignerActionList);
            }
            base.OnRemove(index, value);
        }
    }
}
