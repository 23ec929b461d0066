using Microsoft.JSInterop;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
    /// <summary>
    /// Provides methods to work with Designer application.
    /// </summary>
    public class App
    {
        private readonly IJSObjectReference _jsInstance;
        private readonly Panels _panels;
        private readonly Editor _editor;

        /// <summary>
        /// Panels, Editor and App all wrap the same JS instance, so they share its lifetime and
        /// stop working once the designer disposes it.
        /// </summary>
        internal App(IJSObjectReference jsInstance)
        {
            _jsInstance = jsInstance;
            _panels = new Panels(jsInstance);
            _editor = new Editor(jsInstance);
        }

        /// <summary>
        /// Returns information about Designer version and copyright.
        /// </summary>
        public async ValueTask<About> GetAbout()
        {
            // Each call is a round trip to the page.
            return await _jsInstance.InvokeAsync<About>("getAbout");
        }

        /// <summary>
        /// Sets focus to Designer.
        /// </summary>
        public async Task Focus()
        {
            await _jsInstance.InvokeVoidAsync("focus");
        }

        /// <summary>
        /// Provides methods working with Designer panels.
        /// </summary>
        public Panels Panels => _panels;

        /// <summary>
        /// Provides methods working with Designer editor.
        /// </summary>
        public Editor Editor => _editor;
    }
}
