/*
 * Defines the descriptor tree that converters produce and consume. A Property links a name to a
 * value descriptor, with access modifiers and a flag marking it as the class's own.
 * ObjectDescriptor keeps its properties keyed by name, along with constructor arguments, writing
 * mode and flags. ConstDescriptor holds a literal with its type name, MemberDescriptor refers to a
 * member with arguments, and CollectionDescriptor holds a list of items. RootObjectDescriptor
 * describes the generated class, and its Base is the object descriptor it extends.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	[DebuggerDisplay("Property: {Name}")]
	public class Property
	{
		public PropertyType Type { get; set; }

		public string Name { get; set; }

		public BaseDescriptor Value { get; set; }

		public AccessModifiers Modifiers { get; set; } = AccessModifiers.Public;

		public bool IsOwnProperty { get; set; }
	}

	public class BaseDescriptor
	{
		/// <summary>
		/// The first argument is stored as Value and the second as TypeName.
		/// </summary>
		public static ConstDescriptor Const(string name, string type)
		{
			return new ConstDescriptor
			{
				TypeName = type,
				Value = name
			};
		}
	}

	//Descriptor of the whole generated class
	class RootObjectDescriptor : ObjectDescriptor
	{
		public ObjectDescriptor Base { get; set; } = new ObjectDescriptor();

		public string Namespace { get; set; } = string.Empty;

		/// <summary>
		/// Name always reports TypeName. A value assigned through the inherited setter is not
		/// returned.
		/// </summary>
		public override string Name => TypeName;
	}

	[DebuggerDisplay("Object: {TypeName}")]
	public class ObjectDescriptor : BaseDescriptor
	{
		/// <summary>
		/// Keys are property names. AddProperty throws on a duplicate name, while GetProperty
		/// creates entries on demand.
		/// </summary>
		private readonly Dictionary<string, Property> _properties = new Dictionary<string, Property>();

		public BaseDescriptor[] ConstructorArguments { get; set; } = Array.Empty<BaseDescriptor>();

		private string _name;
		private string _typeName;

		public virtual string TypeName { get => _typeName; set => _typeName = value; }

		public WritingModes WritingMode { get; set; }

		public bool SupportInitialize { get; set; }

		public bool Localized { get; set; }

		public void AddProperty(Property prop)
		{
			_properties.Add(prop.Name, prop);
		}

		/// <summary>
		/// Never returns null. A missing name gets an empty Property with a null Value, which is
		/// stored, so HasProperty is true afterwards.
		/// </summary>
		public virtual Property GetProperty(string name)
		{
			if (_properties.TryGetValue(name, out var prop))
				return prop;
			prop = new Property { Name = name };
			_properties[name] = prop;
			return prop;
		}

		protected Dictionary<string, Property> PropertiesMap
		{
			get => _properties;
		}

		public IEnumerable<Property> Properties
		{
			get => _properties.Values;
		}

		public BaseDescriptor this[string key]
		{
			// Throws KeyNotFoundException for a name that was never added.
			get => _properties[key].Value;
		}

		public bool HasProperty(string name) => _properties.ContainsKey(name);

		public void RemoveProperty(string name) => _properties.Remove(name);

		/// <summary>
		/// An explicit name is used first. Otherwise the value of a "Name" property is used if it
		/// is a constant string, and otherwise null.
		/// </summary>
		public virtual string Name
		{
			get
			{
				if (!string.IsNullOrEmpty(_name))
					return _name;
				if (HasProperty("Name"))
					return (this["Name"] as ConstDescriptor)?.Value as string;
				return null;
			}
			set
			{
				_name = value;
			}
		}

	}

	public class ConstDescriptor : BaseDescriptor
	{
		public string TypeName { get; set; }

		public object Value { get; set; }
	}

	public class MemberDescriptor : BaseDescriptor
	{
		public MemberTypes MemberType { get; set; }

		public string Name { get; set; }

		public BaseDescriptor[] Arguments { get; set; } = Array.Empty<BaseDescriptor>();

		public string Owner { get; set; }
	}

	public class CollectionDescriptor : BaseDescriptor
	{
		public List<BaseDescriptor> Values { get; } = new List<BaseDescriptor>();

		public string ItemType { get; set; }

		public CollectionWritingModes WritingMode { get; set; }

		/// <summary>
		/// A null sequence makes AddRange throw ArgumentNullException.
		/// </summary>
		public CollectionDescriptor(IEnumerable<BaseDescriptor> values)
		{
			Values.AddRange(values);
		}

		public CollectionDescriptor()
		{

		}
	}
}
