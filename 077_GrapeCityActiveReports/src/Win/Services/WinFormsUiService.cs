/*
 * Windows Forms implementation of IUiService, exposed through the static Instance, that prompts
 * for report parameters with a modal dialog.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Win.Dialogs;

namespace GrapeCity.ActiveReports.Win.Services
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class WinFormsUiService : IUiService
	{
		private WinFormsUiService()
		{
			// ensure that message loop exists.
			_ = Application.MessageLoop;
		}

		public bool PromptParameters(ParameterCollection parameters)
		{
			var dialog = new ParamPromptDialog(parameters);
			// Any dialog result other than Cancel counts as accepted.
			return dialog.ShowDialog() != DialogResult.Cancel;
		}

		public static readonly IUiService Instance = new WinFormsUiService();
	}
}
