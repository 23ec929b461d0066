namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Defines apply parameters action. This action is used to reset filter values on context report and refresh data and rendering.
    /// </summary>
    public abstract class ApplyParametersAction : ActionBase
    {
        /// <summary>
        /// Protected constructor to disallow instantiation of this class out of this assembly.
        /// </summary>
        protected internal ApplyParametersAction()
        {
        }

        /// <summary>
        /// List of report parameters' values.
        /// </summary>
        public abstract ApplyParametersActionValue[] Parameters { get; }
    }
}
