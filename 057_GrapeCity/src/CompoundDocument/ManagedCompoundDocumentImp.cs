using System;
using System.Collections.Generic;
using System.IO;
using NPOI.POIFS.FileSystem;

namespace GrapeCity.CompoundDocument
{
	/// <summary>
	/// Managed compound document implementation over NPOI's POIFS file system (the compound file
	/// package SpreadBuilder's PoiCompoundStorage writes with): a file is read whole on open; streams
	/// are memory streams whose bytes go into the file system when the root is written, by Close
	/// (storages made for or opened from a file) or WriteToStream.
	/// </summary>
	internal sealed class ManagedCompoundDocumentImp : CompoundDocumentImp
	{
		public override IStorage CreateStorage(string filename)
		{
			return new ManagedStorage(new NPOIFSFileSystem(), filename, false);
		}

		public override IStorage CreateStorage()
		{
			return new ManagedStorage(new NPOIFSFileSystem(), null, false);
		}

		public override IStorage OpenStorage(string filename)
		{
			return OpenStorage(filename, false);
		}

		public override IStorage OpenStorage(Stream inputStream)
		{
			return new ManagedStorage(new NPOIFSFileSystem(inputStream), null, false);
		}

		public override IStorage OpenStorage(string filename, bool readOnly)
		{
			using (MemoryStream data = new MemoryStream(File.ReadAllBytes(filename)))
			{
				return new ManagedStorage(new NPOIFSFileSystem(data), filename, readOnly);
			}
		}

		/// <summary>One storage: the root or a sub-storage (directory) of the file system.</summary>
		private sealed class ManagedStorage : IStorage
		{
			private readonly NPOIFSFileSystem fileSystem;
			private readonly DirectoryNode directory;
			private readonly string filename;
			private readonly bool readOnly;
			private readonly Dictionary<string, MemoryStream> streams = new Dictionary<string, MemoryStream>();
			private readonly Dictionary<string, ManagedStorage> storages = new Dictionary<string, ManagedStorage>();

			public ManagedStorage(NPOIFSFileSystem fileSystem, string filename, bool readOnly)
				: this(fileSystem, fileSystem.Root, filename, readOnly)
			{
			}

			private ManagedStorage(NPOIFSFileSystem fileSystem, DirectoryNode directory, string filename, bool readOnly)
			{
				this.fileSystem = fileSystem;
				this.directory = directory;
				this.filename = filename;
				this.readOnly = readOnly;
			}

			private bool IsRoot
			{
				get { return directory == fileSystem.Root; }
			}

			public Stream CreateStream(string name)
			{
				if (streams.ContainsKey(name) || directory.HasEntry(name))
					throw new IOException("Stream " + name + " already exists.");
				MemoryStream stream = new MemoryStream();
				streams.Add(name, stream);
				return stream;
			}

			public Stream OpenStream(string name)
			{
				return OpenStream(name, readOnly);
			}

			public Stream OpenStream(string name, bool readOnly)
			{
				MemoryStream stream;
				if (!streams.TryGetValue(name, out stream))
				{
					DocumentEntry entry = directory.HasEntry(name) ? directory.GetEntry(name) as DocumentEntry : null;
					if (entry == null)
						throw new FileNotFoundException("Stream " + name + " was not found.", name);
					byte[] data = new byte[entry.Size];
					using (DocumentInputStream input = directory.CreateDocumentInputStream(entry))
					{
						int read = 0;
						while (read < data.Length)
						{
							int count = input.Read(data, read, data.Length - read);
							if (count <= 0)
								break;
							read += count;
						}
					}
					stream = new MemoryStream();
					stream.Write(data, 0, data.Length);
					if (!readOnly)
						streams.Add(name, stream);
				}
				stream.Position = 0;
				return stream;
			}

			public IStorage CreateStorage(string name)
			{
				if (streams.ContainsKey(name) || directory.HasEntry(name))
					throw new IOException("Storage " + name + " already exists.");
				ManagedStorage storage = new ManagedStorage(fileSystem, (DirectoryNode)directory.CreateDirectory(name), null, readOnly);
				storages.Add(name, storage);
				return storage;
			}

			public IStorage OpenStorage(string name)
			{
				return OpenStorage(name, readOnly);
			}

			public IStorage OpenStorage(string name, bool readOnly)
			{
				ManagedStorage storage;
				if (storages.TryGetValue(name, out storage))
					return storage;
				DirectoryNode node = directory.HasEntry(name) ? directory.GetEntry(name) as DirectoryNode : null;
				if (node == null)
					throw new DirectoryNotFoundException("Storage " + name + " was not found.");
				storage = new ManagedStorage(fileSystem, node, null, readOnly);
				storages.Add(name, storage);
				return storage;
			}

			public string[] GetStreams()
			{
				List<string> names = new List<string>();
				foreach (Entry entry in directory)
				{
					if (entry.IsDocumentEntry)
						names.Add(entry.Name);
				}
				foreach (string name in streams.Keys)
				{
					if (!names.Contains(name))
						names.Add(name);
				}
				return names.ToArray();
			}

			public string[] GetStorages()
			{
				List<string> names = new List<string>();
				foreach (Entry entry in directory)
				{
					if (entry.IsDirectoryEntry)
						names.Add(entry.Name);
				}
				return names.ToArray();
			}

			/// <summary>
			/// A root storage made for, or opened (not read-only) from, a file is written back to it.
			/// </summary>
			public void Close()
			{
				if (IsRoot && filename != null && !readOnly)
				{
					using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
					{
						WriteToStream(stream);
					}
				}
			}

			public void WriteToStream(Stream stream)
			{
				if (!IsRoot)
					throw new NotSupportedException();
				Flush();
				fileSystem.WriteFileSystem(stream);
			}

			private void Flush()
			{
				foreach (KeyValuePair<string, MemoryStream> item in streams)
				{
					using (MemoryStream data = new MemoryStream(item.Value.ToArray()))
					{
						directory.CreateOrUpdateDocument(item.Key, data);
					}
				}
				foreach (ManagedStorage storage in storages.Values)
					storage.Flush();
			}

			public void Dispose()
			{
			}
		}
	}
}
