/*
 * Serves as the manager that converters consult while turning objects into descriptors and back.
 * It resolves type names, picks a converter per type and creates instances, going through the
 * designer host when one is set and the type is a component. It also builds the list of properties
 * to write: duplicates by name are collapsed, subclasses may filter the list, properties that
 * belong to an IDesignerFilter designer are redirected to it, and the result is sorted by name.
 * Descriptors are tracked per object. GetRootConverter empties that map, so each encode or decode
 * pass starts fresh. AddDescriptor names unnamed local-variable descriptors as they arrive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public class CodeDomSerializationManager : ICodeDomSerializationManager, ITypeDescriptionProvider
	{
		/// <summary>
		/// Maps each object to its descriptor for the current pass. Adding a second descriptor for
		/// the same object throws, because Dictionary.Add rejects duplicate keys.
		/// </summary>
		private readonly Dictionary<object, ObjectDescriptor> _descriptors = new Dictionary<object, ObjectDescriptor>();
		/// <summary>
		/// Stays null until Initialize runs. While it is null, CreateInstance always uses Activator
		/// and GetProperties skips designer redirection.
		/// </summary>
		private IDesignerHost _host;

		protected static readonly CodeDomConverter BaseCodeDomConverter = new CodeDomConverter();

		public void Initialize(IDesignerHost host)
		{
			_host = host;
		}

		public string Language
		{
			get => State.Language;
			set => State.Language = value;
		}

		public SerializationState State { get; } = new SerializationState();

		public virtual Type GetRootType(string typeName)
		{
			return GetType(typeName);
		}

		public IInheritanceService InheritanceService { get; } = new InheritanceService();

		/// <summary>
		/// Setting false while already false throws, so disabling cannot nest. A caller must set
		/// true again before the next disable.
		/// </summary>
		public bool UseDesignerHost
		{
			get => _useDesignerHost;
			set
			{
				if (!value && !_useDesignerHost)
					throw new InvalidOperationException("Nesting is not allowed");
				_useDesignerHost = value;
			}
		}

		private bool _useDesignerHost = true;


		/// <summary>
		/// Type.GetType with throwOnError false returns null for unknown names instead of throwing.
		/// </summary>
		public virtual Type GetType(string typeName)
		{
			return Type.GetType(typeName, false);
		}

		// Serialization

		public virtual ICodeDomConverter GetConverter(Type type)
		{
			// Matching is by exact type, so a subclass of CultureInfo falls through to the base
			// converter.
			if (type == typeof(System.Drawing.Color))
				return ColorCodeDomConverter.ColorInstance;

			if (type == typeof(System.Globalization.CultureInfo))
				return CultureInfoCodeDomConverter.Instance;

			return BaseCodeDomConverter;
		}

		public virtual ICodeDomConverter GetRootConverter()
		{
			// Clears per-pass descriptor state, so names generated by AddDescriptor restart from 1
			// in every pass.
			_descriptors.Clear();
			return RootCodeDomConverter.Instance;
		}

		// Property descriptors

		public virtual IReadOnlyCollection<PropertyDescriptor> GetProperties(object obj)
		{
			// A type that hides an inherited property can yield two descriptors with one name. The
			// one whose ComponentType is the object's own type wins, otherwise the first. That
			// keeps the ToDictionary keys unique.
			var props = TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>()
				.GroupBy(p => p.Name)
				.Select(g => g.FirstOrDefault(p => p.ComponentType == obj.GetType()) ?? g.First())
				.ToDictionary(x=>x.Name, x=>x);
			PreFilterProperties(_host, obj, props);
			var component = obj as IComponent;

			if(component != null && _host?.GetDesigner(component) is IDesignerFilter df)
			{

				var designerType = df.GetType();
				// Picks properties declared by the designer's type or one of its base types and
				// wraps them, so reads and writes reach the designer instead of the component.
				foreach(var kv in props.Where(x=>x.Value.ComponentType.IsAssignableFrom(designerType)).ToArray())
					props[kv.Key] = new DesignPropertyDescriptor(kv.Value, df);

			}

			// Sorting by name gives a stable order for the written output.
			return props.OrderBy(x => x.Key)
				.Select(x => x.Value)
				.ToArray();
		}

		protected virtual  void PreFilterProperties(IDesignerHost host, object obj, Dictionary<string, PropertyDescriptor> props)
		{
			
		}

		/// <summary>
		/// Ignores the component argument in every accessor and always acts on the captured
		/// designer.
		/// </summary>
		private class DesignPropertyDescriptor : PropertyDescriptor
		{
			private IDesignerFilter _designer;
			private PropertyDescriptor _property;

			public DesignPropertyDescriptor(PropertyDescriptor property, IDesignerFilter designer)
				: base(property)
			{
				_property = property;
				_designer = designer;
			}

			public override bool CanResetValue(object component)
			{
				return _property.CanResetValue(_designer);
			}

			public override Type ComponentType => _designer.GetType();

			public override object GetValue(object component)
			{
				return _property.GetValue(_designer);
			}

			public override bool IsReadOnly => _property.IsReadOnly;

			public override Type PropertyType => _property.PropertyType;

			public override void ResetValue(object component)
			{
				_property.ResetValue(_designer);
			}

			public override void SetValue(object component, object value)
			{
				_property.SetValue(_designer, value);
			}

			public override bool ShouldSerializeValue(object component)
			{
				return _property.ShouldSerializeValue(_designer);
			}
		}

		public string GetName(object owner)
		{
			if (owner == null)
				return null;

			var ownerType = owner.GetType();
			var encoder = GetConverter(ownerType);
			// The converter's name is preferred. TypeDescriptor's component name is used only when
			// the converter gives null.
			return encoder?.EncodeComponentName(owner) ?? TypeDescriptor.GetComponentName(owner);
		}

		public string GetEventHandler(object o, EventDescriptor e)
		{
			// The key is owner name, a dot, then event name, the same format SetEventHandlerValue
			// writes into State.Events.
			var name = GetName(o) + "." + e.Name;
			if (!State.Events.TryGetValue(name, out string handlerName))
				return null;
			return handlerName;
		}

		public virtual object CreateInstance(Type componentType, string name, object[] arguments)
		{
			// The designer host wins for components unless UseDesignerHost is off. Otherwise
			// constructor arguments are used only when there is at least one.
			if (_host != null && typeof(IComponent).IsAssignableFrom(componentType) && _useDesignerHost)
				return _host.CreateComponent(componentType, name);
			else if (arguments != null && arguments.Length > 0)
				return Activator.CreateInstance(componentType, arguments);
			else
				return Activator.CreateInstance(componentType);
		}

		public ObjectDescriptor GetDescriptor(object obj)
		{
			_descriptors.TryGetValue(obj, out var descriptor);
			return descriptor;
		}

		public void AddDescriptor(object obj, ObjectDescriptor descriptor)
		{
			// Example: TypeName "A.B.Label" with two descriptors of that type already stored gives
			// "label3". The count includes descriptors of every writing mode.
			if (descriptor.WritingMode == WritingModes.LocalVar && string.IsNullOrEmpty(descriptor.Name))
			{
				var count = _descriptors.Where(x => x.Value.TypeName == descriptor.TypeName).Count() + 1;
				var name = descriptor.TypeName.Split('.').Last();
				name = char.ToLower(name[0]) + name.Substring(1) + count.ToString();
				descriptor.Name = name;
			}
			_descriptors.Add(obj, descriptor);
		}
	}     
}
