using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>The viewer's mouse-mode context menu (plain or flat): bound to the toolbar's mouse mode and coloured with the viewer.</summary>
	internal interface IMouseModeContextMenu : IColorableControl
	{
		void BindToModel(ToolbarViewModel model);
	}
}
