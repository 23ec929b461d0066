/*
 * Reads and writes formatting properties that are shared by the report controls currently selected
 * in a designer selection service, so that one value can stand for several controls. Every access
 * enumerates the selection again, looks each property up by name through TypeDescriptor, and first
 * requires that every selected control exposes a browsable property of that name. Getters gather
 * the distinct per-control values and return one only when all of them agree; otherwise they
 * return null or the type's default. Font and color setters build each control's new value from
 * its current one through a converter, and a write is skipped when any selected IAvailabilityInfo
 * control rejects it. Alignment setters write through property descriptors directly, translating
 * between the enum types the controls use.
 */
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using Color = System.Drawing.Color;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using TextAlignment = GrapeCity.ActiveReports.Drawing.TextAlignment;
using VerticalTextAlignment = GrapeCity.ActiveReports.Drawing.VerticalTextAlignment;
using StringAlignment = GrapeCity.ActiveReports.SectionReportModel.StringAlignment;

namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
	using FontConverter3 = GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions;

	/// <summary>
	/// Allows to operate with ARControls by using function interface. 
	/// Performs getting/setting common properties for controls collection.
	/// Selected ARControls gets from the selection service.
	/// </summary>
	internal sealed class MultiSelectedControlsAdapter
	{
		/// <summary>
		/// Property names are resolved through TypeDescriptor at run time, so each constant must
		/// match a property name on the control types exactly.
		/// </summary>
		internal const string AlignmentPropertyName = "Alignment";
		internal const string VerticalAlignmentPropertyName = "VerticalAlignment";
		internal const string FontPropertyName = "Font";
		internal const string ForeColorPropertyName = "ForeColor";
		internal const string BackColorPropertyName = "BackColor";
		internal const string ClassNamePropertyName = "ClassName";

		private readonly ISelectionService _selectionService;

		/// <summary>
		/// Throws ArgumentNullException for a null service, because every member reads the
		/// selection through it.
		/// </summary>
		public MultiSelectedControlsAdapter(ISelectionService selectionService)
		{
			if (selectionService == null)
			{
				throw new ArgumentNullException("selectionService");
			}
			_selectionService = selectionService;
		}

		/// <summary>
		/// Returns null when the selection is empty, when any control lacks the property, or when
		/// the selected controls map to different alignments.
		/// </summary>
		public TextAlignment? Alignment
		{
			get
			{
				if (!EnsureControlsHasProperty(AlignmentPropertyName))
				{
					return null;
				}
				// Maps the three alignment types controls may expose onto TextAlignment:
				// StringAlignment Near/Center/Far become Left/Center/Right, InputTextAlign maps by
				// name, the section enum is cast, and anything else becomes null.
				Converter<object, TextAlignment?> converter = (object a) =>
				{
					if (a == null)
						return null;
					if (a is GrapeCity.ActiveReports.Document.Section.TextAlignment)
					{
						return (TextAlignment)(GrapeCity.ActiveReports.Document.Section.TextAlignment)a;
					}
					if (a is StringAlignment)
					{
						switch ((StringAlignment)a)
						{
							case StringAlignment.Center:
								{
									return TextAlignment.Center;
								}
							case StringAlignment.Far:
								{
									return TextAlignment.Right;
								}
							case StringAlignment.Near:
								{
									return TextAlignment.Left;
								}
						}
					}
					if (a is InputTextAlign)
					{
						switch ((InputTextAlign)a)
						{
							case InputTextAlign.Center:
								{
									return TextAlignment.Center;
								}
							case InputTextAlign.Right:
								{
									return TextAlignment.Right;
								}
							case InputTextAlign.Left:
								{
									return TextAlignment.Left;
								}
						}
					}
					return null;
				};
				// A control whose value maps to null still adds null as a distinct entry, so
				// pairing it with a Left control yields two values and the getter returns null.
				return GetControlsValue(AlignmentPropertyName, converter);
			}
			set
			{
				if (!EnsureControlsHasProperty(AlignmentPropertyName))
				{
					return;
				}
				foreach (ARControl control in Controls)
				{
					// The descriptor is not checked for null here, relying on the property check
					// just above having found it on every selected control.
					PropertyDescriptor prop = TypeDescriptor.GetProperties(control)[AlignmentPropertyName];
					if (prop.PropertyType.Equals(typeof(GrapeCity.ActiveReports.Document.Section.TextAlignment)))
					{
						// Like the StringAlignment and InputTextAlign branches below, a null value
						// leaves the control unchanged.
						if (value.HasValue)
							prop.SetValue(control, (GrapeCity.ActiveReports.Document.Section.TextAlignment)value.Value);
					}
					else if (prop.PropertyType.Equals(typeof(StringAlignment)))
					{
						if (!value.HasValue)
						{
							continue;
						}
						// Only Left, Center and Right have a StringAlignment counterpart; any
						// other TextAlignment value leaves such a control unchanged.
						switch (value.Value)
						{
							case TextAlignment.Center:
								{
									prop.SetValue(control, StringAlignment.Center);
									break;
								}
							case TextAlignment.Left:
								{
									prop.SetValue(control, StringAlignment.Near);
									break;
								}
							case TextAlignment.Right:
								{
									prop.SetValue(control, StringAlignment.Far);
									break;
								}
						}
					}
					else if (prop.PropertyType == typeof(InputTextAlign))
					{
						if (!value.HasValue)
						{
							continue;
						}
						switch (value.Value)
						{
							case TextAlignment.Left:
								{
									prop.SetValue(control, InputTextAlign.Left);
									break;
								}
							case TextAlignment.Center:
								{
									prop.SetValue(control, InputTextAlign.Center);
									break;
								}
							case TextAlignment.Right:
								{
									prop.SetValue(control, InputTextAlign.Right);
									break;
								}
						}
					}
				}
			}
		} 

		/// <summary>
		/// Works like Alignment, but only the section enum and StringAlignment are recognised, with
		/// Near/Center/Far standing for Top/Middle/Bottom.
		/// </summary>
		public VerticalTextAlignment? VerticalAlignment
		{
			get
			{
				if (!EnsureControlsHasProperty(VerticalAlignmentPropertyName))
				{
					return null;
				}
				Converter<object, VerticalTextAlignment?> converter = (object a) =>
				{
					if (a == null)
						return null;
					if (a is GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment)
					{
						return (VerticalTextAlignment)(GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment)a;
					}
					if (a is StringAlignment)
					{
						switch ((StringAlignment)a)
						{
							case StringAlignment.Center:
								{
									return VerticalTextAlignment.Middle;
								}
							case StringAlignment.Far:
								{
									return VerticalTextAlignment.Bottom;
								}
							case StringAlignment.Near:
								{
									return VerticalTextAlignment.Top;
								}
						}
					}
					return null;
				};
				return GetControlsValue(VerticalAlignmentPropertyName, converter);
			}
			set
			{
				if (!EnsureControlsHasProperty(VerticalAlignmentPropertyName))
				{
					return;
				}
				foreach (ARControl control in Controls)
				{
					PropertyDescriptor properties = TypeDescriptor.GetProperties(control)[VerticalAlignmentPropertyName];
					if (properties.PropertyType.Equals(typeof(GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment)))
					{
						// Like the StringAlignment branch, a null value leaves the control unchanged.
						if (value.HasValue)
							properties.SetValue(control, (GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment)value.Value);
					}
					else if (properties.PropertyType.Equals(typeof(StringAlignment)) && value.HasValue)
					{
						// Each continue inside this switch moves on to the next control in the
						// foreach.
						switch (value.Value)
						{
							case VerticalTextAlignment.Middle:
							{
								properties.SetValue(control, StringAlignment.Center);
								continue;
							}
							case VerticalTextAlignment.Top:
							{
								properties.SetValue(control, StringAlignment.Near);
								continue;
							}
							case VerticalTextAlignment.Bottom:
							{
								properties.SetValue(control, StringAlignment.Far);
								continue;
							}
							default:
							{
								continue;
							}
						}
					}
				}
			}
		} 

		public string FontSize
		{
			get 
			{
                // Sizes from FontWrapper values are tried first; plain Font values are consulted
                // only when that yields null, for example when no control holds a wrapper or when
                // wrappers hold 10 and 12.
                var size = GetControlsValue<ReportControlDesignerWithFont.FontWrapper, string>(MultiSelectedControlsAdapter.FontPropertyName, (ReportControlDesignerWithFont.FontWrapper a) => {
                    return a.Size.ToString();
				});
                return size ?? GetControlsValue<Font, string>(MultiSelectedControlsAdapter.FontPropertyName, (Font a) => {
                    return a.Size.ToString();
				});
			}
			set
			{
				float size = 0;
				// Text that does not parse, a negative size or a size of one million or more is
				// ignored; zero passes this check, and "12.5" becomes 12.5.
				if (!float.TryParse(value, out size) || (size < 0 || size >= 1000000)) {
					return;
				}
				SetControlsValue(MultiSelectedControlsAdapter.FontPropertyName, (object a) => {
                    // FontWrapper is turned into a Font through an explicit conversion so that one
                    // code path can rebuild the font with the new size.
                    Font by = a as Font ?? 
                        (Font) (a as ReportControlDesignerWithFont.FontWrapper);
                    by = new Font(by.Name, size, by.Style);
                    // Each control gets back the same kind of value it held, a Font or a new
                    // FontWrapper, keeping its name and style.
                    return a is Font ? by : (object) new ReportControlDesignerWithFont.FontWrapper(by);
				});
			}
		}

		public string FontName
		{
			get
			{
                var size = GetControlsValue<ReportControlDesignerWithFont.FontWrapper, string>(MultiSelectedControlsAdapter.FontPropertyName, (ReportControlDesignerWithFont.FontWrapper a) => {
                    return a.Name;
				});
                return size ?? GetControlsValue<Font, string>(MultiSelectedControlsAdapter.FontPropertyName, (Font a) => {
                    return a.Name;
				});
			}
			set
			{
				SetControlsValue(MultiSelectedControlsAdapter.FontPropertyName, (object a) => {
                    // The existing style is converted to GDI form, passed to
                    // SystemFonts2.ValidateStyle for the new family name and converted back, so
                    // the stored style is whatever that call returns for the new name.
                    Font by = a as Font ?? (Font)(a as ReportControlDesignerWithFont.FontWrapper);
                    by = new Font(value, by.Size, 
                        FontConverter3.ToSection(
                            SystemFonts2.ValidateStyle(value, 
                                FontConverter3.ToGdi(by.Style)
                            )
                        )
                    );
                    return a is Font ? by : (object) new ReportControlDesignerWithFont.FontWrapper(by);
				});
			}
		}
 
		/// <summary>
		/// The getter reports the flags that every control holding a FontWrapper has in common;
		/// plain Font values are ignored. For example, Bold|Italic and Bold give Bold, and no
		/// wrappers at all give Regular.
		/// </summary>
		public FontStyle FontStyle {
			get { 
				if (!EnsureControlsHasProperty(FontPropertyName)) {
					return FontStyle.Regular;
				}
				IList<FontStyle> styles = new List<FontStyle>();
				foreach (ARControl control in Controls) {
                    ReportControlDesignerWithFont.FontWrapper fontWrapper = GetPropertyValue(control, FontPropertyName) as ReportControlDesignerWithFont.FontWrapper;
					if (fontWrapper != null) {
						if (!styles.Contains(fontWrapper.Style)) {
							styles.Add(fontWrapper.Style);
						}
					}
				}
				if (styles.Count == 0) {
					return FontStyle.Regular;
				}
				var result = styles[0];
				foreach (var item in styles) {
					result &= item;
				}
				return result;
			}
			set { 
				if (!EnsurePropertyIsAvailable(FontPropertyName, value)) {
					return;
				}
                // The common style is read once, before any control changes, so every control gets
                // the same decision of adding or removing the flags.
                var currentValue = this.FontStyle;
                Converter<object, object> converter = (object a) =>
				{
                    Font font = (a as Font) ?? (Font)(a as ReportControlDesignerWithFont.FontWrapper);
                    // Works as a toggle: if the common style has none of the flags in value, they
                    // are added to every font; otherwise they are removed. With value Bold, a Bold
                    // control and a Regular control have no common Bold, so both become Bold; if
                    // both were Bold, both lose it.
                    var style = ((currentValue & value) == 0) ? font.Style | value : font.Style & ~value;
                    // The toggled style is checked against the font family through
                    // SystemFonts2.ValidateStyle before the font is rebuilt.
                    font = new Font(font.Name, font.Size, FontConverter3.ToSection(SystemFonts2.ValidateStyle(font.Name, FontConverter3.ToGdi(style))));
                    return a is Font ? font : (object)new ReportControlDesignerWithFont.FontWrapper(font);
				};
				SetControlsValue(FontPropertyName, converter);
			}
        }

        /// <summary>
        /// Returns default(Color), which is Color.Empty, when the selected controls differ or do
        /// not all have the property.
        /// </summary>
        public Color ForeColor
        {
            get { return GetControlsValue<Color>(ForeColorPropertyName); }
            set
            {
                SetControlsValue(ForeColorPropertyName, value);
            }
        }

        public Color BackColor
        {
            get { return GetControlsValue<Color>(BackColorPropertyName); }
            set
            {
                SetControlsValue(BackColorPropertyName, value);
            }
        }

        /// <summary>
        /// Null when the selected controls' class names differ or the property is missing on any of
        /// them.
        /// </summary>
        public string ClassName
        {
            get { return this.GetControlsValue<string>(ClassNamePropertyName); }
            set
            {
                this.SetControlsValue(ClassNamePropertyName, value);
            }
        }

        /// <summary>
        /// Lazily yields only the ARControl items of the current selection, skipping other selected
        /// components; each enumeration queries the service again.
        /// </summary>
        private IEnumerable<ARControl> Controls
        {
            get
            {
                ICollection selectedObjects = _selectionService.GetSelectedComponents();
                foreach (object selected in selectedObjects)
                {
                    ARControl item = selected as ARControl;
                    if (item != null)
                    {
                        yield return item;
                    }
                }
            }
        }

		/// <summary>
		/// Returns null for a null control or an unknown property name instead of throwing.
		/// </summary>
		private static object GetPropertyValue(ARControl c, string propertyName)
		{
			if (c == null)
			{
				return null;
			}
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(c)[propertyName];
			return propertyDescriptor == null ? null : (object)propertyDescriptor.GetValue(c);
		}

		/// <summary>
		/// Unlike the getter, a null control throws, while an unknown property name is silently
		/// ignored.
		/// </summary>
		private static void SetPropertyValue(ARControl c, string propertyName, object value)
		{
			if (c == null)
			{
				throw new ArgumentNullException("c");
			}
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(c)[propertyName];
			if (propertyDescriptor != null)
			{
				propertyDescriptor.SetValue(c, value);
			}
		}

		/// <summary>
		/// Collects distinct values using default equality and returns one only when every control
		/// agrees; values that differ, or an empty selection, give default(TProperty).
		/// </summary>
		private TProperty GetControlsValue<TProperty>(string propertyName)
		{
			if (!EnsureControlsHasProperty(propertyName))
			{
				return default(TProperty);
			}
			IList<TProperty> values = new List<TProperty>();
			foreach (ARControl control in Controls)
			{
				// This is a direct cast, so each control's value must be a TProperty or null.
				TProperty value = (TProperty)GetPropertyValue(control, propertyName);
				if (!values.Contains(value))
				{
					values.Add(value);
				}
			}
			if (values.Count == 1)
			{
				return values[0];
			}
			return default(TProperty);
		}

        /// <summary>
        /// Controls whose value is not a TProp are skipped, so agreement is judged only among the
        /// controls that hold a TProp.
        /// </summary>
        private TSubProp GetControlsValue<TProp, TSubProp>(string propertyName, Converter<TProp, TSubProp> convert)
            where TProp: class
        {
            if (!EnsureControlsHasProperty(propertyName))
            {
                return default(TSubProp);
            }
            IList<TSubProp> values = new List<TSubProp>();
            foreach (ARControl control in Controls)
            {
                TProp propValue = GetPropertyValue(control, propertyName) as TProp;
                if (propValue != null)
                {
                    TSubProp eachValue = convert(propValue);
                    if (!values.Contains(eachValue))
                    {
                        values.Add(eachValue);
                    }
                }
            }
            if (values.Count == 1)
            {
                return values[0];
            }
            return default(TSubProp);
        }

        /// <summary>
        /// Wraps a constant in a converter that ignores each control's current value.
        /// </summary>
        private void SetControlsValue(string propertyName, object value)
		{
            object valueCopy = value;
            this.SetControlsValue(propertyName, _ => valueCopy);
		}

        /// <summary>
        /// Reads each control's current value, converts it, and writes it back when the result
        /// passes the availability check.
        /// </summary>
        private void SetControlsValue(string propertyName, Converter<object, object> convert)
		{
			if (!EnsureControlsHasProperty(propertyName))
			{
				return;
			}
			foreach (ARControl control in Controls)
			{
				object value = GetPropertyValue(control, propertyName);
                // A null converter writes each control's current value back unchanged.
                object convertedValue = convert == null ? value : convert(value);
                // Availability is checked against every selected control, so one control rejecting
                // the converted value makes this control skip the write.
                if (!EnsurePropertyIsAvailable(propertyName, convertedValue))
				{
					continue;
				}
                SetPropertyValue(control, propertyName, convertedValue);
			}
		}

		/// <summary>
		/// True only when at least one ARControl is selected and every one has the property without
		/// Browsable(false); an empty selection gives false.
		/// </summary>
		internal bool EnsureControlsHasProperty(string propertyName)
		{
			bool first = true;
			foreach (ARControl control in Controls)
			{
				PropertyDescriptor pd = TypeDescriptor.GetProperties(control)[propertyName];
				if (pd == null)
				{
					return false;
				}
				// A property with no BrowsableAttribute counts as browsable.
				BrowsableAttribute attr = (BrowsableAttribute)pd.Attributes[typeof(BrowsableAttribute)];
				if (attr != null && !attr.Browsable)
				{
					return false;
				}
				if (first)
				{
					first = false;
				}
			}
			return !first;
		}

		/// <summary>
		/// Requires the property check above to pass, then requires every selected control that
		/// implements IAvailabilityInfo to accept the value; controls without that interface never
		/// block it.
		/// </summary>
		internal bool EnsurePropertyIsAvailable(string propertyName, object value)
		{
			if (!EnsureControlsHasProperty(propertyName))
			{
				return false;
			}
			bool first = false;
			foreach (ARControl control in Controls)
			{
				IAvailabilityInfo ai = control as IAvailabilityInfo;
				if (ai != null && !ai.IsPropertyValueAvailable(propertyName, value))
				{
					return false;
				}
				if (!first)
				{
					first = true;
				}
			}
			// The flag is true once at least one control has been visited, so a selection left
			// without controls gives false.
			return first;
		}


    }
}
