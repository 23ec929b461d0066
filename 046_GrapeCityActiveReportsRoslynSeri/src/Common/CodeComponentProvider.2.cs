/*
 * Connects a component designer to source text held by _elneRelCode. Loading reads the main,
 * designer and resx contents, deserializes them into the root component, and attaches a base class
 * taken either from base sources or from an external assembly. Saving serializes that root back
 * into designer and resx text, and into main text when it changed. Component changes go through a
 * debounced timer whose save is posted back to the captured sync context, while event and modifier
 * edits save at once under the same lock. Initialize must run first, because the serialization
 * manager it creates holds all state: language, localizable flag, event handlers, access modifiers
 * and class name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DesignerHost;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Events;
using GrapeCity.ActiveReports.RoslynSerializer.Common.IL;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Resx;
using GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    public class CodeComponentProvider : IComponentProvider, IComponentWithDocData
    {
        /// <summary>
        /// Chooses the serializer for the current code language on every load and save.
        /// </summary>
        private readonly ICodeSerializerFactory _serializersFactory;
        private readonly ICodeService _codeService;
        private readonly Type _serializationManagerType;
        private CodeDomSerializationManager _serializationManager;
        private EventsManager _eventsManager;
        /// <summary>
        /// Root produced by the most recent Load; every save serializes this object.
        /// </summary>
        private IComponent _lastRoot;
        private IComponentChangeService _changeService;
        /// <summary>
        /// Source of all contents, keyed by CodeType and optional language; its events drive
        /// reloads and the main-save path.
        /// </summary>
        private readonly IElneRelCode _elneRelCode;
        private IDesignerHost _designerHost;
        private ComponentChangedEventHandler _componentChangedHandler;

        /// <summary>
        /// Guards _saveScheduled and the timer so Flush, the debounced save and Dispose never run
        /// Save at the same time.
        /// </summary>
        private readonly object _saveLock = new object();
        /// <summary>
        /// True while the revert of a blocked root rename is pending, so the rename back is neither
        /// checked nor applied as a class rename.
        /// </summary>
        private bool _suppressRenameCheck;

        /// <summary>
        /// Each new change restarts this delay, so a burst of edits closer together than 250 ms
        /// ends in a single save.
        /// </summary>
        private const int SaveDebounceMilliseconds = 250;

        /// <summary>
        /// Created lazily in ScheduleSave as a one-shot timer (period Infinite) and re-armed on
        /// later changes.
        /// </summary>
        private Timer _saveDebounceTimer;
        /// <summary>
        /// Captured in RegisterServices; when null, the timer callback saves on its own pool
        /// thread.
        /// </summary>
        private SynchronizationContext _uiSyncContext;
        /// <summary>
        /// Set by ScheduleSave and cleared by whichever save consumes it, so a late timer callback
        /// after a Flush does nothing.
        /// </summary>
        private bool _saveScheduled;

        public static CodeComponentProvider CSharp(Type serializationManagerType,
            IElneRelCode elneRelCode)
        {
            return new CodeComponentProvider(
                CodeSerializerFactory.Instance,
                global::GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp.CSharpCodeService.Instance,
                serializationManagerType,
                elneRelCode);
        }

        public static CodeComponentProvider VisualBasic(Type serializationManagerType,
            IElneRelCode elneRelCode)
        {
            return new CodeComponentProvider(
                CodeSerializerFactory.Instance,
                VB.VbCodeService.Instance,
                serializationManagerType,
                elneRelCode);
        }

        /// <summary>
        /// OnCodeChanged fires when the source text changes or the language switches;
        /// OnLanguageChanged fires after resx metadata is read and after a language is set.
        /// </summary>
        public event Action OnCodeChanged;
        public event Action OnLanguageChanged;

        internal CodeComponentProvider(
            ICodeSerializerFactory serializersFactory,
            ICodeService codeService,
            Type serializationManagerType,
            IElneRelCode elneRelCode
        )
        {
            // A null type passes this check; any other type must derive from
            // CodeDomSerializationManager.
            if (serializationManagerType != null
                && !typeof(CodeDomSerializationManager).IsAssignableFrom(serializationManagerType))
            {
                throw new ArgumentOutOfRangeException(
                    nameof(serializationManagerType),
                    "CodeDomSerializationManagerAttribute.Type must be a subclass of CodeDomSerializationManager.");
            }

            _serializersFactory = serializersFactory;
            _codeService = codeService;
            _serializationManagerType = serializationManagerType;
            _elneRelCode = elneRelCode;
            elneRelCode.OnSourceCodeChanged += OnSourceCodeChanged;
            elneRelCode.OnMainSaved += OnMainCodeSaved;
        }

        /// <summary>
        /// When the main file is saved, designer and resx are regenerated but main is left
        /// untouched (skipMain), so the saved main text is not overwritten; the current language's
        /// content is then flushed.
        /// </summary>
        private void OnMainCodeSaved()
        {
            Save(_lastRoot, true);
            _elneRelCode.Flush(Language);
        }

        public async Task<IComponent> LoadComponentAsync(IServiceProvider serviceProvider,
            CancellationToken cancellationToken)
        {
            // Waits until _elneRelCode has its data before any content is read; a null provider
            // gives a null host, which Initialize rejects on a first load.
            await _elneRelCode.WaitDataAsync(serviceProvider);
            var host = (IDesignerHost)serviceProvider?.GetService(typeof(IDesignerHost));
            return Load(host);
        }

        private CodeDomSerializationManager CreateSerializationManager(IDesignerHost host)
        {
            // The manager type needs a public parameterless constructor; Initialize then binds it
            // to the host.
            var manager = (CodeDomSerializationManager)Activator.CreateInstance(_serializationManagerType);
            manager.Initialize(host);
            return manager;
        }

        private void Initialize(IDesignerHost host)
        {
            if (host == null) throw new ArgumentNullException(nameof(host));

            _serializationManager = CreateSerializationManager(host);

            // The inheritance service is registered only for a host other than the one already
            // registered.
            if (host != _designerHost &&
                host.GetService(typeof(IServiceContainer)) is IServiceContainer serviceContainer)
            {
                serviceContainer.AddService(typeof(IInheritanceService),
                    _serializationManager.InheritanceService);
            }

            var eventsCodeService =
                new EventsCodeService(_elneRelCode, _serializationManager.State, _codeService);
            // The navigation callback finds the method named as the object's event handler and
            // shows it at RowNumber + 3; for example a handler at row 10 is shown at row 13, and a
            // missing handler gives -1, -1.
            _eventsManager = new EventsManager(_serializationManager, eventsCodeService, (o, e, methods) =>
            {
                var ehName = _serializationManager.GetEventHandler(o, e);

                var method = methods.FirstOrDefault(m => m.Name == ehName);

                return _elneRelCode.ShowEventHandlerInTheCode(method == null ? -1 : method.RowNumber + 3,
                    method?.ColumnNumber ?? -1);
            });
            // Event edits save immediately through Flush instead of waiting for the debounce.
            _eventsManager.OnEventsChanged += StateChanged;

            // Runs last because the services it registers need the manager and the events manager
            // created above.
            RegisterServices(host);
        }

        public IComponent Load(IDesignerHost host)
        {
            // Only the first call initializes; later calls reuse the existing manager and
            // services, and the host argument is then not used.
            if (_serializationManager == null)
            {
                Initialize(host);
            }

            return Load();
        }

        private IComponent Load()
        {
            var mainContent = _elneRelCode.GetContent(CodeType.Main);
            var designerContent = _elneRelCode.GetContent(CodeType.Designer);
            var resxContent = _elneRelCode.GetContent(CodeType.Resx);
            // Reading resx metadata sets the manager's Language, which is needed on the next lines
            // to fetch the language-specific resx.
            ResxSerializer.ReadMetadata(_serializationManager, resxContent);
            OnLanguageChanged?.Invoke();
            var resxContentWithLanguage = _elneRelCode.GetContent(CodeType.Resx, _serializationManager.Language);

            if (string.IsNullOrEmpty(designerContent))
            {
                throw new InvalidOperationException("Designer code cannot be empty.");
            }

            if (string.IsNullOrEmpty(mainContent))
            {
                throw new InvalidOperationException("Main code cannot be empty.");
            }

            var language = _elneRelCode.CodeLanguage;
            var rootObjectDescriptor = ComponentSerializer.Deserialize(
                _serializersFactory.GetCodeSerializer(language),
                _serializationManager, mainContent, designerContent, resxContent, resxContentWithLanguage);
            // A null descriptor returns null without touching _lastRoot.
            if (rootObjectDescriptor == null) return null;

            var mainBase = _elneRelCode.GetContent(CodeType.MainBase);
            var designerBase = _elneRelCode.GetContent(CodeType.DesignerBase);
            // A base built from base sources needs both main and designer base text; otherwise the
            // base class is read from IL of an external assembly. A null result from either path
            // leaves no base.
            if (!string.IsNullOrEmpty(mainBase) &&
                !string.IsNullOrEmpty(designerBase))
            {
                var baseRoot = ComponentSerializer.Deserialize(
                    _serializersFactory.GetCodeSerializer(language),
                    _serializationManager,
                    mainBase, designerBase,
                    _elneRelCode.GetContent(CodeType.ResxDefaultBase),
                    null);
                if (baseRoot != null)
                    rootObjectDescriptor.Base = baseRoot;
            }
            else
            {
                var externalBaseClassInfo = _elneRelCode.GetExternalBaseClassInfo();
                if (externalBaseClassInfo.HasValue)
                {
                    var ilDescriptor = ILDesignerClassReader.TryRead(
                        externalBaseClassInfo.AssemblyPath,
                        externalBaseClassInfo.TypeFullName);
                    if (ilDescriptor != null)
                        rootObjectDescriptor.Base = ilDescriptor;
                }
            }

            var component =
                _lastRoot = (IComponent)ComponentSerializer.Decode(_serializationManager, rootObjectDescriptor);
            if (_lastRoot == null)
            {
                throw new InvalidOperationException("Deserialization resulted in null root component.");
            }

            return component;
        }

        private void StateChanged(object sender, EventArgs e)
        {
            Flush();
        }

        public void Flush()
        {
            // Cancelling first means a pending debounced save does not repeat this save.
            lock (_saveLock)
            {
                CancelScheduledSaveLocked();
                Save(_lastRoot);
            }
        }

        private void ScheduleSave()
        {
            // Example: changes at 0, 100 and 200 ms each reset the timer, giving one save at about
            // 450 ms.
            lock (_saveLock)
            {
                _saveScheduled = true;
                if (_saveDebounceTimer == null)
                {
                    _saveDebounceTimer = new Timer(_ => RunScheduledSave(), null, SaveDebounceMilliseconds,
                        Timeout.Infinite);
                }
                else
                {
                    _saveDebounceTimer.Change(SaveDebounceMilliseconds, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Caller must hold _saveLock.
        /// </summary>
        private void CancelScheduledSaveLocked()
        {
            _saveDebounceTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            _saveScheduled = false;
        }

        private void RunScheduledSave()
        {
            if (_uiSyncContext != null)
            {
                // Posting runs Save on the UI thread rather than on the timer thread.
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
                // Flush or Dispose may already have saved and cleared the flag while this callback
                // was queued.
                if (!_saveScheduled)
                    return;

                _saveScheduled = false;
                Save(_lastRoot);
            }
        }

        /// <summary>
        /// Uses the current main and resx as the starting text. Designer and resx (for the current
        /// Language) are always overwritten. Main is written only when it differs and skipMain is
        /// false.
        /// </summary>
        private void Save(IComponent report, bool skipMain = false)
        {
            var currentMain = _elneRelCode.GetContent(CodeType.Main);
            var currentResx = _elneRelCode.GetContent(CodeType.Resx);
            ComponentSerializer.Serialize(
                _serializersFactory.GetCodeSerializer(_elneRelCode.CodeLanguage),
                _serializationManager, report, currentMain, currentResx,
                out var mainSourceCode, out var designerSourceCode, out var resxSourceCode);
            _elneRelCode.SetContent(CodeType.Designer, designerSourceCode);
            _elneRelCode.SetContent(CodeType.Resx, resxSourceCode, Language);

            if (!skipMain && mainSourceCode != currentMain)
            {
                _elneRelCode.SetContent(CodeType.Main, mainSourceCode);
            }
        }

        /// <summary>
        /// Writes the manager's resource metadata into the default resx, with language null,
        /// whatever language is active.
        /// </summary>
        private void UpdateMetadataInDefaultResx()
        {
            var content = ResxSerializer.UpdateMetadata(_elneRelCode.GetContent(CodeType.Resx),
                _serializationManager.State.ResourcesMetaData);
            _elneRelCode.SetContent(CodeType.Resx, content, null);
        }

        public IntPtr GetDocData()
        {
            return _elneRelCode.GetDocData();
        }

        private void RegisterServices(IDesignerHost designerHost)
        {
            // Registering for the same host twice would add duplicate handlers, so it returns
            // early.
            if (_designerHost == designerHost)
            {
                return;
            }

            _changeService = (IComponentChangeService)designerHost.GetService(typeof(IComponentChangeService));
            if (_changeService != null)
            {
                // Capture the UI SynchronizationContext so the debounced save
                // timer can dispatch back to the UI thread.
                _uiSyncContext = SynchronizationContext.Current;
                _changeService.ComponentRename += ChangeServiceOnComponentRename;
                // Kept in a field so Dispose can unsubscribe this same delegate instance.
                _componentChangedHandler = (_, _) => ScheduleSave();
                _changeService.ComponentChanged += _componentChangedHandler;
            }

            // Each service is removed before it is added, so these instances replace whatever the
            // host held.
            designerHost.RemoveService(typeof(IEventBindingService));
            var eventService = new CodeDomEventBindingService(_eventsManager);
            designerHost.AddService(typeof(IEventBindingService), eventService);
            designerHost.RemoveService(typeof(IAccessModifiersService));
            var modifiersService = new ModifiersService(_serializationManager);
            // Modifier changes save immediately, like event changes.
            modifiersService.ModifierChanged += StateChanged;
            designerHost.AddService(typeof(IAccessModifiersService), modifiersService);
            var localizationService = new LocalizationService(designerHost, _serializationManager, this);

            designerHost.RemoveService(typeof(IComponentLocalizationService));
            designerHost.AddService(typeof(IComponentLocalizationService), localizationService);
            designerHost.RemoveService(typeof(INameCreationService));
            designerHost.AddService(typeof(INameCreationService), new NameCreationService());
            _designerHost = designerHost;
        }

        public bool Localizable
        {
            get => _serializationManager.State.Localizable;
            // The new state is saved first. Turning localization off while a language is set also
            // clears Language, wrapped in changing/changed notifications so the designer registers
            // an edit.
            set
            {
                if (_serializationManager.State.Localizable == value)
                    return;

                _serializationManager.State.Localizable = value;

                Save(_lastRoot);

                if (!value && !string.IsNullOrEmpty(Language))
                {
                    // Changing only localizable to false will not produce any visible change so it shouldn't be allowed
                    _changeService?.OnComponentChanging(_lastRoot, null);
                    Language = null;
                    _changeService?.OnComponentChanged(_lastRoot, null, null, null);
                }
            }
        }

        public string Language
        {
            get => _serializationManager?.State.Language;
            set
            {
                // Saves and flushes content under the outgoing language; Language still returns
                // the old value here because state changes only further down.
                Save(_lastRoot);
                _elneRelCode.Flush(Language);

                // A non-empty language forces Localizable on, with change notifications around it.
                if (!string.IsNullOrEmpty(value) && !Localizable)
                {
                    // Changing language to non-empty will not produce any visible instance code chance so we need to mock it
                    _changeService?.OnComponentChanging(_lastRoot, null);
                    Localizable = true;
                    _changeService?.OnComponentChanged(_lastRoot, null, null, null);
                }

                _serializationManager.State.Language = value;
                UpdateMetadataInDefaultResx();

                // Raising OnCodeChanged makes the loader reload the designer with the new
                // language's resources.
                OnSourceCodeChanged();
                OnLanguageChanged?.Invoke();
            }
        }

        private void ChangeServiceOnComponentRename(object sender, ComponentRenameEventArgs e)
        {
            var oldName = e.OldName;
            var newName = e.NewName;

            // A null new name or a component that is not an IComponent is ignored.
            if (newName == null)
            {
                return;
            }

            if (!(e.Component is IComponent))
            {
                return;
            }

            // A root rename that _elneRelCode refuses is reverted by posting a rename back to the
            // old name; the revert happens only when a sync context exists. The flag lets that
            // revert rename pass without a check or class rename.
            if (e.Component == _designerHost?.RootComponent && !_suppressRenameCheck && !_elneRelCode.CanRenameClass(newName))
            {
                var component = (IComponent)e.Component;
                var ui = SynchronizationContext.Current;
                if (ui != null)
                {
                    _suppressRenameCheck = true;
                    ui.Post(_ =>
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

            // Access modifiers and event entries are keyed by component name, so the key moves to
            // the new name. A revert rename moves them back, because its old and new names are
            // swapped.
            if (_serializationManager.State.AccessModifiers.TryGetValue(oldName, out var modifier))
            {
                _serializationManager.State.AccessModifiers.Remove(oldName);
                _serializationManager.State.AccessModifiers[newName] = modifier;
            }

            _serializationManager.State.Events
                .Where(x => x.Key.StartsWith(oldName + ".")).ToList().ForEach(x =>
                {
                    // Example: renaming label1 to label2 turns key "label1.Click" into
                    // "label2.Click". ToList above copies the matches so the dictionary can be
                    // edited inside the loop.
                    var newKey = newName + "." + x.Key.Substring(oldName.Length + 1);
                    _serializationManager.State.Events[newKey] = x.Value;
                    _serializationManager.State.Events.Remove(x.Key);
                });
            // Only a real root rename updates the class name, renames the class in code and saves.
            if (e.Component == _designerHost?.RootComponent && !_suppressRenameCheck)
            {
                _serializationManager.State.ClassName = newName;
                _elneRelCode.RenameClass(oldName, newName);
                Save(_lastRoot);
            }
        }

        private void OnSourceCodeChanged()
        {
            OnCodeChanged?.Invoke();
        }

        public void Dispose()
        {
            lock (_saveLock)
            {
                // Stops the timer; a pending change is saved synchronously so it is not lost at
                // teardown.
                _saveDebounceTimer?.Change(Timeout.Infinite, Timeout.Infinite);
                if (_saveScheduled)
                {
                    _saveScheduled = false;
                    Save(_lastRoot);
                }
            }
            _saveDebounceTimer?.Dispose();
            _elneRelCode.OnSourceCodeChanged -= OnSourceCodeChanged;
            (_elneRelCode as IDisposable)?.Dispose();

            if (_changeService != null)
            {
                _changeService.ComponentRename -= ChangeServiceOnComponentRename;
                if (_componentChangedHandler != null)
                    _changeService.ComponentChanged -= _componentChangedHandler;
            }
        }

        /// <summary>
        /// Accepts only the host's root component and delegates to the parent's properties, so
        /// their saving and notifications apply.
        /// </summary>
        private class LocalizationService : IComponentLocalizationService
        {
            private IDesignerHost _designerHost;
            private CodeDomSerializationManager _serializationManager;
            private CodeComponentProvider _parent;

            public LocalizationService(IDesignerHost designerHost,
                CodeDomSerializationManager serializationManager,
                CodeComponentProvider parent)
            {
                _designerHost = designerHost;
                _serializationManager = serializationManager;
                _parent = parent;
            }

            private void VerifyComponent(object component)
            {
                if (component == null) throw new ArgumentNullException(nameof(component));
                if (_designerHost.RootComponent != component)
                    throw new ArgumentException("Component is not the root component of the designer host.",
                        nameof(component));
            }

            public bool GetLocalizable(object component)
            {
                VerifyComponent(component);
                return _parent.Localizable;
            }

            public void SetLocalizable(object component, bool localizable)
            {
                VerifyComponent(component);
                if (localizable == _serializationManager.State.Localizable)
                    return;

                _parent.Localizable = localizable;
            }

            public string GetLanguage(object component)
            {
                VerifyComponent(component);
                return _parent.Language;
            }

            public void SetLanguage(object component, string language)
            {
                VerifyComponent(component);
                _parent.Language = language;
            }
        }

        private class ModifiersService : IAccessModifiersService
        {
            private CodeDomSerializationManager _manager;

            public ModifiersService(CodeDomSerializationManager manager)
            {
                _manager = manager;
            }

            public AccessModifiers GetAccessModifiers(object component)
            {
                // A null component, an empty encoded name or a missing entry all report Private.
                if (component == null) return AccessModifiers.Private;
                var name = _manager.GetConverter(component.GetType()).EncodeComponentName(component);
                if (!string.IsNullOrEmpty(name) &&
                    _manager.State.AccessModifiers.TryGetValue(name, out var modifiers))
                {
                    return modifiers;
                }

                return AccessModifiers.Private;
            }

            public void SetAccessModifiers(object component, AccessModifiers modifiers)
            {
                if (component == null) throw new ArgumentNullException(nameof(component));

                // A missing converter yields a null name, and the call is then ignored without
                // raising ModifierChanged.
                var name = _manager.GetConverter(component.GetType())?.EncodeComponentName(component);
                if (string.IsNullOrEmpty(name)) return;
                _manager.State.AccessModifiers[name] = modifiers;
                ModifierChanged?.Invoke(this, EventArgs.Empty);
            }

            public event EventHandler<EventArgs> ModifierChanged;
        }
    }
}
