/*
 * A data grid view whose font and default height come from the DataGridInfo looked up for this
 * type through a ControlRendering. Layout calls GetDesiredSize, which takes the full available
 * width and that fixed height. SmartPanelGrid builds a preset instance for panel use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[ToolboxItem(false)]
	public sealed class DataGridEx : DataGridView, ILayoutElement, ILayoutControl, ILayoutIndentable
	{
		private readonly ControlInfo _controlInfo;

		/// <summary>
		/// The caller must add columns, since auto generation is off. Headers use system control
		/// colors because header visual styles are disabled, and cells enter edit mode on focus.
		/// </summary>
		public static DataGridView SmartPanelGrid(IServiceProvider services)
		{
			return new DataGridEx(services)
				   {
					   AutoGenerateColumns = false,
					   BorderStyle = BorderStyle.None,
					   EditMode = DataGridViewEditMode.EditOnEnter,
					   AllowUserToOrderColumns = false,
					   EnableHeadersVisualStyles = false,
					   ColumnHeadersDefaultCellStyle =
					   {
					   	BackColor = SystemColors.Control,
					   	ForeColor = SystemColors.ControlText
					   	}
				   };
		}

		public DataGridEx(IServiceProvider serviceProvider)
			: base()
		{
			this.ServiceProvider = serviceProvider;
			var controlRendering = new ControlRendering(serviceProvider);
			_controlInfo = (controlRendering.ControlInfo(typeof(DataGridEx))) as DataGridInfo;
			Height = _controlInfo.Height;
			Font = _controlInfo.Font;

			ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		}

		public Size GetDesiredSize(Size availableSize)
		{
			return new Size(availableSize.Width, _controlInfo.Height);
		}

		[Browsable(false)]
		public ControlInfo ControlInfo
		{
			get { return _controlInfo; }
		}

		public int Indentions { get; set; }

		internal IServiceProvider ServiceProvider { get; }

	}
}
