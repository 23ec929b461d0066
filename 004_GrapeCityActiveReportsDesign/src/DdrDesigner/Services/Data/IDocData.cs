using System;
using System.IO;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
    /// <summary>
    /// Holds the report text and its save state; disposing it releases the reader and writer.
    /// </summary>
    internal interface IDocData : IDisposable
    {
        /// <summary>
        /// Gets a <see cref="TextReader"/>.
        /// </summary>
        TextReader TextReader { get; }

        /// <summary>
        /// Gets a <see cref="TextWriter"/>.
        /// </summary>
        TextWriter TextWriter { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the document is modified.
        /// </summary>
        bool Modified { get; set; }

        /// <summary>
        /// Gets true if <see cref="IDocData"/> has been loaded.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Gets a name of the loaded report.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a path of the loaded report.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Occurs when the <see cref="IDocData"/> data is changed.
        /// </summary>
        event EventHandler DataChanged;

        /// <summary>
        /// Occurs when data is saved and before the Modified flag is set to false.
        /// </summary>
        event EventHandler Modifying;
        /// <summary>
        /// Occurs when loading of the content has finished.
        /// </summary>
        event EventHandler LoadCompleted;

        /// <summary>
        /// Occurs when the document is saving.
        /// </summary>
        event EventHandler Saving;

        /// <summary>
        /// Occurs when the document is saved.
        /// </summary>
        event EventHandler Saved;
        /// <summary>
        /// Replaces the loaded content with the given text.
        /// </summary>
        void ReloadContent(string content);
    }
}
