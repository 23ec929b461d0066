/*
 * Contract for a code editor component: it exposes its view control and nullable selected text,
 * calls for setup, focus and flush, and paired checks and actions for undo, redo, copy, cut and
 * paste, where each Can method reports whether its action applies now. Callers observe selection
 * and text changes by passing handlers to the two Subscribe methods.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public interface ICodeEditor : IComponent, IDisposable, IContextSelector
    {
        Control CodeEditorView { get; }

        string? SelectedText { get; set; }

        void Flush();

        void SetupEditor();

        void Focus();

        bool CanRedo();

        void Redo();

        bool CanUndo();

        void Undo();

        bool CanCopy();

        void Copy();

        bool CanCut();

        void Cut();

        void Paste();

        bool CanPaste();

        void SubscribeToSelectionChanged(EventHandler handler);

        void SubscribeToTextChanged(EventHandler handler);
    }
}
