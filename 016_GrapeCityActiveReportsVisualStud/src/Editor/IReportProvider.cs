using System;
using System.Xml;

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
    /// <summary>
    /// Provides functionality independent on which file extension(*.rpx or *.rdlx) currently opened
    /// </summary>
    internal interface IReportProvider : IDisposable
    {
        /// <summary>
        /// Raised when the report's code changes.
        /// </summary>
        event Action OnReportCodeChanged;

        XmlReader Read();

        /// <summary>
        /// The writer is handed to saveAction, so the caller writes the content inside that
        /// callback.
        /// </summary>
        void Write(Action<XmlWriter> saveAction);

        /// <summary>
        /// Returns the document data as a raw COM pointer.
        /// </summary>
        IntPtr GetDocData();
    }
}
