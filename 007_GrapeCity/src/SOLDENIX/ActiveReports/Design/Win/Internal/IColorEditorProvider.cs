using System.Drawing.Design;

namespace SOLDENIX.ActiveReports.Design.Win.Internal
{
	internal interface IColorEditorProvider
	{
		ColorEditor Editor { get; }
	}
}
