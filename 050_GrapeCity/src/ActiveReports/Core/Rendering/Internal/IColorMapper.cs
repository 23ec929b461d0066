using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IColorMapper
	{

		/// <summary>
		/// Converts the source brush to the current profile and creates a new instance of the translated brush with the data from source.
		/// </summary>
		ChartBackdrop Translate(ChartBackdrop bk, bool preserveColor);

		/// <summary>
		/// Converts the source pen to the current profile and creates a new instance of the translated pen with the data from source.
		/// </summary>
		Pen2 Translate(Pen2 li, bool preserveColor);

		/// <summary>
		/// Converts the source fontstyle to the current profile and creates a new instance of the translated fontstyle with the data from source.
		/// </summary>
		TextStyle2 Translate(TextStyle2 ts, bool preserveColor);

		/// <summary>
		/// Resets profile translate map to default.
		/// </summary>
		void ResetMap();
	}
	/// <summary>
	/// Maps a point from device space back to user space, the reverse of drawing.
	/// </summary>
	internal interface IDeviceToUserTransform
	{
		/// <summary>
		/// Handles one point per call; transform an array point by point.
		/// </summary>
		System.Drawing.PointF TransformDeviceToUser(System.Drawing.PointF devicePoints);
	}
}
