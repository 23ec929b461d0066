/*
 * Command-line entry point: expects exactly an assembly path and a report type name, returning 1
 * for a wrong argument count, -1 if the export throws, and 0 on success.
 */
using System;

namespace PreviewGenerator
{
	public class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("Invalid arguments");
				Console.Error.WriteLine("Usage: PreviewGenerator.exe <assemblyPath> <reportFullName>");
				return 1;
			}

			var assemblyPath = args[0];
			var reportFullName = args[1];

			try
			{
				ExportToRdf.Export(assemblyPath, reportFullName);
				return 0;
			}
			catch
			{
				return -1;
			}
		}
	}
}
