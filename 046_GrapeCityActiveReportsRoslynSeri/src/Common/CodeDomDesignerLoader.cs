/*
 * Loads the root designer component on a background task and reports the outcome to the designer
 * host. BeginLoad installs a type resolution service and, if none exists, a configuration manager.
 * It then resolves a provider through the factory, asks it to load the component, and switches to
 * the main thread to call host.EndLoad with success or the collected errors. Code changes reported
 * by the provider make the host reload, and Flush saves through the provider except during that
 * reload. Dispose cancels the load token, and cancellation checks at each step keep an aborted
 * load from calling EndLoad.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    /// <summary>
    /// Generic shell for root designer loader implementations.
    /// </summary>
    public class CodeDomDesignerLoader : DesignerLoader, IDesignerLoaderService
    {
        private readonly IComponentProviderFactory _factory;
        private readonly Type _rootComponentBaseType;
        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Only Dispose cancels this token, and it is shared by every load started by BeginLoad.
        /// </summary>
        private readonly CancellationTokenSource _loadCancellationTokenSource = new CancellationTokenSource();
        private readonly ITypeResolutionService _typeResolutionService;

        private IDesignerLoaderHost _host;
        private IComponentProvider _provider;
        /// <summary>
        /// Stays true while the background load runs, so code-change notifications raised during
        /// loading do not trigger a reload.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Stays true during a host reload, so Flush does not write content that is being reloaded
        /// back to the provider.
        /// </summary>
        private bool _flushSuppressed;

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
            if (this._isLoading)
            {
                return;
            }
            this._flushSuppressed = true;
            this._host?.Reload();
            this._flushSuppressed = false;
        }

        public override void BeginLoad(IDesignerLoaderHost host)
        {
            _host = host;
            // Any existing type resolution service is removed first, so the one given to the
            // constructor replaces it.
            if (_host.GetService(typeof(ITypeResolutionService)) != null)
            {
                _host.RemoveService(typeof(ITypeResolutionService));
            }
            _host.AddService(typeof(ITypeResolutionService), _typeResolutionService);

            var container = (IServiceContainer)host.GetService(typeof(IServiceContainer));
            // A configuration manager is added only when the container has none.
            if (container.GetService(typeof(IConfigurationManager)) == null)
            {
                container.AddService(typeof(IConfigurationManager), GlobalServices.Instance.EnsureDesignConfiguration());
            }
            var cancellationToken = _loadCancellationTokenSource.Token;
            // This is a no-op in this class.
            AddLoadDependency();

            _taskFactory.RunAsync(async () =>
            {
                // component load operation may be synchronous, if it is started on main thread and takes place synchronously
                // _isLoading flag needs to stay alive until FireLoadAsync has finished
                this._isLoading = true;
                // A null component becomes an exception here. It is then caught and reported
                // through EndLoad as a failed load.
                try
                {
                    var provider = await _factory.GetProvider(cancellationToken);

                    if (cancellationToken.IsCancellationRequested)
                        // do not fire load complete event as the operation has been aborted
                        return;

                    // Subscribes to the provider's code changes before loading.
                    this.OnProviderResolved(provider);

                    var component = await provider.LoadComponentAsync(host, cancellationToken);

                    if (cancellationToken.IsCancellationRequested)
                        // do not fire load complete event as the operation has been aborted
                        return;

                    await _taskFactory.SwitchToMainThreadAsync(cancellationToken);
                    if (component == null) throw new InvalidOperationException("No components were loaded.");
                    OnEndLoad(host, null);
                }
                catch (Exception e)
                {
                    // Errors from an aborted load are swallowed without calling EndLoad.
                    if (cancellationToken.IsCancellationRequested)
                        // do not fire load complete event as the operation has been aborted
                        return;

                    // EndLoad is called on the main thread.
                    await _taskFactory.SwitchToMainThreadAsync(CancellationToken.None);
                    // Flattens an AggregateException into its inner exceptions; any other
                    // exception is reported alone.
                    var exceptions = (e as AggregateException)?.Flatten().InnerExceptions.ToArray() ?? new[] { e };
                    OnEndLoad(host, exceptions);
                }
                finally
                {
                    this._isLoading = false;
                }
            });
        }

        protected virtual void OnProviderResolved(IComponentProvider provider)
        {

            // Detaches from the previous provider, so only the current one can trigger reloads.
            if (this._provider != null)
            {
                this._provider.OnCodeChanged -= this.ComponentProviderOnOnCodeChanged;
            }
            this._provider = provider;
            if (this._provider != null)
            {
                provider.OnCodeChanged += this.ComponentProviderOnOnCodeChanged;
            }
        }

        public override void Flush()
        {
            if (this._flushSuppressed)
            {
                return;
            }
            this._provider?.Flush();
        }

        protected virtual void OnEndLoad(IDesignerLoaderHost host, ICollection errorCollection)
        {
            if (errorCollection == null)
            {
                // Reports the root base type's name with a success flag, or with a failure flag
                // plus the errors.
                host.EndLoad(_rootComponentBaseType.Name, true, null);
            }
            else
            {
                host.EndLoad(_rootComponentBaseType.Name, false, errorCollection);
            }
        }

        public override void Dispose()
        {
            // Cancels any running load, and it disposes nothing else.
            _loadCancellationTokenSource.Cancel();
        }

        #region IDesignerLoaderService members

        public void AddLoadDependency()
        {
            // nop
        }

        public void DependentLoadComplete(bool successful, ICollection errorCollection)
        {
            //nop
        }

        /// <summary>
        /// Returns true without reloading anything.
        /// </summary>
        public bool Reload()
        {
            return true;
        }

        #endregion
    }
}
