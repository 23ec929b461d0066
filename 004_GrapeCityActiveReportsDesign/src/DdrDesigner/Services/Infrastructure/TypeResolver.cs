using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    // The report helpers it calls are DesignerUtilities', as in CommandProcessorService.
    using Utils = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;
    using Image = System.Drawing.Image;
	/// <summary>
	/// Loads and sorts the toolbox item information.
	/// </summary>
	internal class TypeResolver
	{
		#region Constants
		private const string ToolboxTypesFileName = "ToolboxTypes.dat";
		#endregion
		#region Private Fields
		private ICollection<Type> allTypes;
		private ToolboxItemInfo[] itemsInfo;
		#endregion
		#region Public Properties

		/// <summary>
		/// Built on first read and cached; a type added to the assembly afterwards is not seen
		/// until a new resolver is created.
		/// </summary>
		public ICollection<Type> AllReportItems => allTypes ?? (allTypes = LoadTypesFromAssembly());

		#endregion
		private ICollection<Type> LoadTypesFromAssembly()
		{
			// Only concrete report item types exported by the model assembly are candidates. Chart
			// lives in another assembly, so it is added by hand.
			var allTypes = GetLoadableTypes(typeof(ReportItem).Assembly)
				.Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(ReportItem))).ToList();

			allTypes.Add(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart));
			allTypes.ForEach(type =>
			{
				// Designer and toolbox attributes are attached at run time through TypeDescriptor,
				// so this must run before HasToolboxDesigner reads them.
				if (ComponentsDesigners.Attributes.TryGetValue(type, out var definedAttributes))
					TypeDescriptor.AddAttributes(type, definedAttributes);
			});

			return allTypes.Where(HasToolboxDesigner).ToList();
		}

		/// <summary>
		/// If some exported types fail to load, the ones that did load are still returned rather
		/// than losing the whole toolbox.
		/// </summary>
		private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetExportedTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		/// <summary>
		/// A type counts only when its ToolboxItemAttribute is the default one and it has at least
		/// one DesignerAttribute; a type with no ToolboxItemAttribute is excluded.
		/// </summary>
		private static bool HasToolboxDesigner(Type type)
		{
			var attributes = TypeDescriptor.GetAttributes(type).Cast<Attribute>().ToArray();
			if(attributes.FirstOrDefault(t => t is ToolboxItemAttribute) is ToolboxItemAttribute attribute && attribute.IsDefaultAttribute())
				return attributes.Where(t => t is DesignerAttribute).Count() > 0;
			return false;
		}

		/// <summary>
		/// Returns the list of toolbox item info for the report item types.
		/// </summary>
		/// <returns>The list of ToolboxItemInfo</returns>
		protected virtual List<ToolboxItemInfo> GetToolboxItemInfos()
		{
			return AllReportItems.Select(x => new ToolboxItemInfo(x)).ToList();
		}

		/// <summary>
		/// Returns the toolbox item info from the custom item designers configuration.
		/// </summary>
		/// <param name="toolboxItem">The custom item designer.</param>
		/// <returns>ToolboxItemInfo.</returns>
		protected virtual ToolboxItemInfo GetToolboxItemInfo(ToolboxItemConfig toolboxItem)
		{
			return new ToolboxItemInfo(toolboxItem, (Bitmap)null);
		}

		/// <summary>
		/// Returns the toolbox items.
		/// </summary>
		/// <returns>Toolbox items.</returns>
		public ToolboxItemInfo[] GetToolboxItems()
		{
			// The merged and sorted list is cached, so configuration changes made after the first
			// call are not picked up.
			if (itemsInfo != null)
				return itemsInfo;

			var typeInfos = GetToolboxItemInfos();

			//add from designer config
			var designerConfig = GlobalServices.Instance.EnsureDesignConfiguration(null);
			if (designerConfig != null)
			{
				// Entries are applied in order. A ClearItems entry drops everything gathered so
				// far, built-in types included, and only later entries survive.
				foreach (ToolboxItemConfig itemConfig in designerConfig.CustomItemDesigners.GetToolboxItems())
				{
					if (itemConfig.ClearItems)
						typeInfos.Clear();
					else
					{
						var typeName = itemConfig.ReportItemDesignerType;

						if (string.IsNullOrEmpty(typeName))
							continue;

						try
						{
							// A custom designer type is listed only when it carries a
							// GuidAttribute. Type names that cannot be resolved or loaded make
							// this throw, and that entry is skipped silently.
							if (!(TypeDescriptor.GetAttributes(Type.GetType(typeName))[typeof(GuidAttribute)] is GuidAttribute))
								continue;
							var typeInfo = GetToolboxItemInfo(itemConfig);
							typeInfos.Add(typeInfo);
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

			// Sorting by display name in the current UI culture makes toolbox order depend on the
			// UI language.
			typeInfos.Sort((x, y) => string.Compare(x.DisplayName, y.DisplayName, false, System.Globalization.CultureInfo.CurrentUICulture));
			itemsInfo = typeInfos.ToArray();
			return itemsInfo;
		}

		/// <summary>
		/// Gets the report item <see cref="Type"/> for a specified <see cref="Guid"/>.
		/// </summary>
		/// <param name="guid">The unique identifier of the toolbox item.Same as the report item type.</param>
		/// <returns>Report item type <see cref="Type"/>; null if not found.</returns>
		public Type GetReportItem(Guid guid)
		{
			return GetReportItem(itemInfo => itemInfo.Guid == guid);
		}

		/// <summary>
		/// Gets the report item <see cref="Type"/> for a specified condition.
		/// </summary>
		/// <param name="condition">The condition of the search predicate.</param>
		/// <returns>Report item type <see cref="Type"/>; null if not found.</returns>
		internal Type GetReportItem(Func<ToolboxItemInfo, bool> condition)
		{
			var itemsInfo = GetToolboxItems();
			if (itemsInfo == null || itemsInfo.Length == 0)
				return null;

			// Returns the first match in display-name order, so with duplicate GUIDs the earlier
			// name wins.
			for (var i = 0; i < itemsInfo.Length; i++)
			{
				if (condition(itemsInfo[i]))
					return Type.GetTypeFromHandle(itemsInfo[i].TypeHandle);
			}
			return null;
		}

		/// <summary>
		/// Gets the image from report item <see cref="Type"/>.
		/// </summary>
		/// <param name="reportItem">The report item.</param>
		/// <returns>The image; null if was not found.</returns>
		public virtual Image GetTypeImage(ReportItem reportItem)
		{
			var type = reportItem.GetType();
			var customReportItem = reportItem as CustomReportItem;

			if (customReportItem != null)
			{
				// Built-in custom items all share the CustomReportItem type, so the Type string
				// picks the designer whose bitmap is used. Unknown strings fall through to the
				// toolbox lookup below.
				switch (customReportItem.Type)
				{
					case "Sparkline":
						type = typeof(Dashboard.Design.SparklineChartDesigner);
						break;
					case "BandedList":
						type = typeof(BandedListDesigner);
						break;
					case "Barcode":
						type = typeof(BarcodeDesigner);
						break;
					case "Bullet":
						type = typeof(Dashboard.Design.BulletChartDesigner);
						break;
					case "FormattedText":
						type = typeof(FormattedTextDesigner);
						break;
					case "InputField":
						type = typeof(TextInputDesigner);
						break;
					case "ContentPlaceHolder":
						type = typeof(ContentPlaceHolderDesigner);
						break;
				}
			}

			// For a custom item, the icon comes from the toolbox entry whose type maps to the same
			// custom item type name. If none matches, the generic CustomReportItem bitmap is used.
			if (type == typeof(CustomReportItem))
			{
				foreach (var itemInfo in GetToolboxItems())
				{
					var t = Type.GetTypeFromHandle(itemInfo.TypeHandle);
					if (customReportItem != null && customReportItem.Type == Utils.GetCustomItemTypeName(t))
						return itemInfo.Bitmap;
				}
			}

			return ToolboxItemInfo.GetBitmapFromType(type, true);
		}

		/// <summary>
		/// Gets the bitmap from a report item type.
		/// </summary>
		/// <param name="type">The report item type.</param>
		/// <returns>The image; null if was not found.</returns>
		internal virtual Bitmap GetBitmapFromType(string type)
		{
			// For example, "TextBox" becomes "GrapeCity.ActiveReports.Resources.TextBox.bmp". The
			// name is case sensitive, and null is returned when no such resource exists.
			var manifestResourceName = "GrapeCity.ActiveReports.Resources." + type + ".bmp";
			var manifestResourceStream = typeof(SectionReport).Assembly.GetManifestResourceStream(manifestResourceName);
			return manifestResourceStream == null ? null : new Bitmap(manifestResourceStream);
		}

		/// <summary>
		/// Gets whether the specified type is a ToolBox Item.
		/// </summary>
		/// <param name="type">The type to verify.</param>
		/// <returns>True if the specified type is a ToolBox Item; otherwise false.</returns>
		public bool IsToolboxItem(Type type)
		{
			var infos = GetToolboxItems();
			return infos is { } && infos.Any(t => type == Type.GetTypeFromHandle(t.TypeHandle));
		}
	}
}
