/*
 * Loads a compiled report type into the default context, runs it into memory and writes the result
 * to standard output as a length-prefixed binary stream. The custom context is attached to the
 * default context's Resolving event only while Export runs, so dependencies the default context
 * cannot find are looked up next to the report assembly. The report type must have a parameterless
 * constructor. Errors are written to standard error as a chain of messages and rethrown, which
 * keeps standard output for the payload alone.
 */
using System;
using System.Runtime.Loader;
using System.Reflection;
using System.IO;
using System.Text;

namespace PreviewGeneratorCore
{
    public static class ExportToRdf
    {
        public static void Export(string assemblyPath, string reportName)
        {
            var assemblyDir = Path.GetDirectoryName(assemblyPath);
            var customLoadContext = new CustomAssemblyLoadContext(assemblyDir);
            AssemblyLoadContext.Default.Resolving += customLoadContext.ResolveForDefaultContext;

            try
            {
                Type reportType;
                object? reportInstance;
                MethodInfo? runReportMethod;

                try
                {
                    // GetType returns null rather than throwing for an unknown full name, hence
                    // the explicit check.
                    reportType = AssemblyLoadContext.Default.LoadFromAssemblyPath(assemblyPath).GetType(reportName);
                    if (reportType == null)
                    {
                        throw new Exception($"Report {reportName} not found");
                    }

                    if (reportType.GetConstructor(Type.EmptyTypes) == null)
                    {
                        throw new MissingMethodException($"Report {reportName} does not have a parameterless constructor");
                    }

                    reportInstance = Activator.CreateInstance(reportType);
                    // With no public RunAndSaveDocument(Stream) this is null, the invoke below is
                    // skipped and a zero-length document is written.
                    runReportMethod = reportType.GetMethod("RunAndSaveDocument", new[] { typeof(Stream) });
                }
                catch (Exception ex)
                {
                    PrintExceptionDetails(ex);
                    throw;
                }

                #pragma warning disable CA1416
                // Output layout: a 4-byte little-endian length, the document bytes, another 4-byte
                // length, then the printer-setting bytes. For example, a 1000-byte document with
                // no settings gives 4 + 1000 + 4 = 1008 bytes. leaveOpen keeps standard output
                // open until its own using block ends.
                using (var cinStream = Console.OpenStandardOutput())
                using (var bw = new BinaryWriter(cinStream, Encoding.UTF8, leaveOpen: true))
                using (var msDoc = new MemoryStream())
                {
                    try
                    {
                        // Exceptions thrown by the report arrive wrapped by Invoke, so the printed
                        // chain shows the report's own error as #1.
                        runReportMethod?.Invoke(reportInstance, new object[] { msDoc });
                        msDoc.Flush();
                    }
                    catch (Exception ex)
                    {
                        PrintExceptionDetails(ex);
                        throw;
                    }

                    msDoc.Position = 0;
                    bw.Write((int)msDoc.Length);
                    msDoc.CopyTo(cinStream);

                    var printerSettingsProperty = reportType.GetProperty("PrinterSettings");
                    // A missing property and a value that is not a byte array both yield an empty
                    // array, which is written as length 0.
                    byte[] printerSettings = printerSettingsProperty?.GetValue(reportInstance) as byte[] ?? Array.Empty<byte>();
                    bw.Write(printerSettings.Length);
                    bw.Write(printerSettings);
                    bw.Flush();
                }
                #pragma warning restore CA1416
            }
            finally
            {
                // Detaching here stops later loads in the default context from searching this
                // report's folder.
                AssemblyLoadContext.Default.Resolving -= customLoadContext.ResolveForDefaultContext;
            }
        }

        private static void PrintExceptionDetails(Exception ex)
        {
            // Walks the exception chain, numbering levels from 0 for the outermost.
            Console.OutputEncoding = Encoding.UTF8;
            Exception? e = ex;
            int idx = 0;

            while (e != null)
            {
                Console.Error.WriteLine($"Exception #{idx}: {e.Message}");
                Console.Error.WriteLine($"Type: {e.GetType().FullName}");
                Console.Error.WriteLine("---");
                e = e.InnerException;
                idx++;
            }
        }
    }
}
