/*
 * Runs one report type, found by name in a given assembly, and writes its output to standard
 * output as a length-prefixed binary stream. Export roots a load context at the assembly's folder
 * and creates the type through its parameterless constructor. It calls the type's
 * RunAndSaveDocument(Stream) into a memory buffer, then writes the buffer followed by the report's
 * PrinterSettings bytes. Failures are printed to standard error with their inner exceptions and
 * rethrown.
 */
using System.Reflection;
using System.Runtime.Loader;
using System.Text;

namespace PreviewGeneratorCore;

public static class ExportToRdf
{
    private static Type? GetReportType(AssemblyLoadContext loadContext, string assemblyPath, string reportName)
    {
        var assembly = loadContext.LoadFromAssemblyPath(assemblyPath);
        Type? reportType = null;

        try
        {
            // Any exception here is swallowed, so a failed lookup and a missing type both return
            // null.
            reportType = assembly.GetType(reportName);
        }
        catch (Exception)
        {
        }

        return reportType;
    }

    private static AssemblyLoadContext CreateLoadContext(string assemblyPath)
    {
        return new CustomAssemblyLoadContext(Path.GetDirectoryName(assemblyPath));
    }

    public static void Export(string assemblyPath, string reportName)
    {
        var loadContext = CreateLoadContext(assemblyPath);

        Type reportType;
        object report;
        var methodInfo = default(MethodInfo);

        try
        {
            reportType = GetReportType(loadContext, assemblyPath, reportName)
                         ?? throw new Exception($"Report {reportName} not found");

            if (reportType.GetConstructor(Type.EmptyTypes) == null)
            {
                throw new MissingMethodException($"Report {reportName} does not have a parameterless constructor");
            }

            report = Activator.CreateInstance(reportType);
            // Without a public method of this signature, methodInfo stays null, nothing is invoked
            // and the document length written is 0.
            methodInfo = reportType.GetMethod("RunAndSaveDocument", [typeof(Stream)]);
        }
        catch (Exception ex)
        {
            PrintExceptionDetails(ex);
            throw;
        }

        using var stdOut = Console.OpenStandardOutput();
        // leaveOpen keeps stdOut usable for the direct copy below; each length is written as a
        // 4-byte little-endian int.
        using var writer = new BinaryWriter(stdOut, Encoding.UTF8, leaveOpen: true);

        using var tempBuffer = new MemoryStream();
        try
        {
            // Exceptions thrown by the report arrive wrapped in TargetInvocationException, so the
            // printed chain shows the report's own error as exception #1.
            methodInfo?.Invoke(report, new object[] { tempBuffer });
            tempBuffer.Flush();
        }
        catch (Exception ex)
        {
            PrintExceptionDetails(ex);
            throw;
        }

        tempBuffer.Position = 0;

        // Output format:
        // [documentLength]
        writer.Write((int)tempBuffer.Length);
        tempBuffer.CopyTo(stdOut);

        // [defaultPrinterSettingsLength][defaultPrinterSettingsData]
        var defaultPS = reportType.GetProperty("PrinterSettings")?.GetValue(report) as byte[] ?? [];
        writer.Write(defaultPS.Length);
        writer.Write(defaultPS);

        writer.Flush();
    }

    private static void PrintExceptionDetails(Exception ex)
    {
        Exception currentException = ex;
        int index = 0;

        while (currentException != null)
        {
            Console.Error.WriteLine($"Exception #{index}: {currentException.Message}");
            Console.Error.WriteLine("Type: " + currentException.GetType().FullName);
            Console.Error.WriteLine("---");


            currentException = currentException.InnerException;
            index++;
        }
    }
}
