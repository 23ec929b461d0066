/*
 * Receives forwarded WinForms click, double-click, mouse and key events, one method per event,
 * each taking the standard argument type.
 */
namespace GrapeCity.ActiveReports.Viewer.Win
{
	using System;
	using System.Windows.Forms;

	internal interface IUserInputConsumer
	{
		void ConsumeClick(EventArgs e);

		void ConsumeDoubleClick(EventArgs e);

		void ConsumeMouseUp(MouseEventArgs e);

		void ConsumeMouseMove(MouseEventArgs e);

		void ConsumeMouseDown(MouseEventArgs e);

		void ConsumeKeyUp(KeyEventArgs e);

		void ConsumeKeyPress(KeyPressEventArgs e);

		void ConsumeKeyDown(KeyEventArgs e);
	}
}
