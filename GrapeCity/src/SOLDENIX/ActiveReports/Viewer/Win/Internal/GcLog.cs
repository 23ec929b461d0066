/*
 * Writes a diagnostic snapshot of loaded assemblies, but only when a 'gclm/log' directory exists
 * under GCFolder. GCFolder must be set before IsEnabled or Write is called; RunTimeLicense in
 * LicenseProvider2 sets it and checks IsEnabled first. Each Write call creates one timestamped
 * log. The log lists the product, the entry, calling and executing assemblies, and each loaded
 * assembly's modules and the base64 content of its .gclicx and .licenses resources.
 */
using System;
using System.Reflection;
using System.IO;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal static class GcLog
	{
		/// <summary>
		/// The directory check is cached after the first call, so a log folder created later is
		/// ignored until the process restarts.
		/// </summary>
		private static bool? isEnabled = default(bool?);

		public static string GCFolder;

		public static bool IsEnabled()
		{
			if (!isEnabled.HasValue)
			{
				string path = System.IO.Path.Combine(GCFolder, "gclm", "log");
				isEnabled = System.IO.Directory.Exists(path);
			}
			return isEnabled.Value;
		}

		public static void Write(LicensedComponentBase product)
		{
			// The file name has one-second resolution, so a second write within the same second
			// targets the same name and File.CreateText replaces the earlier log.
			StreamWriter streamWriter = File.CreateText(System.IO.Path.Combine(GCFolder, "gclm", "log", string.Format("{0:yyMMddHHmmss}.log", DateTime.Now)));
			streamWriter.WriteLine(string.Format("Product: {0}, {1}, {2}", product.Name, product.Version, product.Guid));
			streamWriter.WriteLine(string.Format("Entry Assembly: {0}", GetAssemblyName(Assembly.GetEntryAssembly())));
			streamWriter.WriteLine(string.Format("Calling Assembly: {0}", GetAssemblyName(Assembly.GetCallingAssembly())));
			streamWriter.WriteLine(string.Format("Executing Assembly: {0}", GetAssemblyName(Assembly.GetExecutingAssembly())));
			streamWriter.WriteLine(new string('-', 80));
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				WriteAssembly(streamWriter, assembly);
			}
			streamWriter.Close();
		}

		private static void WriteAssembly(StreamWriter writer, Assembly assembly)
		{
			try
			{
				writer.WriteLine("- " + assembly.GetName()?.ToString());
				// Dynamic assemblies are marked rather than enumerated for modules and resources.
				if (!assembly.IsDynamic)
				{
					writer.WriteLine("  - Modules");
					foreach (Module module in assembly.Modules)
					{
						writer.WriteLine(string.Format("    - {0}({1})", module.Name, module.ScopeName));
					}
					writer.WriteLine("  - Resources");
					string[] manifestResourceNames = assembly.GetManifestResourceNames();
					for (int i = 0; i < manifestResourceNames.Length; i++)
					{
						string text = manifestResourceNames[i];
						// Only license-related resources are dumped, as base64, so binary content
						// stays on one text line.
						if (text.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase) || text.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
						{
							writer.WriteLine(string.Format("    - {0}= {1}", text, GetResource(assembly, text)));
						}
					}
				}
				else
				{
					writer.WriteLine("  - [Dynamic]");
				}
			}
			catch (Exception ex)
			{
				// A failure on one assembly is logged in place, so the loop in Write goes on to
				// the next assembly.
				writer.WriteLine("- Exception:" + ex.GetType()?.ToString());
				writer.WriteLine(ex.Message);
				writer.WriteLine(ex.StackTrace);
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
			Stream stream = assembly.GetManifestResourceStream(name);
			using (BinaryReader binaryReader = new BinaryReader(stream))
			{
				return Convert.ToBase64String(binaryReader.ReadBytes((int)stream.Length));
			}
		}
	}
}
