using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents the method that handles the mouse and keyboard events raised by the controls that are placed on a
	/// detail section.
	/// </summary>
	public delegate void ARControlEventHandler(object sender, ARControlEventArgs e);

	/// <summary>
	/// Style of background painting on control.
	/// </summary>
	public enum BackgroundStyle
	{
		/// <summary>
		/// Normal solid background.
		/// </summary>
		Solid,

		/// <summary>
		/// Gradient color background
		/// </summary>
		Gradient,

		/// <summary>
		/// Pattern based background
		/// </summary>
		Pattern
	}

	/// <summary>
	/// Position of caption above or below barcode image on barcode control.
	/// </summary>
	public enum BarCodeCaptionPosition
	{
		/// <summary>
		/// No caption appears on barcode.
		/// </summary>
		None,

		/// <summary>
		/// Caption above barcode.
		/// </summary>
		Above,

		/// <summary>
		/// Caption below barcode.
		/// </summary>
		Below,
	}

	/// <summary>
	/// Reading direction of barcode control.
	/// </summary>
	public enum BarCodeDirection
	{
		/// <summary>
		/// Barcode matrix reads left to right text.
		/// </summary>
		LeftToRight = 0,

		/// <summary>
		/// Barcode matrix reads right to left text.
		/// </summary>
		RightToLeft = 1,

		/// <summary>
		/// Barcode matrix reads top to bottom in vertical orientation text.
		/// </summary>
		TopToBottom = 2,

		/// <summary>
		/// Barcode matrix reads bottom to top in vertical orientation text.
		/// </summary>
		BottomToTop = 3
	}

	/// <summary>
	/// Columns layout reading direction.
	/// </summary>
	public enum ColumnDirection
	{
		/// <summary>
		/// Columns are read first up to down and then left to right.
		/// </summary>
		DownAcross,

		/// <summary>
		/// Columns are read first left to right then up to down.
		/// </summary>
		AcrossDown
	}

	/// <summary>
	/// Direction of linear gradient.
	/// </summary>
	public enum GradientStyle
	{
		/// <summary>
		/// From left to right.
		/// </summary>
		Horizontal,

		/// <summary>
		/// From top to bottom.
		/// </summary>
		Vertical,

		/// <summary>
		/// From bottom left to top right.
		/// </summary>
		DiagonalUp,

		/// <summary>
		/// From top left to bottom right.
		/// </summary>
		DiagonalDown,

		/// <summary>
		/// From center of control in every direction.
		/// </summary>
		FromCenter,

		/// <summary>
		/// From one selected corner to opposit corners.
		/// </summary>
		FromCorner
	}

	/// <summary>
	/// Options of group section layout that can affect group keeptogether option.
	/// </summary>
	public enum GroupKeepTogether
	{
		/// <summary>
		/// No Keep Together specified.
		/// </summary>
		None,

		/// <summary>
		/// The group header (all if repeat style is on) is printed along with the first detail row. 
		/// </summary>
		FirstDetail,

		/// <summary>
		/// All group sections (haedr and footer) are kept together. 
		/// </summary>
		All
	}

	/// <summary>
	/// Interface for not descendants from ARControl report items Metadata.
	/// </summary>
	public interface IPersistSection
	{
		/// <summary>
		/// Writes the item's persisted state into the given element. It serves section items that
		/// do not derive from ARControl, so they can take part in the same XML layout as controls.
		/// </summary>
		bool WriteXml(System.Xml.XmlElement controlNode);

		/// <summary>
		/// Reads the item's state back from a node produced by WriteXml. The node parameter is
		/// XmlNode rather than XmlElement, so implementations may receive any node kind.
		/// </summary>
		bool ReadXml(System.Xml.XmlNode controlNode);
	}

	/// <summary>
	/// The type of image produced when exporting controls to XSLX.
	/// </summary>
	public enum ImageTypes
	{
		/// <summary>
		/// The image is a metafile.
		/// </summary>
		Metafile,

		/// <summary>
		/// The image is a Portable Network Graphic image.
		/// </summary>
		PNG
	}

	/// <summary>
	/// Line style of line controls.
	/// </summary>
	public enum LineStyle
	{
		/// <summary>
		/// No drawing.
		/// </summary>
		Transparent,

		/// <summary>
		/// Solid line.
		/// </summary>
		Solid,

		/// <summary>
		/// Dashed line.
		/// </summary>
		Dash,

		/// <summary>
		/// Dotted line
		/// </summary>
		Dot,

		/// <summary>
		/// Line with repeating dash dot.
		/// </summary>
		DashDot,

		/// <summary>
		/// Line with repeating dash dot dot.
		/// </summary>
		DashDotDot,

		/// <summary>
		/// Double solid line.
		/// </summary>
		Double
	}

	/// <summary>
	/// Options of where to put group section or column in recordset change layout.
	/// </summary>
	public enum NewColumn
	{
		/// <summary>
		/// No new column action.
		/// </summary>
		None,

		/// <summary>
		/// Before the recordset section begins
		/// </summary>
		Before,

		/// <summary>
		/// After the recordset section ends
		/// </summary>
		After,

		/// <summary>
		/// Before the recordset section begins, and after it ends
		/// </summary>
		BeforeAfter
	}

	/// <summary>
	/// Options of where to put group section or page in recordset change layout.
	/// </summary>
	public enum NewPage
	{
		/// <summary>
		/// No new page action.
		/// </summary>
		None,

		/// <summary>
		/// Before the recordset section begins
		/// </summary>
		Before,

		/// <summary>
		/// After the recordset section ends
		/// </summary>
		After,

		/// <summary>
		/// Before the recordset section begins, and after it ends
		/// </summary>
		BeforeAfter
	}

	/// <summary>
	/// Picture controls alignment options.
	/// </summary>
	public enum PictureAlignment
	{
		/// <summary>
		/// Put picture to the top left corner.
		/// </summary>
		TopLeft,

		/// <summary>
		/// Put picture to the top right corner.
		/// </summary>
		TopRight,

		/// <summary>
		/// Center picture in the control.
		/// </summary>
		Center,

		/// <summary>
		/// Put picture to the bottom left corner.
		/// </summary>
		BottomLeft,

		/// <summary>
		/// Put picture to the bottom right corner.
		/// </summary>
		BottomRight
	}

	/// <summary>
	/// Group header and footer repeat style.
	/// </summary>
	public enum RepeatStyle
	{
		/// <summary>
		/// Don't repeat on following pages or columns.
		/// </summary>
		None,

		/// <summary>
		/// Repeat on all following columns within the same page.
		/// </summary>
		OnPage,

		/// <summary>
		/// Repeat on all following pages within the same column.
		/// </summary>
		OnColumn,

		/// <summary>
		/// Repeat on all following columns within the same page and all following pages within the same column.
		/// </summary>
		All,

		/// <summary>
		/// Repeat on page, even if group does not show any detail.
		/// </summary>
		OnPageIncludeNoDetail
	}

	/// <summary>
	/// Rendering types for rich text controls.
	/// </summary>
	public enum RichTextRenderingType
	{
		/// <summary>
		/// Renders the rich text content as rtf.
		/// </summary>
		RTF,

		/// <summary>
		/// Renders the rich text content as a metafile image.
		/// </summary>
		Metafile,

		/// <summary>
		/// Renders the rich text content as a PNG image.
		/// </summary>
		PNG,

		/// <summary>
		/// Renders the rich text content as a transparent PNG image.
		/// </summary>
		TransparentPNG
	}

	/// <summary>
	/// Data content types for rich text RDF format.
	/// </summary>
	public enum RichTextType
	{
		/// <summary>
		/// Content is rtf text
		/// </summary>
		Rtf,

		/// <summary>
		/// Content is html text
		/// </summary>
		Html,

		/// <summary>
		/// Content is plain text
		/// </summary>
		Text
	}

	/// <summary>
	/// Rotation amount for rotated control or section.
	/// </summary>
	public enum Rotation
	{
		/// <summary>
		/// No rotation.
		/// </summary>
		None = 0,

		/// <summary>
		/// 90 degrees rotation.
		/// </summary>
		Rotate90Degrees = 2,

		/// <summary>
		/// 180 degrees rotation.
		/// </summary>
		Rotate180Degrees = 1,

		/// <summary>
		/// 270 degrees rotation.
		/// </summary>
		Rotate270Degrees = 3
	}

	/// <summary>
	/// Shapes
	/// </summary>
	public enum ShapeType
	{
		/// <summary>
		/// Rectangle shape.
		/// </summary>
		Rectangle,

		/// <summary>
		/// Ellipse shape.
		/// </summary>
		Ellipse,

		/// <summary>
		/// Rounded corner rectangle shape.
		/// </summary>
		RoundRect
	}

	/// <summary>
	/// Defines the resizing method that will be applied to the picture.
	/// </summary>
	public enum SizeModes
	{
		/// <summary>
		/// Shows the picture part that fits into the control.
		/// </summary>
		Clip,

		/// <summary>
		/// Resizes the picture to get it to fit into the control.
		/// </summary>
		Stretch,

		/// <summary>
		/// Restores the picture size to its full size if it is greater than the size of the control.
		/// </summary>
		Zoom
	}

	/// <summary>
	/// Positioning of text within the layout rectangle.
	/// </summary>
	public enum StringAlignment
	{
		/// <summary>
		/// Specifies the text be aligned near the layout.
		/// </summary>
		Near,

		/// <summary>
		/// Specifies the text be aligned in the center of the layout.
		/// </summary>
		Center,

		/// <summary>
		/// Specifies the text be aligned far from the origin position of the layout.
		/// </summary>
		Far
	}

	/// <summary>
	/// Summary function to compute for summary fields and group header and footer peers
	/// </summary>
	public enum SummaryFunc
	{
		/// <summary>
		/// Sums values of expression.
		/// </summary>
		Sum,

		/// <summary>
		/// Average of values of expression.
		/// </summary>
		Avg,

		/// <summary>
		/// Count of values of expression.
		/// </summary>
		Count,

		/// <summary>
		/// Finds minimum value of expression.
		/// </summary>
		Min,

		/// <summary>
		/// Finds maximum value of expression.
		/// </summary>
		Max,


		/// <summary>
		/// Computes variance of values of expression.
		/// </summary>
		Var,

		/// <summary>
		/// Computes variance of entire population of expression.
		/// </summary>
		VarP,

		/// <summary>
		/// Computes standard deviation of expression.
		/// </summary>
		StdDev,

		/// <summary>
		/// Computes standard deviation of entire population of expression.
		/// </summary>
		StdDevP,


		/// <summary>
		/// Sums values of domain filtered values of expression.
		/// </summary>
		DSum,

		/// <summary>
		/// Gets average of values of domain filtered values of expression.
		/// </summary>
		DAvg,

		/// <summary>
		/// Gets count of values of domain filtered values of expression.
		/// </summary>
		DCount,

		/// <summary>
		/// Computes variance of values of domain filtered values of expression.
		/// </summary>
		DVar,

		/// <summary>
		/// Computes variance of entire population of domain filtered values of expression.
		/// </summary>
		DVarP,

		/// <summary>
		/// Computes standard deviation of domain filtered values of expression.
		/// </summary>
		DStdDev,

		/// <summary>
		/// Computes standard deviation of entire population of domain filtered values of expression.
		/// </summary>
		DStdDevP
	}

	/// <summary>
	/// Options of summary running calculation algorythm (if the summary should appear only on current or child groups).
	/// </summary>
	public enum SummaryRunning
	{
		/// <summary>
		/// No running - all rows.
		/// </summary>
		None,

		/// <summary>
		/// Only current and sub groups data.
		/// </summary>
		Group,

		/// <summary>
		/// Same as none.
		/// </summary>
		All
	}

	/// <summary>
	/// Type of summary field.
	/// </summary>
	public enum SummaryType
	{
		/// <summary>
		/// Regular expression field.
		/// </summary>
		None,

		/// <summary>
		/// A grand total summary.
		/// </summary>
		GrandTotal,

		/// <summary>
		/// A page subtotal summary.
		/// </summary>
		PageTotal,

		/// <summary>
		/// A group level subtotal summary.
		/// </summary>
		SubTotal,

		/// <summary>
		/// Counts a number of pages until current.
		/// </summary>
		PageCount
	}
}
