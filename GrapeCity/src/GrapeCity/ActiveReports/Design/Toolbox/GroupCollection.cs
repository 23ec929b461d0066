using System;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    /// <summary>
    /// Represents the collection of Groups in the GroupList control.
    /// </summary>
    [Serializable]
    internal sealed class GroupCollection : Collection<Group>
    {
        private readonly GroupListbar _parent;

        internal GroupCollection(GroupListbar parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Sets FlatLook for group collection.
        /// </summary>
        internal bool FlatLook { set { foreach (var item in this) item.FlatLook = value; } }

        /// <summary>
        /// Adds a range of groups to collection.
        /// </summary>
        /// <param name="groups">Groups to add.</param>
        internal void AddRange(IList<Group> groups)
        {
            if (groups == null)
                throw new ArgumentNullException();
            foreach (var group in groups)
                Add(group);
        }

        /// <summary>
        /// Inserts a group into the collection.
        /// </summary>
        /// <param name="index">Index to insert.</param>
        /// <param name="group">A Group to insert.</param>
        protected override void InsertItem(int index, Group group)
        {
            if (group == null)
                throw new NullReferenceException("Cannot add null group to collection");
            base.InsertItem(index, group);
            // The group is attached after base insertion, so its later changes repaint this owner.
            group.SetListControl(_parent);
            InvalidateParent();
        }

        /// <summary>
        /// Removes a group from the collection.
        /// </summary>
        /// <param name="index">Index of the group to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The group is taken before removal so that it can be detached and compared with the
            // owner's selection.
            var group = Items[index];
            group.SetListControl(null);
            base.RemoveItem(index);
            // The selection is cleared here only while groups remain. When the list becomes empty,
            // InvalidateParent clears it.
            if(Count > 0 && group == _parent.Selected)
                _parent.Selected = null;
            InvalidateParent();
        }

        /// <summary>
        /// Clears the group collection.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var group in Items)
            {
                // Every group is detached so that removed groups stop invalidating this owner.
                group.SetListControl(null);
            }
            base.ClearItems();
            InvalidateParent();
        }

        internal void Save(System.IO.BinaryWriter writer)
        {
            writer.Write(Count);
            foreach (Group group in this)
            {
                group.Save(writer);
            }
        }

        internal void Load(System.IO.BinaryReader reader)
        {
            Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var group = new Group();
                // The group is added before it loads, so it has an owner, and its Tools collection
                // gets that owner when Load creates it.
                Add(group);
                group.Load(reader);
            }
        }
        
        private void InvalidateParent()
        {
            // An empty list can have no selected group.
            if (Count == 0)
                _parent.Selected = null;
            _parent.PerformLayout();
            _parent.Invalidate();
        }
    }
}
