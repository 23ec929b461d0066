/*
 * Base for the nodes of a compound document tree. Each node holds a name, an index, its
 * EntryHeader, and links to its Parent storage and its Document. Its Left and Right links form a
 * binary search tree of siblings ordered by CompoundEntryComparer. Subclasses supply enumeration
 * and IsStream; the base returns null for Childs and ChildRoot.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal abstract class CompoundEntry
    {
        protected string name;
        protected uint index;
        protected EntryHeader header;
        protected CompoundEntry left;
        protected CompoundEntry right;
        public StorageEntry Parent;
        public cc Document;

        public string Name
        {
            get
            {
                return name;
            }
        }

        public uint Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        public EntryHeader Header
        {
            get
            {
                return header;
            }
        }

        public CompoundEntry Left
        {
            get
            {
                return left;
            }
            set
            {
                left = value;
            }
        }

        public CompoundEntry Right
        {
            get
            {
                return right;
            }
            set
            {
                right = value;
            }
        }

        public virtual CompoundEntry[] Childs
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Inserts child into the subtree rooted at this entry by walking down recursively. Entries
        /// that sort after this one go right; all others, including an equal name, go left. New
        /// nodes always become leaves and no rebalancing is done.
        /// </summary>
        public void Add(CompoundEntry child)
        {
            CompoundEntryComparer comparer = new CompoundEntryComparer();
            if (comparer.Compare((object)this, (object)child) < 0)
            {
                if (Right != null)
                {
                    Right.Add(child);
                    return;
                }
                Right = child;
            }
            else
            {
                if (Left != null)
                {
                    Left.Add(child);
                    return;
                }
                Left = child;
            }
        }

        public virtual CompoundEntry ChildRoot
        {
            // The base ignores any assigned value; StorageEntry overrides the property to keep it.
            set
            {
            }
            get
            {
                return null;
            }
        }

        public abstract IEnumerator GetEnumerator();

        public abstract bool IsStream { get; }
    }
}
