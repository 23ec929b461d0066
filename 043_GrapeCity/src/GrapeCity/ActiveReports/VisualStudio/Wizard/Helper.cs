/*
 * Selects a given project item in an IDE UI hierarchy by walking the hierarchy depth-first until
 * it finds the node wrapping that item. Both methods must run on the UI thread and throw
 * otherwise. When the item isn't found, or the walk fails, nothing is selected.
 */
#pragma warning disable IDE1006,IDE0044,CA1824,IDE0052,IDE0028,IDE0060,IDE0051,IDE1006
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel.Design;
using System.CodeDom;
using EnvDTE100;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE80;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    internal static class Helper
    {
        internal static void SelectProjectItem(this EnvDTE.UIHierarchyItems hierarchyItems, ProjectItem itemToSelect)
        {
            if (hierarchyItems == null)
                return;

            ThreadHelper.ThrowIfNotOnUIThread(nameof(SelectProjectItem));

            // Null-conditional call: when no node matches, the selection is left as it was.
            FindProjectItemInUiHierarchy(hierarchyItems, itemToSelect)?.Select(vsUISelectionType.vsUISelectionTypeSelect);
        }

        private static UIHierarchyItem FindProjectItemInUiHierarchy(UIHierarchyItems hierarchyItems, ProjectItem itemToSelect)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(FindProjectItemInUiHierarchy));

            try
            {
                foreach (object? item in hierarchyItems)
                {
                    var hierarchyItem = item as UIHierarchyItem;
                    if (hierarchyItem == null)
                        continue;

                    // Compares object references, so a node matches only if it wraps the very same
                    // ProjectItem instance passed in.
                    if (hierarchyItem.Object == itemToSelect)
                        return hierarchyItem;

                    // Children are searched before later siblings, so the first match in
                    // depth-first order wins.
                    if (hierarchyItem.UIHierarchyItems.Count > 0)
                    {
                        UIHierarchyItem? foundItem = FindProjectItemInUiHierarchy(hierarchyItem.UIHierarchyItems, itemToSelect);
                        if (foundItem != null)
                            return foundItem;
                    }
                }
            }
            catch (Exception)
            {
                //it could fail in some corner case, but it's not critical
            }

            // Reached both when no node matched and when enumeration threw partway through, so
            // callers can't tell the two cases apart.
            return null;
        }
    }
}
