/*
 * Looks up toolbox item descriptions through the ActiveReportsServiceKey registered in
 * GlobalServices. When no such service is registered, it returns an empty array or a default
 * ToolboxItemInfo whose Type is null, so callers never receive null.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
	/// <summary>
	/// Provides access to toolbox items from injected services.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CoreToolboxService
	{
		/// <summary>
		/// Gets collection of all toolbox items.
		/// </summary>
		public ToolboxItemInfo[] GetToolboxItems()
		{
			if (GlobalServices.Instance.GetService(typeof(ActiveReportsServiceKey)) is ActiveReportsServiceKey serviceKey)
			{
				return serviceKey.GetToolboxItems();
			}
			return new ToolboxItemInfo[0];
		}

		/// <summary>
		/// Gets toolbox item converted from <paramref name="toolboxItem">System.Drawing.Design.ToolboxItem</paramref>.
		/// </summary>
		internal ToolboxItemInfo GetToolboxItemInfo(ToolboxItem toolboxItem)
		{
			if (toolboxItem == null)
			{
				return default(ToolboxItemInfo);
			}
			if (!(GlobalServices.Instance.GetService(typeof(ActiveReportsServiceKey)) is ActiveReportsServiceKey serviceKey))
			{
				return default(ToolboxItemInfo);
			}
			ToolboxItemInfo[] toolboxItems = serviceKey.GetToolboxItems();
			if (toolboxItems != null)
			{
				for (int i = 0; i < toolboxItems.Length; i++)
				{
					// A match requires the item type's full name to equal ToolboxItem.TypeName
					// exactly, and the first match in array order wins.
					if (Type.GetTypeFromHandle(toolboxItems[i].TypeHandle).FullName == toolboxItem.TypeName)
					{
						return toolboxItems[i];
					}
				}
			}
			// Returned both when the array is null and when no entry matches.
			return default(ToolboxItemInfo);
		}
	}
}
