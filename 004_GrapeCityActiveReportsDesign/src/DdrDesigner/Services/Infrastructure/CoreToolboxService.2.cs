/*
 * Exposes toolbox item data from a ToolboxItemProvider fetched from GlobalServices on every call.
 * GetToolboxItems returns the provider's array, or an empty one when no provider is registered.
 * GetToolboxItemInfo scans that same array for the entry whose runtime type full name equals a
 * ToolboxItem's TypeName, falling back to the default value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
#pragma warning disable CS0618 // Type or member is obsolete
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class CoreToolboxService
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CoreToolboxService()
        {
        }

        /// <summary>
        /// Gets a list of toolbox items.
        /// </summary>
        public ToolboxItemInfo[] GetToolboxItems()
        {
            var toolboxService = GlobalServices.Instance.GetService(typeof(ToolboxItemProvider)) as ToolboxItemProvider;
            if (toolboxService == null)
            {
                // An empty array lets callers loop over the result without a null check.
                return new ToolboxItemInfo[0];
            }

            return toolboxService.GetToolboxItems();
        }

        internal ToolboxItemInfo GetToolboxItemInfo(ToolboxItem toolboxItem)
        {
            if (toolboxItem == null)
            {
                return default(ToolboxItemInfo);
            }

            var toolboxService = GlobalServices.Instance.GetService(typeof(ToolboxItemProvider)) as ToolboxItemProvider;
            if (toolboxService == null)
            {
                return default(ToolboxItemInfo);
            }

            var items = toolboxService.GetToolboxItems();
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    // The match is an exact, case-sensitive string comparison, and the first match
                    // wins, so any later entry with the same name is never returned.
                    if (Type.GetTypeFromHandle(items[i].TypeHandle).FullName == toolboxItem.TypeName)
                    {
                        return items[i];
                    }
                }
            }

            // Reached when the provider returns null or no entry matches.
            return default(ToolboxItemInfo);
        }
    }
#pragma warning restore CS0618 // Type or member is obsolete
}
