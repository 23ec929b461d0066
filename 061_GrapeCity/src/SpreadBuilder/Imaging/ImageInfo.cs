namespace GrapeCity.SpreadBuilder.Imaging
{
    /// <summary>
    /// Options of a picture added to a sheet: border, fill, placement and cropping. Sizes and
    /// offsets are in pixels, crops are fractions of the picture.
    /// </summary>
    public class ImageInfo
    {
        public ImageLineStyle LineStyle { get; set; } = ImageLineStyle.None;
        public ImageLineWeight LineWeight { get; set; }
        public int LineWidth { get; set; }
        public bool FillPattern { get; set; }
        public bool AutoFill { get; set; }
        public bool MoveWithCells { get; set; } = true;
        public bool AutoSize { get; set; }
        public int DisplayWidth { get; set; }
        public int DisplayHeight { get; set; }
        public float CropFromTop { get; set; }
        public float CropFromBottom { get; set; }
        public float CropFromLeft { get; set; }
        public float CropFromRight { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
    }
}
