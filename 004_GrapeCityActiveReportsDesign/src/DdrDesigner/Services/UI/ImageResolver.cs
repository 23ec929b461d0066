/*
 * Keeps named toolbox icons and hands out sized images from them, and maps certain report command
 * ids to the Delete command's image. Icons are registered under a name, looked up by that name
 * with a requested size, and disposed all together when the resolver is disposed.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	/// <summary>
	/// Internal DDR Designer image resolver for the toolbox.
	/// </summary>
	internal class ImageResolver : ImageResolverBase, System.IDisposable
	{
		/// <summary>
		/// Keys compare case-insensitively under the invariant culture, so "Chart" and "chart"
		/// share one entry.
		/// </summary>
		readonly Dictionary<string, Icon> _iconLoaders = new Dictionary<string, Icon>(System.StringComparer.InvariantCultureIgnoreCase);

		public void RegisterIcon(string baseName, Icon icon)
		{
			// A repeated name replaces the earlier entry.
			_iconLoaders[baseName] = icon;
		}

		public Image GetIcon(string baseName, int size)
		{
			// Unknown names give null instead of throwing.
			if (!_iconLoaders.TryGetValue(baseName, out Icon loader))
			{
				return null;
			}
			return loader.GetNearestImage(size);
		}

		public Bitmap GetImage(CommandID commandId)
		{
			if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
			{
				// These ids in the reports command group reuse the Delete command's image; other
				// ids and other groups give null.
				if (commandId.ID == 315 ||
					commandId.ID == 316 ||
					commandId.ID == 317 ||
					commandId.ID == 4180 ||
					commandId.ID == 4178 ||
					commandId.ID == 4182 ||
					commandId.ID == 4184 ||
					commandId.ID == 4192 ||
					commandId.ID == 4194 ||
					commandId.ID == 4353 ||
					commandId.ID == 4355)
				{
					return GetImage(StandardCommands.Delete);
				}
			}
			return null;
		}

		public void Dispose()
		{
			foreach (Icon icon in _iconLoaders.Values)
			{
				icon.Dispose();
			}
			// Clearing after disposal makes later lookups return null rather than a disposed icon.
			_iconLoaders.Clear();
		}
	}
}
