/*
 * Maps a string id to a designer CommandID.
 */
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
    internal interface ICommandResolver
    {
        CommandID GenerateCommandId(string id);
    }
}
