/*
 * Helpers that give pasted or imported report items names unused in both the report and the
 * component container, and that turn text into a readable stream. RenameRecursively renames an
 * item and then each nested ReportItem, using GetNewName to add a numeric suffix until the name is
 * free.
 */
using System;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DependencyStreamHelper
	{
		internal static void RenameRecursively(ReportItem item, PageReport report, System.ComponentModel.IContainer container)
		{
			if (item == null) return;
			// Example: if "Table1" is taken but "Table1_1" is free, the item becomes "Table1_1".
			// The parent is renamed before its children are checked.
			item.Name = GetNewName(item.Name, d => !ComponentNameCreator.NameExists(report, d, item) && !ComponentNameCreator.NameExists(container, d));
			RenameRecursively(item as IReportComponentContainer, report, container);
		}

		private static void RenameRecursively(IReportComponentContainer container, PageReport report, System.ComponentModel.IContainer acontainer)
		{
			if (container == null) return;
			// Children that are neither ReportItem nor a container are skipped.
			foreach (var child in container.Components)
			{
				if (child is ReportItem item)
				{
					RenameRecursively(item, report, acontainer);
				}
				else if (child is IReportComponentContainer item1)
				{
					RenameRecursively(item1, report, acontainer);
				}
			}
		}

		internal static Stream ToStream(string text)
		{
			Stream stream = new MemoryStream();
			// The writer is not disposed, because that would also close the returned stream.
			var sw = new StreamWriter(stream);
			sw.Write(text);
			sw.Flush();
			// Rewinds the stream so the caller reads the text from its start.
			stream.Position = 0;
			return stream;
		}

		internal static string GetNewName(string initialName, Func<string, bool> checkIfNameIsFree)
		{
			if (checkIfNameIsFree(initialName)) return initialName;
			var id = 1;
			// The loop ends only when the predicate accepts a name.
			while (true)
			{
				var newName = initialName + "_" + id;
				if (checkIfNameIsFree(newName)) return newName;
				id++;
			}
		}
	}
}
