/*
 * Edits a SectionReport's DataSource through the DataSourceEditorControl drop-down, and for
 * connection-type sources through a follow-up DatasourceDialog. Whenever the data source changes,
 * the report's DataMember is set to null through its property descriptor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed partial class DataSourceUIEditor : UITypeEditor
	{
		/// <summary>
		/// Returns value unchanged when there is no drop-down service, when the instance is not a
		/// sited SectionReport, or when the designer service hides the data source icon. Start
		/// blocks until the drop-down closes, so SelectedItem is read after the user has chosen or
		/// dismissed it.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
		    if (!(provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService edSvc))
		    {
		        return value;
		    }

		    if (!(context.Instance is SectionReport sectionReport))
			{
				return value;
			}

		    if (!(context.Instance is IComponent comp) || comp.Site == null)
		    {
                return value;
		    }

		    if ((comp.Site.GetService(typeof(IARDesignerService)) is IARDesignerService service) && !service.ShowDataSourceIcon)
		    {
		        return value;
		    }

		    _dataSourceEditor = new DataSourceEditorControl();
			_dataSourceEditor.Start(
				context,
				edSvc,
				comp.Site,
				sectionReport.DataSource);

			object res = _dataSourceEditor.SelectedItem;
			// The six connection types open the configuration dialog with the picked object. On OK
			// the dialog's DataSource is returned; on cancel the report's current DataSource is
			// kept, even if a different type was picked.
			if (res is OleDBDataSource || res is OdbcDataSource || res is SqlDBDataSource || res is XMLDataSource ||
			    res is CsvDataSource || res is JsonDataSource)
			{
			    if (!(comp.Site.GetService(typeof(IUIService)) is IUIService uiService))
			    {
                    return value;
			    }

			    var adSvc = (comp.Site.GetService(typeof(IARDesignerService)) as IARDesignerService);
			    var credSvc = (adSvc as Designer)?.GetCredentialsService();

				// The third argument is true when the site has no IARDesignerService. credSvc
				// stays null unless that service is a Designer.
				DatasourceDialog fr = new DatasourceDialog(sectionReport, uiService, adSvc is null, credSvc)
				{
					Text = CommonResources.REPORTDATASOURCETITLE,
					DataSource = res
				};

				if (uiService.ShowDialog(fr) == DialogResult.OK)
				{
					var prop = TypeDescriptor.GetProperties(sectionReport)["DataMember"];
					if (prop != null)
					{
						prop.SetValue(sectionReport, null);
					}

					return fr.DataSource;
				}
				else
				{
					return sectionReport.DataSource;
				}
			}
			else
			{
				// The empty string comes from the clear node and becomes a null data source.
				if ((res is string) && (string)res == string.Empty)
				{
					var prop = TypeDescriptor.GetProperties(sectionReport)["DataMember"];
					if (prop != null)
					{
						prop.SetValue(sectionReport, null);
					}

					return null;
				}

				// Picking the DataSet or DataView already assigned returns the same object and
				// leaves DataMember alone. Any other result, including null when nothing was
				// picked while a data source was set, clears DataMember.
				if (!ReferenceEquals(res, sectionReport.DataSource))
				{
					var prop = TypeDescriptor.GetProperties(sectionReport)["DataMember"];
					prop?.SetValue(sectionReport, null);
				}

				return res;
			}
		}

	    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
