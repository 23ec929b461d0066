using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Click handlers take plain EventArgs, while mouse and key handlers take the Windows Forms
	/// event args.
	/// </summary>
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
