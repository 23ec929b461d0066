/*
 * Builds and caches the list of report item types offered in the designer toolbox and answers
 * lookups against it. Report item types come from reflection over the assembly of
 * PageReportModel.ReportItem plus the Chart type, and only types with a default
 * ToolboxItemAttribute and a designer are kept. GetToolboxItems wraps them as ToolboxItemInfo
 * entries, applies custom designer entries from the design configuration, sorts the result and
 * caches it. GetReportItem, GetTypeImage and IsToolboxItem all read that cached array, so
 * configuration changes after the first call are not seen.
 */
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using IDesignConfiguration = GrapeCity.ActiveReports.Design.Configuration.IDesignConfiguration;
    internal class ToolboxItemProvider
    {
        const string ToolboxTypesFileName = "ToolboxTypes.dat";
        ICollection<Type> allTypes;
        ToolboxItemInfo[] itemsInfo;

        public ICollection<Type> AllReportItems
        {
            // Computed on first access and kept, so the reflection scan and attribute registration
            // run once per instance.
            get { return allTypes != null ? allTypes : allTypes = LoadTypesFromAssembly(); }
        }

        /// <summary>
        /// Получить список всех типов элементов отчета-в текущей сборке.
        /// </summary>
        /// <returns>Список типов элементов отчета.</returns>
        ICollection<Type> LoadTypesFromAssembly()
        {
            // Only concrete subclasses of ReportItem are kept; the base class itself fails
            // IsSubclassOf.
            List<Type> result = GetLoadableTypes(typeof(PageReportModel.ReportItem).Assembly)
                .Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(PageReportModel.ReportItem))).ToList();

            // Chart is added explicitly on top of the scan, so it also gets attribute registration
            // and the toolbox filter below.
            result.Add(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart));
            // Attributes are registered with TypeDescriptor before filtering, because
            // HasToolboxDesigner reads them through TypeDescriptor; reversing the order would drop
            // types whose designer is only supplied here.
            result.ForEach(type => { if (ComponentsDesigners.Attributes.TryGetValue(type, out Attribute[] attrs)) TypeDescriptor.AddAttributes(type, attrs); });
            return result.Where(HasToolboxDesigner).ToList();
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the types that did load are still used and the
                // failed (null) slots are dropped.
                return e.Types.Where(t => t != null);
            }
        }

        private static bool HasToolboxDesigner(Type type)
        {
            var attributes = TypeDescriptor.GetAttributes(type).Cast<Attribute>().ToArray();
            var toolboxItemAttribute = attributes.FirstOrDefault(t => t is ToolboxItemAttribute) as ToolboxItemAttribute;

            // IsDefaultAttribute is false for ToolboxItem(false), so such types are hidden; a type
            // must also carry at least one DesignerAttribute.
            if (toolboxItemAttribute != null && toolboxItemAttribute.IsDefaultAttribute())
            {
                    return attributes.Count(t => t is DesignerAttribute) > 0;
            }

            return false;
        }

        protected virtual List<ToolboxItemInfo> GetToolboxItemInfos()
        {
            return AllReportItems.Select(x => new ToolboxItemInfo(x)).ToList();
        }

        /// <summary>
        /// Base entries for configured custom items carry no bitmap; overrides can supply one.
        /// </summary>
        protected virtual ToolboxItemInfo GetToolboxItemInfo(ToolboxItemConfig toolboxItem)
        {
            return new ToolboxItemInfo(toolboxItem, (Bitmap)null);
        }

        public ToolboxItemInfo[] GetToolboxItems()
        {
            // Returns the cached array from the first successful build.
            if (itemsInfo != null)
                return itemsInfo;

            List<ToolboxItemInfo> items = GetToolboxItemInfos();
            IDesignConfiguration configuration = GlobalServices.Instance.EnsureDesignConfiguration(null);
            if (configuration != null)
            {
                // Entries are applied in configuration order, so a ClearItems entry removes
                // everything gathered so far, both built-in and earlier custom items; for entries
                // A, Clear, B only B can remain.
                foreach (ToolboxItemConfig toolboxItem in (System.Collections.IEnumerable)configuration.CustomItemDesigners.GetToolboxItems())
                {
                    if (toolboxItem.ClearItems)
                    {
                        items.Clear();
                        continue;
                    }
                    string designerType = toolboxItem.ReportItemDesignerType;
                    if (!string.IsNullOrEmpty(designerType))
                    {
                        try
                        {
                            // A designer type without a GuidAttribute is skipped, since lookups
                            // such as GetReportItem(Guid) match items by Guid.
                            if (!(TypeDescriptor.GetAttributes(Type.GetType(designerType))[typeof(GuidAttribute)] is GuidAttribute))
                            {
                                continue;
                            }
                            ToolboxItemInfo info = GetToolboxItemInfo(toolboxItem);
                            items.Add(info);
                        }
                        catch (TargetInvocationException) { }
                        catch (ArgumentException) { }
                        catch (TypeLoadException) { }
                    }
                }
            }
            // Sorted by display name, case-sensitively, in the current UI culture, so lookups that
            // take the first match follow this order.
            items.Sort((x, y) => String.Compare(x.DisplayName, y.DisplayName, false, System.Globalization.CultureInfo.CurrentUICulture));

            itemsInfo = items.ToArray();
            return itemsInfo;
        }

        /// <summary>
        /// Получить тип элемента отчета по его классу Guid.
        /// </summary>
        /// <param name="guid">Guid, задающий класс элемента отчета.</param>
        /// <returns> Тип элемента отчета или null.</returns>
        public Type GetReportItem(Guid guid)
        {
            return GetReportItem(itemInfo => itemInfo.Guid == guid);
        }

        /// <summary>
        /// Returns the type of the first entry, in sorted order, that satisfies the condition, or
        /// null when there are no entries or none match.
        /// </summary>
        internal Type GetReportItem(Func<ToolboxItemInfo, bool> condition)
        {
            ToolboxItemInfo[] toolboxItemInfos = GetToolboxItems();
            if ((toolboxItemInfos == null) || (toolboxItemInfos.Length == 0))
            {
                return null;
            } 
            for (int i = 0; i < toolboxItemInfos.Length; i++)
            {
                if (condition(toolboxItemInfos[i]))
                {
                    return Type.GetTypeFromHandle(toolboxItemInfos[i].TypeHandle);
                }
            }
            return null;
        }

        /// <summary>
        /// Получить иконку элемента отчета.
        /// </summary>
        /// <param name="reportItem">Элемент отчета.</param>
        /// <returns>Image иконки или null.</returns>
        public virtual Image GetTypeImage(PageReportModel.ReportItem reportItem)
        {
            Type type = reportItem.GetType();
            PageReportModel.CustomReportItem item = reportItem as PageReportModel.CustomReportItem;
            if (item != null)
            {
                // Known custom item kinds are mapped to their designer type, whose bitmap is used
                // as the icon; for example Type "Barcode" resolves to BarcodeDesigner.
                switch (item.Type)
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
            // An unmapped custom item keeps the CustomReportItem type; its icon then comes from
            // the toolbox entry whose custom item type name equals item.Type.
            if (type == typeof(PageReportModel.CustomReportItem))
            {
                foreach (ToolboxItemInfo info in GetToolboxItems())
                {
                    Type avType = Type.GetTypeFromHandle(info.TypeHandle);
                    if (item.Type == DesignerUtilities.GetCustomItemTypeName(avType))
                    {
                        return info.Bitmap;
                    }
                }
            }
            // Reached for built-in items, mapped custom kinds, and custom items without a matching
            // toolbox entry.
            return ToolboxItemInfo.GetBitmapFromType(type, true);
        }

        internal virtual Bitmap GetBitmapFromType(string type)
        {
            // The resource name is built from the argument, so "Foo" looks for
            // GrapeCity.ActiveReports.Resources.Foo.bmp in the assembly of SectionReport; null is
            // returned when it is absent.
            var resourceStream = typeof(SectionReport).Assembly.GetManifestResourceStream($"GrapeCity.ActiveReports.Resources.{type}.bmp");
            if (resourceStream == null)
                return null;
            return new Bitmap(resourceStream);
        }

        public bool IsToolboxItem(Type type)
        {
            var items = GetToolboxItems();
            // Matches only the exact type stored in an entry; a subclass of a toolbox type is not
            // reported as a toolbox item.
            return items != null && items.Any(t => type == Type.GetTypeFromHandle(t.TypeHandle));
        }
    }
}
