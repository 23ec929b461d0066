/*
 * Builds and caches the toolbox entries for report items. Concrete ReportItem subclasses are found
 * by reflection in the assembly that defines ReportItem and given the attributes registered for
 * them in ComponentsDesigners.Attributes. They are kept only if they carry a default
 * ToolboxItemAttribute and a DesignerAttribute. GetToolboxItems wraps them in ToolboxItemInfo
 * objects, applies the custom toolbox entries from the design configuration, sorts them and caches
 * the array. Every lookup by Guid, predicate, type or image reads that cached array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using DesignerAttribute = System.ComponentModel.DesignerAttribute;
using ToolboxItemConfig = GrapeCity.ActiveReports.Design.Configuration.ToolboxItemConfig;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Image = System.Drawing.Image;
	internal class ReportItemToolboxProvider2
	{
		private const string ToolboxTypesFileName = "ToolboxTypes.dat";
		private ICollection<Type> allTypes;
		private ToolboxItemInfo[] itemsInfo;

		/// <summary>
		/// Reflection runs on first access only, and the result is reused afterwards.
		/// </summary>
		public ICollection<Type> AllReportItems => allTypes ?? (allTypes = LoadTypesFromAssembly());

		private ICollection<Type> LoadTypesFromAssembly()
		{
			var allReportItems = (from a in GetLoadableTypes(typeof(ReportItem).Assembly)
				where !a.IsAbstract && a.IsSubclassOf(typeof(ReportItem))
				select a).ToArray();
			// Attributes must be added before the filter below, because HasToolboxDesigner reads
			// them through TypeDescriptor; without this, types whose designer comes only from that
			// table would be dropped.
			allReportItems.ForEach(a =>
			{
				if (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ComponentsDesigners.Attributes.TryGetValue(a, out var attributes))
					TypeDescriptor.AddAttributes(a, attributes);
			});
			return allReportItems.Where(HasToolboxDesigner).ToList();
		}

		private static IEnumerable<Type> GetLoadableTypes(Assembly a)
		{
			try
			{
				return a.GetExportedTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				// Types holds a null for each type that failed to load, so only the loaded ones
				// are returned.
				return ex.Types.Where(t => t != null);
			}
		}

		private static bool HasToolboxDesigner(Type a)
		{
			var attrs = (from Attribute at in TypeDescriptor.GetAttributes(a) select at).ToArray();
			var toolboxItem = attrs.FirstOrDefault(at => at is ToolboxItemAttribute) as ToolboxItemAttribute;
			// A type marked ToolboxItem(false) fails IsDefaultAttribute and is excluded; one that
			// passes still needs at least one DesignerAttribute.
			if (toolboxItem != null && toolboxItem.IsDefaultAttribute())
				return attrs.Count(at => at is DesignerAttribute) > 0;
			return false;
		}

		protected virtual List<ToolboxItemInfo> GetToolboxItemInfos()
		{
			return (from Type a in AllReportItems select new ToolboxItemInfo(a)).ToList();
		}

		protected virtual ToolboxItemInfo GetToolboxItemInfo(ToolboxItemConfig config)
		{
			return new ToolboxItemInfo(config, (Bitmap)null);
		}

		public ToolboxItemInfo[] GetToolboxItems()
		{
			// Once built, the same array is returned on every later call, so configuration read
			// here is applied only once.
			if (itemsInfo != null)
				return itemsInfo;
			var items = GetToolboxItemInfos();
			var designConfiguration = GlobalServices.Instance.EnsureDesignConfiguration(null);
			if (designConfiguration != null)
			{
				foreach (ToolboxItemConfig config in designConfiguration.CustomItemDesigners.GetToolboxItems())
				{
					// ClearItems discards everything gathered so far, reflected types and earlier
					// custom entries alike; only entries that follow it in the configuration
					// survive.
					if (config.ClearItems)
					{
						items.Clear();
						continue;
					}
					var designerType = config.ReportItemDesignerType;
					if (!string.IsNullOrEmpty(designerType))
					{
						try
						{
							// An unresolvable type name yields null, and the resulting
							// ArgumentNullException is an ArgumentException, so the entry is
							// skipped like other load failures; a type without a GuidAttribute is
							// skipped too.
							var attr = TypeDescriptor.GetAttributes(Type.GetType(designerType))[typeof(GuidAttribute)] as GuidAttribute;
							if (attr == null)
								continue;
							var item = GetToolboxItemInfo(config);
							items.Add(item);
						}
						catch (TargetInvocationException)
						{
						}
						catch (ArgumentException)
						{
						}
						catch (TypeLoadException)
						{
						}
					}
				}
			}

			// The comparison is case-sensitive and uses the current UI culture.
			items.Sort(
				(a, b) => string.Compare(a.DisplayName, b.DisplayName, false, CultureInfo.CurrentUICulture));
			itemsInfo = items.ToArray();
			return itemsInfo;
		}

		public Type GetReportItem(Guid id)
		{
			return GetReportItem(by => by.Guid == id);
		}

		internal Type GetReportItem(Func<ToolboxItemInfo, bool> func)
		{
			var sec = GetToolboxItems();
			if (sec == null || sec.Length == 0)
				return default(Type);
			// Items are in sorted display-name order, so the first match in that order wins.
			for (var i = 0; i < sec.Length; i++)
				if (func(sec[i]))
					return Type.GetTypeFromHandle(sec[i].TypeHandle);
			return null;
		}

		public virtual Image GetTypeImage(ReportItem item)
		{
			GetToolboxItems();
			if (itemsInfo == null)
				return null;
			var type = item.GetType();
			var cri = item as CustomReportItem;
			foreach (var info in itemsInfo)
			{
				// A custom report item matches when its Type string equals the custom type name
				// derived from the entry's type.
				if (Type.GetTypeFromHandle(info.TypeHandle) == type)
					return info.Bitmap;
				if (cri != null && cri.Type == ReportDesignHelpers.GetCustomItemTypeName(Type.GetTypeFromHandle(info.TypeHandle)))
					return info.Bitmap;
			}

			return default(Image);
		}

		internal virtual Bitmap GetBitmapFromType(string name)
		{
			return new Bitmap(typeof(SectionReport).Assembly.GetManifestResourceStream("GrapeCity.ActiveReports.Resources." + name + ".bmp"));
		}

		public bool IsToolboxItem(Type type)
		{
			var items = GetToolboxItems();
			// Only exact type equality counts, so a subclass of a listed type is not a toolbox
			// item.
			return items != null && items.Any(by => type == Type.GetTypeFromHandle(by.TypeHandle));
		}
	}
}
