/*
 * Plain data holders for dependency information. Dependencies maps an outer string key to an inner
 * string-keyed set of Specification entries, and can also hold per-key PackageData and lists of
 * framework references. Each Specification records a version, assembly identity fields and its own
 * name-to-version map.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public class Dependencies
	{
		/// <summary>
		/// Starts empty, so entries can be added without a null check; Info and FrameworkReferences
		/// start null until assigned.
		/// </summary>
		public Dictionary<string, Dictionary<string, Specification>> Data { get; set; } = new Dictionary<string, Dictionary<string, Specification>>();
		public Dictionary<string, PackageData> Info { get; set; }
		public Dictionary<string, List<string>> FrameworkReferences { get; set; }
	}

	public class PackageData
	{
		public Dictionary<string, Dictionary<string, Specification>> PackageDependencies { get; set; }
	}

	public class Specification
	{
		public string Version { get; set; }
		public bool HaveDependencies { get; set; }
		public string PublicKeyToken { get; set; }
		public string AssemblyVersion { get; set; }
		public Dictionary<string, string> Dependencies { get; set; } = new Dictionary<string, string>();
	}
}
