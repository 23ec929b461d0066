/*
 * Finds a project item among Solution Explorer hierarchy nodes and selects it. SelectProjectItem,
 * an extension on UIHierarchyItems, hands the search to FindProjectItemInUiHierarchy, which walks
 * the tree depth-first and returns the first node whose Object is the requested item. Both methods
 * must run on the UI thread.
 */
using System;
using System.Linq;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    internal static class Helper
    {
        /// <summary>
        /// Selects given project item in the solution explorer
        /// </summary>
        /// <param name="hierarchyItems"> Solution explorer UI hierarchy items</param>
        /// <param name="itemToSelect"> Project item to select </param>
        internal static void SelectProjectItem(this UIHierarchyItems hierarchyItems, ProjectItem itemToSelect)
        {
            // A null collection is ignored rather than throwing.
            if (hierarchyItems == null)
                return;

            ThreadHelper.ThrowIfNotOnUIThread("SelectProjectItem");
            var itemToSelectInUi = FindProjectItemInUiHierarchy(hierarchyItems, itemToSelect);
            // When no node matches, nothing is selected.
            itemToSelectInUi?.Select(vsUISelectionType.vsUISelectionTypeSelect);
        }

        private static UIHierarchyItem FindProjectItemInUiHierarchy(UIHierarchyItems hierarchyItems, ProjectItem itemToSelect)
        {
            ThreadHelper.ThrowIfNotOnUIThread("FindProjectItemInUiHierarchy");
            try
            {
                foreach (var item in hierarchyItems)
                {
                    var uiItem = item as UIHierarchyItem;

                    if (uiItem == null)
                        continue;

                    // Matches by reference equality with the node's underlying object.
                    if (itemToSelect == uiItem.Object)
                    {
                        return uiItem;
                    }

                    if (uiItem.UIHierarchyItems.Count > 0)
                    {
                        // Searches the child nodes before moving on to the next sibling, so a
                        // match deeper in an earlier branch wins.
                        var uiChildItem = FindProjectItemInUiHierarchy(uiItem.UIHierarchyItems, itemToSelect);
                        if (uiChildItem != null)
                        {
                            return uiChildItem;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //if something goes wrong, we just don't select the item
            }

            // Returned when no node matches, or when an exception stopped the search partway.
            return null;
        }       
    }
}
