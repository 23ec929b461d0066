namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Reflection;
	using System.Drawing;
	using System.Windows.Forms;
    using GrapeCity.ActiveReports.Chart.Dialogs;
    using System.Linq.Expressions;
    using GrapeCity.ActiveReports.Chart.Win.Designer;

    /// <summary>
    /// Title settings shared by the step button; every change that really alters a value repaints
    /// the owning control, so setters compare before storing.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(StepTitle.Converter))]
	internal class StepTitle
	{
		private string text;
		private Color color;
        /// <summary>
        /// Starts with the shared default font, so the three-argument constructor can pass null to
        /// keep it.
        /// </summary>
        Font font = DefaultFontFactory.DefaultWinFormsFont;
		private Control parent;

		// Settings internal owner of settings object and parent control
		internal void SetOwner(Control c)
		{
			this.parent = c;
		}

		// Something property changed so redraw parent control
		private void OnSettingChanged()
		{
			// Before SetOwner is called there is no control to repaint, so changes are only
			// stored.
			if (this.parent != null)
				this.parent.Invalidate();
		}

		/// <summary>
		/// Gets or sets control step title.
		/// </summary>
		public string Text 
		{ 
			get
			{
				return this.text;
			}
			set
			{
				// Null is rejected because the owner's text drawing compares and measures Text
				// directly.
				if (value == null)
					throw new ArgumentNullException("Text");
				// If value is changed, we redraw parent control
				if (this.text != value)
				{
					this.text = value;
					this.OnSettingChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets color of control step.
		/// </summary>
		public Color Color
		{ 
			get
			{
				return this.color;
			}
			set
			{
				// If value is changed, we redraw parent control
                if (this.color != value)
                {
                    this.color = value;
                    this.OnSettingChanged();
                }
            }
        }

		public Font Font 
		{ 
			get
			{
				return this.font; 
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("Font");

				// We redraw parent control if only font really was changed
				if (this.font != value)
				{
					this.font = value;
					this.OnSettingChanged();
				}
			}
		}

		/// <summary>
		/// Creates a new instance of the StepTitle class using default settings.
		/// </summary>
		public StepTitle() : this(string.Empty, Color.Black, null){}

		/// <summary>
		/// Creates a new instance of the StepTitle class using specified text, color and font.
		/// </summary>
		/// <param name="text"> step title on control.</param>
		/// <param name="color">color of text.</param>
		/// <param name="font">font used to display text.</param>
		public StepTitle(string text, Color color, Font font)
		{
			// Goes through the property setters, so a null text throws here too; at this point no
			// owner exists, so nothing is repainted.
			this.Text = text;
			this.Color = color;
			// A null font keeps the default font instead of throwing in the Font setter.
			if(font != null)
				this.Font = font;
		}

		/// <summary>
		/// Type converter to serialize design properties.
		/// </summary>
		internal sealed class Converter : ExpandableObjectConverter
		{
			/// <summary>
			/// Gets a value indicating whether this converter can convert an object to the given destination type using the context.
			/// </summary>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
					return true;
				return base.CanConvertTo(context, destinationType);
			}

			/// <summary>
			/// Converts the given value object to the specified type, using the specified context and culture information
			/// </summary>		
			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == null)
				{
					throw new ArgumentNullException("destinationType");
				}

				// Design-time serialization writes the object as a call to the (string, Color,
				// Font) constructor with its current values.
				if (destinationType == typeof(InstanceDescriptor))
				{
					if(value != null)
					{
						// The value is read through reflection by property name, so any object
						// exposing Text, Color and Font properties can be described, not only a
						// StepTitle.
						var wrapper = new StepTitleWrapper(value);
						var ci = typeof(StepTitle).GetConstructor(new Type[] {typeof(string), typeof(Color), typeof(Font)});
						if (ci != null)
						{
							return new InstanceDescriptor(ci, new object[]{wrapper.Text, wrapper.Color, wrapper.Font});
						}
					}
				}				
				return base.ConvertTo(context, culture, value, destinationType);
			}

            abstract class WrapperBase
            {
                /// <summary>
                /// Returns the type's default when the component is null or has no public property
                /// with the lambda's member name.
                /// </summary>
                public static TProperty GetPropertyValue<TSource,TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
                {
                    if (component == null)
                        return default(TProperty);

                    var propertyInfo = GetPropertyInfo(component, propertyLambda);
                    if (propertyInfo != null)
                        return (TProperty) propertyInfo.GetValue(component);
                    return default(TProperty);
                }

                /// <summary>
                /// Only a plain property access in the lambda body is accepted; anything else
                /// yields null.
                /// </summary>
                static PropertyInfo GetPropertyInfo<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
                {
                    var member = propertyLambda.Body as MemberExpression;
                    if (member == null)
                        return null;

                    var propInfo = member.Member as PropertyInfo;
                    if (propInfo == null)
                        return null;

                    return component.GetType().GetProperty(propInfo.Name);
                }
            }
            private class StepTitleWrapper : WrapperBase
            {
                readonly object _wrapper;
                public StepTitleWrapper(object wrapper)
                {
                    _wrapper = wrapper;
                }

                public string Text
                {
                    // The lambda is never run; only the member name Text is taken from its
                    // expression tree, so the null local is never dereferenced.
                    get { StepTitle st = null; return  GetPropertyValue(_wrapper, (StepTitle _) => st.Text ); }
                }

                public Color Color
                {
                    get { StepTitle st = null; return GetPropertyValue(_wrapper, (StepTitle _) => st.Color); }
                }

                public Font Font
                {
                    get { StepTitle st = null; return GetPropertyValue(_wrapper, (StepTitle _) => st.Font); }
                }
            }
        }
	}
}
