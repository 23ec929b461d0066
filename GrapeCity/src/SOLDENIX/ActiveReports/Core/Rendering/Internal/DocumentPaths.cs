/*
 * Exposes the current working directory as a DirectoryInfo and as a file URI with forward slashes
 * and a trailing slash.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal class DocumentPaths {
		public static DirectoryInfo DocumentDirectory => new DirectoryInfo(Directory.GetCurrentDirectory());

		public static Uri DocumentDirectoryUri {
			get {
				string currDir = DocumentDirectory.FullName + "/";
				currDir = "file://" + currDir.Replace("\\", "/");
				return new Uri(currDir);
			}
		}
	}
}
