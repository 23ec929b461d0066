/*
 * Describes a design-time boolean Localizable property stored in a localization service taken from
 * the component's site. Reading falls back to false when there is no service, while writing needs
 * both a service and a bool value.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	internal class LocalizablePropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// Also published through the DefaultValueAttribute, so false is the value the grid treats
		/// as the default.
		/// </summary>
		private const bool DefaultLocalizable = false;

		public LocalizablePropertyDescriptor()
			: base("Localizable", new Attribute[] { new DefaultValueAttribute(DefaultLocalizable), new CategoryAttribute(CategoryAttribute.Design.Category) })
		{ }

		public override string Description => WinformsDesignerResources.GetLocalizablePropertyDescription();

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override Type ComponentType => typeof(object);

		private IComponentLocalizationService GetLocalizationService(object component)
			=> (component as IComponent)?.Site?.GetService(typeof(IComponentLocalizationService)) as IComponentLocalizationService;

		public override object GetValue(object component)
			=> GetLocalizationService(component)?.GetLocalizable(component) ?? false;

		public override bool IsReadOnly => false;

		public override Type PropertyType => typeof(bool);

		public override void ResetValue(object component)
		{ }

		public override void SetValue(object component, object value)
		{
			var localizationService = GetLocalizationService(component);
			if (localizationService == null)
				throw new InvalidOperationException("Localization service is not available for this component.");
			// Any non-bool value, including null, throws; a boxed true or false is passed through.
			var localizable = value is bool b ? b : throw new ArgumentException("Value must be a boolean.", nameof(value));
			localizationService.SetLocalizable(component, localizable);
		}

		public override bool ShouldSerializeValue(object component)
		{
			// Storage belongs to the service, so the descriptor never marks the value for
			// serialization.
			return false;
		}
	}
}
