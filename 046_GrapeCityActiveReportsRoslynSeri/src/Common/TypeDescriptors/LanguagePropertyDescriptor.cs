/*
 * Describes a design-time Language property whose value lives in a localization service taken from
 * the component's site, not on the component itself. Reads return a CultureInfo and writes pass
 * the culture's name to the service. LanguageTypeConverter turns values to and from display text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	internal class LanguagePropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// Text shown for a null value; LanguageTypeConverter maps this text back to null.
		/// </summary>
		internal static readonly string DefaultLanguage = global::GrapeCity.ActiveReports.RoslynSerializer.Resources.TypeDescriptors.LocalizablePropertyDescriptor.DefaultLanguage;

		public LanguagePropertyDescriptor()
			: base("Language", new Attribute[] { new CategoryAttribute(CategoryAttribute.Design.Category) })
		{ }

		public override string Description => WinformsDesignerResources.GetLanguagePropertyDescription();

		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// Typed as object so the descriptor can be attached to any component.
		/// </summary>
		public override Type ComponentType => typeof(object);

		/// <summary>
		/// Null when the component is not an IComponent, has no site, or its site offers no such
		/// service.
		/// </summary>
		private IComponentLocalizationService GetLocalizationService(object component)
			=> (component as IComponent)?.Site?.GetService(typeof(IComponentLocalizationService)) as IComponentLocalizationService;

		/// <summary>
		/// Returns null, which the converter shows as DefaultLanguage, when there is no localization service or it returns null.
		/// </summary>
		public override object GetValue(object component)
			=> GetLocalizationService(component)?.GetLanguage(component) is string name ? CultureInfo.GetCultureInfo(name) : null;

		public override bool IsReadOnly => false;

		public override Type PropertyType => typeof(CultureInfo);

		public override void ResetValue(object component)
		{ }

		public override void SetValue(object component, object value)
		{
			// Writing needs the service; without one the call throws instead of dropping the
			// value.
			var localizationService = GetLocalizationService(component);
			if (localizationService == null)
				throw new InvalidOperationException("Localization service is not available for this component.");
			// Null clears the language; a CultureInfo is stored by its Name, for example "de-DE".
			if (value == null)
				localizationService.SetLanguage(component, null);
			else if (value is CultureInfo c)
				localizationService.SetLanguage(component, c.Name);
			else
				throw new ArgumentException("Value must be a CultureInfo.", "value");
		}

		/// <summary>
		/// False because the value is kept by the localization service, so the descriptor never
		/// asks for it to be serialized.
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		public override TypeConverter Converter => LanguageTypeConverter.Instance;
	}
}
