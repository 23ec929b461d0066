/*
 * Describes one export format offered by the export dialog. Subclasses supply the file filter,
 * extension, option object and the export itself. The dialog shows DisplayName through ToString
 * and reads IsOneFileExport to decide whether to ask for a file or a folder. The static loaders
 * let subclasses pull in optional assemblies at run time and return null instead of throwing when
 * one is absent.
 */
using System.Reflection;
using GrapeCity.ActiveReports.Viewer.Win.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	
internal abstract class Export
{
	protected Export(ExportType exportType)
	{
		ExportType = exportType;
	}

	public abstract bool IsOneFileExport { get; }

	public ExportType ExportType { get; private set; }

	public abstract System.Collections.Generic.IList<string> FilteredProperties { get; }

	public string DisplayName { get; protected set; }

	public abstract string Filter { get; }

	public abstract string Extension { get; }

	public bool Enabled { get; protected set; }

	public abstract object ExportOptions { get; }

	public abstract void DoExport(IExportViewer viewer, string fileName);

	public override string ToString()
	{
		return DisplayName;
	}
		
	protected static Assembly LoadExcelMsAssembly()
	{
		try
		{
			return Assembly.Load("DocumentFormat.OpenXml, Version=3.0.1.0, Culture=neutral, PublicKeyToken=8fb06cb64d019a17");
		}
		catch (System.Exception)
		{
			try
			{
				return Assembly.LoadWithPartialName("DocumentFormat.OpenXml");
			}
			catch (System.Exception)
			{
			}
		}

		return null;
	}
	/// <summary>
	/// Tries the full name that AssemblyNames2 builds for name, then a partial-name load; any
	/// exception falls through, so null means neither load worked.
	/// </summary>
	protected static Assembly LoadAssembly(string name)
	{
		try
		{
			return Assembly.Load(AssemblyNames2.GetAssemblyFullName(name));
		}
		catch (System.Exception)
		{
			try
			{
				return Assembly.LoadWithPartialName(name);
			}
			catch (System.Exception)
			{
			}
		}

		return null;
	}
}
}
