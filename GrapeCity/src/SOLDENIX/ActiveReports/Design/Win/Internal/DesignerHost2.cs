/*
 * Hosts a design surface for report components: one object serves as the component container,
 * designer host, loader host, service container, change and extender services and designer event
 * service. LoadDocument stores a DesignerLoader and an optional window and calls Load, which
 * starts BeginLoad. The loader sites components through Add, which records each site in a
 * case-insensitive name table, builds a designer (the first component becomes the root) and raises
 * the added events. EndLoad then either finishes the load or tears everything down through
 * UnloadDocument. While the internal loading flag is set, most component change notifications are
 * suppressed, so loads, reloads and unloads stay silent.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using System.Resources;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using Action = System.Action;
using Container = System.ComponentModel.Container;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DdrMenuCommandService = GrapeCity.ActiveReports.Design.DesignerHost.MenuCommandService;
    /// <summary>
    /// Registers itself in its own service container under most of the interfaces it implements, so
    /// designers and services that ask for any of them get this same instance; it is also an
    /// extender provider of its own.
    /// </summary>
    internal class DesignerHost2 : Container, IDesignerLoaderHost, IDesignerHost, IServiceContainer, IServiceProvider, IComponentChangeService, IExtenderListService, IExtenderProviderService, IDesignerEventService, IExtenderProvider
    {
        /// <summary>
        /// Holds the designer made in CreateComponentDesigner for each sited component; Remove
        /// disposes and drops an entry, and UnloadDocument clears the table before it disposes the
        /// designers.
        /// </summary>
        private readonly IDictionary<IComponent, IDesigner> _designerTable;
        /// <summary>
        /// Set only by the parameterless constructor; it undoes the empty event subscriptions made
        /// there, and Dispose calls it when it is not null.
        /// </summary>
        private readonly Action _disposeDummySubscriptions;
        /// <summary>
        /// Chained to the parent provider given to the constructor; every IServiceProvider and
        /// IServiceContainer call on this host is forwarded here.
        /// </summary>
        private readonly ServiceContainer _serviceContainer;
        /// <summary>
        /// Maps a site name to its ComponentSite without regard to case, so "textBox1" and
        /// "TextBox1" share one key; Add fills it, Remove and OnComponentRename update it, and
        /// UnloadDocument clears it.
        /// </summary>
        private readonly Hashtable _sites;
        /// <summary>
        /// Each transaction description is kept here; TransactionDescription reads it.
        /// </summary>
        private readonly Stack<string> _transactionDescriptions;
        /// <summary>
        /// Created on first read of Components; until then Add and Remove only update _sites.
        /// </summary>
        private SiteComponentCollection _components;
        private DesignerLoader _designerLoader;
        /// <summary>
        /// Parent control for the root designer's view; when it is null, SetDesigner is never
        /// called, and Reload does nothing.
        /// </summary>
        private Control _documentWindow;
        private IList<IExtenderProvider> _extenderProviders;
        private IHelpService _helpService;
        /// <summary>
        /// The first error of the last failed load, set by EndLoad, reset at the start of Load and
        /// thrown by the public LoadDocument.
        /// </summary>
        private Exception _loadError;
        /// <summary>
        /// True during BeginLoad and during UnloadDocument; through Loading it suppresses change,
        /// adding, added, removing and removed events, and it stops Add from removing a component
        /// whose designer failed.
        /// </summary>
        private bool _loadingDesigner;
        private IMenuCommandService _menuCommandService;
        private INameCreationService _nameService;
        /// <summary>
        /// Handed from CreateComponent to Add: the site carrying the requested name is made before
        /// the object exists, and Add takes it once and resets the field to null.
        /// </summary>
        private ComponentSite _newComponentSite;
        private IReferenceService _referenceService;
        private bool _reloading;
        /// <summary>
        /// The first component added while no root exists; Add refuses later components whose type
        /// name matches the root class name.
        /// </summary>
        private IComponent _rootComponent;
        private string _rootComponentClassName;
        private IRootDesigner _rootDesigner;
        private ISelectionService _selectionService;
        private IToolboxService _toolboxService;
        /// <summary>
        /// InTransaction is true while this is above zero; DestroyComponent checks it to decide
        /// whether to open its own transaction.
        /// </summary>
        private int _transactionCount;
        private ITypeResolutionService _typeResolver;
        /// <summary>
        /// Set at the start of Dispose so the removing and removed events stay silent during
        /// teardown.
        /// </summary>
        private bool _isDisposing;
        /// <summary>
        /// The view control obtained from the root designer; this host adds it to the window and
        /// disposes it in SetDesigner.
        /// </summary>
        private Control _designView;

        /// <summary>
        /// Chains to the main constructor with a parentless ServiceContainer, then gives each of
        /// the six designer event service events a no-op subscriber. The closure keeps those exact
        /// delegate instances so Dispose can unsubscribe them again.
        /// </summary>
        public DesignerHost2() : this(new ServiceContainer())
        {
            EventHandler emptyHandler = (a, b) => { };
            DesignerEventHandler emptyDesignerHandler = (a, b) => { };
            ActiveDesignerEventHandler emptyActiveDesignerHandler = (a, b) => { };

            Activated += emptyHandler;
            Deactivated += emptyHandler;
            DesignerCreated += emptyDesignerHandler;
            DesignerDisposed += emptyDesignerHandler;
            ActiveDesignerChanged += emptyActiveDesignerHandler;
            SelectionChanged += emptyHandler;

            _disposeDummySubscriptions = () =>
            {
                Activated -= emptyHandler;
                Deactivated -= emptyHandler;
                DesignerCreated -= emptyDesignerHandler;
                DesignerDisposed -= emptyDesignerHandler;
                ActiveDesignerChanged -= emptyActiveDesignerHandler;
                SelectionChanged -= emptyHandler;
            };
        }

        /// <summary>
        /// Registers this host under the host, container, change, extender and designer event
        /// interfaces. The name creation and reference services are registered as ready instances.
        /// Selection, type descriptor filter and menu command services are registered as callbacks.
        /// Finally this host and a HostExtenderProvider are added as extender providers, so the
        /// provider list always exists after construction.
        /// </summary>
        public DesignerHost2(IServiceProvider a)
        {
            _serviceContainer = new ServiceContainer(a);
            _designerTable = new Dictionary<IComponent, IDesigner>();
            _sites = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
            _loadingDesigner = false;
            _transactionCount = 0;
            _reloading = false;
            _transactionDescriptions = new Stack<string>();
            _serviceContainer.AddService(typeof(IDesignerHost), this);
            _serviceContainer.AddService(typeof(IServiceContainer), this);
            _serviceContainer.AddService(typeof(IContainer), this);
            _serviceContainer.AddService(typeof(IComponentChangeService), this);
            _serviceContainer.AddService(typeof(IExtenderProviderService), this);
            _serviceContainer.AddService(typeof(IDesignerEventService), this);
            _serviceContainer.AddService(typeof(INameCreationService), new NameCreationService2());
            // The callback runs on the first request for the service type; ServiceContainer keeps
            // the object it returns and serves that object to later requests.
            _serviceContainer.AddService(typeof(ISelectionService), OnCreateService);
            _serviceContainer.AddService(typeof(ITypeDescriptorFilterService), OnCreateService);
            _serviceContainer.AddService(typeof(IMenuCommandService), OnCreateService);
            _serviceContainer.AddService(typeof(IReferenceService), new ReferenceService2(this));
            _serviceContainer.AddService(typeof(IExtenderListService), this);
            ((IExtenderProviderService)this).AddExtenderProvider(this);
            ((IExtenderProviderService)this).AddExtenderProvider(new HostExtenderProvider(this));
        }

        /// <summary>
        /// Built lazily over this host; a component added before the first read is still listed,
        /// since the collection is made from the host itself.
        /// </summary>
        public override ComponentCollection Components
        {
            get { return _components ?? (_components = new SiteComponentCollection(this)); }
        }

        internal Hashtable Sites { get { return _sites; } }

        internal Stack<string> TransactionDescriptions { get { return _transactionDescriptions; } }

        /// <summary>
        /// There is no range check here; InTransaction treats zero or any negative count as no open
        /// transaction.
        /// </summary>
        internal int TransactionCount { get { return _transactionCount; } set { _transactionCount = value; } }

        public Control View { get { return _documentWindow; } }

        public event ComponentEventHandler ComponentAdded;
        public event ComponentEventHandler ComponentAdding;
        public event ComponentChangedEventHandler ComponentChanged;
        public event ComponentChangingEventHandler ComponentChanging;
        public event ComponentEventHandler ComponentRemoved;
        public event ComponentEventHandler ComponentRemoving;
        public event ComponentRenameEventHandler ComponentRename;

        /// <summary>
        /// Does nothing while Loading, so property values set by the loader or during unload never
        /// reach ComponentChanged listeners; OnComponentChanging below follows the same rule.
        /// </summary>
        void IComponentChangeService.OnComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue)
        {
            if (Loading) return;
            if (ComponentChanged != null)
            {
                ComponentChangedEventArgs e = new ComponentChangedEventArgs(component, member, oldValue, newValue);
                ComponentChanged(this, e);
            }
        }

        void IComponentChangeService.OnComponentChanging(object component, MemberDescriptor member)
        {
            if (Loading) return;
            if (ComponentChanging != null)
            {
                ComponentChangingEventArgs e = new ComponentChangingEventArgs(component, member);
                ComponentChanging(this, e);
            }
        }

        /// <summary>
        /// Returns a copy, so providers added or removed later do not change an array already
        /// handed out.
        /// </summary>
        public IExtenderProvider[] GetExtenderProviders()
        {
            return _extenderProviders.ToArray();
        }

        /// <summary>
        /// Accepts every IComponent and rejects anything else, including null.
        /// </summary>
        public bool CanExtend(object extendee)
        {
            return extendee is IComponent;
        }

        /// <summary>
        /// Throws InvalidOperationException for a component without a site instead of returning
        /// null.
        /// </summary>
        [DesignOnly(true), Category("Design"), Browsable(true)]
        [ParenthesizePropertyName(true)]
        [Description("The variable used to refer to this component in source code.")]
        public string GetName(IComponent component)
        {
            if (component.Site == null)
            {
                throw new InvalidOperationException("Component is not sited.");
            }
            return component.Site.Name;
        }

        /// <summary>
        /// Writes the name straight through the site, so any checking or renaming work is done by
        /// the site itself; an unsited component throws.
        /// </summary>
        public void SetName(IComponent component, string name)
        {
            if (component.Site == null)
            {
                throw new InvalidOperationException("Component is not sited.");
            }
            component.Site.Name = name;
        }

        public IContainer Container
        {
            get { return this; }
        }

        public bool InTransaction
        {
            get { return _transactionCount > 0; }
        }

        /// <summary>
        /// True while this host drives a load or unload, or while the loader reports that it is
        /// still loading.
        /// </summary>
        public bool Loading
        {
            get { return _loadingDesigner || (_designerLoader != null && _designerLoader.Loading); }
        }

        public IComponent RootComponent
        {
            get { return _rootComponent; }
        }

        public string RootComponentClassName
        {
            get { return _rootComponentClassName; }
        }

        /// <summary>
        /// Stack enumeration runs from the newest push to the oldest, so LastOrDefault returns the
        /// oldest non-empty description. For example, pushes of "Outer", "", "Inner" enumerate as
        /// "Inner", "", "Outer" and yield "Outer"; with no non-empty entry the result is "".
        /// </summary>
        public string TransactionDescription
        {
            get
            {
                return _transactionDescriptions.LastOrDefault(a => !string.IsNullOrEmpty(a)) ?? "";
            }
        }

        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler LoadComplete;
        public event DesignerTransactionCloseEventHandler TransactionClosed;
        public event DesignerTransactionCloseEventHandler TransactionClosing;
        public event EventHandler TransactionOpened;
        public event EventHandler TransactionOpening;

        /// <summary>
        /// Only gives focus to the document window; without a window it does nothing.
        /// </summary>
        public void Activate()
        {
            if (_documentWindow != null)
            {
                _documentWindow.Focus();
            }
        }

        /// <summary>
        /// The name comes from GetNewComponentName, so it is unique among the current components.
        /// </summary>
        public IComponent CreateComponent(Type componentClass)
        {
            string cname = GetNewComponentName(componentClass);
            return CreateComponent(componentClass, cname);
        }

        /// <summary>
        /// Stores the pending site before the object is built, so the Add below reuses it and its
        /// name. On any failure, a partly built component is destroyed with cleanup errors
        /// swallowed, and the original exception is rethrown.
        /// </summary>
        public IComponent CreateComponent(Type componentClass, string name)
        {
            IComponent comp = null;
            _newComponentSite = new ComponentSite(this, name);
            try
            {
                object o = CreateObject(componentClass);
                comp = o as IComponent;
                if (comp == null)
                {
                    // Here comp is still null, so the catch block has nothing to destroy.
                    throw new Exception("The class is not a component " + componentClass.FullName);
                }
                if (comp.Site != null)
                {
                    comp.Site.Name = name;
                }
                // A component already sited by a ComponentSite skips Add; any other site, or none,
                // is moved into this container.
                if (!(comp.Site is ComponentSite))
                {
                    Add(comp);
                }
                // Defaults are applied after siting, so the designer already exists when the
                // properties are set.
                SetDesignTimeDefaults(comp);
                return comp;
            }
            catch (Exception)
            {
                if (comp != null)
                {
                    IgnoreExceptions(() => DestroyComponent(comp));
                }
                throw;
            }
        }

        public DesignerTransaction CreateTransaction()
        {
            return CreateTransaction(null);
        }

        /// <summary>
        /// A null description becomes an empty string before the transaction is created for this
        /// host.
        /// </summary>
        public DesignerTransaction CreateTransaction(string description)
        {
            return new HostTransaction(this, description ?? "");
        }

        /// <summary>
        /// Refuses components that carry an InheritanceAttribute other than NotInherited. Otherwise
        /// it removes and disposes the component, inside the current transaction or inside a new
        /// one that is committed in finally even when removal throws.
        /// </summary>
        public void DestroyComponent(IComponent component)
        {
            // The site name is preferred; the type name is used only for messages and the
            // transaction description.
            var name = component.Site != null && component.Site.Name != null ? component.Site.Name : component.GetType().Name;
            var inherited = TypeDescriptor.GetAttributes(component)[typeof(InheritanceAttribute)] as InheritanceAttribute;
            if (inherited != null && inherited.InheritanceLevel != InheritanceLevel.NotInherited)
            {
                throw new InvalidOperationException("CantDestroyInheritedComponent" + name);
            }

            if (InTransaction)
            {
                RemoveAndNotify(component);
            }
            else
            {
                DesignerTransaction trans = CreateTransaction("DestroyComponentTransaction" + name);
                try
                {
                    RemoveAndNotify(component);
                }
                finally
                {
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// The order is changing event, removal from the container (only if sited), Dispose, then a
        /// changed event with no member; both events are silent while Loading.
        /// </summary>
        private void RemoveAndNotify(IComponent component)
        {
            ((IComponentChangeService)this).OnComponentChanging(component, null);
            if (component.Site != null)
            {
                Remove(component);
            }
            component.Dispose();
            ((IComponentChangeService)this).OnComponentChanged(component, null, null, null);
        }

        /// <summary>
        /// A component never added, or already removed, yields null rather than an exception.
        /// </summary>
        public IDesigner GetDesigner(IComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            IDesigner result; if (!_designerTable.TryGetValue(component, out result)) result = null;

            return result;
        }

        /// <summary>
        /// The type resolution service is cached after the first non-null lookup and looked up
        /// again on each call while it is missing; until then Type.GetType, which needs an
        /// assembly-qualified name for types outside mscorlib and the calling assembly, is used.
        /// </summary>
        public Type GetType(string name)
        {
            if (_typeResolver == null)
            {
                _typeResolver = (ITypeResolutionService)((IServiceProvider)this).GetService(typeof(ITypeResolutionService));
            }
            if (_typeResolver == null)
            {
                return Type.GetType(name);
            }
            return _typeResolver.GetType(name);
        }

        /// <summary>
        /// Called by the loader when it finishes, or by Load after BeginLoad throws. A load
        /// reported as successful that produced no root component is turned into a failure. A
        /// failure unloads everything, records the first error and clears the view; a success
        /// raises LoadComplete only if this call ended a load the host had started. The window is
        /// made visible in either case.
        /// </summary>
        void IDesignerLoaderHost.EndLoad(string rootClassName, bool successful, ICollection errors)
        {
            bool wasLoading = _loadingDesigner;
            // The flags are cleared first, so events raised from here on are not suppressed by the
            // host's own flag.
            _loadingDesigner = false;
            _reloading = false;
            if (rootClassName != null)
            {
                _rootComponentClassName = rootClassName;
            }
            // Example: a loader that reports success without adding any component lands here, and
            // _loadError becomes the "No Base Class" exception.
            if (successful && _rootComponent == null)
            {
                errors = new ArrayList() { new Exception("No Base Class") };
                successful = false;
            }
            if (!successful)
            {
                IgnoreExceptionsWithDebugFail(UnloadDocument, cc => "Failed to unload after a...failed load. " + cc.ToString());
                // With null or empty errors, firstError is null and the error becomes "Unknown
                // Load Error"; a non-exception entry such as a string becomes an Exception with
                // that text as its message.
                object firstError = (errors ?? new object[0]).Cast<object>().FirstOrDefault();
                _loadError = firstError is Exception ? (Exception)firstError : new Exception((firstError ?? "Unknown Load Error").ToString());
                if (_documentWindow != null)
                {
                    SetDesigner(null);
                }
            }
            else if (wasLoading && LoadComplete != null)
            {
                LoadComplete(this, EventArgs.Empty);
            }
            // Set even after a failed load, when the window has already been emptied by
            // SetDesigner(null).
            if (_documentWindow != null)
            {
                _documentWindow.Visible = true;
            }
        }

        /// <summary>
        /// Needs both a loader and a window; otherwise it returns at once. Selected components are
        /// recorded by site name before unloading and selected again by name after the reload.
        /// </summary>
        void IDesignerLoaderHost.Reload()
        {
            if (_designerLoader == null || _documentWindow == null)
            {
                return;
            }

            // Flushed before UnloadDocument, so the loader writes out the current components
            // before they are disposed and loaded again.
            _designerLoader.Flush();

            var prev = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            
            var svc = ((IServiceProvider)this).GetService(typeof(ISelectionService)) as ISelectionService;
            // Only names are kept, since the component objects themselves are disposed by
            // UnloadDocument.
            var selection = svc != null ? svc.GetSelectedComponents().OfType<IComponent>().Where(a => a.Site != null).Select(a =>a.Site.Name).ToList() : new List<string>();

            try
            {
                UnloadDocument();
                Load(true);
            }
            finally
            {
                // Names that no longer resolve after the reload give null from the indexer and are
                // dropped from the new selection.
                var selComps = selection.Where(a => !string.IsNullOrEmpty(a)).Select(a => Components[a]).Where(a => a != null);
                svc.SetSelectedComponents(selComps.ToList());
                Cursor.Current = prev;
            }
        }

        /// <summary>
        /// The list is created on the first add; duplicates are allowed, so the same provider added
        /// twice is listed twice.
        /// </summary>
        void IExtenderProviderService.AddExtenderProvider(IExtenderProvider provider)
        {
            if (_extenderProviders == null)
            {
                _extenderProviders = new List<IExtenderProvider>();
            }
            _extenderProviders.Add(provider);
        }

        /// <summary>
        /// List.Remove drops only the first occurrence, and a provider that is not listed is
        /// ignored.
        /// </summary>
        void IExtenderProviderService.RemoveExtenderProvider(IExtenderProvider provider)
        {
            if (_extenderProviders != null)
            {
                _extenderProviders.Remove(provider);
            }
        }

        /// <summary>
        /// Runs the action and swallows any exception, so cleanup and notifications cannot abort
        /// the caller.
        /// </summary>
        private static void IgnoreExceptions(Action a)
        {
            try { a(); }
            catch (Exception) { }
        }
        /// <summary>
        /// Has the same swallowing behaviour; callers pass a function that builds message text from
        /// the exception.
        /// </summary>
        private static void IgnoreExceptionsWithDebugFail(Action a, Func<Exception, string> b)
        {
            try { a(); }
            catch (Exception) { }
        }
        /// <summary>
        /// Disposes the referenced object when it is IDisposable, then sets the caller's field to
        /// null through the ref; a non-disposable object is still cleared, and null is left alone.
        /// </summary>
        private static void DisposeAndClear<T>(ref T a) where T : class
        {
            if (a != null)
            {
                var d = a as IDisposable;
                if (d != null) { d.Dispose(); }
                a = null;
            }
        }
        /// <summary>
        /// Teardown runs in order: loader flush and dispose with errors swallowed, unloading of
        /// every component and designer, disposal of the lazily created services, and then release
        /// of the window reference and event subscribers, before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Set before UnloadDocument so Remove raises no removing or removed events during
                // teardown.
                _isDisposing = true;
                if (_designerLoader != null)
                {
                    // Flushed while components still exist so the loader can write them out.
                    IgnoreExceptionsWithDebugFail(_designerLoader.Flush, by => "Designer loader '" + _designerLoader.GetType().Name + "' threw during Flush: " + by);
                    IgnoreExceptionsWithDebugFail(_designerLoader.Dispose, ch => "Designer loader '" + _designerLoader.GetType().Name + "' threw during Dispose: " + ch);
                    _designerLoader = null;
                }
                // Runs even without a loader, so all components and designers are disposed here
                // and not left to the base container.
                UnloadDocument();
                DisposeAndClear(ref _selectionService);
                DisposeAndClear(ref _menuCommandService);
                DisposeAndClear(ref _toolboxService);
                DisposeAndClear(ref _helpService);
                DisposeAndClear(ref _referenceService);
                // Removes the no-op subscriptions added by the parameterless constructor.
                if (_disposeDummySubscriptions != null) _disposeDummySubscriptions();
                _documentWindow = null;
                ComponentAdded = null;
                ComponentAdding = null;
                ComponentChanged = null;
                ComponentChanging = null;
                ComponentRemoved = null;
                ComponentRemoving = null;
                ComponentRename = null;

                TransactionOpening = null;
                TransactionClosed = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// A null component is ignored. A component already sited here is only renamed, after
        /// validation, when a different non-null name is given. Otherwise it takes the pending site
        /// from CreateComponent, leaves its old container, gets a site here and a designer, and
        /// then raises the added event. If designer creation throws, the component is removed again
        /// unless loading, and the exception is rethrown.
        /// </summary>
        public override void Add(IComponent component, string name)
        {
            if (component == null)
            {
                return;
            }
            // The comparison ignores case: with root class "Report1", a component whose type full
            // name is "report1" is refused.
            if (_rootComponent != null && String.Compare(component.GetType().FullName, _rootComponentClassName, true) == 0)
            {
                throw new Exception("Can't add a component to itself " + component.GetType().FullName);
            }
            ISite site = component.Site;
            // Already in this container: the only possible change is a rename, validated by
            // CheckName.
            if (site != null && site.Container == this)
            {
                if (name != null && !name.Equals(site.Name))
                {
                    CheckName(name);
                    site.Name = name;
                }
                return;
            }
            // The pending site is used up by this one call, even if a later step throws.
            ComponentSite newSite = _newComponentSite;
            _newComponentSite = null;
            if (newSite != null && name == null)
            {
                name = newSite.Name;
            }
            if (name != null)
            {
                CheckName(name);
            }
            ComponentEventArgs e = new ComponentEventArgs(component);
            OnComponentAdding(e);
            // Detaches from the previous container before the new site is assigned.
            if (site != null && site.Container != null)
            {
                site.Container.Remove(component);
            }
            if (newSite == null)
            {
                newSite = new ComponentSite(this, name);
            }
            newSite.SetComponent(component);
            // Components that are extender providers are registered unless they are marked
            // inherited read-only.
            if (component is IExtenderProvider && !TypeDescriptor.GetAttributes(component).Contains(InheritanceAttribute.InheritedReadOnly))
            {
                ((IExtenderProviderService)this).AddExtenderProvider((IExtenderProvider)component);
            }
            // Keyed by the site's name, which Remove and OnComponentRename later use to find the
            // entry.
            _sites[newSite.Name] = newSite;
            component.Site = newSite;
            if (_components != null)
            {
                _components.Add(newSite);
            }

            // Errors from here on happen after the component is fully sited, so the catch must
            // undo the siting through Remove.
            try
            {
                CreateComponentDesigner(component);
                var item = component as ReportItem;
                if (item != null)
                    SetComponentLayer(item);
                OnComponentAdded(e);
            }
            catch (Exception)
            {
                // During a load the component stays sited even though its designer failed.
                if (!_loadingDesigner)
                {
                    Remove(component);
                }
                throw;
            }

        }

        /// <summary>
        /// Gives a newly added report item the report designer's active layer. It is skipped for
        /// fixed pages and content placeholders, during a load or an undo, while
        /// PreventLayerNameChanges is set, or when no designer or no active layer name exists, so
        /// layer names kept in the document or restored by undo stay as they are.
        /// </summary>
        private void SetComponentLayer(ReportItem component)
        {
            if (component is FixedPage || ReportDesignHelpers.IsContentPlaceHolder(component))
                return;
            if (_loadingDesigner)
                return;
            var undoService = component.Site.GetService(typeof(UndoService)) as UndoService;
            if (undoService != null)
            {
                if (undoService.UndoInProgress)
                    return;
            }
            if (PreventLayerNameChanges)
                return;
            var designer = GetDesigner(component) as ReportItemDesigner;
            if (designer == null || designer.ReportDesigner == null)
                return;
            var layerName = designer.ReportDesigner.ActiveLayer;
            if(string.IsNullOrEmpty(layerName))
                return;
            component.LayerName = layerName;
        }

        /// <summary>
        /// Throws on a null or empty name or a name already used, then lets the name creation
        /// service validate it; that service is cached after its first non-null lookup.
        /// </summary>
        internal void CheckName(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new Exception(CommonResources.DesignerHost_CheckName_Components_must_have_a_name);
            }

            // Uses the Components indexer, which also creates the collection on first use.
            if (Components[name] != null)
            {
                throw new Exception(CommonResources.DesignerHost_CheckName_We_already_have_a_component_named + name);
            }

            if (_nameService == null)
            {
                _nameService = ((IServiceProvider)this).GetService(typeof(INameCreationService)) as INameCreationService;
            }
            if (_nameService != null)
            {
                _nameService.ValidateName(name);
            }
        }

        /// <summary>
        /// The first component added becomes the root and must get a root designer that supports
        /// ViewTechnology.Default; later components get whatever the factory returns, possibly
        /// null. The designer is stored before Initialize. A failing root Initialize clears the
        /// root designer and rethrows, while a failing non-root Initialize is swallowed and the
        /// designer stays in the table.
        /// </summary>
        private void CreateComponentDesigner(IComponent component)
        {
            IDesigner designer;

            // The root is set before the designer is created and reset only when the factory
            // returns null.
            if (_rootComponent == null)
            {
                _rootComponent = component;
                _rootDesigner = GrapeCity.ActiveReports.Design.DesignerHost.DesignersFactory.CreateRootDesigner(component);
                if (_rootDesigner == null)
                {
                    _rootComponent = null;
                    throw new Exception("No Top Level Designer for " + component.GetType().FullName);
                }

                // This check throws after _rootComponent is already set.
                if (!_rootDesigner.SupportedTechnologies.Contains(ViewTechnology.Default))
                    throw new Exception("This designer host does not support the designer for " + (component.GetType().FullName));

                designer = _rootDesigner;
                // A class name already given by the loader through EndLoad is kept; otherwise the
                // root's site name is used.
                if (_rootComponentClassName == null)
                {
                    _rootComponentClassName = component.Site.Name;
                }
            }
            else
            {
                designer = GrapeCity.ActiveReports.Design.DesignerHost.DesignersFactory.CreateDesigner(component);
            }

            // A null designer from the factory leaves no entry, so GetDesigner returns null for
            // that component.
            if (designer != null)
            {
                // Stored before Initialize so the designer can be found through GetDesigner while
                // it initializes.
                _designerTable[component] = designer;
                try
                {
                    designer.Initialize(component);
                }
                catch (Exception)
                {
                    // Only a root designer failure propagates; other initialization errors are
                    // swallowed here.
                    if (designer == _rootDesigner)
                    {
                        _rootDesigner = null;
                        throw;
                    }
                }
                if (designer is IExtenderProvider && !TypeDescriptor.GetAttributes(designer).Contains(InheritanceAttribute.InheritedReadOnly))
                {
                    ((IExtenderProviderService)this).AddExtenderProvider((designer as IExtenderProvider));
                }
                // Shows the root designer's view at once when a window exists; without one,
                // nothing is displayed.
                if (designer == _rootDesigner)
                {
                    if (_documentWindow != null)
                    {
                        SetDesigner(_rootDesigner);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the type again by its assembly-qualified name and falls back to the given type
        /// when that lookup returns null or throws. It then calls the public parameterless
        /// constructor.
        /// </summary>
        private static object CreateObject(Type componentClass)
        {
            try
            {
                try
                {
                    // This inner catch has no type filter, so any lookup failure just keeps the
                    // original Type.
                    componentClass = Type.GetType(componentClass.AssemblyQualifiedName) ?? componentClass;
                }
                catch { }
                return Activator.CreateInstance(componentClass);
            }
            catch (Exception ex)
            {
                // Unwraps TargetInvocationException so the message names the constructor's own
                // exception; the original stays as the inner exception.
                if (ex is TargetInvocationException)
                {
                    ex = ex.InnerException ?? ex;
                }
                throw new Exception("Cannot create an instance of " + componentClass.FullName + " because " + ex, ex);
            }
        }

        /// <summary>
        /// Uses the name creation service when one is registered. Otherwise it lowercases the
        /// leading capitals of the type name and appends the first unused number starting at 1.
        /// </summary>
        internal string GetNewComponentName(Type componentClass)
        {
            INameCreationService ns = ((IServiceProvider)this).GetService(typeof(INameCreationService)) as INameCreationService;
            if (ns != null)
            {
                return ns.CreateName(Container, componentClass);
            }

            // Trace: "TextBox" gives 't' and then "extBox", so the name is "textBox1", or
            // "textBox2" if that is taken. "HTMLView" lowercases H, T, M and L, because each is
            // followed by a capital, then appends "View" from the V, giving "htmlView1".
            string baseName = componentClass.Name;
            StringBuilder sb = new StringBuilder(baseName.Length);
            for (int i = 0; i < baseName.Length; i++)
            {
                // A capital stays in the lowercased run only when it is first, last, or followed
                // by another capital; the first character that fails ends the loop with the rest
                // copied unchanged.
                if (Char.IsUpper(baseName[i]) && (i == 0 || i == baseName.Length - 1 || Char.IsUpper(baseName[i + 1])))
                {
                    sb.Append(Char.ToLower(baseName[i]));
                }
                else
                {
                    sb.Append(baseName.Substring(i));
                    break;
                }
            }
            baseName = sb.ToString();
            // Numbering starts at 1, so even the first component of a type gets a suffix.
            int check = 1;
            string fullCheck = baseName + check.ToString();
            while (Container.Components[fullCheck] != null)
            {
                check++;
                fullCheck = baseName + check.ToString();
            }

            return fullCheck;
        }

        /// <summary>
        /// Shows a wait cursor, marks the host as loading and calls BeginLoad; the loader is
        /// expected to call EndLoad. If BeginLoad throws, the exception is unwrapped and sent to
        /// EndLoad as a failure, which unloads and records _loadError. The cursor is restored after
        /// either path.
        /// </summary>
        private void Load(bool reload)
        {
            Cursor prevCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            _reloading = reload;
            try
            {
                // A loader that is an extender provider is registered on first load only, so
                // reloads do not add it again.
                if (!reload)
                {
                    var provider = _designerLoader as IExtenderProvider;
                    if (provider != null)
                    {
                        ((IExtenderProviderService)this).AddExtenderProvider(provider);
                    }
                }
                _loadingDesigner = true;
                _loadError = null;
                // Load errors are not thrown from here; callers read _loadError afterwards.
                _designerLoader.BeginLoad(this);
            }
            catch (Exception loadLoader)
            {
                // Unwraps a TargetInvocationException so the exception the loader threw is the one
                // recorded.
                var e = loadLoader;
                if (e is TargetInvocationException)
                {
                    e = e.InnerException ?? e;
                }
                // An exception without a message is wrapped so the recorded error always has text.
                if (String.IsNullOrEmpty(e.Message))
                {
                    e = new Exception("Parser has thrown an exception that has no friendly message" + e);
                }

                var errors = new ArrayList { e };
                ((IDesignerLoaderHost)this).EndLoad(null, false, errors);
            }
            Cursor.Current = prevCursor;
        }

        /// <summary>
        /// Loads with a window, so the root view is shown. After Load, a ReportException is
        /// rethrown as it is, and any other recorded error is wrapped in "Document load error.".
        /// </summary>
        public void LoadDocument(DesignerLoader loader, Control windowFrame)
        {
            try
            {
                _designerLoader = loader;
                _documentWindow = windowFrame;
                Load(false);
                // Checked after Load returns, because failures inside BeginLoad are turned into
                // _loadError by EndLoad rather than thrown.
                var rex = _loadError as GrapeCity.ActiveReports.ReportException;
                if (rex != null)
                    throw rex;
                if (_loadError != null) throw new Exception("Document load error.", _loadError);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Leaves the document window as it was and throws no load errors; they stay in _loadError.
        /// </summary>
        internal void LoadDocument(DesignerLoader designerLoader)
        {
            _designerLoader = designerLoader;
            Load(false);
        }

        /// <summary>
        /// Silent while Loading. If a type resolution service exists, the component's assembly is
        /// referenced first.
        /// </summary>
        private void OnComponentAdded(ComponentEventArgs e)
        {
            if (Loading)
            {
                return;
            }

            var ce = e;
            if (ComponentAdded != null)
            {
                // The service is looked up on every call here; the _typeResolver cache is not
                // used.
                ITypeResolutionService tr = ((IServiceProvider)this).GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
                if (tr != null)
                {
                    tr.ReferenceAssembly(ce.Component.GetType().Assembly.GetName());
                }

                // Handler exceptions are swallowed so a failing listener cannot make Add's catch
                // block remove the component.
                IgnoreExceptions(() => this.ComponentAdded(this, ce));
            }
        }

        /// <summary>
        /// Not wrapped: a throwing ComponentAdding handler stops Add before any site is created.
        /// </summary>
        private void OnComponentAdding(ComponentEventArgs e)
        {
            if (Loading)
            {
                return;
            }
            if (ComponentAdding != null)
            {
                ComponentAdding(this, e);
            }
        }

        /// <summary>
        /// Silent during disposal and while Loading; OnComponentRemoving below follows the same
        /// rules.
        /// </summary>
        private void OnComponentRemoved(ComponentEventArgs e)
        {
            if (_isDisposing) { return; }
            if (Loading)
            {
                return;
            }
            if (ComponentRemoved != null)
            {
                ComponentRemoved(this, e);
            }
        }

        private void OnComponentRemoving(ComponentEventArgs e)
        {
            if (_isDisposing) return;
            if (Loading)
            {
                return;
            }
            if (ComponentRemoving != null)
            {
                ComponentRemoving(this, e);
            }
        }

        /// <summary>
        /// Not suppressed while loading. The site entry is moved from the old key to the new key
        /// before listeners run, so they already see the new name in Sites.
        /// </summary>
        internal void OnComponentRename(ComponentRenameEventArgs e)
        {
            // With case-insensitive keys, renaming "textBox1" to "TextBox1" removes and adds the
            // same key.
            if (Sites[e.OldName] != null)
            {
                object oldSite = Sites[e.OldName];
                Sites.Remove(e.OldName);
                Sites.Add(e.NewName, oldSite);
            }
            if (ComponentRename != null)
            {
                ComponentRename(this, e);
            }
        }

        /// <summary>
        /// Builds services registered as callbacks. The selection and menu command services are
        /// also kept in fields so Dispose can dispose them; any other type yields null.
        /// </summary>
        private object OnCreateService(IServiceContainer serviceContainer, Type service)
        {
            if (service == typeof(ISelectionService))
            {
                // The field is reused when already set, so one selection service serves the whole
                // life of the host.
                return _selectionService ?? (_selectionService = new DesignSelectionService(this));
            }
            if (service == typeof(ITypeDescriptorFilterService))
            {
                return new TypeDescriptorFilterService2(this);
            }
            if (service == typeof(IMenuCommandService))
            {
                return _menuCommandService ?? (_menuCommandService = new DdrMenuCommandService(this));
            }
            if (service == typeof(IReferenceService))
            {
                return _referenceService ?? (_referenceService = new ReferenceService2(this));
            }
            return null;
        }

        /// <summary>
        /// These internal raisers invoke the transaction events only when they have subscribers,
        /// and unlike the component events they are not suppressed while loading.
        /// </summary>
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
        /// Ignores null or unsited components, components sited in another container, and names
        /// missing from _sites. Otherwise it raises removing, unregisters the extender provider
        /// unless it is the root, disposes the designer, and drops the site; it then raises removed
        /// and clears the site. It does not dispose the component; RemoveAndNotify and
        /// UnloadDocument do that.
        /// </summary>
        public override void Remove(IComponent component)
        {
            if (component == null || component.Site == null || component.Site.Container != this)
            {
                return;
            }
            var compName = component.Site.Name;
            // ItemSite names are looked up with dots replaced by underscores, for example
            // "Table1.Detail" becomes "Table1_Detail".
            if (component.Site is ItemSite) compName = compName.Replace('.', '_');
            // A name missing from the table means no events and no change, and the component keeps
            // its site.
            if (!_sites.ContainsKey(compName)) { return; }
            ComponentSite newSite = _sites[compName] as ComponentSite;
            ComponentEventArgs e = new ComponentEventArgs(component);
            OnComponentRemoving(e);
            // During UnloadDocument the root field is already null, so a root that is an extender
            // provider is unregistered too.
            if (newSite.Component != _rootComponent && component is IExtenderProvider)
            {
                ((IExtenderProviderService)this).RemoveExtenderProvider((IExtenderProvider)component);
            }
            IDesigner designer;
            // During unload the designer table is already cleared, so designers are not disposed a
            // second time here.
            if (_designerTable.TryGetValue(component, out designer))
            {
                if (designer != null)
                {
                    designer.Dispose();
                }
                _designerTable.Remove(component);
            }
            _sites.Remove(newSite.Name);
            if (_components != null)
            {
                _components.Remove(newSite);
            }

            IgnoreExceptions(() => OnComponentRemoved(e));
            // Cleared last so removed handlers can still read the component's name and container.
            component.Site = null;
        }

        /// <summary>
        /// Tears down the whole document. It keeps the root designer and root component, clears the
        /// root fields, and snapshots the sites and designers. It then disposes the other
        /// designers, removes and disposes the other components, and finally does the same for the
        /// root designer and root component. Each failure is swallowed per item, inside a
        /// transaction with the loading flag set.
        /// </summary>
        private void UnloadDocument()
        {
            // Removes the help keyword tied to the root designer's type.
            if (_helpService != null && _rootDesigner != null)
            {
                _helpService.RemoveContextAttribute("Keyword", "Designer_" + _rootDesigner.GetType().FullName);
            }

            ((IServiceProvider)this).GetService(typeof(ISelectionService));

            // The root is kept aside so it can be disposed after every other component and
            // designer.
            IRootDesigner rootDesignerHolder = _rootDesigner;
            IComponent rootComponentHolder = _rootComponent;
            _rootDesigner = null;
            _rootComponent = null;
            _rootComponentClassName = null;

            // Snapshots are taken because Remove changes _sites while the loop runs.
            var compsEnum = _sites.Values.Cast<ComponentSite>().ToList();
            var desigs = _designerTable.Values.ToList();
            // Cleared before disposal so Remove finds no designers and does not dispose them
            // twice.
            _designerTable.Clear();

            // Set so every Remove below raises no removing or removed events.
            _loadingDesigner = true;
            var trans = this.CreateTransaction();
            try
            {
                // Non-root designers go first, while their components still exist.
                foreach (var designer in desigs.Where(a => a != rootDesignerHolder))
                    IgnoreExceptionsWithDebugFail(designer.Dispose, by => "Designer " + designer.GetType().Name + " threw an exception during Dispose.  ==" + by + "==");

                // Components whose Remove returned early still get Dispose.
                foreach (var comp in compsEnum.Select(a => a.Component).Where(a => a != null && a != rootComponentHolder))
                {
                    if (comp.Site != null) { Remove(comp); }
                    IgnoreExceptionsWithDebugFail(comp.Dispose, ch => "Component " + (comp.Site != null ? comp.Site.Name : "") + " threw during dispose.  Bad component!!");
                }
                // The root designer is disposed after all other components and before the root
                // component.
                if (rootDesignerHolder != null)
                    IgnoreExceptionsWithDebugFail(rootDesignerHolder.Dispose, by => "Designer " + rootDesignerHolder.GetType().Name + " threw an exception during Dispose. ==" + by + "==");

                if (rootComponentHolder != null)
                {
                    if (rootComponentHolder.Site != null) { this.Remove(rootComponentHolder); }
                    IgnoreExceptionsWithDebugFail(rootComponentHolder.Dispose, by => "Component " + (rootComponentHolder.GetType().Name) + " threw during dispose.  Bad component!!");
                }
                // Clears any entries Remove could not find or remove.
                _sites.Clear();
                if (_components != null) { _components.Clear(); }
            }
            finally
            {
                // Reset in finally so a failure cannot leave the host stuck in the loading state.
                _loadingDesigner = false;
                trans.Commit();
            }

            // Runs after the transaction closes and removes the now disposed view from the window.
            if (_documentWindow != null)
            {
                SetDesigner(null);
            }
        }

        /// <summary>
        /// Needs a non-null window. It removes and disposes the current view, and for a non-null
        /// root designer it adds that designer's default view, docked to fill and brought to the
        /// front; null only clears the view.
        /// </summary>
        private void SetDesigner(IRootDesigner a)
        {
            // The old view is disposed only when the window has child controls; otherwise
            // _designView is left as it is.
            if (_documentWindow.Controls.Count > 0)
            {
                _documentWindow.Controls.Remove(_designView);
                if (_designView != null)
                {
                    _designView.Dispose();
                    _designView = null;
                }
            }
            // Unsupported view technology throws before any new view is added.
            if (a != null)
            {
                if (!a.SupportedTechnologies.Contains(ViewTechnology.Default)) { throw new Exception("Unsupported Technology " + (RootComponent.GetType().FullName)); }

                // GetView's result is cast to Control, so a view of another type throws
                // InvalidCastException.
                _designView = (Control)a.GetView(ViewTechnology.Default);
                _designView.Dock = DockStyle.Fill;
                _documentWindow.Controls.Add(_designView);
                _designView.BringToFront();
            }
        }

        #region IDesignerHost Members

        /// <summary>
        /// The host is the only designer it reports, and it always reports itself as the active
        /// designer.
        /// </summary>
        public DesignerCollection Designers
        {
            get { return new DesignerCollection(new IDesignerHost[] { this }); }
        }

        /// <summary>
        /// Events from the designer event service are never raised by this class; only the
        /// constructor subscribes to some of them.
        /// </summary>
        public IDesignerHost ActiveDesigner
        {
            get { return this; }
        }

        public event DesignerEventHandler DesignerDisposed;

        public event DesignerEventHandler DesignerCreated;

        public event ActiveDesignerEventHandler ActiveDesignerChanged;

        public event EventHandler SelectionChanged;

        #endregion

        #region IServiceProvider Members

        /// <summary>
        /// Requests go to the inner ServiceContainer, which falls back to the parent provider given
        /// at construction.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            return _serviceContainer.GetService(serviceType);
        }

        #endregion

        #region IServiceContainer Members

        /// <summary>
        /// The AddService and RemoveService overloads below only forward to the inner container.
        /// </summary>
        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            _serviceContainer.AddService(serviceType, callback);
        }

        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            _serviceContainer.AddService(serviceType, callback, promote);
        }

        void IServiceContainer.AddService(Type serviceType, object serviceInstance)
        {
            _serviceContainer.AddService(serviceType, serviceInstance);
        }

        void IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote)
        {
            _serviceContainer.AddService(serviceType, serviceInstance, promote);
        }

        void IServiceContainer.RemoveService(Type serviceType)
        {
            _serviceContainer.RemoveService(serviceType);
        }

        void IServiceContainer.RemoveService(Type serviceType, bool promote)
        {
            _serviceContainer.RemoveService(serviceType, promote);
        }
        #endregion

        internal bool Enabled { get; set; }


        /// <summary>
        /// When true, SetComponentLayer leaves LayerName untouched for newly added items.
        /// </summary>
        public bool PreventLayerNameChanges { get; set; }

        /// <summary>
        /// Sets design time defaults for a specified component.
        /// </summary>
        /// <param name="component">The specified component.</param>
        public static void SetDesignTimeDefaults(IComponent component)
        {
            // Only Table and TableGroup get a value, PreventOrphanedHeader from DesignerDefaults;
            // other components are left as they are. In this class only CreateComponent calls it,
            // so components added by the loader through Add keep their stored values.
            var table = component as Table;
            if (table != null)
                table.PreventOrphanedHeader = DesignerDefaults.TablePreventOrphanedHeader;
            else
            {
                var tableGroup = component as TableGroup;
                if (tableGroup != null)
                    tableGroup.PreventOrphanedHeader = DesignerDefaults.TablePreventOrphanedHeader;
            }
        }
    }
}
