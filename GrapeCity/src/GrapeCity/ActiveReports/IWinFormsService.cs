using System;
using System.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// The Windows Forms services the section report engine uses when they are present (written from
	/// its callers and its implementation, Win.Services.WinFormsService, which WinCoreTools loads).
	/// </summary>
	public interface IWinFormsService
	{
		void DoEvents();
		void RenderOleObject(OleObject oleObject, Action renderAction);
		object CreateControl(Type type, SizeF size);
		void DestroyControl(object control);
	}
}
