/*
 * Windows Forms implementation of the UI service, exposed as a singleton; it prompts for report
 * parameters with a modal dialog.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Win.Dialogs;

namespace GrapeCity.ActiveReports.Win.Services
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class WinFormsUiService : IUiService
	{
		public static readonly IUiService Instance = new WinFormsUiService();

		private WinFormsUiService()
		{
			_ = Application.MessageLoop;
		}

		/// <summary>
		/// Returns false only when the dialog is cancelled; any other result counts as accepted.
		/// </summary>
		public bool PromptParameters(ParameterCollection parameters, CultureInfo culture)
			=> new ParamPromptDialog(parameters, culture).ShowDialog() != DialogResult.Cancel;
	}
}
