/*
 * Declares command plumbing: ids generated from canonical names, handlers that query status and
 * execute, and providers of command bitmaps and strings.
 */
#nullable disable
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface ICommandIdRegistry
  {
    /// <summary>
    /// Maps a canonical string name to a CommandID. FindBitmapId looks up a bitmap id from a
    /// canonical name, and IBitmapProvider can turn that id into an image.
    /// </summary>
    System.ComponentModel.Design.CommandID GenerateCommandId(string canonicalId);

    int FindBitmapId(string canonicalName);
  }
  internal interface ICommandHandler
  {
    CommandStatus QueryStatus(CommandID cmdId);

    CommandStatus Execute(CommandID cmdId, System.Collections.ICollection inData, out System.Collections.ICollection outData);
  }
  internal interface IBitmapProvider
  {
    System.Drawing.Bitmap GetImage(CommandID cmdId);

    System.Drawing.Bitmap GetImage(int bitmapId);
  }
  internal interface IStringProvider
  {
    string GetString(CommandID cmdId, StringType stringType);

    string GetString(string canonicalName, StringType stringType);
  }
}
