/*
 * Lets callers invalidate command states and subscribe to state changes.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ICommandStateNotifier
	{
		void InvalidateCommandsState();

		event EventHandler CommandsStateChanged;
	}
}
