using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using DesignTools = GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using BackgroundRepeat = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BackgroundRepeat;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static partial class DesignerUtilities
	{
		/// <summary>
		/// For data regions, table of contents, banded lists and calendars, the size grows by the
		/// gap between the fixed size and the item's own size. Example: default width 5in, Width
		/// 3in, FixedWidth 4in gives 6in. An undefined or zero fixed length keeps the default. A
		/// later matching branch overrides an earlier one.
		/// </summary>
		public static DesignSize GetFixedSize(this IComponent component, DesignSize defaultSize)
		{
			ReportItem reportItem = component as ReportItem;
			if (reportItem == null) return defaultSize;

			Length width = Length.Empty;
			Length height = Length.Empty;

			DataRegion regionWithFixedSize = reportItem as DataRegion;
			if (regionWithFixedSize != null)
			{
				width = regionWithFixedSize.FixedWidth;
				height = regionWithFixedSize.FixedHeight;
			}

			TableOfContents tocWithFixedSize = reportItem as TableOfContents;
			if (tocWithFixedSize != null)
			{
				width = Length.Empty;
				height = tocWithFixedSize.FixedHeight;
			}

			CustomReportItem cri = reportItem as CustomReportItem;

			if (IsBandedList(cri))
			{
				var bandedList = new BandedListComponent(cri);
				width = bandedList.FixedWidth;
				height = bandedList.FixedHeight;
			}

			if (IsCalendar(cri))
			{
			    // A missing calendar property falls back to the "=0" expression text.
			    width = new Length((string) GetCustomProperty(cri, "calendar:FixedWidth", "=0"));
			    height = new Length((string) GetCustomProperty(cri, "calendar:FixedHeight", "=0"));
			}

			return new DesignSize(
				width.IsUndefined || ApproxEquals(width, Length.Zero) 
					? defaultSize.Width
					: defaultSize.Width + width - reportItem.Width,
				height.IsUndefined || ApproxEquals(height, Length.Zero)
					? defaultSize.Height
					: defaultSize.Height + height - reportItem.Height);
		}

		public static string GetOverflowName(this ReportItem item)
		{
			if (item == null) return string.Empty;
			var dataRegion = item as DataRegion;
			if (dataRegion != null) return dataRegion.OverflowName;
			var subreport = item as Subreport;
			if (subreport != null) return subreport.OverflowName;
			var toc = item as TableOfContents;
			if (toc != null) return toc.OverflowName;
			var cri = item as CustomReportItem;
			if (IsBandedList(cri))
			{
				var bandedList = new BandedListComponent(cri);
				return bandedList.OverflowName;
			}
			if (IsCalendar(cri))
			{
			    // Unlike the other branches, this returns null, not an empty string, when the
			    // property is absent.
			    return (string) GetCustomProperty(cri, "calendar:OverflowName", null);
			}
			var placeholder = item as OverflowPlaceHolder;
			return (placeholder != null) ? placeholder.OverflowName : string.Empty;
		}

		public static void SetOverflowName(ReportItem item, string name)
		{
			if (item == null) return;
			var dataRegion = item as DataRegion;
			if (dataRegion != null) { dataRegion.OverflowName = name; return; }
			var subreport = item as Subreport;
			if (subreport != null) { subreport.OverflowName = name; return; }
			var toc = item as TableOfContents;
			if (toc != null) { toc.OverflowName = name; return; }
			var cri = item as CustomReportItem;
			if (IsBandedList(cri))
			{
				var bandedList = new BandedListComponent(cri);
				bandedList.OverflowName = name;
				// The banded list keeps its settings in the custom report item, so the change must
				// be written back and announced. Setting the wrapper property alone is not enough.
				bandedList.UpdateCustomReportItemAndNotify(true);
				return;
			}
			if (IsCalendar(cri))
			{
                SetCustomProperty(cri, "calendar:OverflowName", name, null);
				return;
			}
			var placeholder = item as OverflowPlaceHolder;
			if (placeholder != null) placeholder.OverflowName = name;
		}

        /// <summary>
        /// Returns defaultValue when the property is absent.
        /// </summary>
        private static ExpressionInfo GetCustomProperty(CustomReportItem cri, string propertyName, ExpressionInfo defaultValue)
        {
            var property = cri.CustomProperties[propertyName];
            return property != null ? property.Value : defaultValue;
        }

        /// <summary>
        /// A value equal to defaultValue is stored by removing the property, so an absent property
        /// and the default mean the same. Any other value adds or updates it.
        /// </summary>
        private static void SetCustomProperty(CustomReportItem cri, string name, ExpressionInfo value, ExpressionInfo defaultValue)
		{
		    var properties = cri.CustomProperties;
		    var property = properties[name];
		    if (defaultValue == value)
            {
                if (property != null)
                {
                    properties.Remove(property);
                }
            }
            else
            {
                if (property == null)
                {
                    properties.Add(new CustomPropertyDefinition(name, value));
                }
                else
                {
                    property.Value = value;
                }
            }
        }

		/// <summary>
		/// Collects overflow items without descending into them, so items nested in an overflow
		/// item are left out. A null or non-container argument returns null, and the caller skips
		/// it.
		/// </summary>
		public static ICollection<ReportItem> GetTopLevelOverflowItems(this IRdlContainer container)
		{
			if (container == null) return null;
			var items = new List<ReportItem>();
			foreach (ReportItem item in container.ReportItems)
			{
				if (IsOverflowItem(item))
				{
					items.Add(item);
				}
				else
				{
					var containerItems = GetTopLevelOverflowItems(item as IRdlContainer);
					if (containerItems != null)
					{
						items.AddRange(containerItems);
					}
				}
			}
			return items;
		}

		/// <summary>
		/// Finds a report item by its name in the specified collection recursively stepping into child containers.
		/// </summary>
		/// <param name="components">The collection of report items where the search will be performed.</param>
		/// <param name="name">The name of the report item for which to search.</param>
		/// <returns>
		/// The report item with the specified name if it is found in the
		/// <see cref="GrapeCity.ActiveReports.PageReportModel.ReportComponent.Components"/> collection or any of its
		/// child containers; otherwise <strong>null</strong>.
		/// </returns>
		public static ReportItem FindReportItemRecursively(IEnumerable components, string name)
		{
			// Depth-first: an item is compared before its children, and the first match in
			// collection order wins. Names compare case-insensitively with the invariant culture.
			if (string.IsNullOrEmpty(name)) return null;
			foreach (IReportComponent component in components)
			{
				var reportItem = component as ReportItem;
				if (reportItem != null && string.Compare(reportItem.Name, name, true, CultureInfo.InvariantCulture) == 0) return reportItem;
				if (component is IReportComponentContainer)
				{
					reportItem = FindReportItemRecursively(((IReportComponentContainer)component).Components, name);
					if (reportItem != null) return reportItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds a report item by its name in the specified fixed page recursively stepping into child containers.
		/// </summary>
		/// <param name="fixedPage">The fixed page where the search will be performed.</param>
		/// <param name="name">The name of the report item for which to search.</param>
		/// <returns>
		/// The report item with the specified name if it is found in the specified fixed page or any of its child
		/// containers; otherwise <strong>null</strong>.
		/// </returns>
        public static ReportItem FindReportItemInFixedPage(FixedPage fixedPage, string name)
		{
			if (fixedPage == null) return null;
			foreach (Page page in fixedPage.Pages)
			{
				// Pages are searched in order, and each must be a ReportComponentContainer or the
				// cast throws.
				var reportItem = DesignerUtilities.FindReportItemRecursively(((ReportComponentContainer) page).ReportItems, name);
				if (reportItem != null) return reportItem;
			}
			return null;
		}

	    /// <summary>
	    /// Returns the ancestor section of the specified component.
	    /// </summary>
	    /// <param name="component">The component whose ancestor section must be returned.</param>
	    /// <returns>
	    /// The specified component if it has no parent or its parent is a <see cref="ReportSection"/>; otherwise the
	    /// ancestor <see cref="ReportSection"/> or <strong>null</strong> if there is none. If the specified component
	    /// is not an <see cref="IReportComponent"/>, <strong>null</strong> is returned.
	    /// </returns>
	    internal static IReportComponent GetSection(this IComponent component)
		{
			var rptItem = component as IReportComponent;
			if (rptItem == null) return null;

			// From actual report item try search for section of the highest level.
			var curr = rptItem.Parent;
			var section = (IReportComponent) rptItem;
			while (curr != null && !(curr is ReportSection))
			{
				curr = curr.Parent;
				section = curr;
			}
			return section;
		}

		/// <summary>
		/// Returns the ancestor whose parent is a FixedPage, because page trails curr by one step.
		/// TextBox -&gt; Rectangle -&gt; Page -&gt; FixedPage returns the Page, and a direct child
		/// of the FixedPage returns itself. With no FixedPage above, the topmost ancestor is
		/// returned. A non-ReportComponent ancestor on the path makes the result null.
		/// </summary>
		internal static ReportComponent GetPage(IComponent component)
		{
            var rptItem = component as ReportComponent;

            if (rptItem == null) return null;

			// From actual report item try search for page of the highest level.
			var curr = rptItem.Parent;
            
            var page = rptItem;
			while (curr != null && !(curr is FixedPage))
			{
                page = curr as ReportComponent;
				curr = curr.Parent;
                
			}
			return page;
		}

		/// <summary>
		/// Only the section's own body, page header or page footer gets a name, for example
		/// "Section1Body". Items inside them get an empty string. The header and footer checks need
		/// rptSection.Page to be non-null.
		/// </summary>
		internal static string GetSectionName(this IReportComponent component)
		{
			var rptSection = GetReportSection(component);
			if (rptSection != null)
			{
				if (rptSection.Body == component)
				{
					return rptSection.Name + "Body";
				}
				if (rptSection.Page.PageHeader == component)
				{
					return rptSection.Name + "Header";
				}
				if (rptSection.Page.PageFooter == component)
				{
					return rptSection.Name + "Footer";
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the ancestor section of the specified component.
		/// </summary>
		/// <param name="component">The component whose ancestor section must be returned.</param>
		/// <returns>
		/// The first <see cref="ReportSection"/> that is an ancestor of the specified component; otherwise
		/// <strong>null</strong>.
		/// </returns>
		internal static ReportSection GetReportSection(this IComponent component)
		{
			var reportSection = component as ReportSection;
			if (reportSection != null) return reportSection;

			var rptComponent = component as IReportComponent;
			// rptComponent is typed IReportComponent, so this binds to the private overload. It
			// searches strict ancestors and does not call back into this method.
			if (rptComponent != null) return GetReportSection(rptComponent);

			var child = component as IReportItemChild;
			// Searches the ancestors of the child's parent, so a header, body or footer child
			// resolves to the section above it.
			if (child != null) return GetReportSection((IReportComponent)child.Parent);
			
			return null;
		}

		/// <summary>
		/// Returns the ancestor section of the specified report component.
		/// </summary>
		/// <param name="reportComponent">The report component whose ancestor section must be returned.</param>
		/// <returns>
		/// The first <see cref="ReportSection"/> that is an ancestor of the specified component; otherwise
		/// <strong>null</strong>.
		/// </returns>
		private static ReportSection GetReportSection(IReportComponent reportComponent)
		{
			if (reportComponent == null) return null;
			ReportSection reportSection = null;
			for (var parent = reportComponent.Parent; parent != null; parent = parent.Parent)
			{
                var section = parent as ReportSection;
				if (section != null)
				{
					reportSection = section;
					break;
				}
			}
			return reportSection;
		}

		/// <summary>
		/// Finds the child of the ReportSection on the path, as GetPage does for FixedPage. The
		/// index is the number of SectionDesigner controls before the one showing it. When no
		/// designer matches, the count of all designers is returned, one past the last. 0 means
		/// both "first section" and "not in a Body or header/footer or no designer".
		/// </summary>
		internal static int GetSectionIndex(this IComponent component)
		{
			var item = component as ReportComponent;
			if (item == null) return 0;

			// From actual report item try search for page of the highest level.
			var curr = item.Parent;
			var parentSection = item;
			while (curr != null && !(curr is ReportSection))
			{
				parentSection = curr as ReportComponent;
				curr = curr.Parent;
			}
			if (!(parentSection is Body) && !(parentSection is PageHeaderFooter)) return 0;

			var reportDesigner = GetReportDefinitionDesigner(component);
			if (reportDesigner == null) return 0;

			// Search for section (in sections children of ReportDesigner)
			// and compare with section of selected report item.
			return reportDesigner.SectionsPanel.Controls.OfType<SectionDesigner>()
				.TakeWhile(d => d.Component != parentSection).Count();
		}

		/// <summary>
		/// Determines whether the specified component is part of a report with multiple sections.
		/// </summary>
		/// <param name="component">The component that is tested.</param>
		/// <returns><strong>true</strong> if the specified component is part of a report with multiple sections; otherwise <strong>false</strong>.</returns>
		internal static bool IsMultiSectionReport(IComponent component)
		{
			var reportDesigner = GetReportDefinitionDesigner(component);
			if (reportDesigner == null) return false;
			// Counts the section designers, so a report counts as multi-section only once more
			// than one is shown.
			return reportDesigner.SectionsPanel.Controls.OfType<SectionDesigner>().Count() > 1;
		}

		/// <summary>
		/// Matches the enum names case-insensitively without trimming, so " Repeat" and any unknown
		/// text give NoRepeat.
		/// </summary>
		internal static BackgroundRepeat ParseRepeatOption(string value)
		{
			if (string.IsNullOrEmpty(value)) return BackgroundRepeat.NoRepeat;
			var result = BackgroundRepeat.NoRepeat;
			if (string.Compare(value, BackgroundRepeat.NoRepeat.ToString(), true, CultureInfo.InvariantCulture) == 0)
			{
				result = BackgroundRepeat.NoRepeat;
			}
			else if (string.Compare(value, BackgroundRepeat.Repeat.ToString(), true, CultureInfo.InvariantCulture) == 0)
			{
				result = BackgroundRepeat.Repeat;
			}
			else if (string.Compare(value, BackgroundRepeat.RepeatX.ToString(), true, CultureInfo.InvariantCulture) == 0)
			{
				result = BackgroundRepeat.RepeatX;
			}
			else if (string.Compare(value, BackgroundRepeat.RepeatY.ToString(), true, CultureInfo.InvariantCulture) == 0)
			{
				result = BackgroundRepeat.RepeatY;
			}
			return result;
		}

		/// <summary>
		/// Validates the <see cref="Length"/> <paramref name="value"/> to be in allowed range.
		/// </summary>
		/// <param name="name">The name of the property being validated.</param>
		/// <param name="value">The value being validated.</param>
		/// <remarks>
		/// <strong>Caution:</strong> This method is designed to work with designer only.
		/// For validation user input for a <see cref="Length"/> type do not use this method.
		/// </remarks>
		public static void ValidateLength(string name, Length value)
		{
			ValidateLength(name, value, LengthMin, LengthMax);
		}

		/// <summary>
		/// Validates the <see cref="Length"/> <paramref name="value"/> to be in the specified range.
		/// </summary>
		/// <param name="name">The name of the property being validated.</param>
		/// <param name="value">The value being validated.</param>
		/// <param name="min">The minimum value allowed.</param>
		/// <param name="max">The maximum value allowed.</param>
		/// <remarks>
		/// <strong>Caution:</strong> This method is designed to work with designer only.
		/// For validation user input for a <see cref="Length"/> type do not use this method.
		/// </remarks>
		public static void ValidateLength(string name, Length value, Length min, Length max)
		{
			// An empty length skips validation entirely.
			if (value == Length.Empty) return;
			if (!value.IsValid)
			{
				var message = CommonResources.InvalidLengthUnit;
				throw new ArgumentOutOfRangeException(name, message);
			}
			// Both bounds are inclusive and are compared in twips, so lengths in different units
			// compare correctly.
			if (value.ToTwips() < min.ToTwips() || value.ToTwips() > max.ToTwips())
			{
				var message = string.Format(CommonResources.InvalidLengthUnitRange,
					min.ToString(CultureInfo.InvariantCulture), max.ToString(CultureInfo.InvariantCulture));
				throw new ArgumentOutOfRangeException(name, message);
			}
		}

	    /// <summary>
	    /// Converts the specified <paramref name="color"/> to the corresponding <see cref="string"/> that can be used
	    /// as a value of the CSS color.
	    /// </summary>
	    /// <param name="color">The <see cref="Color"/> structure to be converted.</param>
	    /// <returns>
	    /// The <see cref="string"/> that represents the converted <paramref name="color"/> value or an empty string
	    /// if the parameter value cannot be converted.
	    /// </returns>
		public static string ToDdrColor(Color color)
		{
			// Replace the '[Alpha value][RGB value]' format of the 'Color' with a '#RRGGBB' or named color format 
			if (color.IsNamedColor)
				return color.Name;
			else
			{
				// An unnamed Color's Name is its ARGB hex, for example "80ff0000", which becomes
				// "#ff0000" with the alpha dropped. Any Name that is not eight characters gives an
				// empty string.
				if (color.Name.Length != 8)
					return string.Empty;
				return "#" + color.Name.Substring(2, 6);
			}
		}

		/// <summary>
		/// Determines whether the glyph represents an item on the active layer.
		/// </summary>
		/// <param name="glyph">The glyph being checked or <strong>null</strong> to indicate the report itself.</param>
		/// <returns><strong>true</strong> if the glyph represents an item that belongs to the active layer. Otherwise <strong>false</strong>.</returns>
		public static bool IsActiveItem(this Glyph glyph)
		{
			// An item is active only when it is both on the active layer and visible in the
			// designer.
			return IsActiveLayerItem(glyph) && DesignerUtilities.GetDesignerVisible(glyph);
		}

		/// <summary>
		/// Determines whether the item belongs to the active layer.
		/// </summary>
		/// <param name="item">The item being checked or <strong>null</strong> to indicate the fixed page itself.</param>
		/// <returns><strong>true</strong> if the item belongs to the active layer. Otherwise <strong>false</strong>.</returns>
		public static bool IsActiveItem(this ReportItem item)
		{
			return IsActiveLayerItem(item) && DesignerUtilities.GetDesignerVisible(item);
		}

		/// <summary>
		/// Determines whether the glyph represents an item on the active layer.
		/// </summary>
		/// <param name="glyph">The glyph being checked or <strong>null</strong> to indicate the report itself.</param>
		/// <returns><strong>true</strong> if the glyph represents an item on the active layer. Otherwise <strong>false</strong>.</returns>
		public static bool IsActiveLayerItem(Glyph glyph)
		{
			return glyph == null || IsActiveLayerItem(glyph.Component as ReportItem);
		}

		/// <summary>
		/// Determines whether the item belongs to the active layer.
		/// </summary>
		/// <param name="item">The item being checked or <strong>null</strong> to indicate the fixed page itself.</param>
		/// <returns><strong>true</strong> if the item belongs to the active layer. Otherwise <strong>false</strong>.</returns>
		public static bool IsActiveLayerItem(ReportItem item)
		{
	        // Null, the fixed page and content placeholders belong to every layer. Otherwise the
	        // item's layer name must match the active layer case-insensitively, and with no active
	        // layer the result is false.
	        if (item == null || item is FixedPage) return true;
	        if (item.IsContentPlaceHolder()) return true;
	        var activeLayer = GetActiveLayer(((Component) item).Site);
			return activeLayer != null &&
				   string.Equals(activeLayer.Name, item.LayerName, StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool GetDesignerVisible(this Glyph glyph)
		{
			return glyph == null || GetDesignerVisible(glyph.Component as ReportItem);
		}

		public static bool GetDesignerVisible(this ReportItem item)
		{
			if (item == null || item is FixedPage || IsContentPlaceHolder(item)) return true;

			// Items not sited in a designer count as hidden, as do items whose layer is not found.
			if (((Component)item).Site == null)
				return false;

			var layer = GetLayer(((Component)item).Site, item.LayerName);
			return layer != null && layer.DesignerVisible;
		}

		public static bool GetDesignerDataFieldVisible(this Glyph glyph, PageReport report)
		{
			return glyph == null || report == null || GetDesignerDataFieldVisible(glyph.Component as ReportItem, report);
		}

		public static bool GetDesignerDataFieldVisible(this ReportItem item, PageReport report)
		{
			// when version is shared, return true
			if (!report.LicenseLevel.IsProfessionalOrTrial())
				return true;
			if (item == null || item is FixedPage || IsContentPlaceHolder(item)) return true;

			if (((Component)item).Site == null)
				return false;

			var layer = GetLayer(((Component)item).Site, item.LayerName);
			return layer != null && layer.DesignerDataFieldVisible;
		}

		private static Layer GetActiveLayer(IServiceProvider site)
		{
			var report = GetReportFromServiceProvider(site);
			var reportDesigner = GetReportDefinitionDesigner(report);
			if (reportDesigner == null)
				return null;

			// Layer names match case-insensitively, in line with the layer checks above. The first
			// match wins.
			return report.Layers.FirstOrDefault(x => string.Equals(x.Name, reportDesigner.ReportDesigner.ActiveLayer,
													StringComparison.InvariantCultureIgnoreCase));
		}

		private static Layer GetLayer(IServiceProvider site, string name)
		{
			var report = GetReportFromServiceProvider(site);
			if (report == null)
				return null;

			return report.Layers.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.InvariantCultureIgnoreCase));
		}

		public static bool IsContentPlaceHolder(this ReportItem reportItem)
	    {
	        var cri = reportItem as CustomReportItem;
	        // The type name compares ordinally and case-sensitively, as do the banded list and
	        // calendar checks.
	        return cri != null && cri.Type == "ContentPlaceHolder";
	    }

		private static bool IsBandedList(CustomReportItem cri)
		{
		    return cri != null && string.Equals(cri.Type, "BandedList");
		}

		private static bool IsCalendar(CustomReportItem cri)
		{
			return cri != null && string.Equals(cri.Type, "Calendar");
		}

		/// <summary>
		/// Obtains a report item that is selected in the designer view.
		/// </summary>
		/// <param name="context">The <see cref="ITypeDescriptorContext"/> object obtained from the
		/// <see cref="UITypeEditor.EditValue(ITypeDescriptorContext, IServiceProvider, object)"/> method.</param>
		/// <returns>The <see cref="IReportComponent"/> that is selected in the designer view.</returns>
		/// <remarks>
		/// This method can be used to obtain a report item from the <see cref="UITypeEditor.EditValue(ITypeDescriptorContext, IServiceProvider, object)"/>
		/// method of a <see cref="UITypeEditor"/> implemented to edit an element of the
		/// <see cref="ReportComponentCollection"/> type.
		/// </remarks>
		public static IReportComponent GetSelectedComponent(ITypeDescriptorContext context)
		{
			// Returns null outside a designer host, even when a selection service is available.
			if (!(GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) is IDesignerHost)) return null;
			var selService = GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
			if (selService == null) return null;

			// the first component selected is actually the current selected report item
			var component = selService.PrimarySelection as IReportComponent;

			// this element might be a section bounds (PageReportItemChild: Header, Body or Footer):
			if (component == null)
			{
				// A section part or a group member designer resolves to the component that owns
				// it. These are tried in that order.
				var section = selService.PrimarySelection as IReportItemChild;
				if (section != null)
				{
					component = section.Parent;
				}
				// or section member designer (TxMemberDesigner: Group Header, Group Footer, Detail):
				if (component == null)
				{
					var memberDesigner = selService.PrimarySelection as TxMemberDesigner;
					if (memberDesigner != null)
					{
						component = memberDesigner.Component;
					}
				}
			}
			return component;
		}

		/// <summary>
		/// Returns a new <see cref="System.ComponentModel.PropertyDescriptorCollection"/>
		/// that excludes all properties in the specified collection that are listed in <paramref name="names"/>.
		/// </summary>
		/// <param name="collection">A <see cref="System.ComponentModel.PropertyDescriptorCollection"/>.</param>
		/// <param name="names">An <see cref="Array"/> containing the names of the properties to exclude from the collection.</param>
		/// <returns>A <see cref="System.ComponentModel.PropertyDescriptorCollection"/> that excludes the properties
		/// specified by <paramref name="names"/> from <paramref name="collection"/>.</returns>
		public static PropertyDescriptorCollection ExcludeByName(this PropertyDescriptorCollection collection,
			params string[] names)
		{
			var descriptors = new ArrayList();
			var excluded = new ArrayList(names);
			foreach (PropertyDescriptor pd in collection)
			{
				// Names match by case-sensitive string equality. The kept descriptors stay in
				// their original order.
				if (!excluded.Contains(pd.Name))
				{
					descriptors.Add(pd);
				}
			}
			return new PropertyDescriptorCollection(
				(PropertyDescriptor[]) descriptors.ToArray(typeof(PropertyDescriptor)));
		}

		/// <summary>
		/// Returns the first <see cref="TreeNode"/> with the specified <paramref name="name"/> found in the specified
		/// <paramref name="treeNodes"/> collection.
		/// </summary>
		/// <param name="treeNodes">The <see cref="TreeNodeCollection"/> to search.</param>
		/// <param name="name">The <see cref="TreeNode.Text">text</see> of the node to find.</param>
		/// <returns>The <see cref="TreeNode"/> that has the specified <see cref="TreeNode.Text">text</see>
		/// or <strong>null</strong> if it is not found.</returns>
		public static TreeNode FindByText(this TreeNodeCollection treeNodes, string name)
		{
			// Searches depth-first, each node before its children, by exact case-sensitive text.
			foreach (TreeNode node in treeNodes)
			{
				if (node.Text == name)
				{
					return node;
				}
				var child = FindByText(node.Nodes, name);
				if (child != null)
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>
		/// Splits a field path into nodes at dots outside square brackets. A '[' outside brackets
		/// also starts a new node, and the text before it gets a null Separator. "Fields.[a.b].c"
		/// yields "Fields" ".", "[a.b]" ".", "c" null, and "a[b]" yields "a" null, "[b]" null.
		/// Backslashes are kept in the names. An empty value yields one empty node, and a trailing
		/// dot yields a final empty node. value must not be null.
		/// </summary>
		internal static TreeNodeInfo[] SmartSplit(string value)
		{
			var nodesInfo = new List<TreeNodeInfo>();
			var start = 0;

			bool outOfKetes = true;
			bool outOfQoutes = true;

			bool escapeFlag = false;

			for (var i = 0; i < value.Length; i++)
			{
				if (!escapeFlag)
				{
					switch (value[i])
					{
						case '\\':
							escapeFlag = true;
							break;
						
						case '[':
							if(outOfKetes && start<i)
							{
								var name = value.Substring(start, i - start);
								nodesInfo.Add(new TreeNodeInfo { Name = name});
								start = i;
							}
							outOfKetes = false;
							break;

						case ']':
							if (outOfQoutes)
								outOfKetes = true;
							break;

						// Quotes toggle anywhere, even outside brackets, but only a ']' reads this
						// state. A quoted "]" inside brackets does not close them.
						case '\'':
							outOfQoutes = !outOfQoutes;
							break;

						case '.':
							if (outOfKetes)
							{
								var name = value.Substring(start, i-start);
								nodesInfo.Add(new TreeNodeInfo { Name = name, Separator = "."});
								start = i + 1;
							}
							break;
					}
				}
				else
					escapeFlag = false;
			}

			nodesInfo.Add(new TreeNodeInfo { Name = value.Substring(start, value.Length - start), Separator = null });

			return nodesInfo.ToArray();
		}

		#region Localization
		internal static T GetLocalizedValue<T>(Report report, string itemName, string propertyName, T defaultValue, ResourceValueConverter<T> converter)
		{
			if (report == null || report.Language.IsEmptyExpression())
				return defaultValue;

			// Resources are keyed "item.property", for example "TextBox1.Value". The converter
			// runs only when a value is found.
			var value = report.LocalizationResources[(string)report.Language].GetResourceValue($"{itemName}.{propertyName}");
			if (value != null)
				return converter(value);
			else
				return defaultValue;
		}

		internal static bool SetLocalizedValue(Report report, string itemName, string propertyName, object value)
		{
			if (report == null || report.Language.IsEmptyExpression())
				return false;

			return SetLocalizedValue(report, report.Language.ToString(), itemName, propertyName, value);
		}

		internal static bool SetLocalizedValue(Report report, string language, string itemName, string propertyName, object value)
		{
			if (report == null || string.IsNullOrEmpty(language))
				return false;

			// value must not be null, because it is stored as its ToString() text. An existing key
			// is passed to AddResourceValue as it is.
			report.LocalizationResources[language].AddResourceValue($"{itemName}.{propertyName}", value.ToString());
			return true;
		}
		#endregion
	}
}
