using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	/// <summary>
	/// The constructor and fields of the smart panel's edit box (stood in no version; the other
	/// half is EditBaseEx.cs): a borderless inner text box, whose text, focus, size and mouse
	/// events the other half handles, painted by the designer's ControlRendering.
	/// </summary>
	internal abstract partial class EditBaseEx
	{
		private readonly ControlRendering _controlRendering;
		private bool _flat;
		private bool _hotFocus;

		protected EditBaseEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
		{
			_controlRendering = new ControlRendering(serviceProvider, themeManager);
			TextBox = new TextBox { BorderStyle = BorderStyle.None };
			TextBox.TextChanged += TextBox_TextChanged;
			TextBox.GotFocus += TextBox_GotFocus;
			TextBox.LostFocus += TextBox_LostFocus;
			TextBox.SizeChanged += TextBox_SizeChanged;
			TextBox.MouseEnter += InvokeMouseEnter;
			TextBox.MouseLeave += InvokeMouseLeave;
			Controls.Add(TextBox);
		}

		/// <summary>
		/// The inner text box that holds the edited text.
		/// </summary>
		protected TextBox TextBox { get; }
	}
}
