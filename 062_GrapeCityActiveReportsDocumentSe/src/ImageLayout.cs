namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	/// Specifies the layout of an image positioned within a <see cref="OverflowImageAnnotation"/>.
	/// </summary>
	public enum ImageLayout
	{
		/// <summary>
		/// Scales the image while preserving the aspect ratio, and displays the image in the center of a <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		Zoom,
		/// <summary>
		/// Repeatedly copies the image until the entire <see cref="OverflowImageAnnotation"/> is filled, starting from the top left corner.
		/// </summary>
		Tile,
		/// <summary>
		/// Stretches the image to fill the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		Stretch,
		/// <summary>
		/// No resizing of an image is performed. The image is displayed at its real size starting from the center of the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		Center,
		/// <summary>
		/// No resizing of an image is performed. The image is displayed at its real size always starting from the left middle edge of the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		Left,
		/// <summary>
		/// No resizing of an image is performed. The image is displayed at its real size always starting from the center top edge of the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		Top,
		/// <summary>
		/// No resizing of an image is performed. The image is displayed at its real size always starting from the right middle edge of the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		Right,
		/// <summary>
		/// No resizing of an image is performed. The image is displayed at its real size always starting from the center bottom edge of the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		Bottom,
		/// <summary>
		/// No resizing of an image is performed. The image is displayed at its real size starting from the left top corner of the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		LeftTop,
		/// <summary>
		/// No resizing of an image is performed. The image is displayed at its real size starting from the right top corner of the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		RightTop,
		/// <summary>
		/// No resizing of an image is performed. The image is displayed at its real size starting from the right bottom corner of the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		RightBottom,
		/// <summary>
		/// No resizing of an image is performed. The image is displayed at its real size starting from the left bottom corner of the <see cref="OverflowImageAnnotation"/>.
		/// </summary>
		LeftBottom
	}
}
