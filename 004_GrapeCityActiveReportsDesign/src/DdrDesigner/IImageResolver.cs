/*
 * Gets a bitmap for a command id, and an icon by base name and size.
 */
using System.Drawing;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
    internal interface IImageResolver
    {
        Bitmap GetImage(CommandID commandId);
        Image GetIcon(string baseName, int size);
    }
}
