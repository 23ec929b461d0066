/*
 * Command-line entry point: it checks for exactly two arguments, an assembly path and a report
 * type's full name, and passes them to the RDF export.
 */
using System.Text;

namespace PreviewGeneratorCore;

public class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        void PrintExceptionDetails(Exception ex)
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

        // Registering this provider makes legacy code page encodings such as Windows-1252
        // available, which .NET does not offer by default.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); // Fixes access to some encodings

        if (args.Length != 2)
        {
            Console.Error.WriteLine("Invalid arguments");
            Console.Error.WriteLine("Usage: PreviewGeneratorCore.exe <assemblyPath> <reportFullName>");
            return 1;
        }

        var assemblyPath = args[0];
        var reportName = args[1];

        try
        {
            ExportToRdf.Export(assemblyPath, reportName);
            return 0;
        }
        catch (Exception ex)
        {
            PrintExceptionDetails(ex);
            // Exit codes are 0 on success, 1 for a wrong argument count, and -1 for any export
            // failure once its exception chain is printed to standard error.
            return -1;
        }
    }
}
