/*
 * Reports the height of a combo box by creating one ComboBoxEx with Height 22 on first read and
 * caching the height it actually takes.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	using System;
	using GrapeCity.ActiveReports.Viewer.Win.Theming;
	using System.ComponentModel;

	internal sealed class ComboBoxInfo : ServicedControlInfo
	{
		/// <summary>
		/// -1 means not yet measured.
		/// </summary>
		private int _comboBoxHeight = -1;

		public ComboBoxInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(serviceProvider, controlRendering)
		{
		}

		[Browsable(false)]
		public override int Height
		{
			get
			{
				if (_comboBoxHeight == -1)
				{
					var comboBoxEx = new ComboBoxEx(ServiceProvider) {Height = 22};
					_comboBoxHeight = comboBoxEx.Height;
				}
				return _comboBoxHeight;
			}
		}
	}
}
