/*
 * Declares three lookups keyed by CommandID: a target that reports a command's status and executes
 * it, an image source, and a localized string source. The image source also accepts an int image
 * index, and the string source also accepts a string key.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface ICommandTarget
    {
        CommandStatus QueryStatus(CommandID commandId);
        /// <summary>
        /// Matches the CommandHandler delegate's shape with a leading CommandID; like any out
        /// parameter, newSelection must be assigned by every implementation before it returns.
        /// </summary>
        CommandStatus Execute(CommandID commandId, ICollection selected, out ICollection newSelection);
    }

    internal interface ICommandImageProvider
    {
        Bitmap GetImage(CommandID commandId);
        Bitmap GetImage(int imageIndex);
    }

    internal interface ILocalizedStringProvider
    {
        string GetString(CommandID commandId, StringType stringType);
        string GetString(string key, StringType stringType);
    }
}
