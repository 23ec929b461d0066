/*
 * Runs inside the child domain created by ExportToRdf.Export, where the caller receives it as a
 * proxy because it derives from MarshalByRefObject. It loads the report assembly, builds the
 * report through its parameterless constructor, renders it into memory, and writes the result plus
 * any printer settings to standard output as length-prefixed binary blocks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace PreviewGenerator
{
	public class ReportRunner : MarshalByRefObject
	{
		public void RunAndSave(string assemblyPath, string reportName)
		{
			var probingDirs = new[]
			{
				Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				Path.GetDirectoryName(assemblyPath)
			};

			// Resolves a missing dependency by its simple name as a .dll, looking first beside
			// this runner and then beside the report assembly; returning null lets the load fail
			// as usual.
			ResolveEventHandler resolveHandler = (_, args) =>
			{
				var requestedName = new AssemblyName(args.Name).Name;

				foreach (var dir in probingDirs)
				{
					var candidate = Path.Combine(dir, requestedName + ".dll");
					if (File.Exists(candidate))
						return Assembly.LoadFrom(candidate);
				}

				return null;
			};

			AppDomain.CurrentDomain.AssemblyResolve += resolveHandler;

			object reportInstance = null;
			MethodInfo method = null;
			Type reportType = null;

			try
			{
				var assembly = Assembly.LoadFrom(assemblyPath);
				reportType = assembly.GetType(reportName);

				if (reportType == null)
					throw new Exception("Report " + reportName + " not found");

				var ctor = reportType.GetConstructor(Type.EmptyTypes);
				if (ctor == null)
					throw new MissingMethodException("Report " + reportName + " does not have a parameterless constructor");

				reportInstance = Activator.CreateInstance(reportType);
				method = reportType.GetMethod("RunAndSaveDocument", new[] { typeof(Stream) });
			}
			catch (Exception ex)
			{
				PrintExceptionDetails(ex);
				throw;
			}
			finally
			{
				// The handler is removed once loading ends, so any resolution during rendering
				// falls back to default probing.
				AppDomain.CurrentDomain.AssemblyResolve -= resolveHandler;
			}

			using (var consoleStream = Console.OpenStandardOutput())
			using (var writer = new BinaryWriter(consoleStream, Encoding.UTF8, leaveOpen: true))
			using (var pdfBytes = new MemoryStream())
			{
				try
				{
					method?.Invoke(reportInstance, new object[] { pdfBytes });
					pdfBytes.Flush();
				}
				catch (Exception ex)
				{
					PrintExceptionDetails(ex);
					throw;
				}

				var pdfArray = pdfBytes.ToArray();
				// Output layout is a 4-byte little-endian length, the rendered bytes, then a
				// second length and the PrinterSettings bytes; a missing or non-byte-array
				// property writes a length of 0.
				writer.Write(pdfArray.Length);
				consoleStream.Write(pdfArray, 0, pdfArray.Length);

				var printerSettings = reportType.GetProperty("PrinterSettings")?.GetValue(reportInstance) as byte[] ?? Array.Empty<byte>();
				
				writer.Write(printerSettings.Length);
				writer.Write(printerSettings);
				writer.Flush();
			}
		}

		private static void PrintExceptionDetails(Exception ex)
		{
			var current = ex;
			var i = 0;

			while (current != null)
			{
				Console.Error.WriteLine($"Exception #{i}: {current.Message}");
				Console.Error.WriteLine("Type: " + current.GetType().FullName);
				Console.Error.WriteLine("---");
				current = current.InnerException;
				i++;
			}
		}
	}
}
