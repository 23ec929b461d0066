// The same helper stands as DesignContextHelpers (DesignContextHelpers.cs, a copy with the same five members), ContextServiceHelper and ContextServiceLocator: their callers use this one.
global using DesignContextHelpers = GrapeCity.ActiveReports.Design.Win.Internal.DesignerServiceHelper;
global using ContextServiceHelper = GrapeCity.ActiveReports.Design.Win.Internal.DesignerServiceHelper;
global using ContextServiceLocator = GrapeCity.ActiveReports.Design.Win.Internal.DesignerServiceHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Static helpers that let property editors reach designer services and the report item being
	/// edited, starting from an ITypeDescriptorContext.
	/// </summary>
	internal static class DesignerServiceHelper
	{
		/// <summary>
		/// Matches only when the runtime type's full name is exactly the stock WinForms property
		/// grid view; a subclass or any other editor service returns false.
		/// </summary>
		internal static bool IsSystemPropertyGridView(this IWindowsFormsEditorService editorService)
		{
			return editorService
				.GetType().ToString()
				.Equals("System.Windows.Forms.PropertyGridInternal.PropertyGridView");
		}


		internal static string GetRelativePath(string fullPath, ITypeDescriptorContext context)
		{
			string reportPath = ReportHelper.GetReportPath(GetService<IDesignerHost>(context));
			// When the designer host yields a null or empty report path, there is no folder to be
			// relative to, so the full path is returned unchanged.
			if (string.IsNullOrEmpty(reportPath))
			{
				return fullPath;
			}
			return ReportHelper.GetPathRelativeTo(fullPath, Path.GetDirectoryName(reportPath));
		}

		/// <summary>
		/// Prefers the report item from FindReportItem; only when the provider exposes a GridItem
		/// does it fall back to the PropertyGrid's SelectedObject, and it returns null if no grid
		/// is found.
		/// </summary>
		internal static object GetEditableItem(ITypeDescriptorContext context, IServiceProvider provider)
		{
			var instance = FindReportItem(context);
			if (instance != null)
			{
				return instance;
			}

			// Without a GridItem service the value is not being edited from a property grid, so
			// there is nothing further to look up.
			if (provider.GetService(typeof(System.Windows.Forms.GridItem)) == null)
			{
				return null;
			}
			var propertyGrid = GetService<System.Windows.Forms.PropertyGrid>(context);
			object result = instance;
			if (propertyGrid != null)
			{
				result = propertyGrid.SelectedObject;
			}

			return result;
		}

		/// <summary>
		/// Resolves the context instance as a ReportItem or an IReportItemChild, and consults the
		/// primary selection only when it is neither; a child resolves to its Parent, and null
		/// comes back when nothing matches.
		/// </summary>
		internal static ReportItem FindReportItem(ITypeDescriptorContext context)
		{
			var instance = context.Instance as ReportItem;
			var child = context.Instance as IReportItemChild;

			if (instance == null)
			{
				if (child == null)
				{
					var s = GetService<ISelectionService>(context);
					if (s == null)
					{
						return null;
					}
					instance = s.PrimarySelection as ReportItem;
					child = s.PrimarySelection as IReportItemChild;
				}
			}

			if (instance == null && child != null)
			{
				instance = (child).Parent;
			}
			return instance;
		}

		/// <summary>
		/// Uses the context's own Container lookup when one exists, otherwise the designer host
		/// found from the context's parent; a missing host, a missing service or a service of
		/// another type all give null.
		/// </summary>
		internal static T GetService<T>(ITypeDescriptorContext context) where T : class
		{
			if (context.Container != null)
			{
				return ReportHelper.GetServiceFromTypeDescriptorContext(typeof(T), context) as T;
			}
			var designerHost = ReportHelper.GetDesignerHostFromContextParent(context);
			if (designerHost == null)
				return null;

			return designerHost.GetService(typeof(T)) as T;
		}
	}
}
