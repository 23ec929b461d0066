/*
 * Gives a report item, and every item nested under it, a name that is free both in the report and
 * in the designer container, adding "_1", "_2" and so on until one fits. The two recursive
 * overloads take turns, one for items and one for containers.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.PageReportModel;
	using System.ComponentModel;
	using System.IO;

	/// <exclude/>
	internal static class ReportItemRenamer
	{
		internal static void RenameRecursively(ReportItem item, PageReport report, IContainer components)
		{
			if (item == null)
				return;

			item.Name = GetNewName(item.Name, name => !NameCreationService2.NameExists(report, name, item) && !NameCreationService2.NameExists(components, name));
			RenameRecursively(item as IReportComponentContainer, report, components);
		}

		private static void RenameRecursively(IReportComponentContainer container, PageReport report, IContainer components)
		{
			if (container == null)
				return;

			foreach (var item in container.Components)
			{
				// Components that are not report items are still searched in case they hold items.
				if (item is ReportItem reportItem)
					RenameRecursively(reportItem, report, components);
				else
					RenameRecursively(item as IReportComponentContainer, report, components);
			}
		}
		internal static Stream ToStream(string content)
		{
			var memoryStream = new MemoryStream();
			var writer = new StreamWriter(memoryStream);
			writer.Write(content);

			writer.Flush();
			// Rewinding lets readers start at the first byte.
			memoryStream.Position = 0;

			return memoryStream;
		}
		internal static string GetNewName(string proposedName, System.Func<string, bool> tryNameChange)
		{
			// If "Table1" and "Table1_1" are taken, the loop returns "Table1_2".
			if (tryNameChange(proposedName))
				return proposedName;
			int n = 1;
			while (true)
			{
				string str = proposedName + "_" + n;
				if (tryNameChange(str))
					return str;
				++n;
			}
		}
	}

}
