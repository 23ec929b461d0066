/*
 * Runs a design surface in which one object acts as the component container, designer host, loader
 * host, service container, and the component-change, extender and designer-event services. A
 * DesignerLoader given to LoadDocument calls back into this host. Each component it adds gets a
 * DesignSite, an entry in a case-insensitive name table and a designer. The first component
 * becomes the root, and its designer's view fills the document window. EndLoad finishes or unwinds
 * a load, and Reload flushes, unloads and reloads while keeping the selection by site name.
 * UnloadDocument tears everything down with change events muted by the loading flag, and Dispose
 * also drops the inner service container, after which service lookups return null.
 */
using GrapeCity.ActiveReports.Design.DesignerHost;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
// The host's reference and filter services are the page designer host's (any IDesignerHost).
using ReferenceService = GrapeCity.ActiveReports.Design.Win.Internal.ReferenceService2;
using TypeDescriptorFilterService = GrapeCity.ActiveReports.Design.Win.Internal.TypeDescriptorFilterService2;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class DesignerHost:
        IContainer,
    IDisposable,
    IDesignerLoaderHost,
    IDesignerHost,
    IServiceContainer,
    IServiceProvider,
    IComponentChangeService,
    IExtenderListService,
    IExtenderProviderService,
    IDesignerEventService,
    IExtenderProvider
    {
        /// <summary>
        /// Created on first request by OnCreateService and disposed in Dispose.
        /// </summary>
        private ISelectionService _selectionService;
        private IMenuCommandService _menuCommandService;
        private IHelpService _helpService;
        private IReferenceService _referenceService;
        private IToolboxService _toolboxService;
        private IServiceContainer _serviceContainer;
        /// <summary>
        /// Maps each sited component to its designer; CreateComponentDesigner fills it, and Remove
        /// and UnloadDocument dispose and drop its entries.
        /// </summary>
        private readonly IDictionary<IComponent, IDesigner> _designerTable;
        private DesignerLoader _designerLoader;
        /// <summary>
        /// Site table keyed by site name, ignoring case, so "label1" and "Label1" share one slot;
        /// Add overwrites an existing entry with the same name.
        /// </summary>
        private readonly Dictionary<string, ISite> _sites;
        /// <summary>
        /// Created lazily by IContainer.Components; while it is null, Add and Remove skip updating
        /// it.
        /// </summary>
        private DesignerComponentCollection _components;
        private List<IExtenderProvider> _extenderProviders;
        private IComponent _rootComponent;
        /// <summary>
        /// Set by EndLoad from the loader's base class name, or, if still null, by
        /// CreateComponentDesigner from the root's site name; Add compares new component types
        /// against it.
        /// </summary>
        private string _rootComponentClassName;
        private IRootDesigner _rootDesigner;
        /// <summary>
        /// Optional host control for the root designer's view; when null, SetDesigner is never
        /// called and nothing is shown.
        /// </summary>
        private Control _documentWindow;
        /// <summary>
        /// Cached on the first successful lookup in GetType; while no resolver is registered, each
        /// call asks the container again.
        /// </summary>
        private ITypeResolutionService _typeResolver;
        private Exception _loadError;
        private INameCreationService _nameService;
        /// <summary>
        /// Nesting depth of open transactions, read and written through TransactionCount;
        /// InTransaction is true while it is above zero.
        /// </summary>
        private int _transactionCount;
        private Stack<string> _transactionDescriptions;
        /// <summary>
        /// True from Load until EndLoad and throughout UnloadDocument; while set, component-change
        /// notifications are dropped and a failing Add keeps its component.
        /// </summary>
        private bool _loadingDesigner;
        /// <summary>
        /// Hand-off from CreateComponent to Add: a site pre-built with the requested name, used by
        /// the next Add and cleared so that only one Add consumes it.
        /// </summary>
        private DesignSite _newComponentSite;
        /// <summary>
        /// Uses an empty ServiceContainer as parent, so only the services registered below are
        /// available.
        /// </summary>
        public DesignerHost()
            : this(new ServiceContainer())
        {
        }

        /// <summary>
        /// Lookups that miss the inner container fall through to parentProvider. The host registers
        /// itself for its own service interfaces, and the selection, filter and menu-command
        /// services are created on demand by OnCreateService. ServiceContainer stores whatever a
        /// callback returns, so each lazily created service is built once per type. The host and
        /// two name providers are then registered as extender providers, which also guarantees that
        /// _extenderProviders is non-null.
        /// </summary>
        public DesignerHost(IServiceProvider parentProvider)
        {
            _serviceContainer = new ServiceContainer(parentProvider);
            _designerTable = new Dictionary<IComponent, IDesigner>();
            _sites = new Dictionary<string, ISite>(StringComparer.OrdinalIgnoreCase);
            _loadingDesigner = false;
            _transactionCount = 0;
            _serviceContainer.AddService(typeof(IDesignerHost), this);
            _serviceContainer.AddService(typeof(IContainer), this);
            _serviceContainer.AddService(typeof(IComponentChangeService), this);
            _serviceContainer.AddService(typeof(IExtenderProviderService), this);
            _serviceContainer.AddService(typeof(IDesignerEventService), this);
            _serviceContainer.AddService(typeof(INameCreationService), new NameCreationService());
            ServiceCreatorCallback cb = new ServiceCreatorCallback(OnCreateService);
            _serviceContainer.AddService(typeof(ISelectionService), cb);
            _serviceContainer.AddService(typeof(ITypeDescriptorFilterService),cb);
            _serviceContainer.AddService(typeof(IMenuCommandService), cb);
            _serviceContainer.AddService(typeof(IReferenceService), new ReferenceService(this));

            _serviceContainer.AddService(typeof(IExtenderListService), this);
            ((IExtenderProviderService)this).AddExtenderProvider(this);
            ((IExtenderProviderService)this).AddExtenderProvider(new NameExtenderProvider(this));
            ((IExtenderProviderService)this).AddExtenderProvider(new InheritedNameExtenderProvider(this));

        }

        /// <summary>
        /// Flushes and disposes the loader while swallowing its exceptions, so the document still
        /// unloads. After the container is dropped, GetService and the AddService/RemoveService
        /// calls do nothing. Each cached service is disposed only if it implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            if (_designerLoader != null)
            {
                try { _designerLoader.Flush(); }
                catch (Exception) { }
                try { _designerLoader.Dispose(); }
                catch (Exception) { }
                _designerLoader = null;
            }

            // Runs before _serviceContainer is cleared because UnloadDocument looks up the
            // selection service through it.
            UnloadDocument();

            _serviceContainer = null;

            if (_selectionService != null)
            {
                if (_selectionService is IDisposable)
                {
                    ((IDisposable)_selectionService).Dispose();
                }
                _selectionService = null;
            }

            if (_menuCommandService != null)
            {
                if (_menuCommandService is IDisposable)
                {
                    ((IDisposable)_menuCommandService).Dispose();
                }
                _menuCommandService = null;
            }

            if (_toolboxService != null)
            {
                if (_toolboxService is IDisposable)
                {
                    ((IDisposable)_toolboxService).Dispose();
                }
                _toolboxService = null;
            }

            if (_helpService != null)
            {
                if (_helpService is IDisposable)
                {
                    ((IDisposable)_helpService).Dispose();
                }
                _helpService = null;
            }

            if (_referenceService != null)
            {
                if (_referenceService is IDisposable)
                {
                    ((IDisposable)_referenceService).Dispose();
                }
                _referenceService = null;
            }
        }

        /// <summary>
        /// Created on first access; the collection is built over this host.
        /// </summary>
        ComponentCollection IContainer.Components
        {
            get
            {
                if (_components == null)
                {
                    _components = new DesignerComponentCollection(this);
                }
                return _components;
            }
        }

        void IContainer.Add(IComponent component)
        {
            ((IContainer)this).Add(component, null);
        }

        /// <summary>
        /// A null component is ignored. A component whose type full name equals the root class
        /// name, compared without case, is refused so that the root cannot contain itself. A
        /// component already sited here is only renamed, after CheckName, when a different non-null
        /// name is given. Otherwise it is moved from any other container, given a site, registered
        /// and handed a designer.
        /// </summary>
        void IContainer.Add(IComponent component, string name)
        {
            if (component == null)
            {
                return;
            }

            if (_rootComponent != null && string.Compare(component.GetType().FullName, _rootComponentClassName, true) == 0)
            {
                throw new Exception("Can't add a component to itself " + component.GetType().FullName);
            }

            ISite oldSite = component.Site;

            if (oldSite != null && oldSite.Container == this)
            {
                if (name != null && !name.Equals(oldSite.Name))
                {
                    CheckName(name);
                    oldSite.Name = name;
                }
                return;
            }

            // A site prepared by CreateComponent is taken once and cleared; when no name is
            // passed, its name is used, for example "label3" from GetNewComponentName.
            DesignSite site = _newComponentSite;
            _newComponentSite = null;
            if (site != null && name == null)
            {
                name = site.Name;
            }

            ComponentEventArgs ce = new ComponentEventArgs(component);

            // ComponentAdding handlers run before the component leaves its old container, so an
            // exception here leaves it untouched.
            OnComponentAdding(ce);

            if (oldSite != null && oldSite.Container != null)
            {
                oldSite.Container.Remove(component);
            }

            if (site == null)
            {
                site = new DesignSite(this, name);
            }

            site.SetComponent(component);

            // Components marked InheritedReadOnly do not provide extender properties.
            if (component is IExtenderProvider &&
                !TypeDescriptor.GetAttributes(component).Contains(InheritanceAttribute.InheritedReadOnly))
            {
                ((IExtenderProviderService)this).AddExtenderProvider((IExtenderProvider)component);
            }
            // The site must be keyed before Site is assigned and before the designer is created,
            // so that name lookups during designer initialisation find the component.
            _sites[site.Name] = site;
            component.Site = site;

            if (_components != null)
            {
                _components.Add(site);
            }

            // During a load, a component whose designer fails stays in the container and the
            // exception still propagates; outside a load, it is removed first so no half-added
            // component remains.
            try
            {
                CreateComponentDesigner(component);
                OnComponentAdded(ce);
            }
            catch (Exception)
            {
                if (!_loadingDesigner)
                {
                    ((IContainer)this).Remove(component);
                }
                throw;
            }
        }

        /// <summary>
        /// Ignores components that are null, unsited, sited in another container, not sited with a
        /// DesignSite, or whose site is not in _sites. Otherwise it raises Removing, drops extender
        /// registration (except for the current root), disposes the designer, clears both tables
        /// and raises Removed. Exceptions from Removed handlers are swallowed, and Site is cleared
        /// last so handlers can still read the name.
        /// </summary>
        void IContainer.Remove(IComponent component)
        {
            if (component == null) { return; }
            ISite site = component.Site;
            if (!_sites.ContainsValue(site)) { return; }
            if (site == null || site.Container != this) { return; }
            if (!(site is DesignSite)) { return; }

            ComponentEventArgs ce = new ComponentEventArgs(component);

            OnComponentRemoving(ce);

            DesignSite designSite = site as DesignSite;

            if (designSite.Component != _rootComponent && component is IExtenderProvider)
            {
                ((IExtenderProviderService)this).RemoveExtenderProvider((IExtenderProvider)component);
            }

            if (_designerTable.TryGetValue(component, out IDesigner designer) && designer != null)
            {
                designer.Dispose();
            }
            _designerTable.Remove(component);
            _sites.Remove(designSite.Name);

            if (_components != null)
            {
                _components.Remove(site);
            }

            try
            {
                OnComponentRemoved(ce);
            }
            catch (Exception)
            {
            }
            component.Site = null;
        }

        /// <summary>
        /// Returns null once Dispose has dropped the container; otherwise unresolved types are
        /// passed on to the parent provider given at construction.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            object service = null;
            if (_serviceContainer != null)
            {
                service = _serviceContainer.GetService(serviceType);
            }
            return service;
        }

        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            if (_serviceContainer != null)
            {
                _serviceContainer.AddService(serviceType, callback);
            }
        }

        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            if (_serviceContainer != null)
            {
                _serviceContainer.AddService(serviceType, callback, promote);
            }
        }

        void IServiceContainer.AddService(Type serviceType, object serviceInstance)
        {
            if (_serviceContainer != null)
            {
                _serviceContainer.AddService(serviceType, serviceInstance);
            }
        }

        void IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote)
        {
            if (_serviceContainer != null)
            {
                _serviceContainer.AddService(serviceType, serviceInstance, promote);
            }
        }

        void IServiceContainer.RemoveService(Type serviceType)
        {
            if (_serviceContainer != null)
            {
                _serviceContainer.RemoveService(serviceType);
            }
        }

        void IServiceContainer.RemoveService(Type serviceType, bool promote)
        {
            if (_serviceContainer != null)
            {
                _serviceContainer.RemoveService(serviceType, promote);
            }
        }



        /// <summary>
        /// Called by the loader when a load ends; loading stops first so later change events are
        /// delivered. A load reported as successful that produced no root component is turned into
        /// a failure with a "No Base Class" error. On failure, the document is unloaded and only
        /// the first entry of errorCollection is kept as _loadError: an Exception as is, anything
        /// else wrapped by its ToString. An empty collection leaves _loadError unchanged.
        /// LoadComplete fires only on success when a load was actually in progress, and the
        /// document window is shown in both cases.
        /// </summary>
        void IDesignerLoaderHost.EndLoad(string baseClassName, bool successful, ICollection errorCollection)
        {
            bool wasLoading = _loadingDesigner;
            _loadingDesigner = false;

            if (baseClassName != null)
            {
                _rootComponentClassName = baseClassName;
            }

            if (successful && _rootComponent == null)
            {
                errorCollection = new ArrayList(new object[] { new Exception("No Base Class") });
                successful = false;
            }

            // Unload errors are swallowed so that the load error below is still recorded.
            if (!successful)
            {
                try
                {
                    UnloadDocument();
                }
                catch (Exception)
                {
                }
                if (errorCollection != null)
                {
                    foreach (object obj in errorCollection)
                    {
                        if (obj is Exception)
                        {
                            _loadError = (Exception)obj;
                            break;
                        }
                        _loadError = new Exception(obj.ToString());
                        break;
                    }
                }
                else
                {
                    _loadError = new Exception("Unknown Load Error");
                }


                if (_documentWindow != null)
                {
                    SetDesigner(null);
                }
            }
            else if (wasLoading)
            {
                if (LoadComplete != null)
                {
                    LoadComplete(this, EventArgs.Empty);
                }
            }
            if (_documentWindow != null)
            {
                _documentWindow.Visible = true;
            }
        }

        /// <summary>
        /// Needs both a loader and a document window, otherwise it does nothing. Pending changes
        /// are flushed before unloading so the reload reads them. Selected components are
        /// remembered by site name and looked up again afterwards; names that no longer exist are
        /// dropped. For example, with "label1" and "label2" selected and only "label1" reloaded,
        /// only label1 ends up selected.
        /// </summary>
        void IDesignerLoaderHost.Reload()
        {
            if (_designerLoader == null || _documentWindow == null)
            {
                return;
            }

            _designerLoader.Flush();

            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            IList<string> saveSelectList = null;
            var _selectionService = ((IServiceProvider)this).GetService(typeof(ISelectionService)) as ISelectionService;
            if (_selectionService != null)
            {
                ICollection selectedComponents = _selectionService.GetSelectedComponents();

                saveSelectList = new List<string>();

                foreach (object selComp in selectedComponents)
                {
                    if (selComp is IComponent && ((IComponent)selComp).Site != null)
                    {
                        saveSelectList.Add(((IComponent)selComp).Site.Name);
                    }
                }
            }

            // The finally block restores the selection and the cursor even when unloading or
            // loading throws.
            try
            {
                UnloadDocument();
                Load(true);
            }
            finally
            {
                if (_selectionService != null)
                {
                    ArrayList selItems = new ArrayList();
                    foreach (string name in saveSelectList)
                    {
                        if (name != null)
                        {
                            IComponent comp = ((IContainer)this).Components[name];
                            if (comp != null)
                            {
                                selItems.Add(comp);
                            }
                        }
                    }
                    _selectionService.SetSelectedComponents(selItems);
                }
                Cursor.Current = cursor;
            }
        }

        public IContainer Container
        {
            get
            {
                return this;
            }
        }

        public bool InTransaction
        {
            get
            {
                return _transactionCount > 0;
            }
        }

        public bool Loading
        {
            get
            {
                // Also true while the loader reports loading, including any time before EndLoad
                // clears the host flag.
                return _loadingDesigner || (_designerLoader != null && _designerLoader.Loading);
            }
        }

        public IComponent RootComponent
        {
            get
            {
                return _rootComponent;
            }
        }

        public string RootComponentClassName
        {
            get
            {
                return _rootComponentClassName;
            }
        }

        /// <summary>
        /// Stack.ToArray lists the newest description first, so FindLast returns the oldest
        /// non-empty one. For example, pushing "Move", then "", then "Resize" gives ["Resize", "",
        /// "Move"] and the result is "Move". With no stack or only empty descriptions, the result
        /// is the empty string.
        /// </summary>
        public string TransactionDescription
        {
            get
            {
                string desc = null;

                if (_transactionDescriptions != null)
                {
                    desc = Array.FindLast(_transactionDescriptions.ToArray(), (string description) => { return !string.IsNullOrEmpty(description); });
                }

                return desc ?? string.Empty;
            }
        }
        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler LoadComplete;
        public event DesignerTransactionCloseEventHandler TransactionClosed;
        public event DesignerTransactionCloseEventHandler TransactionClosing;
        public event EventHandler TransactionOpened;
        public event EventHandler TransactionOpening;

        public void Activate()
        {
            if (_documentWindow != null)
            {
                _documentWindow.Focus();
            }
        }

        /// <summary>
        /// The name comes from the name-creation service, or from GetNewComponentName's fallback
        /// when none is registered.
        /// </summary>
        public IComponent CreateComponent(Type componentClass)
        {

            string name = GetNewComponentName(componentClass);
            return CreateComponent(componentClass, name);
        }

        /// <summary>
        /// The prepared site is set before construction so that a component whose IContainer
        /// constructor adds itself to this host receives the requested name. Construction first
        /// tries a constructor taking IContainer, passing this host; if it is missing or throws, a
        /// parameterless constructor is used. A component not already sited with a DesignSite is
        /// added explicitly. On any failure, a created component is destroyed, ignoring errors
        /// there, and the original exception is rethrown.
        /// </summary>
        public IComponent CreateComponent(Type componentClass, string name)
        {
            object baseComponent = null;
            IComponent newComponent = null;

            _newComponentSite = new DesignSite(this, name);

            try
            {
                try
                {
                    object[] args = new object[] { this };
                    Type[] argTypes = new Type[] { typeof(IContainer) };
                    baseComponent = CreateObject(componentClass, args, argTypes, false);
                }
                catch (Exception) { }
                if (baseComponent == null)
                {
                    baseComponent = CreateObject(componentClass, null, null, false);
                }
                newComponent = baseComponent as IComponent;
                if (newComponent == null)
                {
                    throw new Exception("The class is not a component " + componentClass.FullName);
                }


                // A component whose constructor already called Add holds a DesignSite, so adding
                // it again is skipped.
                if (newComponent.Site is DesignSite == false)
                {
                    ((IContainer)this).Add(newComponent);
                }
            }
            catch (Exception)
            {
                if (newComponent != null)
                {
                    try
                    {
                        DestroyComponent(newComponent);
                    }
                    catch (Exception) { }
                }

                throw;
            }


            return newComponent;
        }

        public DesignerTransaction CreateTransaction()
        {
            return CreateTransaction(null);
        }

        /// <summary>
        /// A null description becomes empty, which TransactionDescription skips when picking a
        /// description.
        /// </summary>
        public DesignerTransaction CreateTransaction(string description)
        {

            if (description == null)
            {
                description = string.Empty;
            }

            return new ActiveReportsDesignerTransaction(this, description);
        }

        /// <summary>
        /// Refuses any component with an inheritance level other than NotInherited. Removal and
        /// disposal run inside a transaction that is committed in the finally block even if
        /// disposal throws. The changing and changed notifications are not delivered while Loading
        /// is true.
        /// </summary>
        public void DestroyComponent(IComponent comp)
        {
            string name;

            if (comp.Site != null && comp.Site.Name != null)
            {
                name = comp.Site.Name;
            }
            else
            {
                name = comp.GetType().Name;
            }
            InheritanceAttribute ia = (InheritanceAttribute)TypeDescriptor.GetAttributes(comp)[typeof(InheritanceAttribute)];
            if (ia != null && ia.InheritanceLevel != InheritanceLevel.NotInherited)
            {
                throw new InvalidOperationException("CantDestroyInheritedComponent" + name);
            }
            DesignerTransaction dt = null;
            try
            {
                dt = CreateTransaction("DestroyComponentTransaction" + name);

                ((IComponentChangeService)this).OnComponentChanging(comp, null);
                // Unsited components are only disposed.
                if (comp.Site != null)
                {
                    Remove(comp);
                }

                comp.Dispose();
                ((IComponentChangeService)this).OnComponentChanged(comp, null, null, null);
            }
            finally
            {
                if (dt != null)
                {
                    dt.Commit();
                }
            }
        }

        /// <summary>
        /// Throws on null, and returns null for components without a designer, including any whose
        /// designer factory returned null.
        /// </summary>
        public IDesigner GetDesigner(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            if (!_designerTable.ContainsKey(component))
            {
                return null;
            }
            return _designerTable[component];
        }

        /// <summary>
        /// Prefers the container's ITypeResolutionService; without one, it falls back to
        /// Type.GetType, which resolves only assembly-qualified names or types from the calling
        /// assembly and core library.
        /// </summary>
        public Type GetType(string typeName)
        {
            if (_typeResolver == null)
            {
                IServiceProvider serv = this;
                _typeResolver = serv.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
            }

            if (_typeResolver != null)
            {
                return _typeResolver.GetType(typeName);
            }


            return Type.GetType(typeName);
        }

        public event ComponentEventHandler ComponentAdded;
        public event ComponentEventHandler ComponentAdding;
        public event ComponentChangedEventHandler ComponentChanged;
        public event ComponentChangingEventHandler ComponentChanging;
        public event ComponentEventHandler ComponentRemoved;
        public event ComponentEventHandler ComponentRemoving;
        public event ComponentRenameEventHandler ComponentRename;



        /// <summary>
        /// Changes during load or unload are not reported, so building or tearing down the document
        /// does not look like user edits.
        /// </summary>
        void IComponentChangeService.OnComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue)
        {

            if (Loading)
            {
                return;
            }

            if (ComponentChanged != null)
            {
                ComponentChangedEventArgs ccevent = new ComponentChangedEventArgs(component, member, oldValue, newValue);
                ComponentChanged(this, ccevent);
            }
        }

        void IComponentChangeService.OnComponentChanging(object component, MemberDescriptor member)
        {
            if (Loading)
            {
                return;
            }
            if (ComponentChanging != null)
            {
                ComponentChangingEventArgs ccevent = new ComponentChangingEventArgs(component, member);
                ComponentChanging(this, ccevent);
            }
        }


        /// <summary>
        /// Never null, because the constructor registers providers before any call can reach this.
        /// </summary>
        public IExtenderProvider[] GetExtenderProviders()
        {
            return _extenderProviders.ToArray();
        }

        /// <summary>
        /// The host itself is registered as an extender provider and extends every component,
        /// whatever its type.
        /// </summary>
        public bool CanExtend(object extendee)
        {
            return extendee is IComponent;
        }

        /// <summary>
        /// Throws for unsited components; the attributes describe how the name shows in a property
        /// grid.
        /// </summary>
        [DesignOnly(true), Category("Design"), Browsable(true), ParenthesizePropertyName(true), Description("The variable used to refer to this component in source code.")]
        public string GetName(IComponent component)
        {
            if (component.Site == null)
            {
                throw new InvalidOperationException("Component is not sited.");
            }

            return component.Site.Name;
        }

        /// <summary>
        /// Setting the name goes through the site, so any name checking and rename events are the
        /// site's.
        /// </summary>
        public void SetName(IComponent component, string name)
        {
            if (component.Site == null)
            {
                throw new InvalidOperationException("Component is not sited.");
            }

            component.Site.Name = name;
        }

        void IExtenderProviderService.AddExtenderProvider(IExtenderProvider provider)
        {
            if (_extenderProviders == null)
            {
                _extenderProviders = new List<IExtenderProvider>();
            }

            _extenderProviders.Add(provider);
        }

        void IExtenderProviderService.RemoveExtenderProvider(IExtenderProvider provider)
        {
            if (_extenderProviders != null)
            {
                _extenderProviders.Remove(provider);
            }
        }

        /// <summary>
        /// Rejects null or empty names and names already in the container, then lets the
        /// name-creation service validate the name. The name-creation service is cached after the
        /// first lookup that finds one. The duplicate check goes through the component collection,
        /// so its case rules decide whether "Label1" clashes with "label1".
        /// </summary>
        internal void CheckName(string name)
        {
            if (name == null || name.Length == 0)
            {
                throw new Exception("Components must have a name.");
            }

            if (((IContainer)this).Components[name] != null)
            {
                throw new Exception(string.Format("We already have a component named {0}.",name));
            }

            if (_nameService == null)
            {
                IServiceProvider serv = this;
                _nameService = serv.GetService(typeof(INameCreationService)) as INameCreationService;
            }

            if (_nameService != null)
            {
                _nameService.ValidateName(name);
            }
        }

        /// <summary>
        /// The first component added while no root exists becomes the root. Its designer must exist
        /// and support ViewTechnology.Default, otherwise an exception reaches Add. Later components
        /// get designers from the factory, and a null designer is allowed.
        /// </summary>
        private void CreateComponentDesigner(IComponent component)
        {

            IDesigner designer;

            if (_rootComponent == null)
            {
                _rootComponent = component;

                _rootDesigner = DesignersFactory.CreateRootDesigner(component);

                if (_rootDesigner == null)
                {
                    // Cleared so the next added component can try to become the root.
                    _rootComponent = null;
                    throw new Exception("No Top Level Designer for " + component.GetType().FullName);
                }

                if (!Array.Exists(_rootDesigner.SupportedTechnologies, tech => tech == ViewTechnology.Default))
                {
                    throw new Exception("This designer host does not support the designer for " + component.GetType().FullName);
                }
                designer = _rootDesigner;

                if (_rootComponentClassName == null)
                {
                    _rootComponentClassName = component.Site.Name;
                }
            }
            else
            {
                designer = DesignersFactory.CreateDesigner(component);

            }
            if (designer != null)
            {
                _designerTable[component] = designer;

                // Only a root designer's Initialize failure propagates. A failing child designer
                // is swallowed and still stays in the table, so GetDesigner returns it.
                try
                {
                    designer.Initialize(component);
                }
                catch (Exception)
                {
                    if (designer == _rootDesigner)
                    {
                        _rootDesigner = null;
                        throw;
                    }
                }

                if (designer is IExtenderProvider &&
                    !TypeDescriptor.GetAttributes(designer).Contains(InheritanceAttribute.InheritedReadOnly))
                {
                    ((IExtenderProviderService)this).AddExtenderProvider((IExtenderProvider)designer);
                }

                // The root view is placed only when a document window exists; the first child of
                // that window is replaced.
                if (designer == _rootDesigner && _documentWindow != null)
                {
                    SetDesigner(_rootDesigner);
                }
            }
        }

        /// <summary>
        /// When argTypes is null, it is inferred from the runtime types of args, and a null
        /// argument leaves its slot null. Constructors of any visibility are matched. A missing
        /// constructor returns null unless fThrowException is set. With no arguments,
        /// Activator.CreateInstance needs a public parameterless constructor. Creation errors are
        /// rethrown wrapped, with a TargetInvocationException replaced by its inner exception.
        /// </summary>
        private static object CreateObject(Type objectClass, object[] args, Type[] argTypes, bool fThrowException)
        {
            ConstructorInfo ci = null;

            if (args != null && args.Length > 0)
            {
                if (argTypes == null)
                {
                    argTypes = new Type[args.Length];
                    for (int i = args.Length - 1; i >= 0; --i)
                    {
                        if (args[i] != null)
                        {
                            argTypes[i] = args[i].GetType();
                        }
                    }
                }
                ci = objectClass.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, argTypes, null);

                if (ci == null)
                {
                    if (fThrowException)
                    {
                        throw new Exception("Cannot find a constructor with the right arguments for " + objectClass.FullName);
                    }
                    return null;
                }
            }
            try
            {
                if (ci == null)
                {
                    return Activator.CreateInstance(objectClass);
                }
                return ci.Invoke(args);
            }
            catch (Exception e)
            {

                if (e is TargetInvocationException)
                {
                    e = e.InnerException;
                }

                throw new Exception("Cannot create an instance of " + objectClass.FullName + " because " + e, e);
            }
        }

        /// <summary>
        /// Used only when no INameCreationService is registered. The fallback lower-cases the
        /// leading run of capitals, except that it keeps the capital that starts the next word. It
        /// then appends the lowest free number starting at 1. For example, "TextBox" gives
        /// "textBox1", and "HTMLLabel" gives "htmlLabel1", or "htmlLabel2" if that name exists.
        /// </summary>
        internal string GetNewComponentName(Type compClass)
        {
            INameCreationService ns = ((IServiceProvider)this).GetService(typeof(INameCreationService)) as INameCreationService;
            if (ns != null)
            {
                return ns.CreateName(Container, compClass);
            }
            string className = compClass.Name;

            StringBuilder sb = new StringBuilder(className.Length);
            for (int ci = 0; ci < className.Length; ci++)
            {
                // The check against the last index short-circuits the look-ahead, so "AB" becomes
                // "ab" without reading past the end.
                if (char.IsUpper(className[ci]) && ((ci == 0) || (ci == className.Length - 1) || char.IsUpper(className[ci + 1])))
                {
                    sb.Append(char.ToLower(className[ci]));
                }
                else
                {
                    sb.Append(className.Substring(ci));
                    break;
                }
            }
            className = sb.ToString();

            int suffix = 1;
            string name = className + suffix.ToString(CultureInfo.InvariantCulture);
            while (Container.Components[name] != null)
            {
                suffix++;
                name = className + suffix.ToString(CultureInfo.InvariantCulture);
            }
            return name;
        }

        /// <summary>
        /// Must run with _designerLoader set. A reload skips re-registering the loader as an
        /// extender provider because the first load already did. Any exception from BeginLoad is
        /// passed to EndLoad as a failed load, so the caller sees no exception and reads the result
        /// from _loadError and the window state.
        /// </summary>
        private void Load(bool reloading)
        {
            Cursor currentCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                if (!reloading && _designerLoader is IExtenderProvider)
                {
                    ((IExtenderProviderService)this).AddExtenderProvider((IExtenderProvider)_designerLoader);
                }

                _loadingDesigner = true;

                _loadError = null;
                _designerLoader.BeginLoad(this);
            }
            catch (Exception ex)
            {
                Exception innerEx = ex;
                if (ex is TargetInvocationException)
                {
                    innerEx = ex.InnerException;
                }
                string message = innerEx.Message;
                // An exception without a message is replaced by one that includes its text, so
                // _loadError always has something to show.
                if (message == null || message.Length == 0)
                {
                    innerEx = new Exception("Parser has thrown an exception that has no friendly message " + innerEx);
                }
                ArrayList al = new ArrayList();
                al.Add(innerEx);

                ((IDesignerLoaderHost)this).EndLoad(null, false, al);
            }

            Cursor.Current = currentCursor;
        }

        /// <summary>
        /// The document view becomes the parent of the root designer's view; loading errors are
        /// recorded by EndLoad rather than thrown from here.
        /// </summary>
        public void LoadDocument(DesignerLoader designerLoader, Control documentView)
        {
            try
            {
                this._designerLoader = designerLoader;
                this._documentWindow = documentView;
                Load(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Without a document view, no designer view is shown and EndLoad does not touch window
        /// visibility.
        /// </summary>
        public void LoadDocument(DesignerLoader designerLoader)
        {
            try
            {
                this._designerLoader = designerLoader;
                Load(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The component's assembly is referenced through the type resolution service only when
        /// someone subscribes to ComponentAdded. Handler exceptions are swallowed so a failing
        /// listener cannot undo Add. The other raisers let handler exceptions propagate.
        /// </summary>
        private void OnComponentAdded(ComponentEventArgs ce)
        {
            if (ComponentAdded != null)
            {
                ITypeResolutionService trs = ((IServiceProvider)this).GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
                if (trs != null)
                {
                    trs.ReferenceAssembly(ce.Component.GetType().Assembly.GetName());
                }
                try
                {
                    ComponentAdded(this, ce);
                }
                catch (Exception) { }
            }
        }

        private void OnComponentAdding(ComponentEventArgs ce)
        {
            if (ComponentAdding != null)
            {
                ComponentAdding(this, ce);
            }
        }

        private void OnComponentRemoved(ComponentEventArgs ce)
        {
            if (ComponentRemoved != null)
            {
                ComponentRemoved(this, ce);
            }
        }

        private void OnComponentRemoving(ComponentEventArgs ce)
        {
            if (ComponentRemoving != null)
            {
                ComponentRemoving(this, ce);
            }
        }

        internal void OnComponentRename(ComponentRenameEventArgs ce)
        {
            if (ComponentRename != null)
            {
                ComponentRename(this, ce);
            }
        }

        /// <summary>
        /// Creates the service for the requested type on first use and caches the selection and
        /// menu-command instances in fields so Dispose can dispose them. Unknown types return null.
        /// </summary>
        private object OnCreateService(IServiceContainer container, Type serviceType)
        {
            if (serviceType == typeof(ISelectionService))
            {
                if (_selectionService == null)
                {
                    _selectionService = new global::GrapeCity.ActiveReports.Design.Win.Internal.DesignSelectionService(this);
                }
                return _selectionService;
            }
            if (serviceType == typeof(ITypeDescriptorFilterService))
            {
                return new TypeDescriptorFilterService(this);
            }
            if (serviceType == typeof(IMenuCommandService))
            {
                if (_menuCommandService == null)
                {
                    _menuCommandService = new MenuCommandService(this);
                }
                return _menuCommandService;
            }
            if (serviceType == typeof(IReferenceService))
            {
                if (_referenceService == null)
                {
                    _referenceService = new ReferenceService(this);
                }
                return _referenceService;
            }

            return null;
        }

        internal void OnTransactionOpened(EventArgs e)
        {
            if (TransactionOpened != null)
            {
                TransactionOpened(this, e);
            }
        }

        internal void OnTransactionOpening(EventArgs e)
        {
            if (TransactionOpening != null)
            {
                TransactionOpening(this, e);
            }
        }

        internal void OnTransactionClosed(DesignerTransactionCloseEventArgs e)
        {
            if (TransactionClosed != null)
            {
                TransactionClosed(this, e);
            }
        }

        internal void OnTransactionClosing(DesignerTransactionCloseEventArgs e)
        {
            if (TransactionClosing != null)
            {
                TransactionClosing(this, e);
            }
        }

        /// <summary>
        /// Performs the same checks and steps as IContainer.Remove, called directly by
        /// DestroyComponent and UnloadDocument.
        /// </summary>
        private void Remove(IComponent component)
        {
            if (component == null) { return; }

            ISite site = component.Site;

            if (!_sites.ContainsValue(site)) { return; }
            if (site == null || site.Container != this) { return; }
            if (!(site is DesignSite)) { return; }

            ComponentEventArgs ce = new ComponentEventArgs(component);

            OnComponentRemoving(ce);

            DesignSite designSite = site as DesignSite;

            if (designSite.Component != _rootComponent && component is IExtenderProvider)
            {
                ((IExtenderProviderService)this).RemoveExtenderProvider((IExtenderProvider)component);
            }

            if (_designerTable.TryGetValue(component, out IDesigner designer) && designer != null)
            {
                designer.Dispose();
            }
            _designerTable.Remove(component);
            _sites.Remove(designSite.Name);

            if (_components != null)
            {
                _components.Remove(site);
            }

            try
            {
                OnComponentRemoved(ce);
            }
            catch (Exception)
            {
            }
            component.Site = null;
        }

        internal IDictionary<string, ISite> Sites
        {
            get
            {
                return _sites;
            }
        }

        /// <summary>
        /// Created on first access so that TransactionDescription reads null until a transaction
        /// records a description.
        /// </summary>
        internal Stack<string> TransactionDescriptions
        {
            get
            {
                if (_transactionDescriptions == null)
                {
                    _transactionDescriptions = new Stack<string>();
                }

                return _transactionDescriptions;
            }
        }

        internal int TransactionCount
        {
            get
            {
                return _transactionCount;
            }
            set
            {
                _transactionCount = value;
            }
        }

        /// <summary>
        /// Root fields are cleared first, then sites and designers are copied because Remove
        /// changes the tables being iterated. The loading flag mutes change notifications during
        /// teardown. Non-root designers and components go first, then the root designer and root
        /// component. Dispose errors are ignored so one bad component does not stop the rest.
        /// </summary>
        private void UnloadDocument()
        {
            if (_helpService != null && _rootDesigner != null)
            {
                _helpService.RemoveContextAttribute("Keyword", "Designer_" + _rootDesigner.GetType().FullName);
            }

            var _selectionService = ((IServiceProvider)this).GetService(typeof(ISelectionService)) as ISelectionService;
            if (_selectionService != null)
            {
                _selectionService.SetSelectedComponents(null);
            }

            IDesigner savedRootDesigner = _rootDesigner;
            IComponent savedRootComponent = _rootComponent;
            _rootDesigner = null;
            _rootComponent = null;
            _rootComponentClassName = null;

            ISite[] sites = new ISite[_sites.Values.Count];
            _sites.Values.CopyTo(sites, 0);
            List<IDesigner> designerList = new List<IDesigner>(_designerTable.Values);

            _loadingDesigner = true;

            DesignerTransaction dt = CreateTransaction();

            try
            {
                foreach (IDesigner designer in designerList)
                {
                    if (designer != savedRootDesigner)
                    {
                        try
                        {
                            designer.Dispose();
                        }
                        catch
                        {
                        }
                    }
                }
                // Add stores only DesignSite values in _sites, which the cast in this loop relies
                // on.
                foreach (DesignSite site in sites)
                {
                    IComponent comp = site.Component;
                    if (comp != null && comp != savedRootComponent)
                    {
                        if (comp.Site != null)
                        {
                            Remove(comp);
                        }

                        try
                        {
                            comp.Dispose();
                        }
                        catch
                        {
                        }
                    }
                }

                if (savedRootDesigner != null)
                {
                    try
                    {
                        savedRootDesigner.Dispose();
                    }
                    catch
                    {
                    }
                }

                // _rootComponent is already null, so this Remove also takes the root off the
                // extender list; the root is disposed before it is removed.
                if (savedRootComponent != null)
                {
                    try
                    {
                        savedRootComponent.Dispose();
                    }
                    catch { }
                    if (savedRootComponent.Site != null)
                    {
                        Remove(savedRootComponent);
                    }
                }

                // Cleared again so entries skipped by Remove, such as unsited components, do not
                // survive into the next load.
                _designerTable.Clear();
                _sites.Clear();

                if (_components != null)
                {
                    _components.Clear();
                }

            }
            finally
            {
                // Reset before Commit so the transaction-closing handlers see the host as no
                // longer loading.
                _loadingDesigner = false;
                dt.Commit();
            }

            if (_documentWindow != null)
            {
                SetDesigner(null);
            }
        }

        public Control View
        {
            get
            {
                return _documentWindow;
            }
        }

        /// <summary>
        /// Requires _documentWindow to be non-null; callers check this. The current first child
        /// view is removed and disposed. With a designer, its Default view is docked to fill the
        /// window; without one, the window is left empty. A designer without the Default technology
        /// causes an exception.
        /// </summary>
        private void SetDesigner(IRootDesigner document)
        {
            Control viewControl;
            if (_documentWindow.Controls.Count > 0)
            {
                viewControl = _documentWindow.Controls[0];
                _documentWindow.Controls.Clear();
                viewControl.Dispose();
            }

            if (document != null)
            {
                ViewTechnology[] techs = document.SupportedTechnologies;
                bool supportedTechFound = false;
                foreach (ViewTechnology tech in techs)
                {
                    if (tech == ViewTechnology.Default)
                    {
                        viewControl = (Control)document.GetView(ViewTechnology.Default);
                        
                        viewControl.Dock = DockStyle.Fill;
                        _documentWindow.Controls.Add(viewControl);

                        supportedTechFound = true;
                    }
                    if (supportedTechFound)
                    {
                        break;
                    }
                }

                if (!supportedTechFound)
                {
                    throw new Exception("Unsupported Technology " + RootComponent.GetType().FullName);
                }

            }
        }


        /// <summary>
        /// The host holds a single document, so the collection contains only itself, and
        /// ActiveDesigner returns the same object.
        /// </summary>
        public DesignerCollection Designers
        {
            get
            {
                return new DesignerCollection(new IDesignerHost[] { this });
            }
        }
        public event DesignerEventHandler DesignerDisposed;
        public IDesignerHost ActiveDesigner
        {
            get
            {
                return this;
            }
        }
        public event DesignerEventHandler DesignerCreated;
        public event ActiveDesignerEventHandler ActiveDesignerChanged;
        public event EventHandler SelectionChanged;
    }
}
