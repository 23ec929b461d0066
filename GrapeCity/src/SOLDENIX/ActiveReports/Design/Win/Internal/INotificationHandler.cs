/*
 * One callback that receives a notification with its sender and event arguments.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface INotificationHandler
	{
		void Notification(object sender, EventArgs e);
	}
}
