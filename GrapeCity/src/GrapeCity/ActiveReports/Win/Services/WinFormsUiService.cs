using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// This class is only for internal use.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class WinFormsUiService : IUiService
	{
		/// <summary>
		/// Reading Application.MessageLoop makes Windows Forms initialise on the thread that
		/// creates this instance.
		/// </summary>
		private WinFormsUiService()
		{
			//Assure that Application.MessageLoop was called.
			var _ = Application.MessageLoop;
		}

		/// <summary>
		/// Shows dialog for prompting report parameters.
		/// </summary>
		/// <param name="parameters">Parameters to prompt.</param>
		/// <returns>True, if user has chosen "OK"; otherwise, False.</returns>
		public bool PromptParameters(ParameterCollection parameters)
		{
			Dialogs.ParamPromptDialog paramPromptDialog = new Dialogs.ParamPromptDialog(parameters);
			// Every result except Cancel, closing the dialog included, counts as accepted.
			return paramPromptDialog.ShowDialog() != DialogResult.Cancel;
		}

		/// <summary>
		/// This field is only for internal use.
		/// </summary>
		/// <exclude/>
		public static readonly IUiService Instance = new WinFormsUiService();
	}
}
