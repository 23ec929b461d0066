using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using UITypeEditorEditStyle = System.Drawing.Design.UITypeEditorEditStyle;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// This DataSourceUIEditor used to edit report's DataSource property.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class DataSourceUIEditor : UITypeEditor
	{
		public DataSourceUIEditor()
		{
		}   // constructor

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The editor service is checked only for presence; the dialog itself is shown through
			// IUIService.
			if (!(provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService))
			{
				return value;
			}

			var report = context.Instance as SectionReport;
			if (report == null)
			{
				return value;
			}

			var component = context.Instance as IComponent;
			if (component == null)
			{
				return value;
			}

			// Assumes the report is sited; Site is read without a null check.
			var designer = component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
			// A designer that hides the data source icon also blocks editing; with no designer
			// service at all, editing goes ahead.
			if (designer != null && !designer.ShowDataSourceIcon)
			{
				return value;
			}

			var userInterfaceService = component.Site.GetService(typeof(IUIService)) as IUIService;
			if (userInterfaceService == null)
			{
				return value;
			}

			Designer daDesigner = designer as Designer;
			CredentialsService credentialService = daDesigner != null ? daDesigner.GetCredentialsService() : null;
			// The third argument is true when no designer service was found.
			var dialog = new DatasourceDialog(report, userInterfaceService, designer is null, credentialService)
			{
				Text = CommonResources.REPORTDATASOURCETITLE,
				DataSource = report.DataSource
			};
			if (userInterfaceService.ShowDialog(dialog) == DialogResult.OK)
			{
				return dialog.DataSource;
			}
			// On cancel the report's current data source is returned, not the incoming value.
			return report.DataSource;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}

	/// <summary>
	/// This DataSourceTypeConverter used to convert report's DataSource property.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class DataSourceTypeConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}
	}

	/// <summary>
	/// This DataMemberUIEditor used to edit report section's DataMember property.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class DataMemberUIEditor : UITypeEditor
	{
		private IWindowsFormsEditorService _edSvc = null;

		/// <summary>
		/// Offers a drop-down only when the report's data source is a DataSet; otherwise the value
		/// is returned unchanged.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			this._edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (this._edSvc == null)
			{
				return value;
			}

			var report = context.Instance as SectionReport;
			if (report == null)
			{
				return value;
			}

			var component = context.Instance as IComponent;
			if (component == null)
			{
				return value;
			}

			var designer = component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
			if (designer != null && !designer.ShowDataSourceIcon)
			{
				return value;
			}

			object datasource = report.DataSource;

			if (!(datasource is DataSet))
			{
				return value;
			}

			DataMemberEditorControl ctrl = new DataMemberEditorControl();
			ctrl.Start(context, this._edSvc, datasource as DataSet, value as string);
			// With no selection, or when the "none" entry is picked, the member is cleared to an
			// empty string rather than kept.
			if (ctrl.SelectedItem != null)
			{
				string selectedItem = CommonResources.DESIGNNONE;
				string sourceItem = ctrl.SelectedItem.ToString();
				// An ordinal comparison is not used; CompareTo follows the current culture's
				// string rules.
				if (sourceItem.CompareTo(selectedItem) != 0)
				{
					return sourceItem;
				}
				else
				{
					return string.Empty;
				}
			}
			else
			{

				return string.Empty;
			}
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
