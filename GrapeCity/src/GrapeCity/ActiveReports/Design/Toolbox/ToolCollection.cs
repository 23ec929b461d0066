using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    /// <summary>
    /// Represents the collection of Tools of a Group; a change lays out and repaints the owning GroupListbar.
    /// </summary>
    [Serializable]
    internal sealed class ToolCollection : Collection<Tool>
    {
        [NonSerialized]
        private readonly GroupListbar _parent;

        internal ToolCollection(GroupListbar parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// The tool whose toolbox item has the given type name, or null.
        /// </summary>
        internal Tool this[string typeName] => this.FirstOrDefault(t => t.ToolboxItem != null && t.ToolboxItem.TypeName == typeName);

        /// <summary>
        /// Adds a range of tools to collection.
        /// </summary>
        /// <param name="tools">Tools to add.</param>
        internal void AddRange(IList<Tool> tools)
        {
            if (tools == null)
                throw new ArgumentNullException();
            foreach (var tool in tools)
                Add(tool);
        }

        protected override void InsertItem(int index, Tool tool)
        {
            if (tool == null)
                throw new NullReferenceException("Cannot add null tool to collection");
            base.InsertItem(index, tool);
            if (_parent != null)
                tool.ParentControl = _parent;
            InvalidateParent();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            InvalidateParent();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            InvalidateParent();
        }

        private void InvalidateParent()
        {
            if (_parent == null)
                return;
            _parent.PerformLayout();
            _parent.Invalidate();
        }
    }
}
