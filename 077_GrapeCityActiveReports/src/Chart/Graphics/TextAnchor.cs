using GrapeCity.ActiveReports.Chart.Graphics.Shapes;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Graphics
{
	/// <summary>
	/// Describes the relative attachments of the text box to the text anchor point.
	/// </summary>
	public enum TextAnchor
	{
		/// <summary>
		/// Top left corner of the text box is attached to the anchor. 
		/// </summary>
		TopLeft,
		/// <summary>
		/// Top middle of the text box is attached to the anchor. 
		/// </summary>
		TopMiddle,
		/// <summary>
		/// Top right corner of the text box is attached to the anchor. 
		/// </summary>
		TopRight,
		/// <summary>
		/// Middle left of the text box is attached to the anchor. 
		/// </summary>
		MiddleLeft,
		/// <summary>
		/// Center of the text box is attached to the anchor. 
		/// </summary>
		Center,
		/// <summary>
		/// Middle right of the text box is attached to the anchor. 
		/// </summary>
		MiddleRight,
		/// <summary>
		/// Lower left corner of the text box is attached to the anchor. 
		/// </summary>
		BottomLeft,
		/// <summary>
		/// Lower middle of the text box is attached to the anchor. 
		/// </summary>
		BottomMiddle,
		/// <summary>
		/// Lower right corner of the text box is attached to the anchor. 
		/// </summary>
		BottomRight
	}
}
