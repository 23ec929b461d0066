/*
 * Supplies the color editor used for color values.
 */
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IColorEditorProvider
	{
		ColorEditor Editor { get; }
	}
}
