namespace GrapeCity.ActiveReports.Export.Image.Page
{
    /// <summary>
    /// Output image formats; WicImage.Save encodes every one except Tiff.
    /// </summary>
    public enum ImageFormats { Png, Jpeg, Gif, Bmp, Tiff }
}
