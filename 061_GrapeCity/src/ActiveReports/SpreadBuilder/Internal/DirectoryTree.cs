/*
 * Holds one storage level in memory: subfolders and file contents keyed by name, nesting to any
 * depth, as filled and read by CompoundFileStorage.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	internal class DirectoryTree
	{
		public Dictionary<string, DirectoryTree> Folders
		{
			get
			{
				return folders;
			}
		}

		public Dictionary<string, byte[]> Files
		{
			get
			{
				return files;
			}
		}

		private readonly Dictionary<string, DirectoryTree> folders =
			new Dictionary<string, DirectoryTree>();

		private readonly Dictionary<string, byte[]> files =
			new Dictionary<string, byte[]>();
	} // EOC
} // EON
