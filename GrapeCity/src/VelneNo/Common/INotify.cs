/*
 * Adds notifier registration and a Notify call on top of update suspension.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace VelneNo.Common
{
	internal interface INotify : IUpdate
	{
		void AddNotifier(INotificationHandler Notifier);

		void RemoveNotifier(INotificationHandler Notifier);

		void Notify();
	}
}
