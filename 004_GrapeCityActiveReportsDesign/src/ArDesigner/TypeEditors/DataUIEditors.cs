/*
 * Supplies property-grid support for a section report's data binding: a converter that lets
 * DataSource show as text, and a drop-down editor for DataMember that lists members of the
 * report's DataSet. The editor returns the current value unchanged whenever one of its
 * preconditions fails. Otherwise it hands the editor service and the DataSet to
 * DataMemberEditorControl, and that control's selection becomes the new value.
 */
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
	/// This DataSourceTypeConverter used to convert report's DataSource property.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class DataSourceTypeConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Only adds string as a target; ConvertTo is inherited, so the text shown is whatever
			// the base converter produces.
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
			if (component == null || component.Site == null)
			{
				return value;
			}

			var designer = component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
			// A missing designer service does not block editing; only a service that reports the
			// data source icon as hidden does.
			if (designer != null && !designer.ShowDataSourceIcon)
			{
				return value;
			}

			object datasource = report.DataSource;

			// Only a DataSet source is editable here; any other kind of source keeps the current
			// member unchanged.
			if (!(datasource is DataSet))
			{
				return value;
			}

			DataMemberEditorControl ctrl = new DataMemberEditorControl();
			// The current member is passed as the initial selection, and SelectedItem is read
			// right after Start, so the choice must be in place when Start returns.
			ctrl.Start(context, this._edSvc, datasource as DataSet, value as string);
			if (ctrl.SelectedItem != null)
			{
				string selectedItem = CommonResources.DESIGNNONE;
				string sourceItem = ctrl.SelectedItem.ToString();
				// Picking the DESIGNNONE entry clears the member: its resource text compares
				// equal, and an empty string is returned instead of that text.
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

				// No selection also yields an empty string, so closing the drop-down without
				// choosing clears the member rather than keeping the old one.
				return string.Empty;
			}
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
