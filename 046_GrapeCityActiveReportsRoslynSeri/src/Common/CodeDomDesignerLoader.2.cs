/*
 * Designer loader that, on BeginLoad, installs its own type resolution service and a design
 * configuration manager when the host lacks one. It then obtains a component provider
 * asynchronously and has that provider load the root component. Success or the flattened
 * exceptions are reported to host.EndLoad on the main thread. Later code-change notifications from
 * the provider reload the host unless a load is in progress. Flush forwards to the provider, and
 * Dispose cancels a pending load.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DesignerHost;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    public class CodeDomDesignerLoader : DesignerLoader, IDesignerLoaderService
    {
        /// <summary>
        /// Cancelled by Dispose; each await point checks it and stops without calling EndLoad.
        /// </summary>
        private readonly CancellationTokenSource _loadCancellationTokenSource = new CancellationTokenSource();
        private readonly IComponentProviderFactory _factory;
        private readonly Type _rootComponentBaseType;
        private readonly ITaskFactory _taskFactory;
        private readonly ITypeResolutionService _typeResolutionService;
        private IDesignerLoaderHost _host;
        private IComponentProvider _provider;
        /// <summary>
        /// True for the whole asynchronous load, so code-change notifications raised during it do
        /// not trigger a reload.
        /// </summary>
        private bool _isLoading;

        public CodeDomDesignerLoader(IComponentProviderFactory factory, Type rootComponentBaseType,
            ITaskFactory taskFactory, ITypeResolutionService typeResolutionService)
        {
            _factory = factory;
            _rootComponentBaseType = rootComponentBaseType;
            _taskFactory = taskFactory;
            _typeResolutionService = typeResolutionService;
        }

        private void ComponentProviderOnOnCodeChanged()
        {
            if (_isLoading)
            {
                return;
            }
            _host?.Reload();
        }

        public override void BeginLoad(IDesignerLoaderHost host)
        {
            _host = host;
            // Removed first so the added instance replaces whatever resolver the host held.
            if (_host.GetService(typeof(ITypeResolutionService)) != null)
            {
                ((IServiceContainer) _host).RemoveService(typeof(ITypeResolutionService));
            }
            ((IServiceContainer) host).AddService(typeof(ITypeResolutionService), _typeResolutionService);

            var containerForService = (IServiceContainer) _host.GetService(typeof(IServiceContainer));
            if (containerForService.GetService(typeof(IConfigurationManager)) == null)
            {
                containerForService.AddService(
                    typeof(IConfigurationManager),
                    GlobalServices.Instance.EnsureDesignConfiguration());
            }

            var cancellationToken = _loadCancellationTokenSource.Token;
            AddLoadDependency();
            _taskFactory.RunAsync(async () =>
            {
                _isLoading = true;
                try
                {
                    var provider = await _factory.GetProvider(cancellationToken);
                    // The provider is subscribed only after cancellation is checked, so a disposed
                    // loader never hooks code-change events.
                    if (cancellationToken.IsCancellationRequested) return;
                    OnProviderResolved(provider);
                    var designerRoot = await provider.LoadComponentAsync(host, cancellationToken);
                    if (cancellationToken.IsCancellationRequested) return;
                    // EndLoad must be called on the main thread, so execution switches there
                    // before reporting.
                    await _taskFactory.SwitchToMainThreadAsync(cancellationToken);
                    if (designerRoot == null) throw new InvalidOperationException("No components were loaded.");
                    OnEndLoad(host, null);
                }
                catch (Exception e)
                {
                    // After cancellation a failure is swallowed and EndLoad is not called.
                    if (cancellationToken.IsCancellationRequested) return;
                    // Nested AggregateExceptions are flattened; for example an aggregate wrapping
                    // two failures reports an array of two, and any other exception becomes a
                    // one-element array.
                    var exceptions = (e as AggregateException)?.Flatten().InnerExceptions.ToArray() ?? new[] {e};
                    await _taskFactory.SwitchToMainThreadAsync(CancellationToken.None);
                    OnEndLoad(host, exceptions);
                }
                finally
                {
                    _isLoading = false;
                }
            });
        }

        protected virtual void OnProviderResolved(IComponentProvider provider)
        {
            _provider = provider;
            provider.OnCodeChanged += ComponentProviderOnOnCodeChanged;
        }

        public override void Flush()
        {
            _provider?.Flush();
        }

        protected virtual void OnEndLoad(IDesignerLoaderHost host, ICollection errorCollection)
        {
            // The root base type's name is passed as the base class name in both the success and
            // failure cases.
            if (errorCollection == null)
                host.EndLoad(_rootComponentBaseType.Name, true, null);
            else
                host.EndLoad(_rootComponentBaseType.Name, false, errorCollection);
        }

        public override void Dispose()
        {
            _loadCancellationTokenSource.Cancel();
        }

        public void AddLoadDependency()
        {
        }

        public void DependentLoadComplete(bool successful, ICollection errorCollection)
        {
        }

        public bool Reload()
        {
            return true;
        }
    }
}
