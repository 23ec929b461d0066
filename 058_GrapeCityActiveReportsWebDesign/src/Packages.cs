/*
 * Finds the NuGet packages shipped beside this assembly, or those in the NuGet registry location
 * when that folder is missing, and picks out the viewer, designer and web-design packages by name.
 * The static constructor parses each .nupkg file name into a PackageInfo and keeps the matching
 * ones. Fields for packages that are not found stay at their default value.
 */
using System.IO;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Web.Design
{
	public static class Packages
	{
		public static readonly string GcDocPrefix = "DS.Documents";
		public static readonly PackageInfo WebViewer;
		public static readonly PackageInfo WebDesigner;
		public static readonly PackageInfo ArWebDesign;

		static Packages()
		{
			var ownPath = typeof(Packages).Assembly.Location;
			var packagesDir = Path.Combine(Path.GetDirectoryName(ownPath), "Packages");
			if (!Directory.Exists(packagesDir)) // on build time
			{
				if (!NuGetHelper.IsNugetRegistryExists(out packagesDir))
				{
					return;
				}
			}
			
			// Matching ignores case, and a later file with the same name overwrites an earlier
			// match.
			var files = Directory.GetFiles(packagesDir, "*.nupkg", SearchOption.AllDirectories)
				.Select(x => new PackageInfo(Path.GetFileName(x)))
				.ToArray();
			foreach (var info in files)
			{
				// Uses the first dot-separated part of this assembly's full name as the prefix of
				// the designer package name.
				var search = Assembly.GetExecutingAssembly().FullName.Split('.')[0];

				var lowerName = info.Name.ToLowerInvariant();

				if (lowerName == "SOLDENIX.ActiveReports.Web".ToLowerInvariant()) WebViewer = info;
				if (lowerName == "SOLDENIX.ActiveReports.Web.Design".ToLowerInvariant() ||
						lowerName == "SOLDENIX.ActiveReports.Web.Design.VS2022".ToLowerInvariant())
					ArWebDesign = info;
				if (lowerName == "{0}.ActiveReports.Aspnet.Designer".Fmt(search).ToLowerInvariant()) WebDesigner = info;
			}
		}

		public struct PackageInfo
		{
			public readonly string Name;
			public readonly string Version;
			public readonly string LangSuffix;
			public readonly string AssemblyVersion;

			public PackageInfo(string fileName)
			{
				var clearName = fileName.Substring(0, fileName.Length - 6);

				var lastDot = clearName.LastIndexOf('.');
				var beforeVer1Dot = clearName.LastIndexOf('.', lastDot - 1);
				var beforeVer2Dot = clearName.LastIndexOf('.', beforeVer1Dot - 1);
				var beforeVer3Dot = clearName.LastIndexOf('.', beforeVer2Dot - 1);
				var nameEnd = beforeVer3Dot;
                
				if (beforeVer3Dot > 0)
				{
					var testStr = clearName.Substring(beforeVer3Dot + 1, beforeVer2Dot - beforeVer3Dot - 1);
					if (!int.TryParse(testStr, out var testVal))
					{
						nameEnd = beforeVer2Dot;
					}
				}
				else
				{
					nameEnd = beforeVer2Dot;
				}

				Version = clearName.Substring(nameEnd + 1);
				var nameLength = clearName.Length - Version.Length - 1;

				var langSuffix = "";
				var shortName = clearName.Substring(0, nameLength);
				if (shortName.EndsWith(".ja"))
				{
					langSuffix = "ja";
					shortName = shortName.Substring(0, shortName.Length - 3);
				}

				LangSuffix = langSuffix;
				Name = shortName;

				var baseVersion = Version.Split('-')[0];
				AssemblyVersion = baseVersion.Split('.').Length < 4 ? baseVersion + ".0" : baseVersion;
			}
		}
	}
}
