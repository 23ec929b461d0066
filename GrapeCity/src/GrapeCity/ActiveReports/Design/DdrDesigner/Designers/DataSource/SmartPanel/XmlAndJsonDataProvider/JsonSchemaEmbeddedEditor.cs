/*
 * Shows the edit-disabled message as a tooltip when the pointer moves over the embedded data text
 * box while it is disabled, and hides it when the pointer leaves.
 */
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class JsonSchemaEmbeddedEditor : EmbeddedEditor
	{
		#region Field
		private readonly ToolTip _tooltip;
		private bool _tooltipIsShown;
		#endregion
		public JsonSchemaEmbeddedEditor(IServiceProvider sp, XmlAndJsonConnectionBuilder connectionBuilder, string dataPropertyName, string sourcePropertyName) : base(sp, connectionBuilder, dataPropertyName, sourcePropertyName)
		{
			_tooltip = new ToolTip();
			MouseMove += OnEmbeddedEditorMouseMove;
			MouseLeave += OnEmbeddedEditorMouseLeave;
		}

		#region Methods
		/// <summary>
		/// Disabled child controls do not receive mouse events, so hovering over a disabled _tbData
		/// is detected from this control's MouseMove with GetChildAtPoint. _tooltipIsShown stops
		/// the tooltip from being shown again on every move until MouseLeave resets it.
		/// </summary>
		private void OnEmbeddedEditorMouseMove(object sender, MouseEventArgs e)
		{

			if (GetChildAtPoint(e.Location) == _tbData)
			{
				if (_tbData.Enabled == false && _tooltipIsShown == false)
				{
					_tooltip.Show(DataSourceSmartPanel.ConnectionString_EditDisabledMessage, _tbData, 50, 100);
					_tooltipIsShown = true;
				}
			}
		}
		private void OnEmbeddedEditorMouseLeave(object sender, EventArgs e)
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
		#endregion
	}
}
