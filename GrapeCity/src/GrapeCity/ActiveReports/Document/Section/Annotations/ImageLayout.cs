/*
 * How an annotation image is placed: zoom, tile, stretch, center, along one edge, or in one
 * corner.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Document.Section.Annotations;

public enum ImageLayout
{
	Zoom,
	Tile,
	Stretch,
	Center,
	Left,
	Top,
	Right,
	Bottom,
	LeftTop,
	RightTop,
	RightBottom,
	LeftBottom
}
