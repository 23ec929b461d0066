using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a generic report item
	/// </summary>
	public interface IReportItem : IRenderComponent, IDocumentMapItem
	{
		/// <summary>
		/// Report item name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Name of the element containing the content of the report item.
		/// </summary>
		string DataElementName { get; }

		/// <summary>
		/// Specifies output properties of the report item.
		/// </summary>
		DataElementOutput DataElementOutput { get; }

		/// <summary>
		/// Distance from top of containing element.
		/// </summary>
		Length Top { get; }

		/// <summary>
		/// Distance from left of containing element.
		/// </summary>
		Length Left { get; }

		/// <summary>
		/// Width of the report item.
		/// </summary>
		Length Width { get; }

		/// <summary>
		/// Height of the report item.
		/// </summary>
		Length Height { get; }

		/// <summary>
		/// Bookmark of the report item.
		/// </summary>
		string Bookmark { get; }

		/// <summary>
		/// Tooltip of the report item.
		/// </summary>
		string ToolTip { get; }

		/// <summary>
		/// Z-Order of this report item.
		/// </summary>
		int ZIndex { get; }

		/// <summary>
		/// Style of the report item.
		/// </summary>
		IStyle Style { get; }

		/// <summary>
		/// Whether the item should be hidden.
		/// </summary>
		bool Hidden { get; }

		/// <summary>
		/// Action of the report item.
		/// </summary>
		IAction Action { get; }

		/// <summary>
		/// Reference of the report item (identifying a toggle-able report item).
		/// </summary>
		string ToggleItem { get; }

		/// <summary>
		/// Initializes the report item with definition-time data scope and definition-time property resolver.
		/// </summary>
		void Initialize(IDataScope dataContext, IPropertyBag properties);

		/// <summary>
		/// Process click.
		/// </summary>
		ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button);

		/// <summary>
		/// Determines if this item's Hidden property value from user's hdden expression.
		/// </summary>
		bool IsDynamicallyHidden { get; }

		/// <summary>
		/// Identifies the report item's style.
		/// </summary>
		string StyleName { get; }

		/// <summary>
		/// Indicates the supported output device
		/// </summary>
		PageReportModel.TargetDeviceKind TargetDevice { get; }

		/// <summary>
		/// Specifies whether the item should be kept together on one page
		/// </summary>
		bool KeepTogether { get; }
	}
}
