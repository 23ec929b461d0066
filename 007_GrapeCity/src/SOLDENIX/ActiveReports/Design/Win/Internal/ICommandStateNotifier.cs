using System;

namespace SOLDENIX.ActiveReports.Design.Win.Internal
{
	internal interface ICommandStateNotifier
	{
		void InvalidateCommandsState();

		event EventHandler CommandsStateChanged;
	}
}
