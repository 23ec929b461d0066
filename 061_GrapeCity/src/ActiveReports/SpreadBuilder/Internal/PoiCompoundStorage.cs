/*
 * Builds a compound file through NPOI by buffering every stream in memory and writing nothing
 * until WriteToStream is called on the root. The root and each nested PoiDirectoryStorage keep
 * their own maps from name to MemoryStream. Nested storages at any depth are registered in one
 * list owned by the root. WriteToStream turns the root's streams into documents, asks each
 * registered storage to Push its streams into its directory node, and then serializes the whole
 * file system.
 */
using NPOI.POIFS.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using StreamEntry = System.Collections.Generic.KeyValuePair<string, System.IO.MemoryStream>;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal sealed class PoiCompoundStorage : CompoundStorage, IDisposable
    {
        private readonly NPOIFSFileSystem fileSystem = new NPOIFSFileSystem();
        private readonly IDictionary<string, MemoryStream> streams = new Dictionary<string, MemoryStream>();
        /// <summary>
        /// Passed to every PoiDirectoryStorage created below the root, so one pass over this list
        /// reaches storages at all depths.
        /// </summary>
        private readonly IList<PoiDirectoryStorage> storages = new List<PoiDirectoryStorage>();

        public void Dispose()
        {
        }

        public Stream CreateStream(string name)
        {
            MemoryStream stream = new MemoryStream();
            // Reusing a name replaces the earlier buffer, so only the last stream created under
            // that name gets written.
            streams[name] = stream;
            return stream;
        }

        public CompoundStorage CreateStorage(string name)
        {
            PoiDirectoryStorage storage = new PoiDirectoryStorage((DirectoryNode)fileSystem.CreateDirectory(name), storages);
            storages.Add(storage);
            return storage;
        }

        public void WriteToStream(Stream stream)
        {
            foreach (StreamEntry item in streams)
            {
                // Rewinds the buffer so the document receives its full contents rather than
                // starting from the end position left by the caller's writes.
                item.Value.Position = 0;
                fileSystem.CreateDocument(item.Value, item.Key);
            }
            streams.Clear();
            foreach (PoiDirectoryStorage item in storages)
                item.Push();
            storages.Clear();
            fileSystem.WriteFileSystem(stream);
        }

        private sealed class PoiDirectoryStorage : CompoundStorage, IDisposable
        {
            private readonly DirectoryNode directory;
            private readonly IDictionary<string, MemoryStream> streams = new Dictionary<string, MemoryStream>();
            private readonly IList<PoiDirectoryStorage> storages;

            public PoiDirectoryStorage(DirectoryNode dir, IList<PoiDirectoryStorage> storages)
            {
                directory = dir;
                this.storages = storages;
            }

            public void Dispose()
            {
            }

            public Stream CreateStream(string name)
            {
                MemoryStream stream = new MemoryStream();
                streams[name] = stream;
                return stream;
            }

            public CompoundStorage CreateStorage(string name) 
            {
                PoiDirectoryStorage storage = new PoiDirectoryStorage((DirectoryNode)directory.CreateDirectory(name), storages);
                storages.Add(storage);
                return storage;
            }

            public void WriteToStream(Stream stream)
            {
                // Only the root serializes; a nested storage's streams reach the output through
                // Push.
                throw new System.NotSupportedException();
            }

            public void Push()
            {
                foreach (StreamEntry item in streams)
                {
                    item.Value.Position = 0;
                    // Same rewind as in the root, so each buffer is copied into its directory from
                    // the first byte.
                    directory.CreateDocument(item.Key, item.Value);
                }
                streams.Clear();
            }
        }
    }
}
