using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Represents the base class for the configurable rendering extension.
	/// </summary>
	/// <typeparam name="TSettings">The type with rendering settings.</typeparam>
	public abstract class ConfigurableRenderingExtension<TSettings> : RenderingExtensionBase<TSettings>, IConfigurable
		where TSettings : new()
	{
		/// <summary>
		/// Returns the rendering settings that this rendering extension supports.
		/// </summary>
		/// <returns>The supported rendering settings.</returns>
		public ISettings GetSupportedSettings() => new Settings(Defaults);

		/// <summary>
		/// Returns the rendering settings that this rendering extension supports.
		/// </summary>
		/// <param name="fpl">True for rendering extensions that produce FPL; false otherwise.</param>
		/// <returns>The supported rendering settings.</returns>
		public ISettings GetSupportedSettings(bool fpl) => new Settings(Defaults);

		private sealed class Settings : ISettings, ICustomTypeDescriptor
		{
			/// <summary>
			/// Holds the edited values, separate from the shared defaults, so changes made in a
			/// settings editor stay on this instance.
			/// </summary>
			private readonly TSettings _values;

			/// <summary>
			/// The defaults are pushed through the same name/value path that callers use, so both
			/// go through one conversion.
			/// </summary>
			public Settings(TSettings defaults)
			{
				// The TSettings constructor applies the declared defaults first; ApplySettings
				// then overwrites each property that has a value in the collection.
				_values = new TSettings();
				ApplySettings(defaults.ToNameValueCollection());
			}

			/// <summary>
			/// Reads back the current values, including any edits made through the descriptor
			/// below.
			/// </summary>
			public NameValueCollection GetSettings() => _values.ToNameValueCollection();

			public void ApplySettings(NameValueCollection settings) => RenderingExtensionBase<TSettings>.ApplySettings(_values, settings);

			/// <summary>
			/// Every descriptor member answers for TSettings rather than for this wrapper, so a
			/// property grid shows the settings type's own properties, converters and display
			/// attributes.
			/// </summary>
			public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(typeof(TSettings));

			public string GetClassName() => TypeDescriptor.GetClassName(typeof(TSettings));

			public string GetComponentName() => TypeDescriptor.GetComponentName(typeof(TSettings));

			public TypeConverter GetConverter() => TypeDescriptor.GetConverter(typeof(TSettings));

			public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(typeof(TSettings));

			public PropertyDescriptor GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(typeof(TSettings));

			public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(typeof(TSettings), editorBaseType);

			public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(typeof(TSettings));

			public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(typeof(TSettings), attributes);

			public PropertyDescriptorCollection GetProperties() => TypeDescriptor.GetProperties(typeof(TSettings));

			public PropertyDescriptorCollection GetProperties(Attribute[] attributes) => TypeDescriptor.GetProperties(typeof(TSettings), attributes);

			/// <summary>
			/// Returning _values makes a property grid read and write the wrapped settings object
			/// and not this wrapper.
			/// </summary>
			public object GetPropertyOwner(PropertyDescriptor pd) => _values;
		}

		/// <summary>
		/// Represents the base class for the settings of the configurable rendering extension.
		/// </summary>
		public abstract class SettingsBase
		{
			/// <summary>
			/// Specifies the implicit conversion from the settings to the <see cref="NameValueCollection"/>.
			/// </summary>
			/// <param name="settings">The settings to be converted.</param>
			public static implicit operator NameValueCollection(SettingsBase settings) => settings.ToNameValueCollection();
		}
	}
}
