/*
 * Shows a UserMessage and raises MessageClosed when that message is closed.
 */
#nullable disable
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

public interface IUserMessageProvider
{
	void SetMessage(UserMessage message);

	event EventHandler MessageClosed;
}
