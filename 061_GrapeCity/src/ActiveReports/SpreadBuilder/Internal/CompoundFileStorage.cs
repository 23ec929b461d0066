/*
 * Converts between a compound file and a DirectoryTree of named folders and byte-array files. Open
 * parses the whole stream with CompoundFileReader and rebuilds Drive from the root entry's
 * children; Save builds a fresh directory entry tree from Drive under a newly initialized
 * CompoundFile and passes it to CompoundFileWriter.
 */
using System.IO;
using GrapeCity.CompoundDocument.GcExcel;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	internal class CompoundFileStorage
	{
		public DirectoryTree Drive
		{
			get
			{
				return drive;
			}
		}

		private DirectoryTree drive = new DirectoryTree();

		/// <summary>
		/// Seek requires a seekable stream; Drive is replaced only after Read succeeds.
		/// </summary>
		public void Open(Stream ms)
		{
			ms.Seek(0, SeekOrigin.Begin);
			CompoundFileReader reader = new CompoundFileReader(ms);

			CompoundFile data = new CompoundFile();
			reader.Read(data);

			drive = new DirectoryTree();
			ReadDirectory(Drive, data.RootItem);
		}

		public void Save(Stream ms)
		{
			CompoundFile data = CompoundFile.CreateAndInitialize();
			BuildEntries(Drive, data.RootItem);

			CompoundFileWriter writer = new CompoundFileWriter(ms);
			writer.Write(data);
		}

		/// <summary>
		/// Storages become subfolders, recursively, and streams become files; other object types
		/// are skipped. Dictionary.Add throws when two siblings share a name.
		/// </summary>
		private static void ReadDirectory(DirectoryTree directory, DirectoryEntry item)
		{
			foreach (DirectoryEntry child in item.Children)
			{
				if (child.ObjectType == FatObjectType.StorageObject)
				{
					DirectoryTree dir = new DirectoryTree();
					directory.Folders.Add(child.Name, dir);
					ReadDirectory(dir, child);
				}
				else
				{
					if (child.ObjectType == FatObjectType.StreamObject)
						directory.Files.Add(child.Name, child.Stream);
				}
			}
		}

		/// <summary>
		/// Subfolders, each with its whole subtree, are added before files, so storages precede
		/// streams in every Children list.
		/// </summary>
		private static void BuildEntries(DirectoryTree directory, DirectoryEntry item)
		{
			AddFolders(directory, item);

			AddFiles(directory, item);
		}

		private static void AddFolders(DirectoryTree directory, DirectoryEntry item)
		{
			foreach (var folder in directory.Folders)
			{
				DirectoryEntry olecfbItem = new DirectoryEntry()
				{
					Name = folder.Key,
					ObjectType = FatObjectType.StorageObject,
					Stream = null,
					StreamSize = 0,
					Parent = item
				};
				item.Children.Add(olecfbItem);
				BuildEntries(folder.Value, olecfbItem);
			}
		}

		private static void AddFiles(DirectoryTree directory, DirectoryEntry item)
		{
			foreach (var file in directory.Files)
			{
				// A null byte array becomes a stream of size zero.
				DirectoryEntry olecfbItem = new DirectoryEntry()
				{
					Name = file.Key,
					ObjectType = FatObjectType.StreamObject,
					Stream = file.Value,
					StreamSize = file.Value == null ? 0 : file.Value.Length,
					Parent = item
				};
				item.Children.Add(olecfbItem);
			}
		}
	} // EOC
} // EON
