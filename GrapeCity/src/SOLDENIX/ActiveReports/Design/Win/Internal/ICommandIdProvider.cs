/*
 * Maps a name to a designer CommandID and to a bitmap id.
 */
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ICommandIdProvider
	{
		CommandID GenerateCommandId(string name);

		int FindBitmapId(string name);
	}
}
