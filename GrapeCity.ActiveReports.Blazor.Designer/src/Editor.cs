using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace GrapeCity.ActiveReports.Blazor.Designer
{
    /// <summary>
    /// Provides access to the designer's editing commands.
    /// </summary>
    public class Editor {

        /// <summary>
        /// Every command below is forwarded to this one JavaScript object, so the Editor is only
        /// usable while that object is alive in the browser; nothing here checks that or catches
        /// interop failures, which reach the caller as exceptions from the awaited call.
        /// </summary>
        private readonly IJSObjectReference _jsInstance;
        /// <summary>
        /// Internal so that only the designer, which owns the script instance, can create an
        /// Editor; each member calls a script function by name ("editorCanUndo", "editorUndo" and
        /// so on), and renaming one on either side breaks that command.
        /// </summary>
        internal Editor(IJSObjectReference jsInstance) {    
            _jsInstance = jsInstance;
        }

        /// <summary>
        /// Check if undo is possible
        /// </summary>
        public async ValueTask<bool> CanUndo()
            => await _jsInstance.InvokeAsync<bool>("editorCanUndo");

        /// <summary>
        /// Check if redo is possible
        /// </summary>
        public async ValueTask<bool> CanRedo()
            => await _jsInstance.InvokeAsync<bool>("editorCanRedo");

        /// <summary>
        /// Check if cut is possible
        /// </summary>
        public async ValueTask<bool> CanCut()
            => await _jsInstance.InvokeAsync<bool>("editorCanCut");

        /// <summary>
        /// Check if paste is possible
        /// </summary>
        public async ValueTask<bool> CanPaste()
            => await _jsInstance.InvokeAsync<bool>("editorCanPaste");

        /// <summary>
        /// Check if copy is possible
        /// </summary>
        public async ValueTask<bool> CanCopy()
            => await _jsInstance.InvokeAsync<bool>("editorCanCopy");

        /// <summary>
        /// Check if delete is possible
        /// </summary>
        public async ValueTask<bool> CanDelete()
            => await _jsInstance.InvokeAsync<bool>("editorCanDelete");

        /// <summary>
        /// Undo action
        /// </summary>
        public async Task Undo()
            => await _jsInstance.InvokeVoidAsync("editorUndo");

        /// <summary>
        /// Redo action
        /// </summary>
        public async Task Redo()
            => await _jsInstance.InvokeVoidAsync("editorRedo");

        /// <summary>
        /// Cut action
        /// </summary>
        public async Task Cut()
            => await _jsInstance.InvokeVoidAsync("editorCut");

        /// <summary>
        /// Copy action
        /// </summary>
        public async Task Copy()
            => await _jsInstance.InvokeVoidAsync("editorCopy");

        /// <summary>
        /// Paste action
        /// </summary>
        public async Task Paste()
            => await _jsInstance.InvokeVoidAsync("editorPaste");

        /// <summary>
        /// Delete action
        /// </summary>
        public async Task Delete()
            => await _jsInstance.InvokeVoidAsync("editorDelete");
    }
}
