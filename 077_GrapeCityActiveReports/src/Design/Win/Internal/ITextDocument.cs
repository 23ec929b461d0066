/*
 * Represents an editable text document with reader and writer access, a modified flag, load and
 * save lifecycle events, and in-place content reload.
 */
#nullable disable
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface ITextDocument : IDisposable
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

    void ReloadContent(string newContent);
  }
}
