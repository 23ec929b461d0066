/*
 * Gives report items unique names and turns a string into a readable stream. An item is renamed
 * first, then its child components are walked depth-first so nested items are renamed too. A name
 * counts as free only when neither the report nor the designer container already has it.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using System.IO;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>Internal class; it is not a part of public API and any changes may require source code modification.</summary>
	internal static class NameUtilities
	{
		internal static void RenameRecursively(ReportItem reportItem, PageReport report, IContainer container)
		{
			if (reportItem == null)
			{
				return;
			}
			reportItem.Name = GetNewName(reportItem.Name, name => !NameCreationHelper.NameExists(report, name, reportItem) && !NameCreationHelper.NameExists(container, name));
			RenameRecursively(reportItem as IReportComponentContainer, report, container);
		}

		private static void RenameRecursively(IReportComponentContainer reportComponentContainer, PageReport report, IContainer container)
		{
			if (reportComponentContainer == null)
			{
				return;
			}
			foreach (var component in reportComponentContainer.Components)
			{
				if (component is ReportItem)
				{
					RenameRecursively((ReportItem)component, report, container);
				}
				else
				{
					// Components that are not report items keep their names, but their children
					// are still visited.
					RenameRecursively(component as IReportComponentContainer, report, container);
				}
			}
		}

		internal static Stream ToStream(string str)
		{
			var stream = new MemoryStream();
			var streamWriter = new StreamWriter(stream);
			streamWriter.Write(str);
			streamWriter.Flush();
			// Rewind so readers start at the first byte.
			stream.Position = 0;
			return stream;
		}

		internal static string GetNewName(string name, Func<string, bool> isNameUnique)
		{
			if (isNameUnique(name))
			{
				return name;
			}
			// Suffixes are tried in order: if "Text" and "Text_1" are taken, "Text_2" is returned.
			for (var id = 1;; id++)
			{
				var newName = name + "_" + id;
				if (isNameUnique(newName))
				{
					return newName;
				}
			}
		}
	}
}
