/*
 * Looks up the bitmap resolver service in the global service registry and returns its toolbox item
 * descriptions, either as the whole array or as the single entry that matches a given ToolboxItem
 * by type name.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
#pragma warning disable AS0004 // Consider making this public
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#pragma warning restore AS0004 // Consider making this public
    public sealed class CoreToolboxService
    {
        public CoreToolboxService() { }

        public ToolboxItemInfo[] GetToolboxItems()
        {
            var service = GlobalServices.Instance.GetService(typeof(Win.Internal.IBitmapResolverService)) as Win.Internal.IBitmapResolverService;
            // The as cast yields null both when no service is registered and when the registered
            // object is of another type, so callers get an empty array instead.
            if (service is null)
            {
                return System.Array.Empty<ToolboxItemInfo>();
            }

            return service.GetToolboxItems();
        }

        /// <summary>
        /// Returns default when the item or the service is missing, or when no entry matches.
        /// </summary>
        internal ToolboxItemInfo GetToolboxItemInfo(System.Drawing.Design.ToolboxItem toolboxItem)
        {
            if (toolboxItem is null)
                return default;
            var service = GlobalServices.Instance.GetService(typeof(Win.Internal.IBitmapResolverService)) as Win.Internal.IBitmapResolverService;
            if (service is null)
                return default;

            var items = service.GetToolboxItems();
            if (items is not null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    // The string == comparison is ordinal and case-sensitive, so the first entry
                    // whose FullName exactly equals TypeName wins; an assembly-qualified TypeName
                    // would never match.
                    if (System.Type.GetTypeFromHandle(items[i].TypeHandle).FullName == toolboxItem.TypeName)
                    {
                        return items[i];
                    }
                }
            }

            return default;
        }
    }
}
