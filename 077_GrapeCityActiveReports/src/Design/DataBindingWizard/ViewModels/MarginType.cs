/*
 * Page margin presets for the wizard, Normal through Wide, numbered 0 to 3. This type is separate
 * from the designer's MarginType in the ReportDesigner namespace.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Messaging.NotificationMessageTypes;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Core;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum MarginType
	{
		Normal = 0,
		Narrow = 1,
		Moderate = 2,
		Wide = 3
	}
}
