/*
 * Serves as the design-time designer for a GroupListbar control. Initialize stores the designed
 * control, routes its DesignerSelection event to the selection service and subscribes to component
 * removals. Every other member reads the stored listbar, so Initialize must run first. GetHitTest
 * lets clicks on group headers reach the control, while the designer keeps all other clicks. The
 * three Add handlers each create a component through the designer host inside a named transaction,
 * bracketed by component-changing and component-changed notifications. Dispose destroys every tool
 * and group before the base designer is released.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms.Design;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Versioning;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    /// <summary>
    /// Designer attached to GroupListbar; it adds no verbs and reports the listbar's groups as
    /// associated components.
    /// </summary>
    internal class GroupListbarDesigner : ControlDesigner
    {
        /// <summary>
        /// Fetched in Initialize; it may stay null when the host offers no such service, which is
        /// why the subscription is guarded.
        /// </summary>
        private IComponentChangeService componentChangeService;
        private GroupListbar listbar;

        public GroupListbarDesigner()
        {
        }

        #region Dispose code
        /// <summary>
        /// Walks the groups and their tools from the last index down, so each RemoveAt never shifts
        /// an index still to be visited; for three groups, i runs 2, 1, 0. Tools are destroyed
        /// before their group. Any exception is swallowed by the empty catch, and the remaining
        /// items are left in place.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
                try
                {
                    Tool t;
                    Group grp;
                    for (int i = listbar.ToolGroups.Count - 1; i > -1; i--)
                    {
                        grp = listbar.ToolGroups[i];
                        for (int j = grp.Tools.Count - 1; j > -1; j--)
                        {
                            t = grp.Tools[j];
                            host.DestroyComponent(t);
                            grp.Tools.RemoveAt(j);
                        }
                        host.DestroyComponent(grp);
                        listbar.ToolGroups.RemoveAt(i);
                    }
                }
                catch { }
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Returning the groups makes the design environment treat them as belonging to the
        /// listbar, for example when the listbar is copied.
        /// </summary>
        public override ICollection AssociatedComponents
        {
            get
            {
                return listbar.ToolGroups;
            }
        }

        /// <summary>
        /// Returning true passes the mouse message to the control itself at design time. Only a
        /// group header does so, which lets a header click switch groups in the designer. A tool, a
        /// RectangleF region or an empty spot (null) returns false, so the designer keeps the
        /// click. The base result is ignored.
        /// </summary>
        protected override bool GetHitTest(Point pt)
        {
            base.GetHitTest(pt);
            // pt arrives in screen coordinates, while HitTest expects listbar client coordinates.
            Point pt2 = listbar.PointToClient(pt);
            object itemClicked = listbar.HitTest(pt2.X, pt2.Y);
            if (itemClicked is Tool)
            {
                return false;
            }
            if (itemClicked is RectangleF)
            {
                return false;
            }
            if (itemClicked is Group)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A new empty collection is returned on every read, so no designer verbs are offered.
        /// </summary>
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                return new DesignerVerbCollection();
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            listbar = (GroupListbar)Control;

            // When the listbar raises this event, its sender becomes the only selected component.
            listbar.DesignerSelection += new EventHandler(GroupListbarDesignerSelection);
            componentChangeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;

            if (componentChangeService != null)
            {
                componentChangeService.ComponentRemoved +=new ComponentEventHandler(componentChangeService_ComponentRemoved);
            }
        }

        /// <summary>
        /// Appends a new Button to the currently selected group. RaiseComponentChanging runs before
        /// any change, so a checkout cancellation can stop the operation.
        /// CheckoutException.Canceled cancels the transaction and returns; any other
        /// CheckoutException is swallowed and the button is still added. The transaction name is
        /// the listbar's site name followed by the operation name.
        /// </summary>
        private void AddButton(object sender, System.EventArgs e)
        {
            IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null && listbar.Selected != null)
            {
                PropertyDescriptor propDesc = TypeDescriptor.GetProperties(typeof(Group))["Tools"];
                if (host != null)
                {
                    DesignerTransaction t = null;
                    try
                    {
                        try
                        {
                            t = host.CreateTransaction(Component.Site.Name + "AddButton");
                            RaiseComponentChanging(propDesc);
                        }
                        catch (CheckoutException coEx)
                        {
                            if (coEx == CheckoutException.Canceled)
                            {
                                if (t != null)
                                {
                                    t.Cancel();
                                }
                                return;
                            }
                        }
                        // Creating through the host places the Button in the design container. The
                        // later RaiseComponentChanged passes null for the old and new values.
                        Button b = (Button)host.CreateComponent(typeof(Button));
                        listbar.Selected.Tools.Add(b);
                        RaiseComponentChanged(propDesc, null, null);
                    }
                    finally
                    {
                        if (t != null)
                        {
                            t.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same sequence as AddButton, creating a LinkButton instead; it checks for a selected
        /// group before asking for the host.
        /// </summary>
        private void AddLinkButton(object sender, System.EventArgs e)
        {
            if (listbar.Selected != null)
            {
                IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host != null)
                {
                    PropertyDescriptor propDesc = TypeDescriptor.GetProperties(typeof(Group))["Tools"];
                    if (host != null)
                    {
                        DesignerTransaction t = null;
                        try
                        {
                            try
                            {
                                t = host.CreateTransaction(Component.Site.Name + "AddLinkButton");
                                RaiseComponentChanging(propDesc);
                            }
                            catch (CheckoutException coEx)
                            {
                                if (coEx == CheckoutException.Canceled)
                                {
                                    if (t != null)
                                    {
                                        t.Cancel();
                                    }
                                    return;
                                }
                            }
                            LinkButton b = (LinkButton)host.CreateComponent(typeof(LinkButton));
                            listbar.Selected.Tools.Add(b);
                            RaiseComponentChanged(propDesc, null, null);
                        }
                        finally
                        {
                            if (t != null)
                            {
                                t.Commit();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same sequence as AddButton but needs no selected group: it reports the listbar's Groups
        /// property and appends a new Group to ToolGroups.
        /// </summary>
        private void AddGroup(object sender, System.EventArgs e)
        {
            if (listbar != null)
            {
                IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host != null)
                {
                    PropertyDescriptor propDesc = TypeDescriptor.GetProperties(typeof(GroupListbar))["Groups"];
                    if (host != null)
                    {
                        DesignerTransaction t = null;
                        try
                        {
                            try
                            {
                                t = host.CreateTransaction(Component.Site.Name + "AddGroup");
                                RaiseComponentChanging(propDesc);
                            }
                            catch (CheckoutException coEx)
                            {
                                if (coEx == CheckoutException.Canceled)
                                {
                                    if (t != null)
                                    {
                                        t.Cancel();
                                    }
                                    return;
                                }
                            }
                            Group g = (Group)host.CreateComponent(typeof(Group));
                            listbar.ToolGroups.Add(g);
                            RaiseComponentChanged(propDesc, null, null);
                        }
                        finally
                        {
                            if (t != null)
                            {
                                t.Commit();
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Selects the sender in the designer; nothing happens when no selection service is
        /// available.
        /// </summary>
        private void GroupListbarDesignerSelection(object sender, System.EventArgs e)
        {
            ISelectionService selSvc = GetService(typeof(ISelectionService)) as ISelectionService;
            if (selSvc != null)
            {
                selSvc.SetSelectedComponents(new object[] { sender });
                return;
            }
        }

        /// <summary>
        /// Handles the ComponentRemoved event of the componentChangeService control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ComponentEventArgs" /> instance containing the event data.</param>
        private void componentChangeService_ComponentRemoved(object sender, ComponentEventArgs e)
        {
        }
    }
}
