/*
 * Describes report items for the designer toolbox and finds them through the global toolbox
 * provider. Each ToolboxItemInfo fixes its display name, type, type handle, icon and Guid when it
 * is built, and tries several icon sources in a fixed order. CoreToolboxService asks
 * GlobalServices for the provider on every call. It then either returns the provider's whole item
 * list or finds the entry whose type full name matches a given ToolboxItem.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
	public struct ToolboxItemInfo
	{
		private readonly string name;

		private readonly Bitmap bitmap;

		private readonly Type type;

		private readonly Guid guid;

		private readonly RuntimeTypeHandle typeHandle;

		/// <summary>
		/// Generic toolbox image for object, built once on first use. It is used to spot items
		/// whose attribute gave no image of their own.
		/// </summary>
		private static Bitmap _standardToolBoxImage;

		public string DisplayName => name;

		internal Bitmap Bitmap => bitmap;

		public Type Type => type;

		public Guid Guid => guid;

		public RuntimeTypeHandle TypeHandle => typeHandle;

		private static Bitmap StandardToolBoxImage => _standardToolBoxImage ?? (_standardToolBoxImage = new ToolboxBitmapAttribute(typeof(object)).GetImage(typeof(object)) as Bitmap);

		public ToolboxItemInfo(Type itemType)
		{
			if (itemType == (Type)null)
			{
				throw new ArgumentNullException("type");
			}
			type = itemType;
			bitmap = null;
			guid = Guid.NewGuid();
			name = ReportDesignHelpers.GetDisplayNameForType(type);
			typeHandle = type.TypeHandle;
			bitmap = GetBitmapFromType(type);
			guid = GetGuidForType(type);
		}

		internal ToolboxItemInfo(Type itemType, Bitmap itemBitmap)
		{
			if (itemType == (Type)null)
			{
				throw new ArgumentNullException("type");
			}
			type = itemType;
			// A bitmap passed by the caller wins, so the type's ToolboxBitmapAttribute is read
			// only when none is given.
			bitmap = itemBitmap ?? GetBitmapFromType(type);
			guid = Guid.NewGuid();
			name = ReportDesignHelpers.GetDisplayNameForType(type);
			typeHandle = type.TypeHandle;
			guid = GetGuidForType(type);
		}

		internal ToolboxItemInfo(ToolboxItemConfig toolboxItemConfig, Bitmap itemBitmap = null)
		{
			if (toolboxItemConfig == null)
			{
				throw new ArgumentNullException("toolboxItemConfig");
			}
			// The designer type is resolved by name from the config. It may be null when it cannot
			// be loaded, and the type handle then stays default.
			type = Type.GetType(toolboxItemConfig.ReportItemDesignerType);
			name = ReportDesignHelpers.GetDisplayNameForType(type);
			guid = Guid.NewGuid();
			RuntimeTypeHandle typeHandle;
			if (!(type == (Type)null))
			{
				typeHandle = type.TypeHandle;
			}
			else
			{
				RuntimeTypeHandle runtimeTypeHandle = default(RuntimeTypeHandle);
				typeHandle = runtimeTypeHandle;
			}
			this.typeHandle = typeHandle;
			if (itemBitmap != null)
			{
				bitmap = itemBitmap;
			}
			else
			{
				// Any failure here, including reading the assembly of a type that did not resolve,
				// leaves the bitmap null so the later fallbacks run.
				try
				{
					if (!string.IsNullOrEmpty(toolboxItemConfig.BitmapResource))
					{
						using Stream stream = type.Assembly.GetManifestResourceStream(toolboxItemConfig.BitmapResource);
						bitmap = ((stream != null) ? new Bitmap(stream) : null);
					}
					else
					{
						bitmap = null;
					}
				}
				catch
				{
					bitmap = null;
				}
			}
			// Icon sources are tried in order: the explicit bitmap, the manifest resource named in
			// the config, a common resource keyed by display name, and then the type's toolbox
			// attribute.
			if (bitmap == null)
			{
				try
				{
					bitmap = CommonResources.ResourceManager.GetObject(name) as Bitmap;
				}
				catch (Exception)
				{
				}
			}
			if (bitmap == null)
			{
				bitmap = GetBitmapFromType(type);
			}
			guid = GetGuidForType(type);
		}

		private static Bitmap GetBitmapFromType(Type itemType)
		{
			if (itemType == (Type)null)
			{
				return null;
			}
			if (!(TypeDescriptor.GetAttributes(itemType)[typeof(ToolboxBitmapAttribute)] is ToolboxBitmapAttribute toolboxBitmapAttribute))
			{
				return null;
			}
			Bitmap bitmap = (Bitmap)toolboxBitmapAttribute.GetImage(itemType);
			// The attribute image is replaced by the common resource named after the type plus
			// "ToolboxIcon" when the image is missing, equals the generic object image, or the
			// runtime major version is 6 or more. If that resource is absent, the generic image is
			// used instead. If the lookup throws, the attribute image is kept.
			if (bitmap == null || bitmap.Equals(StandardToolBoxImage) || Environment.Version.Major >= 6)
			{
				try
				{
					bitmap = (Bitmap)CommonResources.ResourceManager.GetObject(itemType.Name + "ToolboxIcon") ?? StandardToolBoxImage;
				}
				catch (Exception)
				{
				}
			}
			return bitmap;
		}

		/// <summary>
		/// Types that carry a GuidAttribute get that value, so their Guid is stable. Any other type
		/// gets a new random Guid on each call.
		/// </summary>
		private static Guid GetGuidForType(Type itemType)
		{
			Guid result = Guid.NewGuid();
			if (itemType == (Type)null)
			{
				return result;
			}
			if (TypeDescriptor.GetAttributes(itemType)[typeof(GuidAttribute)] is GuidAttribute guidAttribute)
			{
				result = new Guid(guidAttribute.Value);
			}
			return result;
		}
	}
	public sealed class CoreToolboxService
	{
		public CoreToolboxService()
		{
		}

		public ToolboxItemInfo[] GetToolboxItems()
		{
			if (!(GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) is ReportItemToolboxProvider2 { } toolboxProvider))
			{
				return new ToolboxItemInfo[0];
			}
			return toolboxProvider.GetToolboxItems();
		}

		/// <summary>
		/// Compares each provider item's type full name with the ToolboxItem's TypeName, and the
		/// first match wins. A null item, a missing provider or no match gives
		/// default(ToolboxItemInfo), whose Type and DisplayName are null.
		/// </summary>
		internal ToolboxItemInfo GetToolboxItemInfo(ToolboxItem toolboxItem)
		{
			if (toolboxItem == null)
			{
				return default(ToolboxItemInfo);
			}
			if (!(GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) is ReportItemToolboxProvider2 { } toolboxProvider))
			{
				return default(ToolboxItemInfo);
			}
			ToolboxItemInfo[] toolboxItems = toolboxProvider.GetToolboxItems();
			if (toolboxItems != null)
			{
				for (int i = 0; i < toolboxItems.Length; i++)
				{
					// Items built from config types that did not resolve have a default handle,
					// which gives a null Type here, so they are skipped.
					if (Type.GetTypeFromHandle(toolboxItems[i].TypeHandle)?.FullName is string fullName && fullName == toolboxItem.TypeName)
					{
						return toolboxItems[i];
					}
				}
			}
			return default(ToolboxItemInfo);
		}
	}
}
