/*
 * Adds a hover tooltip that explains why the embedded editor's text box cannot be edited while it
 * is disabled. Mouse moves over the editor are hit-tested against the text box, and the tooltip is
 * shown once per hover. Leaving the editor hides it and clears the shown flag, and disposal
 * detaches both handlers.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal partial class JsonSchemaEmbeddedEditor: EmbeddedEditor
	{
		public JsonSchemaEmbeddedEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder, string connectionStringPropertyName, string contentDataPropertyName)
			:base(serviceProvider, connectionBuilder, connectionStringPropertyName, contentDataPropertyName)
		{
			_tooltip = new ToolTip();
			MouseMove += OnEmbeddedEditorMouseMove;
			MouseLeave += OnEmbeddedEditorMouseLeave;
		}

		private void OnEmbeddedEditorMouseMove(object sender, MouseEventArgs args)
		{
			// The check runs on the container because a disabled text box receives no mouse events
			// of its own.
			if (GetChildAtPoint(args.Location) == _tbData)
			{
				if (!_tbData.Enabled)
				{
					if (!_tooltipIsShown)
					{
						_tooltip.Show(DataSourceSmartPanel.ConnectionString_EditDisabledMessage, _tbData, 50, 100);
						_tooltipIsShown = true;
					}
				}
			}
		}

		private void OnEmbeddedEditorMouseLeave(object sender, EventArgs args)
		{
			_tooltip.Hide(_tbData);
			_tooltipIsShown = false;
		}

		protected override void Dispose(bool disposing)
		{
			MouseMove -= OnEmbeddedEditorMouseMove;
			MouseLeave -= OnEmbeddedEditorMouseLeave;
			base.Dispose(disposing);
		}
	}
}
