using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	internal interface IPageDataItem
	{
		PageDataItemTypes Type { get; }
		string GetText();
		RectangleF Bounds { get; }
		ILayoutArea Area { get; }
	}

	/// <summary>
	/// Text is value 0, the default of an unset field.
	/// </summary>
	internal enum PageDataItemTypes
	{
		Text,
		Image,
	}
}
