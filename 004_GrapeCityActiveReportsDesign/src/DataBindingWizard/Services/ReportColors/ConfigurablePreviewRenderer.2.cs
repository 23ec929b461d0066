using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
    /// <summary>
    /// Configurable preview rendering service.
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors.BasePreviewRenderer" />
    /// <seealso cref="GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors.IConfigurablePreviewRenderer" />
    internal abstract class ConfigurablePreviewRenderer : BasePreviewRenderer, IConfigurablePreviewRenderer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurablePreviewRenderer"/> class.
        /// </summary>
        public ConfigurablePreviewRenderer(StyleValues defaultStyle)
            : base(defaultStyle)
        {
        }

        /// <inheritdoc />
        public virtual void Setup(WizardPreviewOptions options)
        {
            // By default does nothing.
        }
    }
}
