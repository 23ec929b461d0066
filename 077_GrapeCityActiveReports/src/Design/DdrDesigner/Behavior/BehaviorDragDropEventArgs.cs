/*
 * Event data that carries the collection of components being dragged, set once at construction and
 * exposed read-only.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.ComponentModel;

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class BehaviorDragDropEventArgs : EventArgs
    {
        public BehaviorDragDropEventArgs(ICollection dragComponents)
        {
            // The collection is stored as given, and null is not checked.
            this.dragComponents = dragComponents;
        }

        private readonly ICollection dragComponents;

        public ICollection DragComponents => dragComponents;
    }
}
