/*
 * Builds a live root component from the main, designer and resource contents held by _elneRelCode,
 * and writes that component back into them after designer edits. Load reads the contents and
 * deserializes them into a descriptor. It attaches an optional base, taken either from base
 * sources or from a class in an external assembly, and then decodes the root. Save serializes the
 * current root into new designer, resx and main contents. Component changes trigger a debounced
 * save guarded by _saveLock, while event, modifier and localization changes save at once.
 * Initialize must run before Load, and it registers the event binding, access modifier,
 * localization and name creation services on the host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DesignerHost;
using GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Events;
using GrapeCity.ActiveReports.RoslynSerializer.Common.IL;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Resx;
using GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors;
using GrapeCity.ActiveReports.RoslynSerializer.Common.VB;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    /// <summary>
    /// Primary provider implementation.
    /// This also registers the required designer services (event binding, localization, access modifiers, name creation).
    /// </summary>
    public class CodeComponentProvider : IComponentProvider, IComponentWithDocData
    {
        private readonly ICodeSerializerFactory _serializersFactory;
        private readonly ICodeService _codeService;
        /// <summary>
        /// The constructor checks that this type derives from CodeDomSerializationManager, and
        /// CreateSerializationManager instantiates it.
        /// </summary>
        private readonly Type _serializationManagerType;

        /// <summary>
        /// Stays null until Initialize runs. Load(host) uses this null check to initialize only
        /// once, and Save and IsLoaded treat null as not loaded.
        /// </summary>
        private CodeDomSerializationManager _serializationManager;
        private EventsManager _eventsManager;
        /// <summary>
        /// Holds the root returned by the latest Load. It is assigned only through SetLastRoot, so
        /// that the Disposed subscription always follows the current root.
        /// </summary>
        private IComponent _lastRoot;

        private IComponentChangeService _changeService;
        private readonly IElneRelCode _elneRelCode;
        private IDesignerHost _designerHost;
        private ComponentChangedEventHandler _componentChangedHandler;
        /// <summary>
        /// Set while a blocked root rename is being reverted. The rename event raised by restoring
        /// the old name then skips the CanRenameClass check and does not rename the class.
        /// </summary>
        private bool _suppressRenameCheck;

        /// <summary>
        /// Sets the quiet period after the last component change before a scheduled save runs, and
        /// each new change restarts it.
        /// </summary>
        private const int SaveDebounceMilliseconds = 250;

        /// <summary>
        /// Guards _saveScheduled and the timer, and serializes the saves made through Flush,
        /// FlushScheduledSave, OnLastRootDisposed and Dispose.
        /// </summary>
        private readonly object _saveLock = new object();
        private Timer _saveDebounceTimer;
        private SynchronizationContext _uiSyncContext;
        /// <summary>
        /// Stays true while a debounced save is pending. Whichever path saves or cancels first
        /// clears it, so that pending save is written at most once.
        /// </summary>
        private bool _saveScheduled;

        /// <summary>
        /// Pairs the shared serializer factory with the C# code service. The VisualBasic factory
        /// below differs only in using the VB code service.
        /// </summary>
        public static CodeComponentProvider CSharp(Type serializationManagerType, IElneRelCode elneRelCode)
        {
            return new CodeComponentProvider(
                CodeSerializerFactory.Instance,
                CSharpCodeService.Instance,
                serializationManagerType,
                elneRelCode);
        }

        public static CodeComponentProvider VisualBasic(Type serializationManagerType, IElneRelCode elneRelCode)
        {
            return new CodeComponentProvider(
                CodeSerializerFactory.Instance,
                VbCodeService.Instance,
                serializationManagerType,
                elneRelCode);
        }

        /// <summary>
        /// Create and initialize a CodeProvider.
        /// </summary>
        internal CodeComponentProvider(
            ICodeSerializerFactory serializersFactory,
            ICodeService codeService,
            Type serializationManagerType,
            IElneRelCode elneRelCode)
        {
            // A null type passes this check. Any other type that does not derive from
            // CodeDomSerializationManager is rejected with ArgumentOutOfRangeException.
            if (serializationManagerType != null && !typeof(CodeDomSerializationManager).IsAssignableFrom(serializationManagerType))
            {
                throw new ArgumentOutOfRangeException(nameof(serializationManagerType), "CodeDomSerializationManagerAttribute.Type must be a subclass of CodeDomSerializationManager.");
            }
            _serializersFactory = serializersFactory;
            _codeService = codeService;
            _serializationManagerType = serializationManagerType;
            _elneRelCode = elneRelCode;
            // Source changes in the buffer are re-raised as OnCodeChanged, and direct saves of the
            // main file re-save the other contents. Dispose removes both handlers.
            elneRelCode.OnSourceCodeChanged += OnSourceCodeChanged;
            elneRelCode.OnMainSaved += OnMainCodeSaved;
        }

        private void OnMainCodeSaved()
        {
            // Does nothing until both a manager and a root exist.
            if (IsLoaded == false) return;

            // Update all windows if main file was saved directly - in case Language is changed
            Save(_lastRoot, skipMain: true);
            // The preceding save passes skipMain, so the main code the user just saved is not
            // overwritten. The buffer is then flushed under the current language name, which is
            // null when no language is set.
            _elneRelCode.Flush(Language?.Name);
        }


        public async Task<IComponent> LoadComponentAsync(IServiceProvider serviceProvider, CancellationToken cancellationToken)
        {
            // Waits for the buffer data before reading it. A null service provider yields a null
            // host, which Initialize rejects if no manager exists yet.
            await _elneRelCode.WaitDataAsync(serviceProvider);
            return Load((IDesignerHost)serviceProvider?.GetService(typeof(IDesignerHost)));
        }

        /// <summary>
        /// Creates and initializes the serialization manager.
        /// </summary>
        private CodeDomSerializationManager CreateSerializationManager(IDesignerHost host)
        {
            // Activator.CreateInstance needs a public parameterless constructor on the configured
            // type. The new manager is then bound to the host.
            var manager = (CodeDomSerializationManager)Activator.CreateInstance(_serializationManagerType);
            manager.Initialize(host);
            return manager;
        }

        private void Initialize(IDesignerHost host)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            _serializationManager = CreateSerializationManager(host);

            IServiceContainer container;
            // The inheritance service is added only for a host other than the one already
            // registered. RegisterServices records _designerHost as its last step.
            if (!ReferenceEquals(host, _designerHost))
            {
                container = host.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (container != null)
                {
                    container.AddService(typeof(IInheritanceService), _serializationManager.InheritanceService);
                }
            }

            var eventsCodeService = new EventsCodeService(this._elneRelCode, _serializationManager.State, _codeService);
            // Provides the callback that jumps to an event handler. It looks up the handler name
            // for the object and descriptor, then finds the method with that name. For a
            // declaration at RowNumber 10, row 13 is passed. When no method matches, -1 and -1 are
            // passed.
            _eventsManager = new EventsManager(_serializationManager, eventsCodeService, (o, d, methods) =>
            {
                var ehName = _serializationManager.GetEventHandler(o, d);
                var methodDeclaration = methods.FirstOrDefault(m => m.Name == ehName);
                if (methodDeclaration != null)
                {
                    var row = methodDeclaration.RowNumber + 3;
                    return this._elneRelCode.ShowEventHandlerInTheCode(row, methodDeclaration?.ColumnNumber ?? -1);
                }
                return this._elneRelCode.ShowEventHandlerInTheCode(-1, -1);
            });

            // Event changes save immediately through Flush, not through the debounce.
            _eventsManager.OnEventsChanged += StateChanged;

            // Must follow the creation of the manager and events manager, because the services
            // registered here capture both.
            RegisterServices(host);
        }

        public IComponent Load(IDesignerHost host)
        {
            // Only the first call initializes. Later calls, even with another host, reuse the
            // existing manager and services.
            if (_serializationManager == null)
            {
                Initialize(host);
            }
            return Load();
        }

        /// <summary>
        /// Load top-level component from disc to memory.
        /// </summary>
        private IComponent Load()
        {
            // Clears the previous root first, which detaches its Disposed handler and leaves
            // IsLoaded false if anything below throws.
            SetLastRoot(null);

            // load sources from SourceCodeBuffer
            string sourceMain = this._elneRelCode.GetContent(CodeType.Main);
            string sourceDesigner = this._elneRelCode.GetContent(CodeType.Designer);
            string resourcesDefault = this._elneRelCode.GetContent(CodeType.Resx);
            // Reads metadata from the default resx into the manager before listeners are told
            // about the language. The selected-language resx is then fetched by the manager's
            // Language name, which is null when no language is set.
            ResxSerializer.ReadMetadata(_serializationManager, resourcesDefault);


            OnLanguageChanged?.Invoke();
            string resourcesOfSelectedLanguage = this._elneRelCode.GetContent(CodeType.Resx, _serializationManager.Language?.Name);
            // Both the designer and main contents must be non-empty, or loading fails before any
            // deserialization.
            if (string.IsNullOrEmpty(sourceDesigner))
            {
                throw new InvalidOperationException("Designer code cannot be empty.");
            }
            if (string.IsNullOrEmpty(sourceMain))
            {
                throw new InvalidOperationException("Main code cannot be empty.");
            }

            var language = this._elneRelCode.CodeLanguage;
            // Combines main, designer, default resx and language resx into one descriptor. A null
            // descriptor makes Load return null without setting a root.
            var descriptor = ComponentSerializer.Deserialize(_serializersFactory.GetCodeSerializer(language), _serializationManager, sourceMain, sourceDesigner, resourcesDefault, resourcesOfSelectedLanguage);

            if (descriptor == null)
                return null;

            // deserialize base
            var sourceMainBase = this._elneRelCode.GetContent(CodeType.MainBase);
            var sourceDesignerBase = this._elneRelCode.GetContent(CodeType.DesignerBase);
            IComponent root;
            // A source base is used only when both the base main and base designer are non-empty.
            // Otherwise, an external base class read from an assembly is tried. If neither yields
            // a descriptor, Base stays unset.
            if (!String.IsNullOrEmpty(sourceMainBase) && !String.IsNullOrEmpty(sourceDesignerBase))
            {
                // The base is deserialized with its own default resx and no language resx.
                var descriptorBase = ComponentSerializer.Deserialize(_serializersFactory.GetCodeSerializer(language), _serializationManager, sourceMainBase, sourceDesignerBase, this._elneRelCode.GetContent(CodeType.ResxDefaultBase), null);
                if (descriptorBase != null)
                {
                    descriptor.Base = descriptorBase;
                }
            }
            else
            {
                var externalBaseClassInfo = this._elneRelCode.GetExternalBaseClassInfo();
                if (externalBaseClassInfo.HasValue)
                {
                    RootObjectDescriptor externalBase = ILDesignerClassReader.TryRead(externalBaseClassInfo.AssemblyPath, externalBaseClassInfo.TypeFullName);
                    if (externalBase != null)
                    {
                        descriptor.Base = externalBase;
                    }
                }
            }


            // Turns the descriptor, with any base attached, into the live component tree.
            root = (IComponent)ComponentSerializer.Decode(_serializationManager, descriptor);
            SetLastRoot(root);

            // Checked after SetLastRoot, so a null result leaves _lastRoot null before the
            // exception is thrown.
            if (_lastRoot == null)
            {
                throw new InvalidOperationException("Deserialization resulted in null root component.");
            }
            return root;
        }

        /// <summary>
        /// Moves the Disposed subscription from the old root to the new one, so only disposal of
        /// the current root clears state. Passing null only detaches.
        /// </summary>
        private void SetLastRoot(IComponent root)
        {
            if (_lastRoot != null)
            {
                _lastRoot.Disposed -= OnLastRootDisposed;
            }
            _lastRoot = root;
            if (_lastRoot != null)
            {
                _lastRoot.Disposed += OnLastRootDisposed;
            }
        }

        private void OnLastRootDisposed(object sender, EventArgs e)
        {
            lock (_saveLock)
            {
                // Ignores stale roots. Under the lock, any pending debounced save is cancelled
                // before the root is cleared, so it cannot serialize a disposed root.
                if (!ReferenceEquals(sender, _lastRoot)) return;
                CancelScheduledSaveLocked();
                SetLastRoot(null);
            }
        }

        private void StateChanged(object sender, EventArgs e)
        {
            Flush();
        }

        /// <summary>
        /// Cancels a pending debounced save before saving, so the same changes are not written a
        /// second time when the timer fires.
        /// </summary>
        public void Flush()
        {
            lock (_saveLock)
            {
                CancelScheduledSaveLocked();
                Save(_lastRoot);
            }
        }

        /// <summary>
        /// Implements a debounce. The first call creates a one-shot timer (its period is Infinite),
        /// and later calls only reset the due time. For example, changes at 0, 100 and 200 ms
        /// produce one save about 450 ms in.
        /// </summary>
        private void ScheduleSave()
        {
            lock (_saveLock)
            {
                _saveScheduled = true;

                if (_saveDebounceTimer == null)
                {
                    _saveDebounceTimer = new Timer(_ => RunScheduledSave(), null,
                        SaveDebounceMilliseconds, Timeout.Infinite);
                }
                else
                {
                    _saveDebounceTimer.Change(SaveDebounceMilliseconds, Timeout.Infinite);
                }
            }
        }

        private void CancelScheduledSaveLocked()
        {
            // Stops the timer without disposing it, so ScheduleSave can reuse it. Callers hold
            // _saveLock.
            _saveDebounceTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            _saveScheduled = false;
        }

        private void RunScheduledSave()
        {
            // The timer callback runs on a pool thread. When a context was captured at
            // registration, the save is posted there; otherwise it runs on the timer thread.
            if (_uiSyncContext != null)
            {
                _uiSyncContext.Post(_ => FlushScheduledSave(), null);
            }
            else
            {
                FlushScheduledSave();
            }
        }

        private void FlushScheduledSave()
        {
            lock (_saveLock)
            {
                // A Flush, cancel or Dispose between the timer firing and this call clears the
                // flag, which makes this a no-op.
                if (!_saveScheduled) return;
                _saveScheduled = false;
                Save(_lastRoot);
            }
        }

        // IComponentWithDocData
        public event Action OnCodeChanged;
        private bool IsLoaded => this._serializationManager != null && this._lastRoot != null;

        /// <summary>
        /// Save top-level component from memory to disc.
        /// </summary>
        private void Save(IComponent report, bool skipMain = false)
        {
            // Does nothing before initialization or when no root is given.
            if (_serializationManager == null || report == null)
            {
                return;
            }

            var sourceMain = this._elneRelCode.GetContent(CodeType.Main);
            var sourceResx = this._elneRelCode.GetContent(CodeType.Resx);
            // Serializes the root against the existing main and resx contents, producing new main,
            // designer and resx contents.
            ComponentSerializer.Serialize(_serializersFactory.GetCodeSerializer(_elneRelCode.CodeLanguage),
                _serializationManager, report, sourceMain, sourceResx,
                out var codeMainNew, out var codeDesignerNew, out var codeResxNew);
            // The designer content is always rewritten. The resx goes to the current language's
            // resx, or to the default one when the language is null.
            this._elneRelCode.SetContent(CodeType.Designer, codeDesignerNew);
            this._elneRelCode.SetContent(CodeType.Resx, codeResxNew, Language?.Name);

            // Main code is written only when it actually changed and the caller did not ask to
            // skip it.
            if (!skipMain && codeMainNew != sourceMain)
            {
                this._elneRelCode.SetContent(CodeType.Main, codeMainNew);
            }
        }

        /// <summary>
        /// Update new metadata value in default resource file
        /// </summary>
        private void UpdateMetadataInDefaultResx()
        {
            // Rewrites the default resx, with no language argument, so that it carries the
            // metadata currently held in the serialization state.
            var source = ResxSerializer.UpdateMetadata(_elneRelCode.GetContent(CodeType.Resx), _serializationManager.State.ResourcesMetaData);
            _elneRelCode.SetContent(CodeType.Resx, source);
        }

        public IntPtr GetDocData()
        {
            return _elneRelCode.GetDocData();
        }


        private void RegisterServices(IDesignerHost designerHost)
        {
            // Returns early for the same host. Otherwise, each service below replaces whatever the
            // host already had.
            if (ReferenceEquals(_designerHost, designerHost))
            {
                return;
            }

            // save UI synchronization context for scheduled save processing
            _changeService = (IComponentChangeService)designerHost.GetService(typeof(IComponentChangeService));
            if (_changeService != null)
            {
                // Records the context that scheduled saves are posted to. It is null when the
                // registering thread has none.
                _uiSyncContext = System.Threading.SynchronizationContext.Current;
                _changeService.ComponentRename += ChangeServiceOnComponentRename;

                // Each component change schedules a debounced save instead of saving directly. The
                // handler is kept in a field so that Dispose can detach it.
                _componentChangedHandler = (_, _) =>
                {
                    ScheduleSave();
                };
                _changeService.ComponentChanged += _componentChangedHandler;
            }

            designerHost.RemoveService(typeof(IEventBindingService));

            var eventBindingService = new CodeDomEventBindingService(_eventsManager);
            designerHost.AddService(typeof(IEventBindingService), eventBindingService);

            designerHost.RemoveService(typeof(IAccessModifiersService));

            var accessModifiersService = new ModifiersService(_serializationManager);
            // Access modifier changes save immediately through StateChanged.
            accessModifiersService.ModifierChanged += StateChanged;
            designerHost.AddService(typeof(IAccessModifiersService), accessModifiersService);

            var localizationService = new LocalizationService(designerHost, _serializationManager, this);
            designerHost.RemoveService(typeof(IComponentLocalizationService));
            designerHost.AddService(typeof(IComponentLocalizationService), localizationService);

            designerHost.RemoveService(typeof(INameCreationService));
            designerHost.AddService(typeof(INameCreationService), new NameCreationService());

            // Recorded last, so passing a different host later registers everything again.
            _designerHost = designerHost;
        }

        /// <summary>
        /// Accepts only the host's current root component and forwards localization to the
        /// provider's Localizable and Language properties.
        /// </summary>
        private class LocalizationService : IComponentLocalizationService
        {
            private readonly IDesignerHost _designerHost;
            private readonly CodeDomSerializationManager _serializationManager;
            private readonly CodeComponentProvider _parent;

            public LocalizationService(IDesignerHost designerHost, CodeDomSerializationManager serializationManager, CodeComponentProvider parent)
            {
                _designerHost = designerHost;
                _serializationManager = serializationManager;
                _parent = parent;
            }

            private void VerifyComponent(object component)
            {
                if (component == null)
                {
                    throw new ArgumentNullException(nameof(component));
                }

                if (!ReferenceEquals(_designerHost.RootComponent, component))
                {
                    throw new ArgumentException("Component is not the root component of the designer host.", nameof(component));
                }
            }

            public bool GetLocalizable(object component)
            {
                VerifyComponent(component);
                return _parent.Localizable;
            }

            public void SetLocalizable(object component, bool localizable)
            {
                VerifyComponent(component);
                // Returns early when the value is unchanged; the parent's setter repeats the same
                // check.
                if (_serializationManager.State.Localizable == localizable)
                {
                    return;
                }

                _parent.Localizable = localizable;
            }

            public CultureInfo GetLanguage(object component)
            {
                VerifyComponent(component);
                return _parent.Language;
            }

            public void SetLanguage(object component, CultureInfo language)
            {
                VerifyComponent(component);
                _parent.Language = language;
            }
        }

        /// <summary>
        /// Setting this stores the flag and saves with it. Turning localization off also clears
        /// Language inside change notifications, and the resulting ComponentChanged schedules a
        /// debounced save.
        /// </summary>
        public bool Localizable
        {
            set
            {
                if (_serializationManager.State.Localizable == value)
                {
                    return;
                }

                // update serialization manager, and Save() method will take is into account
                _serializationManager.State.Localizable = value;
                // Saves after the flag is updated, so the serializer writes using the new setting.
                Save(_lastRoot);
                if (!value && this.Language != null)
                {
                    _changeService?.OnComponentChanging(_lastRoot, null);
                    this.Language = null;
                    _changeService?.OnComponentChanged(_lastRoot, null, null, null);
                }
            }

            get => _serializationManager.State.Localizable;
        }

        public CultureInfo Language
        {
            get => _serializationManager?.State.Language;
            set
            {
                // Save data in old language resx file and reload the content
                Save(_lastRoot);
                // Language still holds the old value here, so the old language's resx is saved and
                // flushed before the switch.
                _elneRelCode.Flush(Language?.Name);

                // Choosing a language turns Localizable on first. That nested setter does not
                // clear the language, because its value is true.
                if (value != null && !Localizable)
                {
                    _changeService?.OnComponentChanging(_lastRoot, null);

                    Localizable = true;

                    _changeService?.OnComponentChanged(_lastRoot, null, null, null);
                }

                // From here on, Save and GetContent use the new language's resx.
                _serializationManager.State.Language = value;
                UpdateMetadataInDefaultResx();
                // Raises OnCodeChanged, so a listener can reload from the new language's content.
                OnSourceCodeChanged();
                OnLanguageChanged?.Invoke();
            }
        }

        /// <summary>
        /// Saved last modifiers (cached)
        /// </summary>
        private class ModifiersService : IAccessModifiersService
        {
            private CodeDomSerializationManager manager;

            public ModifiersService(CodeDomSerializationManager manager)
            {
                this.manager = manager;
            }

            /// <summary>
            /// Looks up the modifier by encoded component name. A null component, an empty name or
            /// an unknown name yields Private.
            /// </summary>
            public AccessModifiers GetAccessModifiers(object component)
            {
                if (component == null)
                {
                    return AccessModifiers.Private;
                }
                var name = manager.GetConverter(component.GetType()).EncodeComponentName(component);
                if (!string.IsNullOrEmpty(name) && this.manager.State.AccessModifiers.TryGetValue(name, out AccessModifiers modifier))
                {
                    return modifier;
                }
                return AccessModifiers.Private;
            }

            public void SetAccessModifiers(object component, AccessModifiers modifiers)
            {
                if (component == null)
                {
                    throw new ArgumentNullException(nameof(component));
                }
                // When the converter is null or the name is empty, the call is ignored and no
                // change is raised.
                var name = manager.GetConverter(component.GetType())?.EncodeComponentName(component);
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }
                // Overwrites any previous entry. ModifierChanged leads to StateChanged and an
                // immediate Flush.
                manager.State.AccessModifiers[name] = modifiers;
                this.ModifierChanged?.Invoke(this, EventArgs.Empty);
            }

            public event EventHandler<EventArgs> ModifierChanged;
        }

        private void ChangeServiceOnComponentRename(object sender, ComponentRenameEventArgs e)
        {
            var oldName = e.OldName;
            var newName = e.NewName;

            // A rename without a new name is ignored.
            if (newName == null) return; // clean up

            if (!(e.Component is IComponent)) return;

            // If the user is attempting to rename the root component (form/report/section),
            // check with the source code buffer first.
            if (ReferenceEquals(e.Component, _designerHost?.RootComponent) && !_suppressRenameCheck
                && !_elneRelCode.CanRenameClass(newName))
            {
                // The old name is restored by a posted callback, with _suppressRenameCheck set
                // until it runs. Without a context, no revert is posted, but OnRenameBlocked is
                // still reported and the state is left unchanged.
                var component = (IComponent)e.Component;
                var ctx = SynchronizationContext.Current;
                if (ctx != null)
                {
                    _suppressRenameCheck = true;
                    ctx.Post(_ =>
                    {
                        if (component.Site != null)
                        {
                            component.Site.Name = oldName;
                        }

                        _suppressRenameCheck = false;
                    }, null);
                }

                _elneRelCode.OnRenameBlocked(newName);
                return;
            }

            // Moves the stored access modifier from the old name key to the new one.
            if (this._serializationManager.State.AccessModifiers.TryGetValue(oldName, out var modifier))
            {
                this._serializationManager.State.AccessModifiers.Remove(oldName);
                this._serializationManager.State.AccessModifiers[newName] = modifier;
            }

            // Event keys have the form name.event. With oldName textBox1, the key "textBox1.Click"
            // becomes "txtName.Click", while "textBox10.Click" does not match because the prefix
            // includes the dot. ToList copies the entries, so the dictionary can be modified
            // inside the loop.
            this._serializationManager.State.Events
                .Where(x => x.Key.StartsWith(oldName + "."))
                .ToList()
                .ForEach(x =>
                {
                    var newKey = newName + "." + x.Key.Substring(oldName.Length + 1);
                    this._serializationManager.State.Events[newKey] = x.Value;
                    this._serializationManager.State.Events.Remove(x.Key);
                });

            // A root rename also updates the class name in state and in the buffer, then saves.
            // This is skipped while a blocked rename is being reverted.
            if (ReferenceEquals(e.Component, _designerHost?.RootComponent) && !_suppressRenameCheck)
            {
                _serializationManager.State.ClassName = newName;
                this._elneRelCode.RenameClass(oldName, newName);
                Save(_lastRoot);
            }
        }

        private void OnSourceCodeChanged() =>
            OnCodeChanged?.Invoke();

        public event Action OnLanguageChanged;
        /// <summary>
        /// A pending debounced save is written before the timer is disposed. The handlers on the
        /// buffer and change service are then detached, and the buffer is disposed if it is
        /// disposable.
        /// </summary>
        public void Dispose()
        {
            lock (_saveLock)
            {
                _saveDebounceTimer?.Change(Timeout.Infinite, Timeout.Infinite);
                if (_saveScheduled)
                {
                    _saveScheduled = false;
                    Save(_lastRoot);
                }
            }
            _saveDebounceTimer?.Dispose();

            // Detaches the Disposed handler from the current root.
            SetLastRoot(null);
            _elneRelCode.OnSourceCodeChanged -= OnSourceCodeChanged;
            _elneRelCode.OnMainSaved -= OnMainCodeSaved;
            (_elneRelCode as IDisposable)?.Dispose();
            if (_changeService != null)
            {

                _changeService.ComponentRename -= ChangeServiceOnComponentRename;
                if (_componentChangedHandler != null)
                {
                    _changeService.ComponentChanged -= _componentChangedHandler;
                }
            }
        }
    }
}
