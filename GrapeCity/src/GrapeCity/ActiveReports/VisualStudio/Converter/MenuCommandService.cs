/*
 * Acts as a do-nothing designer menu-command service. Adding or removing commands and verbs is
 * ignored, FindCommand returns null, GlobalInvoke returns false, and Verbs hands back a new empty
 * collection on each read. The constructor subscribes to ComponentRemoving on the host's
 * component-change service, and Dispose removes that subscription.
 */
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal class MenuCommandService : IMenuCommandService, IDisposable
    {
        private readonly IDesignerHost _host;

        public MenuCommandService(IDesignerHost host)
        {
            _host = host;
            // The service is looked up from the host rather than stored in a field, so Dispose has
            // to repeat the lookup.
            IComponentChangeService componentChangeService = _host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            componentChangeService.ComponentRemoving += new ComponentEventHandler(componentChangeService_ComponentRemoving);
        }

        public void Dispose()
        {
            // Any exception from the lookup or the unsubscribe is discarded, so Dispose never
            // throws.
            try
            {
                IComponentChangeService componentChangeService = _host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                if (componentChangeService != null)
                {
                    // A newly created delegate still removes the earlier subscription, because
                    // delegates are equal when they wrap the same method on the same target.
                    componentChangeService.ComponentRemoving -= new ComponentEventHandler(componentChangeService_ComponentRemoving);
                }
            }
            catch (Exception)
            {
            }
        }

        #region IMenuCommandService Members

        void IMenuCommandService.AddCommand(MenuCommand command)
        {
        }

        void IMenuCommandService.RemoveVerb(DesignerVerb verb)
        {
        }

        void IMenuCommandService.RemoveCommand(MenuCommand command)
        {
        }

        MenuCommand IMenuCommandService.FindCommand(CommandID commandID)
        {
            // Null tells callers that no command is registered, whatever the ID.
            return null;
        }

        bool IMenuCommandService.GlobalInvoke(CommandID commandID)
        {
            return false;
        }

        void IMenuCommandService.ShowContextMenu(CommandID menuID, int x, int y)
        {
        }

        void IMenuCommandService.AddVerb(DesignerVerb verb)
        {
        }

        /// <summary>
        /// A new empty collection is built on each read, so verbs passed to AddVerb never show up
        /// here.
        /// </summary>
        DesignerVerbCollection IMenuCommandService.Verbs => new DesignerVerbCollection();
        #endregion

        private void componentChangeService_ComponentRemoving(object sender, ComponentEventArgs e)
        {
        }
    }
}
