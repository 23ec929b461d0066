/*
 * Fills a designer-action page with one SortableCollectionEditor and lets the collection be
 * swapped by replacing that editor with a new one. Initialize runs before the editor is added, so
 * it arrives with its list and item editors already built.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal class CollectionEditorPage<TItem, TDesigner> : DesignerActionPage
        where TDesigner : class, IItemDesigner<TItem>
    {
        public CollectionEditorPage(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection)
            : base(serviceProvider, "")
        {
            SuspendLayout();
            Controls.Add(CreateEditor(collection));
            ResumeLayout();
        }

        private System.Windows.Forms.Control CreateEditor(DesignCollection<TItem, TDesigner> collection)
        {
            var editor = new SortableCollectionEditor<TItem, TDesigner>(ServiceProvider, collection) { Dock = DockStyle.Fill };
            editor.Initialize();
            return editor;
        }

        /// <summary>
        /// A new editor is built, not rebound, because CollectionEditor takes its collection only
        /// through its constructor.
        /// </summary>
        public void SetCollection(DesignCollection<TItem, TDesigner> collection)
        {
            SuspendLayout();
            Controls.Clear();
            Controls.Add(CreateEditor(collection));
            ResumeLayout();
        }
    }
}
