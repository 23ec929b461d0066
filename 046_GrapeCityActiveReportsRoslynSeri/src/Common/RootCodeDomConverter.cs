/*
 * Converts the whole generated class. Encoding converts the object with its type's converter into
 * Base, then collects component descriptors found inside collections. Each one written as a field
 * becomes a property of the root, with access modifiers taken from State. Decoding puts the class
 * name, namespace and property modifiers back into State, then hands off to the converter for the
 * context's type.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Design;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	class RootCodeDomConverter : ICodeDomConverter
	{
		public static readonly RootCodeDomConverter Instance = new RootCodeDomConverter();

		public BaseDescriptor Encode(CodeDomEncodingContext ctx, object value)
		{
			var m = ctx.Manager;
			
			// Example: Namespace "R" and ClassName "Invoice" give TypeName "R.Invoice".
			var descriptor = new RootObjectDescriptor
			{
				TypeName = m.State.Namespace + "." + m.State.ClassName, 
				Base = (ObjectDescriptor)Convert(ctx, value),
				Localized = ctx.Manager.State.Localizable
			};

			var components = new List<ObjectDescriptor>();
			CollectComponents(m, descriptor.Base, components);

			var propNames = new HashSet<string>();

			// Keeps components that have a writing mode or a name. Only Field-mode ones then
			// become root properties.
			components = components.Where(x => x.WritingMode != WritingModes.None || GetName(x) != null).ToList();
			foreach (var item in components.Where(x => x.WritingMode == WritingModes.Field))
			{
				var propName = GetName(item);

				// AddProperty throws if two field components resolve to the same name.
				descriptor.AddProperty(new Property { Name = propName, Value = item, Modifiers = ctx.Manager.State.AccessModifiers.TryGetValue(propName, out var access) ? access : AccessModifiers.Public });
				propNames.Add(propName);
			}

			string GetName(ObjectDescriptor component) => component.Name ?? m.GetConverter(m.GetType(component.TypeName)).DecodeComponentName(component);

			return descriptor;
		}

		/// <summary>
		/// Only items inside collections whose type is an IComponent are collected and searched
		/// further. Objects reached through plain properties are searched but not collected
		/// themselves.
		/// </summary>
		private void CollectComponents(ICodeDomSerializationManager manager, ObjectDescriptor desc, List<ObjectDescriptor> components)
		{
			foreach (var property in desc.Properties)
			{
				if (property.Value is CollectionDescriptor coll)
				{
					foreach (var item in coll.Values)
					{
						if(!(item is ObjectDescriptor collObjectDesc && typeof(IComponent).IsAssignableFrom(manager.GetType(collObjectDesc.TypeName))))
							continue;
						components.Add(collObjectDesc);
						CollectComponents(manager, collObjectDesc, components);
					}
				}
				else if (property.Value is ObjectDescriptor objDesc)
				{
					CollectComponents(manager, objDesc, components);
					continue;
				}
			}
		}


		private static BaseDescriptor Convert(CodeDomEncodingContext ctx, object obj)
		{

			var type = obj.GetType();
			var converter = ctx.Manager.GetConverter(type);
			if (converter == null)
				throw new InvalidOperationException("Converter for the " + type.FullName + " not found");

			return converter.Encode(ctx, obj);
		}

		public object Decode(CodeDomDecodingContext ctx, ObjectDescriptor descriptor)
		{
			var rootObj = (RootObjectDescriptor)descriptor;
			var m = ctx.Manager;
			// Takes the text after the last dot, so "R.Invoice" gives "Invoice". With no dot,
			// LastIndexOf returns -1 and the whole name is kept.
			m.State.ClassName = rootObj.TypeName?.Substring(rootObj.TypeName.LastIndexOf('.') + 1);
			m.State.Namespace = rootObj.Namespace;
			foreach (var prop in rootObj.Properties)
			{
				// Stores the modifiers by property name, so a later Encode writes the same access
				// for each field.
				m.State.AccessModifiers[prop.Name] = prop.Modifiers;
			}
			// ctx.Type is the root instance type that ComponentSerializer.Decode resolved from the
			// base descriptor.
			var converter = m.GetConverter(ctx.Type) ?? throw new InvalidOperationException("Converter for " + ctx.Type.FullName + " not found");

			return converter.Decode(ctx, rootObj);
		}

		public string EncodeComponentName(object owner) => owner?.GetType().Name;

		public string DecodeComponentName(ObjectDescriptor owner) => owner.TypeName;
	}
}
