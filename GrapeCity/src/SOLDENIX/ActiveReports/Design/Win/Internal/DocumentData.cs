/*
 * Describes a disposable document whose text is read and written through TextReader and
 * TextWriter. It has a settable Modified flag, a read-only load state, and events for data
 * changes, modification, load completion and saving.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface DocumentData : IDisposable
    {
        TextReader TextReader { get; }
        TextWriter TextWriter { get; }
        bool Modified { get; set; }
        bool IsLoaded { get; }

        string Name { get; }
        string Path { get; }
        
        event EventHandler DataChanged;
        event EventHandler Modifying;
        event EventHandler LoadCompleted;
        event EventHandler Saving;
        event EventHandler Saved;

        /// <summary>
        /// Takes its own path argument, separate from the read-only Path property.
        /// </summary>
        void ReloadContent(string path);
    }

}
