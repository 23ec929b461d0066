/*
 * Writes a diagnostic log of the licensing environment, but only when a log folder exists under
 * GCFolder. IsEnabled checks for that folder once and caches the answer, so GCFolder must be set
 * before the first call. Write creates one file that lists the product and the entry, calling and
 * executing assemblies. It then lists each loaded assembly with its modules and its license
 * resources.
 */
using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class LicenseLogger
	{
		public static string GCFolder;

		/// <summary>
		/// This is null until the first IsEnabled call, and after that it holds the cached answer
		/// for the rest of the process.
		/// </summary>
		private static bool? isEnabled;

		public static bool IsEnabled()
		{
			if (!isEnabled.HasValue)
			{
				var logFolder = Path.Combine(GCFolder, "gclm", "log");
				isEnabled = Directory.Exists(logFolder);
			}

			return isEnabled.Value;
		}

		public static void Write(LicenseProduct product)
		{
			// The file name is built from the current time to the second, so two writes within the
			// same second use the same name.
			var logFile = File.CreateText(Path.Combine(GCFolder, "gclm", "log", string.Format("{0:yyMMddHHmmss}.log", DateTime.Now)));
			
			logFile.WriteLine(string.Format("Product: {0}, {1}, {2}", product.Name, product.Version, product.Guid));
			logFile.WriteLine(string.Format("Entry Assembly: {0}", GetAssemblyName(Assembly.GetEntryAssembly())));
			logFile.WriteLine(string.Format("Calling Assembly: {0}", GetAssemblyName(Assembly.GetCallingAssembly())));
			logFile.WriteLine(string.Format("Executing Assembly: {0}", GetAssemblyName(Assembly.GetExecutingAssembly())));
			logFile.WriteLine(new string('-', 80));

			foreach(var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				WriteAssembly(logFile, assembly);
			}

			logFile.Close();
		}
		
		/// <summary>
		/// An error for one assembly is written into the log instead of being thrown, so the
		/// listing goes on with the next assembly.
		/// </summary>
		private static void WriteAssembly(StreamWriter logFile, Assembly assembly)
		{
			string[] names;
			try
			{
				logFile.WriteLine("- " + assembly.GetName());

				if (assembly.IsDynamic)
				{
					logFile.WriteLine("  - [Dynamic]");
					return;
				}

				logFile.WriteLine("  - Modules");
				foreach (var module in assembly.Modules)
				{
					logFile.WriteLine(string.Format("    - {0}({1})", module.Name, module.ScopeName));
				}

				logFile.WriteLine("  - Resources");
				names = assembly.GetManifestResourceNames();
				for (int i = 0; i < names.Length; i++)
				{
					var name = names[i];
					// Only license-related resources are written, as Base64 of their raw bytes.
					if (name.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
						logFile.WriteLine(string.Format("    - {0}= {1}", name, GetResource(assembly, name)));
				}
			}
			catch (Exception ex)
			{
				logFile.WriteLine("- Exception:" + ex.GetType());
				logFile.WriteLine(ex.Message);
				logFile.WriteLine(ex.StackTrace);
			}
		}

		private static string GetAssemblyName(Assembly assembly)
		{
			if (assembly == null)
				return "[null]";
			return assembly.GetName().ToString();
		}

		private static string GetResource(Assembly assesmbly, string name)
		{
			var stream = assesmbly.GetManifestResourceStream(name);
			using (var reader = new BinaryReader(stream))
				return Convert.ToBase64String(reader.ReadBytes((int)stream.Length));
		}
	}
}
