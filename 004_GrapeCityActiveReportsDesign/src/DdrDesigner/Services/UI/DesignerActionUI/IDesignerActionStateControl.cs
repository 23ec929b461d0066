namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    /// <summary>
    /// Implementing this interface on a control
    /// will cause the referenced controls to maintain
    /// their state.
    /// </summary>
    internal interface IDesignerActionStateControl
    {
        /// <summary>
        /// Enables or disables the accept button.
        /// </summary>
        void SetAcceptButtonState(bool enabled);
    }
}
