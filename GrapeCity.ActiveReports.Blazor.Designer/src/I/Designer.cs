/*
 * Wraps a JavaScript designer instance and builds document, notification and app helpers on the
 * same JS object. It also receives callbacks from JS through a DotNetObjectReference to itself.
 * InitJsDesigner stores the settings and hands that reference to JS, and each JSInvokable method
 * then forwards to the matching delegate in those settings. The before-handlers answer true when
 * no delegate is set, so the JS operation goes ahead; the after-handlers do nothing in that case.
 * DisposeAsync tears down the JS side first and then releases the .NET reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Blazor.Designer.I
{
    internal class Designer : IAsyncDisposable
    {
        private readonly IJSObjectReference jsInstance;
        private readonly DotNetObjectReference<Designer> dotnetInstance;
        private DesignerSettings settings;
        internal readonly Documents Documents;
        internal readonly Notifications Notifications;
        internal readonly App App;
        /// <summary>
        /// Cap on the bytes read from the viewer-settings stream: 524288000 = 500 × 1024 × 1024.
        /// </summary>
        private const long MaxAllowedSize = 524288000;  // 500 megabytes

        public Designer(IJSObjectReference jsInstance)
        {
            this.jsInstance = jsInstance;

            Documents = new Documents(jsInstance);
            this.Notifications = new Notifications(jsInstance);
            this.App = new App(jsInstance);

            // JS can only call the JSInvokable methods after it receives this reference, which
            // happens in InitJsDesigner.
            dotnetInstance = DotNetObjectReference.Create(this);
        }

        public async Task InitJsDesigner(string element, DesignerSettings settings)
        {
            // Stored before the JS call, so any callback that arrives during or after
            // initialisation finds the handlers.
            this.settings = settings;
            await jsInstance.InvokeVoidAsync("initJsDesigner", element, settings, dotnetInstance);
        }

        public async Task AddLanguage(string lng, string resources)
        {
            await jsInstance.InvokeVoidAsync("addLanguage", lng, resources);
        }

        [JSInvokable]
        public async Task OpenViewer()
        {
            // The settings are fetched from JS even when no OpenViewer delegate is configured.
            var settings = await GetViewerSettings();
            this.settings?.Preview?.OpenViewer?.Invoke(settings);
        }

        private async ValueTask<ViewerSettings> GetViewerSettings()
        {
            // Reading a stream rather than a plain return value allows large payloads up to
            // MaxAllowedSize; a larger stream makes OpenReadStreamAsync fail.
            using var stream = await (await jsInstance.InvokeAsync<IJSStreamReference>("getViewerSettings")).OpenReadStreamAsync(MaxAllowedSize);
            // Case-insensitive matching lets camelCase JS property names bind to PascalCase .NET
            // properties.
            return await JsonSerializer.DeserializeAsync<ViewerSettings>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        [JSInvokable]
        public RequestInit OnBeforeRequest(RequestInit init)
        {
            // Returns null to JS when no server handler is configured.
            return settings?.Server?.OnBeforeRequest?.Invoke(init);
        }

        [JSInvokable]
        public Task<bool> OnBeforeSave(SaveDocumentInfo info)
        {
            if (settings?.Documents?.Handlers?.OnBeforeSave is not null)
            {
                return Task.FromResult(this.settings.Documents.Handlers.OnBeforeSave(info));
            }

            // Defaulting to true lets the save proceed when no handler is set.
            return Task.FromResult(true);
        }

        [JSInvokable]
        public void OnAfterSave(SaveDocumentInfo info)
        {
            settings?.Documents?.Handlers?.OnAfterSave?.Invoke(info);
        }

        [JSInvokable]
        public Task<bool> OnBeforeOpen()
        {
            if (settings?.Documents?.Handlers?.OnBeforeOpen is not null)
            {
                return Task.FromResult(settings.Documents.Handlers.OnBeforeOpen());
            }

            return Task.FromResult(true);
        }

        [JSInvokable]
        public void OnAfterOpen()
        {
            settings?.Documents?.Handlers?.OnAfterOpen?.Invoke();
        }

        [JSInvokable]
        public Task<bool> OnBeforeCreate()
        {
            if (settings?.Documents?.Handlers?.OnBeforeCreate is not null)
            {
                return Task.FromResult(settings.Documents.Handlers.OnBeforeCreate());
            }

            return Task.FromResult(true);
        }

        [JSInvokable]
        public void OnAfterCreate()
        {
            settings?.Documents?.Handlers?.OnAfterCreate?.Invoke();
        }

        [JSInvokable]
        public void OnInfoUpdate(UpdateDocumentOptions options)
        {
            settings?.Documents?.Handlers?.OnInfoUpdate?.Invoke(options);
        }

        [JSInvokable]
        public void OnDocumentChanged(ChangedDocumentOptions options)
        {
            settings?.Documents?.Handlers?.OnDocumentChanged?.Invoke(options);
        }

        public async ValueTask DisposeAsync()
        {
            try
            {
                if (jsInstance != null)
                {
                    // destroy must run before the reference is disposed, because a disposed
                    // reference can no longer be invoked.
                    await jsInstance.InvokeVoidAsync("destroy");
                    await jsInstance.DisposeAsync();
                }
            }
            catch (JSDisconnectedException)
            {
                // The JSRuntime side may routinely be gone already if the reason we're disposing is that
                // the client disconnected. This is not an error.
            }

            // Runs even when JS is disconnected, so the .NET reference is always released.
            dotnetInstance.Dispose();
        }
    }
}
