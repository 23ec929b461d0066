/*
 * Keeps the shadow properties of one owner type by name, using ordinal, case-sensitive keys.
 * InferShadowProperties scans the owner's instance properties for a ShadowPropertyAttribute and
 * passes each match to Add. Add builds a descriptor from the property and wraps it in a
 * ShadowProperty. A later entry with the same name replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class ShadowPropertyCollection
	{
		private readonly IDictionary<string, PropertyDescriptor> _dictionary;

		public ShadowPropertyCollection()
		{
			_dictionary = new Dictionary<string, PropertyDescriptor>(StringComparer.Ordinal);
		}

		public PropertyDescriptor this[string propertyName]
		{
			get
			{
				// A missing name yields null rather than throwing, while a null name throws from
				// the dictionary.
				if (_dictionary.TryGetValue(propertyName, out var value))
				{
					return value;
				}
				return null;
			}
			set
			{
				_dictionary[propertyName] = value;
			}
		}

		public bool Contains(string pname)
		{
			return _dictionary.ContainsKey(pname);
		}

		/// <summary>
		/// These are live views of the dictionary, so they follow later Add, Remove and Clear
		/// calls.
		/// </summary>
		public ICollection<string> PropertyNames => _dictionary.Keys;

		public ICollection<PropertyDescriptor> PropertyDescriptors => _dictionary.Values;

		public IEnumerable<KeyValuePair<string, PropertyDescriptor>> Properties => _dictionary;

		public void Add(Type owner, PropertyInfo propertyInfo, ShadowPropertyAttribute shadowAttribute)
		{
			if (owner == (Type)null)
			{
				throw new ArgumentNullException("owner");
			}
			if (propertyInfo == (PropertyInfo)null)
			{
				throw new ArgumentNullException("propertyInfo");
			}
			if (shadowAttribute == null)
			{
				throw new ArgumentNullException("shadowAttribute");
			}
			List<Attribute> list = propertyInfo.GetCustomAttributes(inherit: false).Cast<Attribute>().ToList();
			// A DescriptionAttribute built from the shadow attribute is added only when the
			// property declares none, so a declared description wins.
			if (!list.Any((Attribute a) => a is DescriptionAttribute))
			{
				list.Add(new DescriptionAttribute(shadowAttribute.Description));
			}
			this[propertyInfo.Name] = new ShadowProperty(TypeDescriptor.CreateProperty(owner, propertyInfo.Name, propertyInfo.PropertyType, list.ToArray()), shadowAttribute.DisplayName, shadowAttribute.UseTransaction);
		}

		public void Remove(string propertyName)
		{
			// Null or empty names are ignored, and an unknown name is a no-op.
			if (!string.IsNullOrEmpty(propertyName))
			{
				_dictionary.Remove(propertyName);
			}
		}

		public void Clear()
		{
			_dictionary.Clear();
		}

		public void InferShadowProperties(Type owner)
		{
			if (owner == (Type)null)
			{
				throw new ArgumentNullException("owner");
			}
			// Both public and non-public instance properties are scanned. With inherit false, only
			// attributes declared on the property itself count, and only the first one found is
			// used.
			foreach (PropertyInfo item in owner.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				IEnumerable<ShadowPropertyAttribute> shadowPropertyAttributes = item.GetCustomAttributes(typeof(ShadowPropertyAttribute), inherit: false) as ShadowPropertyAttribute[];
				ShadowPropertyAttribute shadowPropertyAttribute = (shadowPropertyAttributes ?? Enumerable.Empty<ShadowPropertyAttribute>()).FirstOrDefault();
				if (shadowPropertyAttribute != null)
				{
					Add(owner, item, shadowPropertyAttribute);
				}
			}
		}
	}
}
