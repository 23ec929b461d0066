/*
 * Storage node of a compound document tree that is either rebuilt from parsed directory headers or
 * built up in memory. The header-based constructor recursively creates entries for its child and
 * for its left and right siblings, flattening each sibling tree into the parent's children list.
 * For the root it also copies a sector chain listed in document.Fat into document.MiniStream. The
 * name-based constructor starts an empty storage that CreateStream and CreateStorage fill with
 * uniquely named entries. StorageEnumerator then walks the tree depth-first, starting with the
 * storage itself.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using EntryType = GrapeCity.CompoundDocument.Managed.EntryType;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal class StorageEntry : CompoundEntry, CompoundStorage, IDisposable
    {
        internal bool isRoot;
        /// <summary>
        /// Holds both storage and stream entries in insertion order; Childs returns a sorted copy.
        /// </summary>
        internal ArrayList children = new ArrayList();
        private CompoundEntry childRoot;

        public StorageEntry(EntryHeader header, EntryHeader[] directoryHeaders, StorageEntry parent, cc document, BinaryReader br)
        {
            Parent = parent;
            Document = document;
            // Two bytes, one UTF-16 character, are dropped from the byte length, so a NameLength
            // of 10 decodes 8 bytes into a four-character name.
            int length = (int)header.NameLength - 2;
            name = Encoding.Unicode.GetString(header.Name, 0, length);
            isRoot = header.Type == EntryType.Root;
            this.header = header;
            if (isRoot)
            {
                // Follows the chain from StartingSector through document.Fat until the value
                // uint.MaxValue - 1 appears, appending document.qi bytes to MiniStream at each
                // step.
                for (uint index = header.StartingSector; index != uint.MaxValue - 1; index = document.Fat[(int)index])
                {
                    // Reads at (index + 1) multiples of qi, so index 0 starts one qi past the
                    // beginning of the base stream.
                    br.BaseStream.Position = (long)document.qi * (1L + (long)index);
                    document.MiniStream.Write(br.ReadBytes(document.qi), 0, document.qi);
                }
                // Rewinds MiniStream so later readers start at its first byte.
                document.MiniStream.Position = 0L;
            }
            // Child names the top of this storage's own sibling tree. Only that entry is created
            // here; its constructor adds its siblings to this storage's children.
            if (header.Child != uint.MaxValue)
            {
                if (directoryHeaders[(int)header.Child].Type == EntryType.Storage)
                    children.Add((object)new StorageEntry(directoryHeaders[(int)header.Child], directoryHeaders, this, document, br));
                else if (directoryHeaders[(int)header.Child].Type == EntryType.Stream)
                    children.Add((object)new ch(directoryHeaders[(int)header.Child], directoryHeaders, this, document, br));
            }
            // Left and right siblings share this entry's parent, so they go into Parent.children.
            // Each of those constructors recurses the same way, so a whole sibling tree ends up
            // flat in one list. Entry types other than Storage and Stream are skipped.
            if (header.LeftEntry != uint.MaxValue)
            {
                if (directoryHeaders[(int)header.LeftEntry].Type == EntryType.Storage)
                    Parent.children.Add((object)new StorageEntry(directoryHeaders[(int)header.LeftEntry], directoryHeaders, Parent, document, br));
                else if (directoryHeaders[(int)header.LeftEntry].Type == EntryType.Stream)
                    Parent.children.Add((object)new ch(directoryHeaders[(int)header.LeftEntry], directoryHeaders, Parent, document, br));
            }
            if (header.RightEntry == uint.MaxValue)
                return;
            if (directoryHeaders[(int)header.RightEntry].Type == EntryType.Storage)
            {
                Parent.children.Add((object)new StorageEntry(directoryHeaders[(int)header.RightEntry], directoryHeaders, Parent, document, br));
            }
            else
            {
                if (directoryHeaders[(int)header.RightEntry].Type != EntryType.Stream)
                    return;
                Parent.children.Add((object)new ch(directoryHeaders[(int)header.RightEntry], directoryHeaders, Parent, document, br));
            }
        }

        public StorageEntry(string name, StorageEntry parent, cc document)
        {
            // A fresh EntryHeader has its sibling and child links at uint.MaxValue, the value the
            // header constructor treats as absent.
            header = new EntryHeader();
            Document = document;
            this.name = name;
            Parent = parent;
            // isRoot is never set true here; it stays false whether or not a parent is given.
            if (Parent != null)
                return;
            isRoot = false;
        }

        public override CompoundEntry[] Childs
        {
            get
            {
                // Sorts a new array rather than the list, so children keeps its insertion order.
                CompoundEntry[] array = (CompoundEntry[])this.children.ToArray(typeof(CompoundEntry));
                Array.Sort((Array)array, (IComparer)new CompoundEntryComparer());
                return array;
            }
        }

        public override IEnumerator GetEnumerator()
        {
            return (IEnumerator)new StorageEnumerator(this);
        }

        public override bool IsStream
        {
            get
            {
                return false;
            }
        }

        public override CompoundEntry ChildRoot
        {
            get
            {
                return childRoot;
            }
            set
            {
                childRoot = value;
            }
        }

        public void Dispose()
        {
        }

        public Stream CreateStream(string name)
        {
            // Any existing child with the same name, stream or storage, makes this throw
            // ArgumentOutOfRangeException, so names stay unique within one storage.
            foreach (object obj in children) {
                if (((CompoundEntry)obj).Name == name)
                    throw new ArgumentOutOfRangeException("Stream " + name + " was already added.");
            }
            ch streamEntry = new ch(name, this, Document);
            children.Add((object)streamEntry);
            return streamEntry.Data;
        }

        public Stream OpenStream(string name)
        {
            // Only a stream child with that exact name matches; a storage of that name is passed
            // over, and the search ends in the exception below.
            foreach (CompoundEntry entry in children) {
                if (entry.Name == name && entry.IsStream)
                    return ((ch)entry).Data;
            }
            throw new ArgumentOutOfRangeException("Stream " + name + " was not found.");
        }

        public Stream OpenStream(string name, bool readOnly)
        {
            // readOnly is not used; the call forwards to the one-argument overload.
            return this.OpenStream(name);
        }

        public CompoundStorage CreateStorage(string name)
        {
            foreach (object obj in children) {
                if (((CompoundEntry)obj).Name == name)
                    throw new ArgumentOutOfRangeException("Stream " + name + " was already added.");
            }
            StorageEntry storageEntry = new StorageEntry(name, this, Document);
            children.Add((object)storageEntry);
            return (CompoundStorage)storageEntry;
        }

        public CompoundStorage OpenStorage(string name)
        {
            foreach (CompoundEntry entry in children) {
                if (entry.Name == name && !entry.IsStream)
                    return (CompoundStorage)entry;
            }
            throw new ArgumentOutOfRangeException("Stream " + name + " was not found.");
        }

        public CompoundStorage OpenStorage(string name, bool readOnly)
        {
            return this.OpenStorage(name);
        }

        public string[] GetStreams()
        {
            ArrayList arrayList = new ArrayList();
            // Names come in insertion order, not in the sorted order of Childs.
            foreach (CompoundEntry entry in children) {
                if (entry.IsStream)
                    arrayList.Add((object)entry.Name);
            }
            return (string[])arrayList.ToArray(typeof(string));
        }

        public string[] GetStorages()
        {
            ArrayList arrayList = new ArrayList();
            foreach (CompoundEntry entry in children) {
                if (!entry.IsStream)
                    arrayList.Add((object)entry.Name);
            }
            return (string[])arrayList.ToArray(typeof(string));
        }

        public void Close()
        {
        }

        public void WriteToStream(Stream stream)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Yields the storage first, then every entry yielded by each child's own enumerator,
        /// taking children in Childs order, which gives a pre-order walk. For a root R with empty
        /// storages "B" and "AA" the sequence is R, B, AA.
        /// </summary>
        internal class StorageEnumerator : IEnumerator
        {
            private StorageEntry root;
            private bool atStart;
            private CompoundEntry currentChild;
            private IEnumerator childEnumerator;
            private IEnumerator childrenEnumerator;
            private object current;

            public StorageEnumerator(StorageEntry root)
            {
                this.root = root;
                Reset();
            }

            public void Reset()
            {
                // Takes a fresh sorted snapshot of the children, so entries added later are seen
                // only after another Reset.
                childrenEnumerator = root.Childs.GetEnumerator();
                if (childrenEnumerator.MoveNext())
                {
                    currentChild = (CompoundEntry)childrenEnumerator.Current;
                    childEnumerator = currentChild.GetEnumerator();
                }
                atStart = true;
            }

            public object Current
            {
                get
                {
                    return current;
                }
            }

            public bool MoveNext()
            {
                // The first call always yields the storage itself, even when it has no children.
                if (atStart)
                {
                    atStart = false;
                    current = root;
                    return true;
                }
                if (childEnumerator != null && childEnumerator.MoveNext())
                {
                    current = childEnumerator.Current;
                    return true;
                }
                // Moves on to the next child and returns its first item; a child whose enumerator
                // yields nothing is skipped.
                while (childrenEnumerator.MoveNext())
                {
                    currentChild = (CompoundEntry)childrenEnumerator.Current;
                    childEnumerator = currentChild.GetEnumerator();
                    if (childEnumerator.MoveNext())
                    {
                        current = childEnumerator.Current;
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
