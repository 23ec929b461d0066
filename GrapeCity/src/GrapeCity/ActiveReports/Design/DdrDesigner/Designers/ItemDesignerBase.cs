/*
 * Lets a designer object show a property grid made from chosen properties of other objects instead
 * of its own members. Derived designers register them through AddProperty, AddProperties or
 * GrabProperties. Each becomes a descriptor stored by name in _shadowProperties, and the object it
 * reads from is stored in _shadowPropertyOwners. GetProperties returns that set, and
 * GetPropertyOwner maps each descriptor back to its object. Converter, editor, default value and
 * description attributes are worked out from the property and owner types, with text taken from
 * resources. Component-valued properties get an ItemSite that points back to this designer, and
 * two static caches share compiled getters and attribute instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	/// <summary>
	/// Implements ICustomTypeDescriptor so that a grid sees only the registered shadow descriptors,
	/// never the reflected members of the designer itself.
	/// </summary>
	internal abstract class ItemDesignerBase : 
		ICustomTypeDescriptor, 
		IComponent, 
		IDisposable,
		IComponentInternal
	{
		/// <summary>
		/// Written only through Site, whose setter raises SiteChanged on every assignment, even
		/// when the value is the same or null.
		/// </summary>
		private ISite _site;
		private Action<ISite> siteChangedHandler;
		private EventHandler disposedHandler;

		/// <summary>
		/// The add and remove accessors read the delegate, build the combined or reduced one, and
		/// swap it in only if the field still holds what was read. Otherwise they retry, so two
		/// threads subscribing at once do not drop either handler.
		/// </summary>
		public event Action<ISite> SiteChanged
		{
			add
			{
				Action<ISite> action = siteChangedHandler;
				Action<ISite> comparand;
				do
				{
					comparand = action;
					Action<ISite> value2 = (Action<ISite>)Delegate.Combine(comparand, value);
					action = Interlocked.CompareExchange(ref siteChangedHandler, value2, comparand);
				}
				while (action != comparand);
			}
			remove
			{
				Action<ISite> action = siteChangedHandler;
				Action<ISite> comparand;
				do
				{
					comparand = action;
					Action<ISite> value2 = (Action<ISite>)Delegate.Remove(comparand, value);
					action = Interlocked.CompareExchange(ref siteChangedHandler, value2, comparand);
				}
				while (action != comparand);
			}
		}

		/// <summary>
		/// Called by the Site setter after the field is stored, so handlers receive the new site,
		/// which may be null.
		/// </summary>
		protected virtual void OnSiteChanged()
		{
			siteChangedHandler?.Invoke(Site);
		}

		/// <summary>
		/// Without a site, or without an evaluator service on it, returns the expression's raw text
		/// through its explicit string conversion. Otherwise the evaluated result goes through
		/// Convert.ToString, which turns a null result into an empty string.
		/// </summary>
		internal string EvaluateAsString(ExpressionInfo expr)
		{
			if (Site == null)
			{
				return (string)expr;
			}

			var service = Site.GetService<GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService>();

			if (service == null)
			{
				return (string)expr;
			}

			return Convert.ToString(service.Evaluate(expr));
		}

		/// <summary>
		/// Keyed by property name, so a later registration under the same name replaces the earlier
		/// descriptor.
		/// </summary>
		protected readonly Dictionary<string, PropertyDescriptor> _shadowProperties = new Dictionary<string, PropertyDescriptor>();

		/// <summary>
		/// Keyed by descriptor instance, not by name, so every place that replaces a descriptor
		/// must also move its owner entry, as RenameProperty and ChangePropertyAttributes do.
		/// </summary>
		protected readonly Dictionary<PropertyDescriptor, object> _shadowPropertyOwners = new Dictionary<PropertyDescriptor, object>();

		/// <summary>
		/// Falls back to the designer itself for a null descriptor or one with no owner entry, such
		/// as a descriptor added only through AddShadowProperty.
		/// </summary>
		public virtual object GetPropertyOwner(PropertyDescriptor pd)
		{
			if (pd == null || !_shadowPropertyOwners.TryGetValue(pd, out var value))
			{
				return this;
			}

			return value;
		}

		/// <summary>
		/// The TypeDescriptor calls pass noCustomTypeDesc true so they reflect over the class
		/// directly instead of calling back into these overrides, which would recurse.
		/// </summary>
		public virtual AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, noCustomTypeDesc: true);
		}

		public virtual string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, noCustomTypeDesc: true);
		}

		public virtual string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, noCustomTypeDesc: true);
		}

		public virtual TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, noCustomTypeDesc: true);
		}

		public virtual EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, noCustomTypeDesc: true);
		}

		public virtual PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, noCustomTypeDesc: true);
		}

		public virtual object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, noCustomTypeDesc: true);
		}

		public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, noCustomTypeDesc: true);
		}

		public virtual EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, noCustomTypeDesc: true);
		}

		/// <summary>
		/// Goes through the interface so that a derived override of the attribute overload is the
		/// one used.
		/// </summary>
		public virtual PropertyDescriptorCollection GetProperties()
		{
			return ((ICustomTypeDescriptor)this).GetProperties(null);
		}

		/// <summary>
		/// A null or empty filter returns every shadow descriptor. Otherwise a descriptor is kept
		/// only when its attribute collection contains each given attribute. Order follows the
		/// dictionary's enumeration.
		/// </summary>
		public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			Attribute[] attrs = attributes;
			IEnumerable<PropertyDescriptor> enumerable = _shadowProperties.Values.AsEnumerable();
			if (attrs != null && attrs.Length != 0)
			{
				enumerable = enumerable.Where((PropertyDescriptor pd) => pd.Attributes.Contains(attrs));
			}

			return new PropertyDescriptorCollection(enumerable.ToArray());
		}

		/// <summary>
		/// For an observable descriptor, builds a new one that wraps the same inner descriptor
		/// under newName and keeps the old display name. The current value is read through the old
		/// descriptor and re-sited against the new one, and both maps are re-keyed with the owner
		/// carried over. Any other descriptor keeps its own Name and only moves to the new
		/// dictionary key.
		/// </summary>
		protected void RenameProperty(PropertyDescriptor pd, string newName)
		{
			if (pd is ObservableShadowProperty prop)
			{
				object owner = GetPropertyOwner(pd);
				ObservableShadowProperty value = new ObservableShadowProperty(this, prop.Descriptor, newName, pd.DisplayName);
				if (pd.GetValue(owner) is IComponentInternal componentInternal)
				{
					componentInternal.Site = new ItemSite(this, componentInternal as IComponent, value);
				}

				_shadowProperties.Remove(pd.Name);
				_shadowProperties[newName] = value;
				_shadowPropertyOwners.Remove(pd);
				_shadowPropertyOwners[value] = owner;
			}
			else
			{
				_shadowProperties.Remove(pd.Name);
				_shadowProperties[newName] = pd;
			}
		}

		/// <summary>
		/// An unknown name is ignored. The descriptor found by name is needed first to clear its
		/// owner entry.
		/// </summary>
		public void RemoveProperty(string propertyName)
		{
			if (!_shadowProperties.TryGetValue(propertyName, out var pd))
			{
				return;
			}

			_shadowPropertyOwners.Remove(pd);
			_shadowProperties.Remove(propertyName);
		}

		/// <summary>
		/// Throws for a null or empty array, while null entries inside it are skipped. When a
		/// category is given, that one attribute is applied to every added property.
		/// </summary>
		protected void AddPropertiesInternal<T>(T owner, CategoryAttribute category, Expression<Func<T, object>>[] propertyExpressions)
		{
			if (propertyExpressions == null || propertyExpressions.Length == 0)
			{
				throw new ArgumentException("action");
			}

			Attribute[] attributes = ((category != null) ? new Attribute[1] { category } : new Attribute[0]);
			foreach (Expression<Func<T, object>> propertyExpression in propertyExpressions.Where((Expression<Func<T, object>> e) => e != null))
			{
				AddProperty(owner, propertyExpression, attributes);
			}
		}

		protected void AddProperties<T>(T owner, CategoryAttribute category, params Expression<Func<T, object>>[] propertyExpressions)
		{
			AddPropertiesInternal(owner, category, propertyExpressions);
		}

		protected void AddProperties<T>(T owner, params Expression<Func<T, object>>[] propertyExpressions)
		{
			AddPropertiesInternal(owner, null, propertyExpressions);
		}

		/// <summary>
		/// For each new attribute, removes existing ones of exactly the same runtime type, then
		/// appends the new ones. Example: with Browsable(true) and Category("A"), passing
		/// Browsable(false) gives Category("A") and Browsable(false). The descriptor is rebuilt
		/// with a null display name, so its label is resolved again from the owner type and
		/// resources unless a DisplayNameAttribute is in the list.
		/// </summary>
		protected ShadowProperty ChangePropertyAttributes(ObservableShadowProperty property, params Attribute[] attributes)
		{
			List<Attribute> list = property.Attributes.Cast<Attribute>().ToList();
			Attribute[] array = attributes;
			ShadowProperty shadowProperty;
			foreach (Attribute attr in array)
			{
				Type type = attr.GetType();
				Attribute[] sameTypeAttributes = list.Where((Attribute existing) => existing.GetType() == type).ToArray();
				foreach (Attribute item in sameTypeAttributes)
				{
					list.Remove(item);
				}
			}

			list.AddRange(attributes);
			object owner = GetPropertyOwner(property);
			shadowProperty = CreateShadowProperty(owner, null, property.Name, list.ToArray());
			// The type check and the value read use the old descriptor, while the new site names
			// the replacement. This must run before the old descriptor leaves the maps.
			SetSite(property, () => property.GetValue(owner) as IComponentInternal, shadowProperty);
			_shadowProperties.Remove(property.Name);
			_shadowPropertyOwners.Remove(property);
			_shadowProperties[shadowProperty.Name] = shadowProperty;
			_shadowPropertyOwners[shadowProperty] = owner;
			return shadowProperty;
		}

		/// <summary>
		/// Passes a null display name, so CreateShadowProperty uses the owner type's name as the
		/// resource key prefix.
		/// </summary>
		internal ShadowProperty AddProperty<T>(T owner, Expression<Func<T, object>> propertyExpression, params Attribute[] attributes)
		{
			return AddProperty(owner, propertyExpression, null, attributes);
		}

		/// <summary>
		/// The member name taken from the lambda must be a public property on the owner's runtime
		/// type, because CreateShadowProperty looks it up by reflection.
		/// </summary>
		protected ShadowProperty AddProperty<T>(T owner, Expression<Func<T, object>> propertyExpression, string displayName, params Attribute[] attributes)
		{
			string propName = GetMemberInfo(propertyExpression).Member.Name;
			ShadowProperty shadowProperty = AddShadowProperty(owner, displayName, propName, attributes);
			_shadowPropertyOwners[shadowProperty] = owner;
			// SetSite calls this delegate only when the property type is a component type, so the
			// getter is compiled and cached only for those properties.
			SetSite(shadowProperty, () => (Getters.Resolve(owner.GetType(), propertyExpression)(owner) as IComponentInternal));
			return shadowProperty;
		}

		/// <summary>
		/// The given value is used only to site a component. It is never written to the owner.
		/// </summary>
		protected ShadowProperty AddProperty<T>(T owner, string name, object propertyValue, string displayName, params Attribute[] attributes)
		{
			ShadowProperty shadowProperty = AddShadowProperty(owner, displayName, name, attributes);
			_shadowPropertyOwners[shadowProperty] = owner;
			SetSite(shadowProperty, () => (propertyValue as IComponentInternal));
			return shadowProperty;
		}

		/// <summary>
		/// Looks the descriptor up by sp.Name, so sp must already be registered or the indexer
		/// throws. The new value is written first and then sited against the registered descriptor.
		/// </summary>
		protected ShadowProperty UpdateProperty<T>(T owner, ShadowProperty sp, object newPropertyValue)
		{
			PropertyDescriptor prop = _shadowProperties[sp.Name];
			sp.SetValue(owner, newPropertyValue);
			SetSite(prop, () => (newPropertyValue as IComponentInternal));
			return sp;
		}

		/// <summary>
		/// Sites only values whose declared property type is assignable to IComponentInternal,
		/// skipping subclasses of ExpandableStyleDesigner. IsSubclassOf is false for that type
		/// itself, so a property declared exactly as it is still sited. getValue runs only after
		/// both checks, and targetProp lets the site name a different descriptor from the one
		/// checked.
		/// </summary>
		protected void SetSite(PropertyDescriptor prop, Func<IComponentInternal> getValue, PropertyDescriptor targetProp = null)
		{
			if (typeof(IComponentInternal).IsAssignableFrom(prop.PropertyType))
			{
				if (!prop.PropertyType.IsSubclassOf(typeof(ExpandableStyleDesigner)))
				{
					IComponentInternal value = getValue();
					if (value != null)
					{
						value.Site = new ItemSite(this, value as IComponent, targetProp ?? prop);
					}
				}
			}
		}

		/// <summary>
		/// Accepts a direct member access, or one wrapped in the Convert node that boxing adds.
		/// Example: with e =&gt; e.Width and an int Width, the body is Convert(e.Width), so the
		/// operand gives Width. A non-lambda throws ArgumentNullException, and any other body shape
		/// throws ArgumentException.
		/// </summary>
		protected static MemberExpression GetMemberInfo(Expression method)
		{
			LambdaExpression lambda = method as LambdaExpression;
			if (lambda == null)
			{
				throw new ArgumentNullException("method");
			}

			MemberExpression expr = null;
			if (lambda.Body.NodeType == ExpressionType.Convert)
			{
				expr = ((UnaryExpression)lambda.Body).Operand as MemberExpression;
			}
			else if (lambda.Body.NodeType == ExpressionType.MemberAccess)
			{
				expr = lambda.Body as MemberExpression;
			}

			if (expr == null)
			{
				throw new ArgumentException("method");
			}

			return expr;
		}

		/// <summary>
		/// Records no owner. Callers that need GetPropertyOwner to return the owner must add that
		/// entry themselves.
		/// </summary>
		protected ShadowProperty AddShadowProperty<T>(T instance, string displayName, string propName, params Attribute[] attributes)
		{
			ShadowProperty result = CreateShadowProperty(instance, displayName, propName, attributes);
			_shadowProperties[propName] = result;
			return result;
		}

		/// <summary>
		/// Uses the value's runtime type unless the value equals default(T), in which case the
		/// static T is used. Example: a null owner typed StyleDesigner resolves against
		/// typeof(StyleDesigner).
		/// </summary>
		protected ShadowProperty CreateShadowProperty<T>(T value, string displayName, string propName, Attribute[] attributes)
		{
			Type type = Equals(value, default(T)) ? typeof(T) : value.GetType();
			Type propertyType = type.GetProperty(propName).PropertyType;
			if (string.IsNullOrEmpty(displayName))
			{
				// The type name then serves as the prefix for the description and display-name
				// resource keys.
				displayName = type.Name.Replace(".", "_");
			}

			List<Attribute> propertyAttributes = GetPropertyAttributes(type, typeof(T), displayName, propName, attributes);
			Attribute[] array = attributes;
			// Caller attributes override computed ones of the same exact type, as in
			// ChangePropertyAttributes, and are then appended.
			foreach (Attribute attr in array)
			{
				Type type2 = attr.GetType();
				Attribute[] sameTypeAttributes = propertyAttributes.Where((Attribute pa) => pa.GetType() == type2).ToArray();
				foreach (Attribute item in sameTypeAttributes)
				{
					propertyAttributes.Remove(item);
				}
			}

			propertyAttributes.AddRange(attributes);
			string propDisplayName = ResolveDisplayName(displayName, propName, attributes);
			// The inner descriptor reflects over the owner type, and the wrapper adds the resolved
			// display name and change notification.
			PropertyDescriptor descriptor = TypeDescriptor.CreateProperty(type, propName, propertyType, propertyAttributes.ToArray());
			return new ObservableShadowProperty(this, descriptor, propName, propDisplayName);
		}

		/// <summary>
		/// Tries "{name}_{property}_Description" and then "Property{property}Description", treating
		/// a result equal to its own key as missing. Example: StyleDesigner and Color try
		/// StyleDesigner_Color_Description, then PropertyColorDescription. An empty result means no
		/// DescriptionAttribute is added.
		/// </summary>
		private static string ResolveDescription(string name, string propertyName)
		{
			string key = name + "_" + propertyName + "_Description";
			string resourceText = Resources.Ddr.Resources.ResourceManager.GetString(key);
			if (!string.IsNullOrEmpty(resourceText))
			{
				if (resourceText != key)
				{
					return resourceText;
				}
			}

			key = "Property" + propertyName + "Description";
			resourceText = Resources.Ddr.Resources.ResourceManager.GetString(key);
			if (!string.IsNullOrEmpty(resourceText) && resourceText != key)
			{
				return resourceText;
			}

			return string.Empty;
		}

		/// <summary>
		/// A non-empty DisplayNameAttribute among the caller's attributes wins. After that come the
		/// "{name}_{property}_DisplayName" and "Property{property}" resources, and then the raw
		/// property name.
		/// </summary>
		private static string ResolveDisplayName(string name, string propertyName, Attribute[] attributes)
		{
			var descriptionAttribute = attributes.OfType<DisplayNameAttribute>().FirstOrDefault();
			if (descriptionAttribute != null && !string.IsNullOrEmpty(descriptionAttribute.DisplayName))
			{
				return descriptionAttribute.DisplayName;
			}

			string key = name + "_" + propertyName + "_DisplayName";
			string resourceText = Resources.Ddr.Resources.ResourceManager.GetString(key);
			if (!string.IsNullOrEmpty(resourceText) && resourceText != key)
			{
				return resourceText;
			}

			key = "Property" + propertyName;
			resourceText = Resources.Ddr.Resources.ResourceManager.GetString(key);
			if (!string.IsNullOrEmpty(resourceText) && resourceText != key)
			{
				return resourceText;
			}

			return propertyName;
		}

		/// <summary>
		/// Walks the base-class chain for a closed generic built from DesignCollection&lt;,&gt;.
		/// Interfaces are not considered.
		/// </summary>
		private static bool IsDesignCollection(Type type)
		{
			while (type != null)
			{
				if (type.IsGenericType && typeof(DesignCollection<, >) == type.GetGenericTypeDefinition())
				{
					return true;
				}

				type = type.BaseType;
			}

			return false;
		}

		/// <summary>
		/// forType is the generic argument T, not the runtime type, so the style checks below
		/// depend on how the caller typed the owner.
		/// </summary>
		private static List<Attribute> GetPropertyAttributes(Type type, Type forType, string owner, string propName, Attribute[] attributes)
		{
			PropertyInfo property = type.GetProperty(propName);
			Type propertyType = property.PropertyType;
			List<Attribute> list = new List<Attribute>();
			// Only a DefaultValueAttribute declared directly on the property counts. The result is
			// cached per PropertyInfo, including a null result.
			var attribute = Attributes.Get<PropertyInfo, DefaultValueAttribute>(property);
			object defValue = ((attribute != null) ? attribute.Value : null);
			Type propertyConverterType = null;
			bool isStyleExpression = false;
			// For style-like owner types, an expression property with no declared default gets
			// "Inherit" as its default, parsed into an ExpressionInfo. Such properties get no
			// converter attribute.
			if (forType == typeof(Style) || forType == typeof(StyleDesigner) || forType == typeof(BackgroundImageDesigner) || forType == typeof(PaddingDesigner) || forType == typeof(FontDesigner) || forType == typeof(BorderColorDesigner) || forType == typeof(BorderStyleDesigner) || forType == typeof(BorderWidthDesigner))
			{
				if (propertyType == typeof(ExpressionInfo))
				{
					isStyleExpression = true;
					if (defValue == null)
					{
						defValue = "Inherit";
					}

					if (!(defValue is ExpressionInfo))
					{
						defValue = ExpressionInfo.FromString(defValue.ToString());
					}
				}
			}

			if (!isStyleExpression)
			{
				// A background image source with no declared default gets the inherited image
				// source and also no converter attribute. Every other non-style-expression
				// property gets one chosen by GetPropertyTypeConverter.
				if (defValue == null && forType == typeof(BackgroundImageDesigner) && propertyType == typeof(ImageSource))
				{
					defValue = ImageSource.Inherited;
				}
				else
				{
					propertyConverterType = GetPropertyTypeConverter(property, attributes);
				}
			}

			Type propertyEditorType = GetPropertyEditorType(forType, property, attributes);
			if (propertyConverterType != null)
			{
				list.Add(Attributes.Get<TypeConverterAttribute>(propertyConverterType));
			}

			if (propertyEditorType != null)
			{
				list.Add(Attributes.Get<EditorAttribute>(propertyEditorType));
			}

			if (defValue != null)
			{
				// Default attributes are cached by value, so equal defaults share one attribute
				// instance.
				list.Add(Attributes.Get<object, DefaultValueAttribute>(defValue));
			}
			string text = ResolveDescription(owner, propName);
			if (!string.IsNullOrEmpty(text))
			{
				list.Add(Attributes.Get<string, DescriptionAttribute>(text));
			}

			return list;
		}

		/// <summary>
		/// For expression properties, the base type comes from the property's own
		/// ExpressionBaseTypeAttribute, then the caller's, then string, and picks a matching
		/// converter. Nested designers get ExpandableObjectConverter so they expand in the grid. A
		/// null result leaves the type's own converter in effect.
		/// </summary>
		private static Type GetPropertyTypeConverter(PropertyInfo pi, Attribute[] attributes)
		{
			Type propertyType = pi.PropertyType;
			if (propertyType == typeof(ExpressionInfo))
			{
				ExpressionBaseTypeAttribute expressionBaseTypeAttribute = Attributes.Get<PropertyInfo, ExpressionBaseTypeAttribute>(pi) ?? attributes.OfType<ExpressionBaseTypeAttribute>().FirstOrDefault();
				Type type = ((expressionBaseTypeAttribute != null) ? expressionBaseTypeAttribute.BaseType : typeof(string));
				if (type == typeof(System.Drawing.Color))
				{
					return typeof(ColorTransparentExpressionInfoConverter);
				}

				if (type.IsEnum)
				{
					return typeof(EnumExpressionInfoConverter);
				}

				if (type == typeof(bool))
				{
					return typeof(BooleanExpressionInfoConverter);
				}

				if (type == typeof(Length))
				{
					return typeof(LengthExpressionInfoConverter);
				}

				if (type == typeof(int))
				{
					return typeof(IntegerExpressionInfoConverter);
				}

				if (type == typeof(double))
				{
					return typeof(DoubleExpressionInfoConverter);
				}

				return typeof(StringExpressionInfoConverter);
			}

			if (propertyType == typeof(Length))
			{
				return typeof(LengthConverter);
			}

			if (typeof(ItemDesignerBase).IsAssignableFrom(propertyType))
			{
				return typeof(ExpandableObjectConverter);
			}

			return null;
		}

		/// <summary>
		/// The first parameter is the owner's static type. Its style set differs from the one in
		/// GetPropertyAttributes: it adds StyleSheetDesigner and leaves out the border, font,
		/// padding and background designers. Colour expressions get a colour editor in both
		/// branches.
		/// </summary>
		private static Type GetPropertyEditorType(Type type, PropertyInfo pi, Attribute[] attributes)
		{
			Type propertyType = pi.PropertyType;
			if (propertyType == typeof(ExpressionInfo))
			{
				ExpressionBaseTypeAttribute expressionBaseTypeAttribute = Attributes.Get<PropertyInfo, ExpressionBaseTypeAttribute>(pi) ?? attributes.OfType<ExpressionBaseTypeAttribute>().FirstOrDefault();
				Type type2 = ((expressionBaseTypeAttribute != null) ? expressionBaseTypeAttribute.BaseType : typeof(string));
				if (type == typeof(Style) || type == typeof(StyleDesigner) || type == typeof(StyleSheetDesigner))
				{
					if (!(type2 == typeof(System.Drawing.Color)))
					{
						return typeof(ExpressionInfoTypeEditor);
					}

					return typeof(ColorTypeEditor2);
				}

				if (!(type2 == typeof(System.Drawing.Color)))
				{
					return typeof(ExpressionInfoUITypeEditor);
				}

				return typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor);
			}

			if (IsDesignCollection(propertyType))
			{
				return typeof(ReportCollectionEditor);
			}

			if (typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider).IsAssignableFrom(propertyType))
			{
				return typeof(SmartPanelUITypeEditor);
			}

			return null;
		}

		/// <summary>
		/// Shares the other designer's descriptor instances rather than copying them, and points
		/// their NotifyTarget at this designer. The owner is taken from the other designer's
		/// GetPropertyOwner, so a descriptor whose real owner is a nested object keeps pointing
		/// there. A name that is already present is overwritten.
		/// </summary>
		private void AddForeignProperties<T>(T owner, IEnumerable<PropertyDescriptor> properties) where T : ItemDesignerBase
		{
			foreach (PropertyDescriptor propertyDescriptor in properties)
			{
				if (propertyDescriptor is ObservableShadowProperty observableShadowProperty)
				{
					observableShadowProperty.NotifyTarget = this;
				}

				_shadowProperties[propertyDescriptor.Name] = propertyDescriptor;
				ICustomTypeDescriptor typeDescriptor = owner;
				_shadowPropertyOwners[propertyDescriptor] = typeDescriptor != null ? typeDescriptor.GetPropertyOwner(propertyDescriptor) : owner;
			}
		}

		protected void GrabProperties<T>(T owner) where T : ItemDesignerBase
		{
			// Gives the owner a site only if it has none, and that site reaches this designer's
			// site lazily. Assigning it raises the owner's SiteChanged.
			owner.Site = owner.Site ?? new ItemSite(() => Site, this, owner.GetComponentName());
			IEnumerable<PropertyDescriptor> properties = owner.GetProperties().OfType<PropertyDescriptor>();
			AddForeignProperties(owner, properties);
		}

		/// <summary>
		/// Names with no matching descriptor are silently ignored, and this overload leaves the
		/// owner's site untouched.
		/// </summary>
		protected void GrabProperties<T>(T owner, params string[] propertyNames) where T : ItemDesignerBase
		{
			IEnumerable<PropertyDescriptor> properties = from PropertyDescriptor pd in owner.GetProperties().OfType<PropertyDescriptor>()
				where propertyNames.Contains(pd.Name)
				select pd;
			AddForeignProperties(owner, properties);
		}

		protected void GrabProperties<T>(T owner, params Expression<Func<T, object>>[] propertyExpressions) where T : ItemDesignerBase
		{
			// Each expression must pass GetMemberInfo, or the whole call throws before anything is
			// grabbed.
			string[] array = propertyExpressions.Select((Expression<Func<T, object>> e) => GetMemberInfo(e).Member.Name).ToArray();
			GrabProperties(owner, array);
		}

		/// <summary>
		/// Wraps the style in a new StyleDesigner for each call.
		/// </summary>
		protected void RegisterStyles(IComponent component, Style sameStyle, params Styles[] stylePropName)
		{
			RegisterStyles(component, new StyleDesigner(sameStyle), stylePropName);
		}

		/// <summary>
		/// Each enum value's text must equal a property name on the style designer to be grabbed.
		/// The site is assigned after grabbing and replaces any earlier one, tying the style to the
		/// given component with an empty name.
		/// </summary>
		protected void RegisterStyles(IComponent component, StyleDesigner sameStyle, params Styles[] stylePropName)
		{
			GrabProperties(sameStyle, stylePropName.Select((style) => style.ToString()).ToArray());
			sameStyle.Site = new ItemSite(component, sameStyle, string.Empty);
		}

		/// <summary>
		/// Uses the same lock-free add and remove pattern as SiteChanged.
		/// </summary>
		public event EventHandler Disposed
		{
			add
			{
				EventHandler eventHandler = disposedHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref disposedHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = disposedHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref disposedHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		public ISite Site
		{
			get
			{
				return _site;
			}
			set
			{
				_site = value;
				OnSiteChanged();
			}
		}

		/// <summary>
		/// Derived designers override this to report true.
		/// </summary>
		public virtual bool SkipComponentChanged => false;

		/// <summary>
		/// Only raises Disposed. It clears neither the maps nor the site.
		/// </summary>
		public virtual void Dispose()
		{
			disposedHandler?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns empty text instead of the type name that object.ToString gives.
		/// </summary>
		public override string ToString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Compiling an expression is costly, so each getter is compiled once per owner runtime
		/// type, delegate type and expression text. The first lookup runs without the lock, and the
		/// second check under it stops two racing threads from both calling Add, which throws on a
		/// duplicate key. Lambdas with identical text, such as x =&gt; x.Width from different
		/// callers, share one delegate.
		/// </summary>
		protected static class Getters
		{
			public static Func<T, object> Resolve<T>(Type ownerType, Expression<Func<T, object>> getterExpression)
			{
				GetterKey key = new GetterKey(ownerType, typeof(Func<T, object>), getterExpression.ToString());
				if (GettersCache.ContainsKey(key))
				{
					return GettersCache[key] as Func<T, object>;
				}

				lock (LockObject)
				{
					if (GettersCache.ContainsKey(key))
					{
						return GettersCache[key] as Func<T, object>;
					}

					Func<T, object> @delegate = getterExpression.Compile();
					GettersCache.Add(key, @delegate);
					return @delegate;
				}
			}

			private static readonly object LockObject = new object();

			private static readonly Dictionary<GetterKey, object> GettersCache = new Dictionary<GetterKey, object>();

			/// <summary>
			/// Equality needs all three parts to match, and the hash XORs their hashes.
			/// </summary>
			private class GetterKey
			{
				private readonly Type _ownerType;

				private readonly Type _funcType;

				private readonly string _expression;

				public GetterKey(Type ownerType, Type funcType, string expression)
				{
					_ownerType = ownerType;
					_funcType = funcType;
					_expression = expression;
				}

				public override bool Equals(object obj)
				{
					if (obj is GetterKey key && _ownerType == key._ownerType && _funcType == key._funcType)
					{
						return _expression.Equals(key._expression);
					}

					return false;
				}

				public override int GetHashCode()
				{
					return _ownerType.GetHashCode() ^ _funcType.GetHashCode() ^ _expression.GetHashCode();
				}
			}
		}

		/// <summary>
		/// Static caches hand out one attribute instance per distinct key. Each cache is found by
		/// the closed AttributeCacheBase&lt;TKey, TAttribute&gt; type, so a key and attribute pair
		/// that is not registered gets null.
		/// </summary>
		protected static class Attributes
		{
			private abstract class AttributeCacheBase<TKey, TAttribute> where TAttribute : Attribute
			{
				public abstract TAttribute GetAttribute(TKey key);
			}

			/// <summary>
			/// Uses the same double-checked pattern as Getters. A constructor that returns null, as
			/// the PropertyInfo readers do when nothing is declared, has that null cached too.
			/// </summary>
			private class AttributeCache<TKey, TAttribute> : AttributeCacheBase<TKey, TAttribute> where TAttribute : Attribute
			{
				private readonly Func<TKey, TAttribute> _attributeCtr;

				private readonly object _lockObject = new object();

				private readonly Dictionary<TKey, TAttribute> _attributes = new Dictionary<TKey, TAttribute>();

				public AttributeCache(Func<TKey, TAttribute> attributeCtr)
				{
					_attributeCtr = attributeCtr;
				}

				public override TAttribute GetAttribute(TKey key)
				{
					if (_attributes.ContainsKey(key))
					{
						return _attributes[key];
					}

					lock (_lockObject)
					{
						if (_attributes.ContainsKey(key))
						{
							return _attributes[key];
						}

						TAttribute val = _attributeCtr(key);
						_attributes.Add(key, val);
						return val;
					}
				}
			}

			/// <summary>
			/// Arrays compare by reference, so keys are wrapped to compare element by element.
			/// Example: two separate { true, false } arrays return the same attribute. XOR hashing
			/// gives { false, true } the same hash, but Equals still tells them apart by position.
			/// </summary>
			private class MultiKeyAttributeCache<TKey, TAttribute> : AttributeCacheBase<TKey, TAttribute> where TKey : class where TAttribute : Attribute
			{
				private class ArrayKey
				{
					private readonly Array _array;

					public TKey Array => _array as TKey;

					/// <summary>
					/// The key must be an array, otherwise the constructor throws
					/// ArgumentNullException.
					/// </summary>
					public ArrayKey(TKey key)
					{
						_array = key as Array;
						if (_array == null)
						{
							throw new ArgumentNullException("key");
						}
					}

					public override bool Equals(object obj)
					{
						Array array = (obj as ArrayKey)?.Array as Array;
						if (array == null || array.Length != _array.Length)
						{
							return false;
						}

						for (int i = 0; i < _array.Length; i++)
						{
							if (!_array.GetValue(i).Equals(array.GetValue(i)))
							{
								return false;
							}
						}

						return true;
					}

					public override int GetHashCode()
					{
						int num = 0;
						Array array = _array;
						foreach (object obj in array)
						{
							num ^= obj.GetHashCode();
						}

						return num;
					}
				}

				private readonly AttributeCache<ArrayKey, TAttribute> _attributeCache;

				public MultiKeyAttributeCache(Func<TKey, TAttribute> attributeCtr)
				{
					_attributeCache = new AttributeCache<ArrayKey, TAttribute>(arrayKey => attributeCtr(arrayKey.Array));
				}

				public override TAttribute GetAttribute(TKey key)
				{
					return _attributeCache.GetAttribute(new ArrayKey(key));
				}
			}

			/// <summary>
			/// The bool[] and int[] entries read only their first two elements, the latter as the
			/// lower and upper bounds of an integer validator. Dictionary keys for expression maps
			/// are matched by reference.
			/// </summary>
			private static readonly Dictionary<Type, object> CacheItems = new Dictionary<Type, object>
			{
				{
					typeof(AttributeCacheBase<Type, EditorAttribute>),
					new AttributeCache<Type, EditorAttribute>(editorType => new EditorAttribute(editorType, typeof(UITypeEditor)))
				},
				{
					typeof(AttributeCacheBase<Type, TypeConverterAttribute>),
					new AttributeCache<Type, TypeConverterAttribute>(converterType => new TypeConverterAttribute(converterType))
				},
				{
					typeof(AttributeCacheBase<Type, ExpressionBaseTypeAttribute>),
					new AttributeCache<Type, ExpressionBaseTypeAttribute>(baseType => new ExpressionBaseTypeAttribute(baseType))
				},
				{
					typeof(AttributeCacheBase<object, DefaultValueAttribute>),
					new AttributeCache<object, DefaultValueAttribute>(value => new DefaultValueAttribute(value))
				},
				{
					typeof(AttributeCacheBase<IDictionary<string, ExpressionInfo>, ExpressionMapAttribute>),
					new AttributeCache<IDictionary<string, ExpressionInfo>, ExpressionMapAttribute>(map => new ExpressionMapAttribute(map))
				},
				{
					typeof(AttributeCacheBase<bool, BrowsableAttribute>),
					new AttributeCache<bool, BrowsableAttribute>(browsable => new BrowsableAttribute(browsable))
				},
				{
					typeof(AttributeCacheBase<bool, ExpressionEditorAttribute>),
					new AttributeCache<bool, ExpressionEditorAttribute>(flag => new ExpressionEditorAttribute(flag))
				},
				{
					typeof(AttributeCacheBase<bool[], ExpressionEditorAttribute>),
					new MultiKeyAttributeCache<bool[], ExpressionEditorAttribute>(flags => new ExpressionEditorAttribute(flags[0], flags[1]))
				},
				{
					typeof(AttributeCacheBase<RefreshProperties, RefreshPropertiesAttribute>),
					new AttributeCache<RefreshProperties, RefreshPropertiesAttribute>(refresh => new RefreshPropertiesAttribute(refresh))
				},
				{
					typeof(AttributeCacheBase<Type[], ImageVisualizerAttribute>),
					new MultiKeyAttributeCache<Type[], ImageVisualizerAttribute>(types => new ImageVisualizerAttribute(types))
				},
				{
					typeof(AttributeCacheBase<Type[], ColorVisualizerAttribute>),
					new MultiKeyAttributeCache<Type[], ColorVisualizerAttribute>(types => new ColorVisualizerAttribute(types))
				},
				{
					typeof(AttributeCacheBase<string, DefaultLengthUnitAttribute>),
					new AttributeCache<string, DefaultLengthUnitAttribute>(unit => new DefaultLengthUnitAttribute(unit))
				},
				{
					typeof(AttributeCacheBase<int[], ValueValidatorAttribute>),
					new MultiKeyAttributeCache<int[], ValueValidatorAttribute>(range => ValueValidatorAttribute.Int(range[0], range[1]))
				},
				{
					typeof(AttributeCacheBase<string, DescriptionAttribute>),
					new AttributeCache<string, DescriptionAttribute>(description => new DescriptionAttribute(description))
				},
				{
					typeof(AttributeCacheBase<PropertyInfo, DefaultValueAttribute>),
					new AttributeCache<PropertyInfo, DefaultValueAttribute>(pi => pi.GetCustomAttributes(typeof(DefaultValueAttribute), inherit: false).Cast<DefaultValueAttribute>().FirstOrDefault())
				},
				{
					typeof(AttributeCacheBase<PropertyInfo, ExpressionBaseTypeAttribute>),
					new AttributeCache<PropertyInfo, ExpressionBaseTypeAttribute>(pi => pi.GetCustomAttributes(typeof(ExpressionBaseTypeAttribute), inherit: false).Cast<ExpressionBaseTypeAttribute>().FirstOrDefault())
				}
			};

			/// <summary>
			/// TKey must match the registered key type exactly. Example: Get&lt;object,
			/// DefaultValueAttribute&gt; finds a cache, but Get&lt;int, DefaultValueAttribute&gt;
			/// returns null.
			/// </summary>
			public static TAttribute Get<TKey, TAttribute>(TKey key) where TAttribute : Attribute
			{
				if (!CacheItems.ContainsKey(typeof(AttributeCacheBase<TKey, TAttribute>)))
				{
					return null;
				}

				if (!(CacheItems[typeof(AttributeCacheBase<TKey, TAttribute>)] is AttributeCacheBase<TKey, TAttribute> attributeCacheBase))
				{
					return null;
				}

				return attributeCacheBase.GetAttribute(key);
			}

			/// <summary>
			/// A null key falls back to typeof(TAttribute) itself as the key.
			/// </summary>
			public static TAttribute Get<TAttribute>(Type key = null) where TAttribute : Attribute
			{
				return Get<Type, TAttribute>(key ?? typeof(TAttribute));
			}
		}
	}
}
