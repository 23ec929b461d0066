/*
 * Writes a diagnostic log of the loaded assemblies when a gclm/log folder exists under GCFolder.
 * IsEnabled checks for that folder once and caches the answer. Write creates a file named after
 * the time in that folder. It records the product and the entry, calling and executing assemblies,
 * then lists each loaded assembly's modules and its license resources in Base64. GCFolder must be
 * set before either call, because Path.Combine throws on null.
 */
using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class LicenseLogger
	{
		public static string GCFolder;
		/// <summary>
		/// Stays null until the first IsEnabled call; after that, creating or deleting the folder
		/// is not noticed.
		/// </summary>
		private static bool? isEnabled;

		public static bool IsEnabled()
		{
			if (!isEnabled.HasValue)
			{
				var txt = Path.Combine(GCFolder, "gclm", "log");
				isEnabled = Directory.Exists(txt);
			}

			return isEnabled.Value;
		}

		public static void Write(LicensedProduct content)
		{
			// Write does not check IsEnabled itself. The name has second precision, and
			// File.CreateText overwrites, so two writes within the same second leave one file.
			var sw = File.CreateText(Path.Combine(GCFolder, "gclm", "log", $"{DateTime.Now:yyMMddHHmmss}.log"));

			sw.WriteLine($"Product: {content.Name}, {content.Version}, {content.Guid}");
			sw.WriteLine($"Entry Assembly: {GetAssemblyName(Assembly.GetEntryAssembly())}");
			sw.WriteLine($"Calling Assembly: {GetAssemblyName(Assembly.GetCallingAssembly())}");
			sw.WriteLine($"Executing Assembly: {GetAssemblyName(Assembly.GetExecutingAssembly())}");
			sw.WriteLine(new string('-', 80));

			foreach (var i in AppDomain.CurrentDomain.GetAssemblies())
			{
				WriteAssembly(sw, i);
			}

			sw.Close();
		}

		private static void WriteAssembly(StreamWriter sw, Assembly assembly)
		{
			// An exception for one assembly is written into the log, and the listing goes on with
			// the remaining assemblies.
			try
			{
				sw.WriteLine("- " + assembly.GetName().ToString());
				if (assembly.IsDynamic)
				{
					sw.WriteLine("  - [Dynamic]");
					return;
				}

				sw.WriteLine("  - Modules");
				foreach (var i in assembly.Modules)
				{
					sw.WriteLine($"    - {i.Name}({i.ScopeName})");
				}

				sw.WriteLine("  - Resources");
				var names = assembly.GetManifestResourceNames();
				foreach (var i in names)
				{
					// Only resources ending in .gclicx or .licenses, compared without case, are
					// dumped with their contents.
					if (i.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase)
					 || i.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
					{
						sw.WriteLine($"    - {i}= {GetResource(assembly, i)}");
					}
				}
			}
			catch (Exception ex)
			{
				sw.WriteLine("- Exception:" + ex.GetType());
				sw.WriteLine(ex.Message);
				sw.WriteLine(ex.StackTrace);
			}
		}

		private static string GetAssemblyName(Assembly assembly)
		{
			if (assembly == null)
			{
				return "[null]";
			}

			return assembly.GetName().ToString();
		}

		private static string GetResource(Assembly assembly, string name)
		{
			var ms = assembly.GetManifestResourceStream(name);
			using (var br = new BinaryReader(ms))
			{
				// The whole resource is read in one call, with its length cast to int.
				return Convert.ToBase64String(br.ReadBytes((int)ms.Length));
			}
		}
	}
}
