/*
 * Wraps a Visual Studio IVsTextLines buffer for the designer: it reads or replaces the whole text,
 * marks the document dirty and raises OnTextChanged when lines change. The constructor registers
 * the object as an independent view on the buffer, and Dispose unregisters it and removes any
 * events subscription; both must run on the UI thread. WaitDataAsync subscribes to buffer events
 * through the COM connection point. It then finishes on the first text change, unless the data is
 * already ready or the designer's document data already has a name. Create builds an instance from
 * an existing document data pointer.
 */
using IServiceProvider = System.IServiceProvider;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Design.Serialization;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Task = System.Threading.Tasks.Task;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal class TextProvider : IVsTextLinesEvents, ITextProvider, IDisposable, ITextProviderWithDirty, ITextProviderWithFileName
    {
        /// <summary>
        /// Zero means no events subscription is held.
        /// </summary>
        private uint _subscriptionCookie;
        private readonly IVsTextLines _textLines;
        private readonly IServiceProvider _serviceProvider;
        private readonly IVsHierarchy _hierarchy;
        private readonly uint _itemId;
        /// <summary>
        /// Set only by the first text change seen after WaitDataAsync subscribes.
        /// </summary>
        private bool _isDataReady;

        public TextProvider(IVsTextLines textLines,
            IServiceProvider serviceProvider,
            IVsHierarchy hierarchy,
            uint itemId,
            string contentType,
            string fileName)
        {
            _textLines = textLines;
            _serviceProvider = serviceProvider;
            _hierarchy = hierarchy;
            _itemId = itemId;
            FileName = fileName;
            ContentType = contentType;
            // RegisterView below requires the UI thread.
            ThreadHelper.ThrowIfNotOnUIThread();
            RegisterView();
        }

        public string FileName { get; }

        public async Task<bool> WaitDataAsync(IServiceProvider host)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            // A named primary document data counts as ready, but _isDataReady stays false, so the
            // next call checks again; Create passes a null hierarchy, so instances built there
            // always wait for a text change.
            if (_isDataReady)
            {
                return true;
            }
            else if (_hierarchy != null &&
                !string.IsNullOrEmpty(new DesignerDocDataService(
                    host, _hierarchy, _itemId, _textLines
                    ).PrimaryDocData.Name))
            {
                _isDataReady = false;
                return true;
            }
            SubscribeOnTextChanged();
            TaskCompletionSource<bool> task = new TaskCompletionSource<bool>();

            Action? handler = null;
            // The handler removes itself because a second SetResult on the same
            // TaskCompletionSource would throw.
            handler = () =>
            {
                _isDataReady = true;
                task.SetResult(true);
                OnTextChanged -= handler;
            };
            OnTextChanged += handler;

            // Completes only when the buffer reports a line change; there is no timeout or
            // cancellation.
            return await task.Task;
        }

        private IConnectionPoint FindConnectionPoint()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // Assumes the buffer is a COM connection point container and finds the point for
            // IVsTextLinesEvents by its interface GUID.
            var container = _textLines as IConnectionPointContainer;
            var guid = typeof(IVsTextLinesEvents).GUID;
            container!.FindConnectionPoint(ref guid, out var connectionPoint);
            return connectionPoint;
        }

        public void SubscribeOnTextChanged()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            FindConnectionPoint().Advise(this, out _subscriptionCookie);
        }

        private void UnsubscribeFromTextLineEvents()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var connectionPoint = FindConnectionPoint();
            // A zero cookie means nothing to remove, yet the connection point is still looked up
            // first.
            if (_subscriptionCookie == 0)
            {
                return;
            }
            connectionPoint.Unadvise(_subscriptionCookie);
            _subscriptionCookie = 0;
        }

        /// <summary>
        /// The line count minus one is the last line index, so a 3-line buffer whose last line has
        /// 5 characters is read with GetLineText(0, 0, 2, 5).
        /// </summary>
        public string GetText()
        {
            _textLines.GetLineCount(out var lastLine);
            _textLines.GetLengthOfLine(lastLine - 1, out var lastLineLength);
            _textLines.GetLineText(0, 0, lastLine - 1, lastLineLength, out var text);
            return text;
        }

        public event Action? OnTextChanged;

        /// <summary>
        /// Any line change raises OnTextChanged, whatever is in pTextLineChange or fLast.
        /// </summary>
        public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
        {
            OnTextChanged?.Invoke();
        }

        public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
        {
        }

        /// <summary>
        /// Returns null when no text buffer can be obtained from the document data; no hierarchy is
        /// attached and the item id is 0.
        /// </summary>
        public static TextProvider? Create(nint punkDocDataExisting, IServiceProvider serviceProvider, string contentType, string fileName)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            IVsTextLines textBuffer = Tools.VsHelper.GetTextBuffer(punkDocDataExisting, serviceProvider);
            if (textBuffer == null)
                return null;
            return new TextProvider(textBuffer, serviceProvider, null, 0, contentType, fileName);
        }

        public void SetText(string newText)
        {
            // The end position from GetLastLineIndex lets ReplaceLines cover everything from (0,0)
            // to the end, so the whole buffer is replaced.
            ErrorHandler.ThrowOnFailure(_textLines.GetLastLineIndex(out int row, out int col));
            // Null text gives length 0 and a null pointer, which empties the buffer.
            int responseLength = newText == null ? 0 : newText.Length;

            nint pResponse = Marshal.StringToCoTaskMemAuto(newText);
            try
            {
                ErrorHandler.ThrowOnFailure(_textLines.ReplaceLines(0, 0, row, col,
                    pResponse,
                    responseLength,
                    null));
            }
            finally
            {
                // The unmanaged copy of the text is freed even if ReplaceLines throws.
                Marshal.FreeCoTaskMem(pResponse);
            }
        }

        void RegisterView()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (_serviceProvider.GetService(typeof(SVsTextManager)) is not IVsTextManager textMan) return;
            textMan.RegisterIndependentView(this, _textLines);
        }

        void UnregisterView()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (_serviceProvider.GetService(typeof(SVsTextManager)) is not IVsTextManager textMan) return;
            textMan.UnregisterIndependentView(this, _textLines);
        }

        public nint GetDocData()
        {
            // Returns a COM IUnknown pointer to the buffer with an added reference.
            return Marshal.GetIUnknownForObject(_textLines);
        }

        public string ContentType { get; }

        public void Dispose()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            UnsubscribeFromTextLineEvents();
            UnregisterView();
        }

        /// <summary>
        /// Marks the buffer dirty through IVsPersistDocData2, first by a direct cast and otherwise
        /// through the COM object behind GetDocData; if neither works, nothing changes.
        /// </summary>
        public void SetDirty()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (_textLines is IVsPersistDocData2 per)
                per.SetDocDataDirty(1);
            else if (Marshal.GetObjectForIUnknown(GetDocData()) is IVsPersistDocData2 persist)
                persist.SetDocDataDirty(1);
        }
    }
}
