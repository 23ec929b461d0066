/*
 * Supplies the designer host with a menu command service that does nothing. It accepts and drops
 * every command and verb, finds no command and invokes none. The constructor subscribes to the
 * host's ComponentRemoving notification with an empty handler. Dispose removes that subscription
 * again. The service is meant to be disposed before the host's component-change service goes away.
 */
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    class MenuCommandService : IMenuCommandService, IDisposable
    {
        private readonly IDesignerHost _host;

        public MenuCommandService(IDesignerHost host)
        {
            _host = host;
            // The change service is not kept in a field, so Dispose has to look it up from the
            // host again before it can unsubscribe.
            var changeSvc = _host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            changeSvc.ComponentRemoving += componentChangeService_ComponentRemoving;
        }

        #region Implementation of IMenuCommandService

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
        /// Every read returns a new, empty collection, so verbs passed to AddVerb never appear
        /// here.
        /// </summary>
        DesignerVerbCollection IMenuCommandService.Verbs => new DesignerVerbCollection();

        #endregion

        private void componentChangeService_ComponentRemoving(object sender, ComponentEventArgs e)
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Any exception thrown while looking up the service or unsubscribing is swallowed, so
            // Dispose never throws.
            try
            {
                var changeSvc = _host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                if (changeSvc != null)
                {
                    changeSvc.ComponentRemoving -= componentChangeService_ComponentRemoving;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
