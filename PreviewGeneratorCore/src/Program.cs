/*
 * Entry point: checks for exactly two arguments, the report assembly path and the report type's
 * full name, then runs the export and turns the outcome into an exit code: 1 for bad arguments, -1
 * for any exception, 0 for success.
 */
using System;
using System.Text;

namespace PreviewGeneratorCore
{
    public class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            void PrintExceptionDetails(System.Exception ex)
            {
                System.Exception? e = ex;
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

            // Registers the code-page encodings, which .NET Core does not include by default, so
            // later lookups through Encoding.GetEncoding can find them.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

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
            }
            catch (Exception ex)
            {
                // The chain goes to standard error, since standard output carries only the export
                // data.
                PrintExceptionDetails(ex);
                return -1;
            }

            return 0;
        }
    }
}
