/*
 * Form that asks for a column count. GetColumnsCount shows it through the designer UI service and
 * returns the chosen number, at least 1 by the control's minimum, or 0 when it is not confirmed
 * with OK.
 */
using System;
using System.Windows.Forms;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed partial class MultipleColumnsDialog : Form
	{
		private readonly System.Windows.Forms.Design.IUIService _uiService;

		internal MultipleColumnsDialog(IServiceProvider serviceProvider)
		{
			_uiService = serviceProvider.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;

			InitializeComponent();
		}

		public int GetColumnsCount()
		{
			// Any result other than OK, including closing with Escape, gives 0, which callers can
			// treat as cancelled.
			if (_uiService.ShowDialog(this) != DialogResult.OK)
				return 0;
			return (int)_columnsUpDown.Value;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				// Escape closes the form, and the key is still passed on to the base handling.
				Close();
			}

			return base.ProcessDialogKey(keyData);
		}
	}
}
