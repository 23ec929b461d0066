/*
 * Static helpers shared by the editors for reaching designer services and the item being edited
 * from a type descriptor context. GetService asks the context's own container when one exists, and
 * otherwise the designer host found through the context's parent. FindReportItem resolves the
 * report item from the instance, a child's parent or the primary selection. GetEditableItem adds
 * the property grid's selected object as a last resort. GetRelativePath rewrites a path relative
 * to the report file's folder.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Internal helper
	/// </summary>
	internal static class DesignerServiceHelper
	{
		internal static bool IsSystemPropertyGridView(this IWindowsFormsEditorService service)
		{
			// Matches the runtime type name of the WinForms property grid view, a non-public type
			// that cannot be tested with a type check.
			return service.GetType().ToString().Equals("System.Windows.Forms.PropertyGridInternal.PropertyGridView");
		}

		internal static string GetRelativePath(string absolutePath, ITypeDescriptorContext context)
		{
			var reportFilePath = ReportDesignHelpers.GetReportPath(GetService<IDesignerHost>(context));
			// A report without a file path keeps the absolute path unchanged.
			if (String.IsNullOrEmpty(reportFilePath))
			{
				return absolutePath;
			}

			return ReportDesignHelpers.GetPathRelativeTo(absolutePath, Path.GetDirectoryName(reportFilePath));
		}

		internal static object GetEditableItem(ITypeDescriptorContext context, IServiceProvider provider)
		{
			object item = FindReportItem(context);
			if (item != null)
				return item;

			// The property grid fallback applies only when the provider exposes a GridItem;
			// without a PropertyGrid service the result stays null.
			var gridItem = provider.GetService(typeof(GridItem));
			if (gridItem is null)
				return null;

			var propertyGrid = GetService<PropertyGrid>(context);
			if (propertyGrid != null)
				item = propertyGrid.SelectedObject;

			return item;
		}

		internal static ReportItem FindReportItem(ITypeDescriptorContext context)
		{
			var editableItem = context.Instance as ReportItem;
			var child = context.Instance as IReportItemChild;
			// The selection service is consulted only when the instance is neither a report item
			// nor a report item child.
			if (editableItem == null)
			{
				if (child == null)
				{
					var selectionService = GetService<ISelectionService>(context);
					if (selectionService == null)
						return null;

					editableItem = selectionService.PrimarySelection as ReportItem;
					child = selectionService.PrimarySelection as IReportItemChild;
				}
			}

			// A child found on the instance or in the selection is mapped to its parent; a report
			// item found directly takes precedence.
			if (editableItem is null && !(child is null))
				editableItem = child.Parent;

			return editableItem;
		}

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults",
			MessageId = "GrapeCity.ActiveReports.Design.DdrDesigner.Tools.IReportComponentSite",
			Justification = "IReportComponentSite stored in context")]

		internal static T GetService<T>(ITypeDescriptorContext context)
			where T : class
		{
			// With a container the lookup goes through the context; otherwise through the host
			// reached via the context's parent, and null if no host is found.
			if (context.Container != null)
			{
				return ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(T), context) as T;
			}

			var designerHost = ReportDesignHelpers.GetDesignerHostFromContextParent(context);
			if (designerHost == null)
				return null;

			return designerHost.GetService(typeof(T)) as T;
		}
	}
}
