/*
 * Adapts an IUIService to IWindowsFormsEditorService so type editors can show modal dialogs
 * through it. Only ShowDialog is forwarded. CloseDropDown and DropDownControl do nothing, so a
 * drop-down editor shows no control.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class UIServiceExtensions
	{
		public static IWindowsFormsEditorService ToWindowsFormsEditorService(this IUIService uiService) =>
			new WindowsFormsEditorServiceAdapter(uiService);

		private class WindowsFormsEditorServiceAdapter : IWindowsFormsEditorService
		{
			private readonly IUIService _uiService;

			public WindowsFormsEditorServiceAdapter(IUIService uiService)
			{
				_uiService = uiService;
			}

			public void CloseDropDown()
			{
			}

			public void DropDownControl(Control control)
			{
			}

			public DialogResult ShowDialog(Form dialog) => _uiService.ShowDialog(dialog);
		}
	}
}
