// Written for the build: the image registry's contract in the page HTML export (declared in no version of the tree),
// the members its callers use; ImageRegistry implements it.
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    internal interface IImageManager
    {
        /// <summary>Registers an image (its data: bytes, a stream, an image info or an image) and gives its key.</summary>
        string GetImageKey(object data, ILayoutArea layoutArea, RenderContext context);

        /// <summary>Registers the background image of the area's style and gives its key.</summary>
        string GetBackgroundImageKey(string mimeType, ILayoutArea layoutArea, RenderContext context);

        /// <summary>The address the page uses for the image: a file beside the page or a data URI.</summary>
        string GetImageSrc(string key);

        /// <summary>The image's size in twips (empty when unknown).</summary>
        SizeF GetImageSize(string key);
    }
}
