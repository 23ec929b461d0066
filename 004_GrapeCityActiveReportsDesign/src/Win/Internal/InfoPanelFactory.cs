/*
 * Builds the report name, page number and current date text boxes and places them on a page. Each
 * box comes from the injected delegate. Its Top and Left are then worked out in inches from the
 * page size, the box size and the margins in the shared layout settings. Negative results are
 * clamped to zero and converted back to global units.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class InfoPanelFactory : InfoPanelFactoryBase
	{
		/// <summary>
		/// Delegate that builds each text box from the resource text, a height, a width and the
		/// component creator; it is required, so the constructor rejects null.
		/// </summary>
		private System.Func<string, GrapeCity.ActiveReports.PageReportModel.Length, GrapeCity.ActiveReports.PageReportModel.Length, System.Func<System.Type, GrapeCity.ActiveReports.PageReportModel.ReportItem>, GrapeCity.ActiveReports.PageReportModel.TextBox> _createTextBox;

		private PageLayoutSettings _settings;

		private System.Func<System.Type, GrapeCity.ActiveReports.PageReportModel.ReportItem> _createComponentFunc;

		public InfoPanelFactory(System.Func<string, GrapeCity.ActiveReports.PageReportModel.Length, GrapeCity.ActiveReports.PageReportModel.Length, System.Func<System.Type, GrapeCity.ActiveReports.PageReportModel.ReportItem>, GrapeCity.ActiveReports.PageReportModel.TextBox> createTextBox, PageLayoutSettings settings, System.Func<System.Type, GrapeCity.ActiveReports.PageReportModel.ReportItem> createComponentFunc)
		{
			_createComponentFunc = createComponentFunc;
			this._createTextBox = createTextBox ?? throw new System.ArgumentNullException("createTextBox");
			this._settings = settings;
		}

		/// <summary>
		/// Centres the report name within the page after the left margin is taken off, and puts it
		/// one info-box height below the top. Example: page 8.5 in, box 3 in, left margin 1 gives
		/// 4.25 - 1.5 - 1 = 1.75 in; a box wider than the space clamps to 0.
		/// </summary>
		public GrapeCity.ActiveReports.PageReportModel.TextBox CreateReportName(GrapeCity.ActiveReports.PageReportModel.Length pageWidth, GrapeCity.ActiveReports.PageReportModel.Length pageHeight, GrapeCity.ActiveReports.PageReportModel.Length panelWidth)
		{
			var textBox = this._createTextBox(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.PageSettingsReportNameTextBox, GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits(), panelWidth, _createComponentFunc);
			textBox.Top = GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits();
			var left = (pageWidth.ToInches() / 2f) - (textBox.Width.ToInches() / 2f) - _settings.MarginValue.Left;
			if (left < 0)
			{
				left = 0f;
			}
			textBox.Left = new GrapeCity.ActiveReports.PageReportModel.Length(left).ConvertToGlobalUnits();
			return textBox;
		}

		public GrapeCity.ActiveReports.PageReportModel.TextBox CreatePageNumbers(GrapeCity.ActiveReports.PageReportModel.Length pageWidth, GrapeCity.ActiveReports.PageReportModel.Length pageHeight, GrapeCity.ActiveReports.PageReportModel.Length panelWidth)
		{
			var textBox = this._createTextBox(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.PageSettingsPageNumbersTextBox, GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits(), panelWidth, _createComponentFunc);
			// Bottom-aligns the box: page 11 in, box 0.25 in, top and bottom margins of 1 in each
			// give 10.75 - 2 = 8.75 in.
			var top = (pageHeight - textBox.Height).ToInches() - (_settings.MarginValue.Top + _settings.MarginValue.Bottom);
			if (top < 0)
			{
				top = 0f;
			}
			textBox.Top = new GrapeCity.ActiveReports.PageReportModel.Length(top).ConvertToGlobalUnits();
			// Right-aligns the box in the printable width: page 8.5 in, box 1.5 in, side margins
			// of 1 in each give 7 - 2 = 5 in.
			var left = (pageWidth - textBox.Width).ToInches() - (_settings.MarginValue.Left + _settings.MarginValue.Right);
			if (left < 0)
			{
				left = 0f;
			}
			textBox.Left = new GrapeCity.ActiveReports.PageReportModel.Length(left).ConvertToGlobalUnits();
			return textBox;
		}

		/// <summary>
		/// Uses the same bottom placement as page numbers but is pinned to the left edge, so no
		/// page width is needed.
		/// </summary>
		public GrapeCity.ActiveReports.PageReportModel.TextBox CreateCurrentDate(GrapeCity.ActiveReports.PageReportModel.Length pageHeight, GrapeCity.ActiveReports.PageReportModel.Length panelWidth)
		{
			var textBox = this._createTextBox(GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.PageSettingsCurrentDataTextBox, GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.InformationTextBoxHeight.ConvertToGlobalUnits(), panelWidth, _createComponentFunc);
			var top = (pageHeight - textBox.Height).ToInches() - (_settings.MarginValue.Top + _settings.MarginValue.Bottom);
			if (top < 0)
			{
				top = 0f;
			}
			textBox.Top = new GrapeCity.ActiveReports.PageReportModel.Length(top).ConvertToGlobalUnits();
			textBox.Left = new GrapeCity.ActiveReports.PageReportModel.Length(0).ConvertToGlobalUnits();
			return textBox;
		}
	}
}
