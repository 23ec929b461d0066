namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Reflection;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.Design.Win.Internal;

    /// <summary>
    /// Stores information about an action item that appears on a smart tag panel.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class DesignerActionItem
    {
        /// <summary>
        /// Only displayName is required; category and description may stay null, and AllowAssociate
        /// starts false.
        /// </summary>
        private bool allowAssociate = false;
        private string description;
        private string category;
        private string displayName;
        /// <summary>
        /// Per-item property bag exposed through Properties. It belongs to this item, starts empty
        /// and is never null.
        /// </summary>
        private HybridDictionary properties = new HybridDictionary();

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionItem"/> class.
        /// </summary>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="category">The category that the item will appear within in the property grid when the designer action item is displayed in the smart tag panel.</param>
        /// <param name="description">The type level description of the <see cref="DesignerActionItem"></see>, especially when used in the Properties window category panel and item help command display.</param>
        protected DesignerActionItem(string displayName, string category, string description)
        {
            // The display name is the text shown for the item, so it cannot be null; category and
            // description are not checked.
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }

            this.displayName = displayName;
            this.category = category;
            this.description = description;
        }

        /// <summary>
        /// A flag that indicates that this item should be linked with the appearance of PropertyActionItem of the smart tag panel.
        /// </summary>
        /// <value>true if this item should be linked with the appearance of PropertyActionItem of the smart tag panel; otherwise, false.</value>
        public bool AllowAssociate
        {
            get
            {
                return this.allowAssociate;
            }

            set
            {
                this.allowAssociate = value;
            }
        }

        /// <summary>
        /// Gets the category that the item will appear within in the property grid when the designer action item is displayed in the smart tag panel.
        /// </summary>
        /// <value>The category that the item will appear within in the smart tag panel.</value>
        public virtual string Category
        {
            get
            {
                return this.category;
            }
        }

        /// <summary>
        /// Gets the type level description of the <see cref="DesignerActionItem"/>, especially when used in the PropertyGrid category panel and item help command display.
        /// </summary>
        /// <value>The type level description of the <see cref="DesignerActionItem"/>, especially when used in the Properties window category panel and item help command display.</value>
        public virtual string Description
        {
            get
            {
                return this.description;
            }
        }

        /// <summary>
        /// Gets the text that appears in the actions list when the item is displayed in the smart tag panel.
        /// </summary>
        /// <value>The text that appears in the actions list when the item is displayed in the smart tag panel.</value>
        public virtual string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }

        /// <summary>
        /// Gets the property set for this <see cref="DesignerActionItem"/>.
        /// </summary>
        /// <value>The property set for this <see cref="DesignerActionItem"/>.</value>
        public IDictionary Properties
        {
            get
            {
                return this.properties;
            }
        }
    }

    /// <summary>
    /// Represents the collection of action items that appear in a panel within a smart tag.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DesignerActionItemCollection : CollectionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionItemCollection"/> class.
        /// </summary>
        public DesignerActionItemCollection()
        {
        }

        /// <summary>
        /// Adds the specified item to the collection.
        /// </summary>
        /// <param name="value">The <see cref="DesignerActionItem"/> to add.</param>
        /// <returns>The position in the collection where the item was added.</returns>
        public int Add(DesignerActionItem value)
        {
            // Writes go straight to InnerList, so the CollectionBase OnValidate and OnInsert hooks
            // do not run. Null and duplicate items are accepted. The first item added returns
            // index 0.
            return this.InnerList.Add(value);
        }
        /// <summary>
        /// Determines whether the specified item is in the collection.
        /// </summary>
        /// <param name="value">The <see cref="DesignerActionItem"/> to evaluate.</param>
        /// <returns>true if the item is in the collection; otherwise, false.</returns>
        public bool Contains(DesignerActionItem value)
        {
            return this.InnerList.Contains(value);
        }

        /// <summary>
        /// Gets or sets the item at the specified zero-based index.
        /// </summary>
        /// <value>The <see cref="DesignerActionItem"/> at the specified index.</value>
        /// <param name="index">The zero-based index of the item to get or set.</param>
        public DesignerActionItem this[int index]
        {
            get
            {
                // Returns null instead of throwing when the slot holds something other than a
                // DesignerActionItem. That can only happen through the untyped IList members.
                return InnerList[index] as DesignerActionItem;
            }

            set
            {
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// Removes the specified item from the collection.
        /// </summary>
        /// <param name="item">The <see cref="DesignerActionItem"/> to remove.</param>
        public void Remove(DesignerActionItem item)
        {
            // Removing an item that is not present does nothing. When there are duplicates, only
            // the first occurrence is removed.
            this.InnerList.Remove(item);
        }

        /// <summary>
        /// Inserts an item into the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which to insert the item.</param>
        /// <param name="item">The <see cref="DesignerActionItem"/> to insert.</param>
        public void Insert(int index, DesignerActionItem item)
        {
            this.InnerList.Insert(index, item);
        }

        /// <summary>
        /// Gets the index of the specified item.
        /// </summary>
        /// <param name="item">The <see cref="DesignerActionItem"/> for which to search.</param>
        /// <returns>The zero-based index of the specified <see cref="DesignerActionItem"/>.</returns>
        public int IndexOf(DesignerActionItem item)
        {
            return this.InnerList.IndexOf(item);
        }

        /// <summary>
        /// Copies the collection to a specified array beginning at a specified index.
        /// </summary>
        /// <param name="items">An array of <see cref="DesignerActionItem"/> to which the collection will be copied.</param>
        /// <param name="index">The index at which to start copying the collection.</param>
        public void CopyTo(DesignerActionItem[] items, int index)
        {
            this.InnerList.CopyTo(items, index);
        }
    }

    /// <summary>
    /// Provides an index of and access to smart tag actions based on a specified component.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DesignerActionList
    {
        /// <summary>
        /// The component is fixed at construction and is never null. The execution stack records
        /// which command is running while a CommandItem handler executes.
        /// </summary>
        private bool autoShow;
        private IComponent component;
        private DesignerActionItemCollection cachedActionItems = null;
        private Stack executionContexts;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionList"/> class.
        /// </summary>
        /// <param name="component">The component that is associated with the <see cref="DesignerActionList"/>.</param>
        protected DesignerActionList(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            this.component = component;
            this.executionContexts = new Stack();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the associated smart tag panel will display automatically when its component is selected.
        /// </summary>
        /// <value>true if the designer will display the smart tag panel containing the <see cref="DesignerActionItemCollection"/> associated with this list automatically when its associated component is selected; otherwise, false.</value>
        public virtual bool AutoShow
        {
            get
            {
                return this.autoShow;
            }

            set
            {
                this.autoShow = value;
            }
        }

        /// <summary>
        /// Gets the component that is associated with the <see cref="DesignerActionList"/>.
        /// </summary>
        /// <value>The component that is associated with the <see cref="DesignerActionList"/>.</value>
        public IComponent Component
        {
            get
            {
                return this.component;
            }
        }

        /// <summary>
        /// Obtains the specified service if it is available and if the <see cref="Component"/> property has previously been set.
        /// </summary>
        /// <param name="serviceType">A Type object that represents the type of designer service to retrieve.</param>
        /// <returns>An <see cref="Object"/> that represents the service, if available; null, if the service type has not been registered, or if the <see cref="Component"/> property has not been set.</returns>
        public object GetService(Type serviceType)
        {
            // An unsited component has no container to ask, so null is returned instead of a
            // service.
            if (this.component.Site == null)
            {
                return null;
            }

            return this.component.Site.GetService(serviceType);
        }

        /// <summary>
        /// Returns the collection of smart tag items associated with the component of the <see cref="DesignerActionList"/> instance.
        /// </summary>
        /// <returns>The <see cref="DesignerActionItemCollection"/> associated with the <see cref="Component"/> of the <see cref="DesignerActionList"/>.</returns>
        public virtual DesignerActionItemCollection GetSortedActionItems()
        {
            // Returns null here; SortedActionItems and GetCommandItem treat null as having no
            // items.
            return null;
        }

        internal virtual DesignerActionItemCollection SortedActionItems
        {
            get
            {
                // Items are built once and cached for the life of the list, so later changes to
                // what GetSortedActionItems would return are not seen. A null result is not
                // cached, so the method is called again on the next read.
                if (this.cachedActionItems == null)
                {
                    this.cachedActionItems = this.GetSortedActionItems();
                }

                return cachedActionItems;
            }
        }

        internal virtual CommandItem GetCommandItem(CommandID cmd)
        {
            // Returns the first CommandItem whose CommandID equals cmd, comparing both the group
            // Guid and the numeric ID. Other item kinds are skipped. Null means no match or no
            // items.
            DesignerActionItemCollection items = this.SortedActionItems;
            if (items == null)
            {
                return null;
            }

            foreach (object item in items)
            {
                CommandItem refItem = item as CommandItem;
                if (refItem != null)
                {
                    if (refItem.CommandID.Equals(cmd))
                    {
                        return refItem;
                    }
                }
            }
            return null;
        }

        internal virtual void PushExecutionContext(object executionContext)
        {
            // Contexts nest last in, first out, so a command executed from inside another
            // command's handler sees its own context on top.
            executionContexts.Push(executionContext);
        }

        internal object PopExecutionContext()
        {
            // Pop and Peek throw InvalidOperationException on an empty stack. Call them only
            // between a matching push and pop, as CommandItem.Execute does.
            return executionContexts.Pop();
        }

        internal object PeekExecutionContext()
        {
            return executionContexts.Peek();
        }

        /// <summary>
        /// Infers the items <see cref="DesignerActionItem"/> based on the ownerInstance.
        /// </summary>
        /// <param name="ownerInstance">The owner control that actionList is for.</param>
        /// <param name="items">The collection of <see cref="DesignerActionItem"/> items.</param>
        protected void InferCommandItems(object ownerInstance, DesignerActionItemCollection items)
        {
            // Scans the public and non-public instance methods of the runtime type of
            // ownerInstance. Attributes are read with inherit set to false, so an attribute
            // declared only on an overridden base method is not seen.
            MethodInfo[] methods = ownerInstance.GetType().GetMethods(
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach (MethodInfo method in methods)
            {
                UICommandAttribute[] attrs = (UICommandAttribute[])
                    method.GetCustomAttributes(typeof(UICommandAttribute), false);
                if (attrs.Length > 0)
                {
                    // Each UICommandAttribute on a method adds its own item, so one method can
                    // back several commands.
                    for (int i = 0; i < attrs.Length; i++)
                    {
                        // A null or empty Name falls back to the method name, and a null or empty
                        // DisplayName falls back to that name. For a method Foo with no names
                        // given, both become Foo.
                        string name = attrs[i].Name == null || attrs[i].Name.Length == 0 ?
                            method.Name : attrs[i].Name;
                        string text = attrs[i].DisplayName == null || attrs[i].DisplayName.Length == 0 ?
                            name : attrs[i].DisplayName;
                        DesignerActionItem item;
                        // Commands outside the custom group become plain CommandItems that keep
                        // the attribute's Visible and Latched values. Custom group commands start
                        // visible and unlatched and may carry a parent and an icon.
                        if (attrs[i].CommandGuid != UIContexts.CustomUICommandGroup)
                        {
                            // The method itself must match CommandStatusQuery, and the named
                            // status callback must be a CommandStateFactory-shaped method on the
                            // same instance. Otherwise CreateDelegate throws, the scan stops, and
                            // the items added so far stay in the collection. With no callback
                            // name, the item keeps its initial flags.
                            item = new CommandItem(
                                this,
                                name,
                                text,
                                attrs[i].CommandGuid,
                                attrs[i].CommandId,
                                attrs[i].Visible,
                                attrs[i].Latched,
                                Delegate.CreateDelegate(typeof(CommandStatusQuery), ownerInstance, method.Name) as CommandStatusQuery,
                                (attrs[i].UpateStatusCallbackName != null && attrs[i].UpateStatusCallbackName.Length > 0 ?
                                Delegate.CreateDelegate(
                                    typeof(CommandStateFactory),
                                    ownerInstance,
                                    attrs[i].UpateStatusCallbackName) as CommandStateFactory : null));
                        }
                        else
                        {
                            DesignerActionCustomCommandItem cmdItem = new DesignerActionCustomCommandItem(
                                this,
                                name,
                                text,
                                attrs[i].CommandGuid,
                                attrs[i].CommandId,
                                Delegate.CreateDelegate(typeof(CommandStatusQuery), ownerInstance, method.Name) as CommandStatusQuery,
                                (attrs[i].UpateStatusCallbackName != null && attrs[i].UpateStatusCallbackName.Length > 0 ?
                                Delegate.CreateDelegate(
                                    typeof(CommandStateFactory),
                                    ownerInstance,
                                    attrs[i].UpateStatusCallbackName) as CommandStateFactory : null));
                            // Only a UICustomCommandAttribute supplies a parent and an icon. A
                            // plain UICommandAttribute in the custom group yields an item without
                            // them.
                            UICustomCommandAttribute customCmd = attrs[i] as UICustomCommandAttribute;
                            if (customCmd != null)
                            {
                                // Zero means no parent, which is already the item's default.
                                if (customCmd.ParentCommandId != 0)
                                {
                                    cmdItem.ParentCommandID = customCmd.ParentCommandId;
                                }

                                // Only the first image attribute is used. It is read only for
                                // custom commands.
                                UICustomCommandImageAttribute[] imgAttrs = (UICustomCommandImageAttribute[])
                                    method.GetCustomAttributes(typeof(UICustomCommandImageAttribute), false);
                                if (imgAttrs != null && imgAttrs.Length > 0)
                                {
                                    // The bitmap is loaded as a resource located through
                                    // ResourceLocator.
                                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(imgAttrs[0].ResourceLocator, imgAttrs[0].ImageResourceName);
                                    // A key color of Transparent means no color is made
                                    // transparent.
                                    if (imgAttrs[0].TransparentColor != System.Drawing.Color.Transparent)
                                    {
                                        bmp.MakeTransparent(imgAttrs[0].TransparentColor);
                                    }

                                    // The item keeps this bitmap as its icon; nothing here
                                    // disposes it.
                                    cmdItem.Icon = bmp;
                                }
                            }

                            item = cmdItem;
                        }
                        // Items are appended in the order reflection returns the methods, which
                        // need not match declaration order.
                        items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// The shape matches how CommandItem calls its CommandStateFactory: an int command ID in, a
        /// CommandState out. A ReportItem whose designer control sits in a grid designer with more
        /// than one cell selected gets a visible but disabled state. Every other case is visible
        /// and enabled. Neither state is latched.
        /// </summary>
        internal CommandState UpdateGridItemsPropertiesStatus(int commandId)
        {
            if (this.component is PageReportModel.ReportItem component)
            {
                if (component.Site != null)
                {
                    // Any link in the chain from site to host to designer control to parent grid
                    // may be missing, and each missing link falls through to the enabled state.
                    IDesignerHost host = (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
                    if (host != null)
                    {
                        System.Windows.Forms.Control refControl =
                            host.GetDesigner(this.component) as System.Windows.Forms.Control;
                        if (refControl != null && refControl.Parent != null)
                        {
                            var refUI = refControl.Parent as IGridDesigner;
                            if (refUI != null)
                            {
                                if (refUI.GetSelection().Cells.Length > 1)
                                {
                                    return new CommandState(false, false);
                                }
                            }
                        }
                    }
                }
            }
            return new CommandState(true, false);
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="DesignerActionList"/> objects.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DesignerActionListCollection : CollectionBase
    {
        /// <summary>
        /// Both fields may be null. Without a service, the collection is a plain list. With one,
        /// Add, AddRange, Clear and OnRemove report changes to it under this component.
        /// </summary>
        private IComponent component;
        private DesignerActionService actionListService;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionListCollection"/> class.
        /// </summary>
        /// <param name="component">The component that is associated with the <see cref="DesignerActionListCollection"/>.</param>
        /// <param name="actionListService">The <see cref="DesignerActionService"/> that manages the <see cref="DesignerActionList"/> objects within the collection.</param>
        public DesignerActionListCollection(IComponent component, DesignerActionService actionListService)
        {
            this.component = component;
            this.actionListService = actionListService;
        }

        /// <summary>
        /// Gets or sets the <see cref="DesignerActionList"/> at the specified index.
        /// </summary>
        /// <value>The <see cref="DesignerActionList"/> at the specified index.</value>
        /// <param name="index">The zero-based index of the <see cref="DesignerActionList"></see> to get or set.</param>
        public DesignerActionList this[int index]
        {
            get
            {
                return this.InnerList[index] as DesignerActionList;
            }

            set
            {
                this.InnerList[index] = value;
            }
        }

        /// <summary>
        /// Adds a <see cref="DesignerActionList"/> to the end of the collection.
        /// </summary>
        /// <param name="value">The <see cref="DesignerActionList"/> to add to the end of the collection.</param>
        /// <returns>The index at which the new element was inserted.</returns>
        public int Add(DesignerActionList value)
        {
            // The list is stored first and then reported to the service under this collection's
            // component.
            int result = this.InnerList.Add(value);
            if (this.actionListService != null)
            {
                this.actionListService.Add(this.component, value);
            }

            return result;
        }

        /// <summary>
        /// Adds the specified <see cref="DesignerActionListCollection"/> to the end of the collection.
        /// </summary>
        /// <param name="value">The <see cref="DesignerActionListCollection"/> to add to the end of the collection.</param>
        public void AddRange(DesignerActionListCollection value)
        {
            // The lists of value are appended in order, and then the whole collection is reported
            // to the service in a single call.
            this.InnerList.AddRange(value);
            if (this.actionListService != null)
            {
                this.actionListService.Add(this.component, value);
            }
        }

        /// <summary>
        /// Removes a specific <see cref="DesignerActionList"/> from the collection.
        /// </summary>
        /// <param name="item">The <see cref="DesignerActionList"/> to remove from the collection.</param>
        public void Remove(DesignerActionList item)
        {
            // Removing through InnerList skips OnRemove, so the service is not told. RemoveAt and
            // the IList Remove do run OnRemove.
            this.InnerList.Remove(item);
        }

        /// <summary>
        /// Gets the index of the specified <see cref="DesignerActionList"/> in the collection, if it exists in the collection.
        /// </summary>
        /// <param name="item">The <see cref="DesignerActionList"/> to find in the collection.</param>
        /// <returns>The zero-based index of the specified <see cref="DesignerActionList"/> object. The return value is -1 if the specified <see cref="DesignerActionList"/> cannot be found in the collection.</returns>
        public int IndexOf(DesignerActionList item)
        {
            return this.InnerList.IndexOf(item);
        }

        /// <summary>
        /// Copies the collection to a specified array, beginning at a specified index.
        /// </summary>
        /// <param name="actionLists">The array of <see cref="DesignerActionList"></see> objects to which to copy the collection.</param>
        /// <param name="index">The index at which to start copying the collection.</param>
        public void CopyTo(DesignerActionList[] actionLists, int index)
        {
            this.InnerList.CopyTo(actionLists, index);
        }

        /// <summary>
        /// Inserts a specified <see cref="DesignerActionList"/> at a specific index in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which to insert the <see cref="DesignerActionList"></see>.</param>
        /// <param name="item">The <see cref="DesignerActionList"/> to insert into the collection.</param>
        public void Insert(int index, DesignerActionList item)
        {
            // Insert and the indexer setter change only the local list; neither is reported to the
            // service.
            this.InnerList.Insert(index, item);
        }

        /// <summary>
        /// Determines whether a specified <see cref="DesignerActionList"/> is in the collection.
        /// </summary>
        /// <param name="value">The <see cref="DesignerActionList"/> for which to search in the collection.</param>
        /// <returns>true, if the specified <see cref="DesignerActionList"/> exists in the collection; otherwise, false.</returns>
        public bool Contains(DesignerActionList value)
        {
            return this.InnerList.Contains(value);
        }

        /// <summary>
        /// Removes all objects from the collection.
        /// </summary>
        protected override void OnClear()
        {
            // CollectionBase.Clear calls OnClear before emptying InnerList, so every list is still
            // present here to be removed from the service.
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
        /// Removes the specified <see cref="DesignerActionList"/> from the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which to remove the specified <see cref="DesignerActionList"/>.</param>
        /// <param name="value">The <see cref="DesignerActionList"/> to remove.</param>
        protected override void OnRemove(int index, object value)
        {
            // Runs before the item leaves InnerList, and only for RemoveAt and the IList Remove.
            if (this.actionListService != null)
            {
                this.actionListService.Remove(this.component, value as DesignerActionList);
            }

            base.OnRemove(index, value);
        }
    }

    /// <summary>
    /// Represents a smart tag item that represents a component method call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DesignerActionMethodItem : DesignerActionItem
    {
        /// <summary>
        /// commandID is set only by the constructor that takes a command group and ID; every other
        /// constructor leaves it null.
        /// </summary>
        private DesignerActionList actionList;
        private bool includeAsDesignerVerb;
        private string memberName;
        private IComponent relatedComponent;
        private CommandID commandID;

        /// <summary>
        /// Gets the <see cref="DesignerActionList"/> that this item is associated with.
        /// </summary>
        protected DesignerActionList ActionList
        {
            get
            {
                return this.actionList;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionMethodItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList"/> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="guidCommandGroup">The command menu of the command.</param>
        /// <param name="id">The command ID of the command.</param>
        public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, Guid guidCommandGroup, int id) : this(actionList, memberName, displayName, null, null, false)
        {
            // This is the only overload that sets a CommandID, and it also turns
            // IncludeAsDesignerVerb off. CommandItem and its subclass are always built through it.
            this.commandID = new CommandID(guidCommandGroup, id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionMethodItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList"/> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName) : this(actionList, memberName, displayName, null, null, true)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="DesignerActionMethodItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList"/> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="includeAsDesignerVerb">The value that indicates whether the method item should be exposed in the design time environment.</param>
        public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, bool includeAsDesignerVerb) : this(actionList, memberName, displayName, null, null, includeAsDesignerVerb)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="DesignerActionMethodItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList"/> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="category">The category that the item will appear within in the property grid when the method item is displayed in the smart tag panel.</param>
        public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, string category) : this(actionList, memberName, displayName, category, null, true)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="DesignerActionMethodItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList"/> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="category">The category that the item will appear within in the property grid when the method item is displayed in the smart tag panel.</param>
        /// <param name="includeAsDesignerVerb">The value that indicates whether the method item should be exposed in the design time environment.</param>
        public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, string category, bool includeAsDesignerVerb) : this(actionList, memberName, displayName, category, null, includeAsDesignerVerb)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="DesignerActionMethodItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList"/> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="category">The category that the item will appear within in the property grid when the method item is displayed in the smart tag panel.</param>
        /// <param name="description">The type level description of the method item, especially when used in the Properties window category panel and item help command display.</param>
        public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, string category, string description) : this(actionList, memberName, displayName, category, description, true)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="DesignerActionMethodItem"/> class.
        /// </summary>
        /// <param name="actionList">The <see cref="DesignerActionList"/> that this item is associated with.</param>
        /// <param name="memberName">The name of a member (method) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="category">The category that the item will appear within in the property grid when the method item is displayed in the smart tag panel.</param>
        /// <param name="description">The type level description of the method item, especially when used in the Properties window category panel and item help command display.</param>
        /// <param name="includeAsDesignerVerb">The value that indicates whether the method item should be exposed in the design time environment.</param>
        public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, string category, string description, bool includeAsDesignerVerb) : base(displayName, category, description)
        {
            // The base constructor checks the display name first; the action list and member name
            // are required as well.
            if (actionList == null)
            {
                throw new ArgumentNullException("actionList");
            }

            if (memberName == null)
            {
                throw new ArgumentNullException("memberName");
            }

            this.actionList = actionList;
            this.memberName = memberName;
            this.includeAsDesignerVerb = includeAsDesignerVerb;
        }

        /// <summary>
        /// Gets a value indicating whether the method item is made available to the design time environment.
        /// </summary>
        /// <value>true if the method item should be exposed to the environment; otherwise, false.</value>
        public virtual bool IncludeAsDesignerVerb
        {
            get
            {
                return this.includeAsDesignerVerb;
            }
        }

        /// <summary>
        /// Gets the name of a member (method) of the component.
        /// </summary>
        /// <value>The name of a member (method) of the component.</value>
        public virtual string MemberName
        {
            get
            {
                return this.memberName;
            }
        }

        /// <summary>
        /// Gets or sets the component that is associated with the item (the component whose method to call).
        /// </summary>
        /// <value>The component that is associated with the item.</value>
        public IComponent RelatedComponent
        {
            get
            {
                // Falls back to the list's component and caches it. Assigning null makes the next
                // read fall back again.
                return this.relatedComponent ?? (this.relatedComponent = this.actionList.Component);
            }

            set
            {
                this.relatedComponent = value;
            }
        }

        /// <summary>
        /// <para>Invokes the method of <see cref="RelatedComponent"/> that is represented by the <see cref="MemberName"/> property.</para>
        /// </summary>
        public virtual void Invoke()
        {
        }

        /// <summary>
        /// Has the EventHandler shape so the item can be wired to an event. It ignores sender and
        /// arguments and calls Invoke, which does nothing unless overridden.
        /// </summary>
        internal void Handler(object sender, EventArgs e)
        {
            Invoke();
        }

        internal virtual CommandID CommandID { get { return this.commandID; } }

        /// <summary>
        /// Invokes the specified command with the provided context.
        /// </summary>
        /// <param name="component">A target component.</param>
        /// <param name="command">The command to be executed.</param>
        /// <param name="paramsIn">A collection of optional arguments.</param>
        /// <param name="paramsOut">The collection of optional resulting values.</param>
        /// <returns>The <see cref="CommandStatus"/> describes an execution result.</returns>
        public static CommandStatus ExecuteCommand(IComponent component, CommandID command, ICollection paramsIn, out ICollection paramsOut)
        {
            // paramsOut is assigned before any return. A null component is treated as nothing to
            // do and reports NoError.
            paramsOut = null;
            if (component == null)
            {
                return CommandStatus.NoError;
            }

            return PropertyItemProvider.Create(component).ExecuteCommand(command, new int[1], out paramsOut);
        }
    }
}
