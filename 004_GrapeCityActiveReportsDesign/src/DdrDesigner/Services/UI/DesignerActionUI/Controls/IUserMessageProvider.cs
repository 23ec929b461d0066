/*
 * Accepts a user message to show and raises MessageClosed when it is closed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IUserMessageProvider
    {
        void SetMessage(UserMessage message);

        event EventHandler MessageClosed;
    }
}
