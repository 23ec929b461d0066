using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Represents a specification for sets of commands and properties for a specific component.
    /// </summary>
    public class DesignerActionList
    {
        /// <summary>
        /// False until set.
        /// </summary>
        private bool autoShow;
        private readonly IComponent component;
        /// <summary>
        /// Filled on the first read of SortedActionItems and never reset here, so
        /// GetSortedActionItems runs once per list. A null result is not cached, and the override
        /// is called again on the next read.
        /// </summary>
        private DesignerActionItemCollection cachedActionItems;
        /// <summary>
        /// Holds the CommandID of each command whose handler is running. CommandActionItem.Execute
        /// pushes before the handler and pops after it, so nested executions leave the innermost
        /// command on top.
        /// </summary>
        private readonly Stack executionContexts;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionList"/> class.
        /// </summary>
        /// <param name="component">The component that this task list is attached to.</param>
        public DesignerActionList(IComponent component)
        {
            // A list is always bound to a component. Component and GetService rely on it being
            // non-null.
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            this.component = component;
            this.executionContexts = new Stack();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the smart tag panel should be displayed automatically when the smart tag
        /// content is refreshed.
        /// </summary>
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
        /// Gets the component this action list is attached to.
        /// </summary>
        public IComponent Component => component;

        /// <summary>
        /// Retrieves the specified service.
        /// </summary>
        /// <param name="serviceType">The type of service to retrieve.</param>
        /// <returns>An <see cref="Object"/> that implements the requested service, or <c>null</c> if the service cannot be resolved.</returns>
        public object GetService(Type serviceType)
        {
            // A component that is not sited has no services, so this returns null instead of
            // throwing.
            if (this.component.Site == null)
            {
                return null;
            }
            return this.component.Site.GetService(serviceType);
        }

        /// <summary>
        /// Returns the <see cref="DesignerActionItem"/> collection contained in the list, sorted using the sort order specified.
        /// </summary>
        /// <returns>The sorted collection of <see cref="DesignerActionItem"/> objects.</returns>
        public virtual DesignerActionItemCollection GetSortedActionItems()
        {
            // The base list has no items. Callers such as GetCommandItem treat null as an empty
            // list.
            return null;
        }

        internal virtual DesignerActionItemCollection SortedActionItems
        {
            get
            {
                if (this.cachedActionItems == null)
                {
                    this.cachedActionItems = GetSortedActionItems();
                }
                return this.cachedActionItems;
            }
        }

        internal virtual CommandActionItem GetCommandItem(CommandID commandID)
        {
            // Reads through the cache, so the first lookup may build the item list.
            var items = this.SortedActionItems;
            if (items == null)
            {
                return null;
            }
            foreach (var item in items)
            {
                var methodItem = item as CommandActionItem;
                // Only CommandActionItem entries are matched. The first match wins, so a later
                // item with the same CommandID is never returned.
                if (methodItem != null && methodItem.CommandID.Equals(commandID))
                {
                    return methodItem;
                }
            }
            return null;
        }

        internal virtual void PushExecutionContext(object commandID)
        {
            // Pop and Peek throw InvalidOperationException on an empty stack. Call them only while
            // a pushed command is still executing.
            this.executionContexts.Push(commandID);
        }

        internal object PopExecutionContext()
        {
            return this.executionContexts.Pop();
        }

        internal object PeekExecutionContext()
        {
            return this.executionContexts.Peek();
        }

        /// <summary>
        /// Infers custom command items from the specified object and adds the found items to the task list passed in.
        /// </summary>
        /// <param name="ownerInstance">The object containing item metadata.</param>
        /// <param name="targetCollection">The list to add the found items to.</param>
        protected void InferCommandItems(object ownerInstance, DesignerActionItemCollection targetCollection)
        {
            UICommandAttribute[] cmds;
            // Scans public and non-public instance methods of the runtime type. Attributes are
            // read with inherit false, so attributes on a base method that is overridden are not
            // seen.
            foreach (MethodInfo m in ownerInstance.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                // A method may carry several command attributes. Each one becomes a separate item
                // bound to the same method.
                cmds = (UICommandAttribute[])m.GetCustomAttributes(typeof(UICommandAttribute), false);
                if (cmds.Length > 0)
                {
                    for (int j = 0; j < cmds.Length; j++)
                    {
                        // Empty or null names fall back. A method Foo with no Name and no
                        // DisplayName yields the name "Foo" and the display "Foo".
                        var cmdName = cmds[j].Name == null || cmds[j].Name.Length == 0 ? m.Name : cmds[j].Name;
                        var cmdDisplay = cmds[j].DisplayName == null || cmds[j].DisplayName.Length == 0 ? cmdName : cmds[j].DisplayName;
                        DesignerActionItem item;
                        // Standard Command
                        if (cmds[j].CommandGuid != UIContexts.CustomUICommandGroup)
                        {
                            // Binds the handler and the optional status callback by name. A name
                            // that is not found or a signature that does not match makes
                            // CreateDelegate throw ArgumentException. An empty callback name
                            // leaves the item without a status provider.
                            item = new CommandActionItem(this, cmdName, cmdDisplay, cmds[j].CommandGuid, cmds[j].CommandId, cmds[j].Visible, cmds[j].Latched, Delegate.CreateDelegate(typeof(CommandHandler), ownerInstance, m.Name) as CommandHandler, (cmds[j].UpateStatusCallbackName != null && cmds[j].UpateStatusCallbackName.Length > 0) ? Delegate.CreateDelegate(typeof(CommandStateProvider), ownerInstance, cmds[j].UpateStatusCallbackName) as CommandStateProvider : null);
                        }
                        // Custom Command
                        else
                        {
                            // Custom items ignore the attribute's Visible and Latched values. They
                            // start visible and unlatched.
                            CustomCommandActionItem cItem = new CustomCommandActionItem(this, cmdName, cmdDisplay, cmds[j].CommandGuid, cmds[j].CommandId, Delegate.CreateDelegate(typeof(CommandHandler), ownerInstance, m.Name) as CommandHandler, (cmds[j].UpateStatusCallbackName != null && cmds[j].UpateStatusCallbackName.Length > 0) ? Delegate.CreateDelegate(typeof(CommandStateProvider), ownerInstance, cmds[j].UpateStatusCallbackName) as CommandStateProvider : null);

                            // The parent ID and icon are read only from a
                            // UICustomCommandAttribute. A plain attribute in the custom group
                            // yields parent 0 and no icon.
                            UICustomCommandAttribute customCmd = cmds[j] as UICustomCommandAttribute;
                            if (customCmd != null)
                            {
                                // Custom Parent Command ID; if not specified will default to same toolbar basic command as this command
                                if (customCmd.ParentCommandId != 0)
                                    cItem.ParentCommandID = customCmd.ParentCommandId;

                                // Custom Icon
                                UICustomCommandImageAttribute[] icons = (UICustomCommandImageAttribute[])m.GetCustomAttributes(typeof(UICustomCommandImageAttribute), false);
                                // Only the first image attribute is used.
                                if (icons != null && icons.Length > 0)
                                {
                                    // Loads the image as an embedded resource located through the
                                    // given type. A missing resource makes the Bitmap constructor
                                    // throw ArgumentException.
                                    System.Drawing.Image image = new Bitmap(icons[0].ResourceLocator, icons[0].ImageResourceName);

                                    // Color.Transparent means the bitmap is used as loaded, with
                                    // no colour keyed out.
                                    if (icons[0].TransparentColor != Color.Transparent)
                                    {
                                        ((Bitmap)image).MakeTransparent(icons[0].TransparentColor);
                                    }

                                    cItem.Icon = image;
                                }
                            }

                            item = cItem;
                        }

                        // Items are appended in discovery order, which follows the order
                        // GetMethods returns.
                        targetCollection.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Reports a visible but disabled state when the component is a ReportItem whose designer
        /// is a Control parented by an IGridDesigner with more than one selected cell. Any missing
        /// link in that chain leaves the command enabled.
        /// </summary>
        internal CommandState UpdateGridItemsPropertiesStatus(int commandId)
        {
            if (this.Component is ReportItem)
            {
                var reportItem = this.Component as ReportItem;
                if (reportItem.Site != null)
                {
                    IDesignerHost designerHost = (IDesignerHost)reportItem.Site.GetService(typeof(IDesignerHost));
                    if (designerHost != null)
                    {
                        var control = designerHost.GetDesigner(this.Component) as Control;
                        if (control != null && control.Parent != null)
                        {
                            var gridPresenter = control.Parent as IGridDesigner;
                            if (gridPresenter != null)
                            {
                                // With two selected cells, CommandState(false, false) means
                                // visible, disabled and unlatched. One cell falls through to the
                                // enabled state.
                                if (gridPresenter.GetSelection().Cells.Length > 1)
                                    return new CommandState(false, false);
                            }
                        }
                    }
                }
            }
            // Visible, enabled, unlatched.
            return new CommandState(true, false);
        }
    }
}
