/*
 * Wraps the designer services reachable from a root component's site, so the same editing code can
 * run both at run time and at design time. The constructor decides the mode once. A sited
 * component turns on design time and captures the designer host and change service; otherwise
 * every helper falls back to plain execution. UpdateCollection, the Begin/End pair and
 * DoTransaction wrap caller work in change notifications or a designer transaction, and
 * IsInherited and DestroyComponent defer to the host only in design mode.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class DesignTimeHelper
    {
        private readonly bool _designTime;
        private readonly IDesignerHost _host = null;
        private readonly IComponentChangeService _componentChangeService = null;
        private IInheritanceService _inheritanceService = null;
        public DesignTimeHelper(IComponent rootComponent)
        {
            if (rootComponent == null)
            {
                throw new ArgumentNullException("rootComponent");
            }
            var site = rootComponent.Site;
            if (site == null)
            {
                return;
            }
            _designTime = true;
            // The site's container is cast directly, so a site whose container is not a designer
            // host throws InvalidCastException here.
            _host = (IDesignerHost)site.Container;
            _componentChangeService = (IComponentChangeService)_host.GetService(typeof(IComponentChangeService));
        }
        public bool IsDesignTime
        {
            get
            {
                return this._designTime;
            }
        }
        public IDesignerHost Host
        {
            get
            {
                return this._host;
            }
        }
        /// <summary>
        /// Looked up lazily and cached only once found. It stays null outside design time or when
        /// the host offers no inheritance service, so a failed lookup is retried on the next
        /// access.
        /// </summary>
        private IInheritanceService InheritanceService
        {
            get
            {
                if (this._designTime)
                {
                    if (this._inheritanceService == null)
                    {
                        this._inheritanceService = (this._host.GetService(typeof(IInheritanceService)) as IInheritanceService);
                    }
                }
                return this._inheritanceService;
            }
        }
        public bool IsInherited(IComponent instance)
        {
            return this._designTime && this.IsInheritedImpl(instance);
        }
        private bool IsInheritedImpl(IComponent instance)
        {
            // Any level other than NotInherited, that is Inherited or InheritedReadOnly, counts as
            // inherited.
            return this.InheritanceService != null && this.InheritanceService.GetInheritanceAttribute(instance).InheritanceLevel != InheritanceLevel.NotInherited;
        }
        public void DestroyComponent(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            if (this._designTime)
            {
                this._host.DestroyComponent(component);
            }
        }
        public void UpdateCollection(object target, string property, Action<PropertyDescriptor> action)
        {
            // The descriptor is resolved before the mode check, but at run time the action
            // receives null instead. An unknown property name yields a null descriptor.
            var descriptor = TypeDescriptor.GetProperties(target)[property];
            if (!_designTime)
            {
                action(null);
                return;
            }
            // Changing and changed notifications surround the action, and old and new values are
            // passed as null. If the action throws, OnComponentChanged is never raised.
            _componentChangeService.OnComponentChanging(target, descriptor);
            action(descriptor);
            _componentChangeService.OnComponentChanged(target, descriptor, null, null);
        }
        public void DoTransaction(string name, Action<DesignerTransaction> action)
        {
            if (!_designTime)
            {
                action(null);
                return;
            }
            // Commit runs only after the action returns; if the action throws, the transaction is
            // disposed uncommitted, which cancels it.
            using (var transaction = _host.CreateTransaction(name))
            {
                action(transaction);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Split form of UpdateCollection for work that cannot be passed as a delegate; each call
        /// must be paired with EndUpdateCollection for the same target and property.
        /// </summary>
        public void BeginUpdateCollection(object target, string property)
        {
            if (_designTime)
            {
                var descriptor = TypeDescriptor.GetProperties(target)[property];
                _componentChangeService.OnComponentChanging(target, descriptor);
            }
        }

        public void EndUpdateCollection(object target, string property)
        {
            if (_designTime)
            {
                var descriptor = TypeDescriptor.GetProperties(target)[property];
                _componentChangeService.OnComponentChanged(target, descriptor, null, null);
            }
        }
    }
}
