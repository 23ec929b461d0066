/*
 * Adds to the base renderer a typed Setup step that subclasses use to take renderer-specific
 * options before rendering.
 */
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal abstract class ConfigurablePreviewRenderer<T> : BasePreviewRenderer, IConfigurablePreviewRenderer<T>
	{
		public ConfigurablePreviewRenderer(StyleValues defaultStyle) : base(defaultStyle)
		{
		}
		public abstract void Setup(T options);
	}
}
