using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	#region StyleSheetRuleTypeConverter

	/// <summary>
	/// Provides a type converter to convert StyleSheetRule objects to and from various other representations.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class StyleSheetRuleTypeConverter : TypeConverter
	{
		#region Converter Overrides

		#region CanConvertTo

		/// <summary>
		/// Can the converter convert the object to the specified destination type?
		/// </summary>
		/// <param name="context">context data</param>
		/// <param name="destinationType">destination type</param>
		/// <returns>true indicates the object can be converted, otherwise false</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			if(destinationType == typeof(string))
				return true;

			return base.CanConvertTo(context, destinationType);
		}
		#endregion

		#region ConvertTo

		/// <summary>
		/// Converts the StyleSheetRule object into the specified object type.
		/// </summary>
		/// <param name="context">context data</param>
		/// <param name="culture">culture information, eg en-US</param>
		/// <param name="value">StyleSheetRule object to convert</param>
		/// <param name="destinationType">destination object Type</param>
		/// <returns>destination object</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value == null)
				return base.ConvertTo(context, culture, value, destinationType);

			// The wrapper reads properties by name through reflection, so any object exposing
			// CSSText, ClassName and ParentStyleSheetRule can be converted; missing properties
			// yield null.
			var ssr = new StyleSheetRuleWrapper(value);
			if (destinationType == typeof(InstanceDescriptor))
			{
				// With a parent rule the three-string constructor is emitted so generated code
				// keeps the parent link; otherwise the two-string constructor is used.
				if (ssr.ParentClassName != null)
				{
					Type[] types3 = new Type[] {typeof(string), typeof(string), typeof(string)};
					ConstructorInfo ctorInfo3 = typeof(MivoVia.StyleSheetRule).GetConstructor(types3);
					// If the expected constructor is not found, conversion falls through to the
					// string check and then to the base converter.
					if (ctorInfo3 != null)
						return new InstanceDescriptor(ctorInfo3, new object[] {ssr.CSSText, ssr.ClassName, ssr.ParentClassName});
				}
				else
				{
					Type[] types2 = new Type[] {typeof(string), typeof(string)};
					ConstructorInfo ctorInfo2 = typeof(MivoVia.StyleSheetRule).GetConstructor(types2);
					if (ctorInfo2 != null)
						return new InstanceDescriptor(ctorInfo2, new object[] {ssr.CSSText, ssr.ClassName});
				}
			}

			// The string form only carries the class name, for display; it is not meant to be
			// parsed back.
			if (destinationType == typeof(string))
				return string.Format("Connection String: {0}", ssr.ClassName);

			return base.ConvertTo(context, culture, value, destinationType);
		}
		#endregion

		#endregion

		/// <summary>
		/// Reads rule values by property name on the runtime type of the wrapped object, so it
		/// works even when that object is not a MivoVia.StyleSheetRule instance.
		/// </summary>
		private class StyleSheetRuleWrapper
		{
			private readonly object _wrapper;

			public StyleSheetRuleWrapper(object wrapper)
			{
				_wrapper = wrapper;
			}

			public string CSSText
			{
				get
				{
					// The local is never assigned; it only lets the lambda name the property, and
					// the lambda is never compiled or invoked.
					MivoVia.StyleSheetRule rule = null;
					return GetPropertyValue<MivoVia.StyleSheetRule, string>(_wrapper, @_ => rule.CSSText);
				}
			}

			public string ClassName
			{
				get
				{
					MivoVia.StyleSheetRule rule = null;
					return GetPropertyValue<MivoVia.StyleSheetRule, string>(_wrapper, @_ => rule.ClassName);
				}
			}

			public string ParentClassName
			{
				get
				{
					MivoVia.StyleSheetRule rule = null;
					// Read as object so the parent can be any type; its class name is then looked
					// up by name on that parent's own runtime type.
					var ssr = GetPropertyValue<MivoVia.StyleSheetRule, object>(_wrapper, @_ => rule.ParentStyleSheetRule);
					var type = ssr?.GetType();
					if (type == null)
						return null;

					MivoVia.IStyleSheetRule irule = null;
					return GetPropertyValue<MivoVia.IStyleSheetRule, string>(ssr, @_ => irule.ClassName);
				}
			}

			/// <summary>
			/// Gets the value of the given property.  This property value can be then used for comparison.
			/// </summary>
			/// <typeparam name="TSource">Source object type</typeparam>
			/// <typeparam name="TProperty">Property type</typeparam>
			/// <param name="component">Component object that contains the specified property</param>
			/// <param name="propertyLambda">Expression to specify the property</param>
			/// <returns>Property value if the property exists for the given object.  If not null.</returns>
			private static TProperty GetPropertyValue<TSource, TProperty>(object component, Expression<Func<TSource, TProperty>> propertyLambda)
			{
				// A null component gives the default value, which is null for the string and
				// object results used here.
				if (component == null)
					return default(TProperty);

				PropertyInfo propInfo = GetPropertyInfo(component, propertyLambda);
				if (propInfo != null)
					return (TProperty)propInfo.GetValue(component);

				return default(TProperty);
			}

			/// <summary>
			/// Gets the property info of the given object and given property expression.
			/// </summary>
			/// <typeparam name="TSource">Source object type</typeparam>
			/// <typeparam name="TProperty">Property type</typeparam>
			/// <param name="component">Component to extract the property from</param>
			/// <param name="propertyLambda">Expression that contains the component's property</param>
			/// <returns>Property info for the current component. If not found, return null.</returns>
			private static PropertyInfo GetPropertyInfo<TSource, TProperty>(
				object component,
				Expression<Func<TSource, TProperty>> propertyLambda)
			{
				// Only a plain property access such as x => x.Name is accepted; any other
				// expression body returns null.
				MemberExpression member = propertyLambda.Body as MemberExpression;
				if (member == null)
					return null;

				PropertyInfo propInfo = member.Member as PropertyInfo;
				if (propInfo == null)
					return null;

				Type type = component.GetType();
				// The name is looked up on the runtime type, not on TSource, so the declared and
				// runtime types may differ.
				return type.GetProperty(propInfo.Name);
			}
		}
	}
	#endregion
}
