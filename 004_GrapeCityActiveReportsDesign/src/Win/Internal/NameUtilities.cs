/*
 * Renames a report item and everything nested under it so that no name is already used in the page
 * report or the design container. A taken name gets "_1", "_2" and so on appended until one is
 * free. The public overload renames the item, then walks its Components if it is a container;
 * nested containers that are not report items are searched but keep their names.
 */
using System;
using System.ComponentModel;
using System.IO;
using PageReport = GrapeCity.ActiveReports.PageReport;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;
using IReportComponentContainer = GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class NameUtilities
    {
        internal static void RenameRecursively(ReportItem reportItem, PageReport report, IContainer container)
        {
            if (reportItem != null)
            {
                // The report check passes reportItem itself, so the item can keep its current name
                // when nothing else uses it.
                reportItem.Name = GetNewName(reportItem.Name, (string name) =>
                {
                    return !NameCreationService2.NameExists(report, name, (IComponent)reportItem) && !NameCreationService2.NameExists(container, name);
                });
                RenameRecursively((object)reportItem as IReportComponentContainer, report, container);
            }
        }
        private static void RenameRecursively(IReportComponentContainer reportComponentContainer, PageReport report, IContainer container)
        {
            if (reportComponentContainer != null)
            {
                foreach (object c in reportComponentContainer.Components)
                {
                    switch (c)
                    {
                        case ReportItem ri:
                            RenameRecursively(ri, report, container);
                            break;
                        default:
                            // A component that is not a container casts to null, which the private
                            // overload ignores.
                            RenameRecursively(c as IReportComponentContainer, report, container);
                            break;
                    }
                }
            }
        }

        internal static Stream ToStream(this string str)
        {
            MemoryStream stream = new MemoryStream();
            // The writer is flushed rather than disposed, since disposing it would close the
            // stream; Position is then reset so callers read from the start.
            StreamWriter writer = new StreamWriter((Stream)stream);
            writer.Write(str);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        internal static string GetNewName(string name, Func<string, bool> isNameUnique)
        {
            if (isNameUnique(name))
                return name;
            var index = 1;
            // The suffix goes on the whole original name: if "Box" and "Box_1" are taken, the
            // result is "Box_2", while a clashing "Box_1" becomes "Box_1_1".
            while (true)
            {
                var indexedName = name + "_" + index;
                if (isNameUnique(indexedName))
                    return indexedName;
                index++;
            }
        }
    }
}
