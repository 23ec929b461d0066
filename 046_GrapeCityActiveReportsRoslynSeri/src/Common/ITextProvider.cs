using System;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    /// <summary>
    /// Holds native buffer data, so dispose each provider when done.
    /// </summary>
    public interface ITextProvider : IDisposable
    {
        /// <summary>
        /// Fires when text contents is changed.
        /// </summary>
        event Action OnTextChanged;

        /// <summary>
        /// Gets the data associated with the buffer.
        /// </summary>
        IntPtr GetDocData();
        void SetText(string content);
        string GetText();
        /// <summary>
        /// Awaits the buffer's data before it is read or written.
        /// </summary>
        Task<bool> WaitDataAsync(IServiceProvider host);

        /// <summary>
        /// Returns dte's ContentType.
        /// </summary>
        string ContentType { get; }
    }
}
