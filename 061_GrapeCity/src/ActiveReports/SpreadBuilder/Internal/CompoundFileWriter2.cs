/*
 * Builds a compound file in memory. Streams created at the root or in any nested storage are
 * buffered in MemoryStreams, while storages are added at once as DirectoryTree folders.
 * WriteToStream is the single save point: it copies the root buffers into the root drive, pushes
 * every storage writer's buffers into its folder, then saves the root. All nested writers share
 * the root's writer list, so one call flushes every level, and the buffers are cleared afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	/// <summary>
	/// Compound storage that buffers its streams in memory and
	/// saves them into a compound file.
	/// </summary>
	internal class CompoundFileWriter2 : CompoundStorage, IDisposable
	{
		#region fields

		private readonly CompoundFileStorage _root;
		private readonly IDictionary<string, MemoryStream> _fileStreams = new Dictionary<string, MemoryStream>();
		private readonly IList<CompoundFileWriter2.StorageWriter> _storages = new List<CompoundFileWriter2.StorageWriter>();

		#endregion fields

		#region constructors

		public CompoundFileWriter2()
		{
			_root = new CompoundFileStorage();
		}

		#endregion constructors

		#region IDisposable implementation

		public void Dispose()
		{
		}

		#endregion IDisposable implementation

		#region CompoundStorage implementation

		public Stream CreateStream(string name)
		{
			MemoryStream stream = new MemoryStream();
			// Reusing a name replaces the earlier buffer, so only the last stream created under
			// that name is written.
			_fileStreams[name] = stream;
			return stream;
		}

		public CompoundStorage CreateStorage(string name)
		{
			DirectoryTree storage = new DirectoryTree();
			_root.Drive.Folders.Add(name, storage);
			// The shared _storages list is passed down so that storages created inside this one
			// are also registered for the final push.
			var result = new CompoundFileWriter2.StorageWriter(storage, _storages);
			_storages.Add(result);
			return result;
		}

		public void WriteToStream(Stream stream)
		{
			foreach (var fileStream in _fileStreams)
			{
				_root.Drive.Files.Add(fileStream.Key, fileStream.Value.ToArray());
			}

			_fileStreams.Clear();

			foreach (var storage in _storages)
			{
				storage.Push();
			}

			_storages.Clear();

			// Saving happens last so that every buffered file has already been attached to its
			// folder.
			_root.Save(stream);
		}

		#endregion CompoundStorage implementation

		#region StorageWriter

		private sealed class StorageWriter : CompoundStorage, IDisposable
		{
			readonly DirectoryTree _storage;
			readonly IList<CompoundFileWriter2.StorageWriter> _storages;

			private readonly IDictionary<string, MemoryStream> _fileStreams = new Dictionary<string, MemoryStream>();

			public StorageWriter(DirectoryTree dir, IList<CompoundFileWriter2.StorageWriter> storages)
			{
				_storage = dir;
				_storages = storages;
			}

			#region CompoundStorage implementation
			public void Dispose()
			{
			}

			public Stream CreateStream(string name)
			{
				MemoryStream stream = new MemoryStream();
				_fileStreams[name] = stream;
				return stream;
			}

			public CompoundStorage CreateStorage(string name)
			{
				DirectoryTree storage = new DirectoryTree();
				_storage.Folders.Add(name, storage);
				var result = new StorageWriter(storage, _storages);
				_storages.Add(result);
				return result;
			}

			public void WriteToStream(Stream stream)
			{
				// Only the root writer can save; nested storages are written as part of its
				// WriteToStream.
				throw new NotSupportedException();
			}
			#endregion CompoundStorage implementation

			//save the data to the actual storage
			public void Push()
			{
				foreach (var fileStream in _fileStreams)
				{
					_storage.Files.Add(fileStream.Key, fileStream.Value.ToArray());
				}

				_fileStreams.Clear();
			}
		}

		#endregion StorageWriter
	}
}
